using System.IO;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

public class BootTests
{
	static AlertView CurrentAlert
	{
		get
		{
			GameObject alert = GameManager.Instance == null ? null : GameManager.Instance.alertController.CurrentAlert;
			return alert == null ? null : alert.GetComponent<AlertView>();
		}
	}

	static HudController Hud { get { return UIManager.Instance.HudControllerInstance; } }

	/// <summary>The player presses the right button (OK, Reconnect, ...) of the alert on screen.</summary>
	static void PressAlert(GameRun run) { run.Press(CurrentAlert.rightButtonObject.transform, "AlertView.OnRightButtonClick"); }

	[Fact]
	public void The_boot_reaches_the_main_menu_with_the_new_players_HUD()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			HudController hud = UIManager.Instance.HudControllerInstance;
			Assert.Equal(SessionDb.DB.currency.Get(CurrencyType.Coins).ToString(), hud.CoinText.text);
			Assert.Equal(SessionDb.DB.currency.Get(CurrencyType.Gems).ToString(), hud.GemsText.text);
			Assert.StartsWith(SessionDb.DB.currency.Get(CurrencyType.Lives) + "/", hud.LivesText.text);
		}
	}

	[Fact]
	public void A_new_player_without_a_connection_is_told_so_and_reconnects_to_the_main_menu()
	{
		using (GameRun run = new GameRun())
		{
			run.Online = false;
			run.Until(() => CurrentAlert != null);
			Assert.Equal("No Internet", CurrentAlert.m_TextAlertTitle.text);
			Assert.Equal("Reconnect", CurrentAlert.m_TextRightButtonl.text);
			run.Online = true;
			PressAlert(run);
			run.UntilMainMenu();
			Assert.Null(GameManager.Instance.alertController.CurrentAlert);
		}
	}

	[Fact]
	public void A_new_player_whose_first_session_upload_fails_is_told_so_and_reconnects_to_the_main_menu()
	{
		using (GameRun run = new GameRun())
		{
			// The connection drops once the game info is in, before the new player's session goes up.
			run.Until(() => File.Exists(Utility.DataPathWithDirectory("GameInfo") + "/GameInfo" + SKConstants.FILE_FORMAT_TALSAREL_ME));
			run.Online = false;
			run.Until(() => CurrentAlert != null);
			Assert.Equal("No Internet", CurrentAlert.m_TextAlertTitle.text);
			run.Online = true;
			PressAlert(run);
			run.UntilMainMenu();
			Assert.True(run.Boot.Server.Sessions.ContainsKey(SessionDb.DB.userInfo.udid));
		}
	}

	[Fact]
	public void Screens_opened_by_path_stack_up_and_back_returns_through_them_to_the_menu()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// A player past the tutorial.
			SessionDb.DB.GetTutorialSession().IsTutorialCompleted = true;
			NavigationController navigation = UIManager.Instance.NavigationControllerInstance;
			GameObject menu = GameObject.FindGameObjectWithTag("MainMenu");
			run.Press(Hud, "HudController.OpenStore", "Coins");
			// The inventory by its path, over the store, as the "show inventory" alert opens it.
			UIManager.Instance.CreateScreen("Inventory/InventoryNew", false);
			run.Wait(0.5f);
			Assert.Equal("Inventory/InventoryNew", navigation.GetCurrentScreenName());
			Assert.False(menu.activeSelf);
			Assert.True(Hud.BackButton.activeSelf);

			run.Press(Hud.BackButton.transform, "HudController.BackClick");
			run.Wait(0.5f);
			Assert.Equal("Store/StoreScreen", navigation.GetCurrentScreenName());
			Assert.NotNull(UIManager.Instance.CanvasInstance.transform.Find("StoreScreen"));
			Assert.Null(UIManager.Instance.CanvasInstance.transform.Find("InventoryNew"));

			run.Press(Hud.BackButton.transform, "HudController.BackClick");
			run.Wait(0.5f);
			Assert.Equal(string.Empty, navigation.GetCurrentScreenName());
			Assert.Null(UIManager.Instance.CanvasInstance.transform.Find("StoreScreen"));
			Assert.True(menu.activeSelf);
			Assert.False(Hud.BackButton.activeSelf);
			Assert.True(Hud.SettingButton.activeSelf);
		}
	}

	/// <summary>From the PvP unlock level the menu opens its doors once the player's PvP details arrive, on the first
	/// launch and on each return to it (as from a battle).</summary>
	[Fact]
	public void A_player_past_the_PvP_unlock_level_reaches_the_menu_and_comes_back_to_it()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// The xp a longer play earns.
			Utility.UpdateCharacterXp("o615", 700);
			run.Restart();
			run.UntilMainMenu();
			Assert.NotNull(GameManager.Instance.pvpUserDetails);
			// Back to the menu, as a battle's end goes.
			GameManager.Instance.LoadScene(Scenes.MainMenu);
			run.Wait(1.5f);
			run.UntilMainMenu();
		}
	}

	[Fact]
	public void The_session_is_saved_on_pause_and_read_on_the_next_start()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// What a play earns: coins and a hero.
			SessionDb.DB.currency.Add(CurrencyType.Coins, 120);
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2101"));
			run.Cmd("pause");
			run.Restart(quit: false);
			run.UntilMainMenu();
			Assert.Equal(120, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal("120", Hud.CoinText.text);
			Assert.NotNull(SessionDb.DB.GetCharacterById("o2101"));
		}
	}

	[Fact]
	public void A_spent_life_comes_back_after_the_reset_time()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Currency currency = SessionDb.DB.currency;
			LevelData lives = GameDb.DB.livesValues.GetLevelLivesData(1);
			// Two battles' cost.
			currency.Deduct(CurrencyType.Lives, 2, "battle");
			Assert.Equal(lives.maxLives - 2 + "/" + lives.maxLives, Hud.LivesText.text);
			run.Wait(lives.resetTime - 2);
			Assert.Equal(lives.maxLives - 2, currency.Get(CurrencyType.Lives));
			run.Wait(3);
			Assert.Equal(lives.maxLives - 1 + "/" + lives.maxLives, Hud.LivesText.text);
			Assert.InRange(currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp, lives.resetTime - 3, lives.resetTime);
		}
	}

	[Fact]
	public void Lives_earned_in_the_background_all_come_back_on_resume()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// The lives of three battles spent, as a play spends them.
			SessionDb.DB.currency.Deduct(CurrencyType.Lives, 3, "battle");
			run.Wait(1);
			foreach (string command in new[] { "pause", "wait 86400", "resume", "wait 1" }) run.Cmd(command);
			int most = GameDb.DB.livesValues.GetLevelLivesData(0).maxLives;
			Assert.Equal(most + "/" + most, Hud.LivesText.text);
		}
	}

	/// <summary>Lives earned while the game was closed: one at the deadline, one per reset time after it, up to the
	/// most; the next life is due a whole reset time after the last one earned (times in reset times from now). Lives
	/// held above the level-0 most (a life won at a level whose most is higher) are kept.</summary>
	[Theory]
	[InlineData(1, 0.5, 1, 0.5)]
	[InlineData(1, -0.25, 2, 0.75)]
	[InlineData(1, -2.0, 4, 1.0)]
	[InlineData(4, -3.0, 5, 0.0)]
	[InlineData(6, -1.0, 6, 0.0)]
	public void Lives_earned_while_away_are_credited_on_load(int livesBefore, double deadline, int livesAfter, double nextLife)
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Currency currency = SessionDb.DB.currency;
			int resetTime = GameDb.DB.livesValues.GetLevelLivesData(0).resetTime;
			int now = ServerTimer.Instance.ServerTimeStamp;
			currency.Set(CurrencyType.Lives, livesBefore);
			currency.LivesEndTime = now + (int)(deadline * resetTime);
			// The HUD's load, as at a start.
			Hud.Init();
			Assert.Equal(livesAfter, currency.Get(CurrencyType.Lives));
			Assert.Equal(nextLife == 0 ? 0 : now + (int)(nextLife * resetTime), currency.LivesEndTime);
		}
	}

	[Fact]
	public void Sound_settings_chosen_in_the_settings_are_kept_for_the_next_start()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// A player past the tutorial.
			SessionDb.DB.GetTutorialSession().IsTutorialCompleted = true;
			run.Press(Hud.SettingButton.transform, "HudController.SettingsTap");
			run.Wait(0.1f);
			PauseScreen settings = Object.FindObjectOfType<PauseScreen>();
			run.Press(settings, "PauseScreen.MuteMusicAction");
			Assert.StartsWith("set", run.Cmd("set " + GameRun.PathOf(settings.soundSlider) + " 0.25"));
			Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(settings.continueButton.transform)));
			// Opened again, the settings stand alone at their path.
			run.Press(Hud.SettingButton.transform, "HudController.SettingsTap");
			run.Wait(0.1f);
			Assert.StartsWith("called", run.Cmd("call HudCanvas/Panel/MainMenuSettings(Clone)/soundBG PauseScreen.MuteSoundAction"));
			run.Restart();
			run.UntilMainMenu();
			Assert.True(ATSoundManager.Instance.MusicMute);
			Assert.True(ATSoundManager.Instance.SoundMute);
			Assert.Equal(0.25f, ATSoundManager.Instance.SoundVol);
			Assert.True(PlaySoundManager.Instance.bgAudioSource.isPlaying && PlaySoundManager.Instance.bgAudioSource.mute);
		}
	}

	/// <summary>A version the game info does not list is stopped before the menu: the update alert stays up and sends
	/// the player to the store; while the server is down, the alert asks to try again and checks anew.</summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void An_unsupported_version_is_stopped_at_the_force_update_gate(bool serverDown)
	{
		string gameInfo = GameInfoWith(master => { master["supportedVersions"] = new JsonArray("9.9.9"); master["enableServerDown"] = serverDown; });
		using (GameRun run = new GameRun(gameInfoPath: gameInfo))
		{
			run.Until(() => CurrentAlert != null);
			MasterValuesInfo master = GameDb.DB.masterValues;
			Assert.Equal(serverDown ? master.serverDownMsg : master.forceUpdateMsg, CurrentAlert.m_TextNormalMessage.text);
			PressAlert(run);
			run.Wait(3);
			Assert.False(run.InMainMenu);
			Assert.NotNull(CurrentAlert);
			Assert.Equal(serverDown ? new string[0] : new[] { master.storeRedirectLink }, Application.OpenedUrls);
		}
	}

	[Fact]
	public void A_data_reset_deletes_the_account_and_turns_past_purchases_into_IAP_credits()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			string oldUser = SessionDb.DB.userInfo.udid;
			run.Boot.Server.RecordPurchase(oldUser, 4.2f);
			PlayerPrefs.DeleteKey("dataReset");
			run.Restart();
			GameResetUpdate reset = null;
			run.Until(() => (reset = Object.FindObjectOfType<GameResetUpdate>()) != null);
			Assert.Equal("$ 5", reset.iapText.text);
			// The toggle's change, wired in the editor.
			run.Press(reset.toggleObj.transform, "GameResetUpdate.ToggleStateChanged", "True");
			run.Press(reset.AcceptObj.transform, "GameResetUpdate.Accept");
			run.Until(() => CurrentAlert != null);
			PressAlert(run);
			Assert.True(Application.QuitRequested);
			run.Restart();
			run.UntilMainMenu();
			Assert.NotEqual(oldUser, SessionDb.DB.userInfo.udid);
			Assert.Equal(5, SessionDb.DB.IapCredits);
			Assert.True(SessionDb.DB.isIAPConversion);
			Assert.Equal(200, SessionDb.DB.currency.Get(CurrencyType.Gems));
		}
	}

	/// <summary>The shipped game info with the master values changed.</summary>
	internal static string GameInfoWith(System.Action<JsonObject> change, bool whole = false)
	{
		JsonObject info = JsonNode.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json"))).AsObject();
		change(whole ? info : info["masterValues"].AsObject());
		string path = Path.Combine(Path.GetTempPath(), "gameinfo-" + System.Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, info.ToJsonString());
		return path;
	}
}
