/*
 * Runs the whole game in a GameRun and checks its services end to end: push opt-in and device
 * tokens, reminders scheduled on quit or pause, Facebook connect and invite rewards, analytics
 * batching, asset bundle downloads, bucket codes and video reports. The game talks to a server
 * reached through run.Boot.Server, which records what it receives (tokens, analytics batches,
 * game-info buckets). Progress is set in SessionDb, then run.Restart and MenuOpen make the game
 * act on it at its next start. PlayerPrefs, environment variables and the static logHook carry
 * state between steps and tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Firebase.Messaging;
using Prime31;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	/// <summary>
	/// Prefix of the native notification calls recorded in AndroidJavaObject.Calls. Asserts append
	/// the method name and its arguments.
	/// </summary>
	const string Bridge = "com.valmera.notification.UnityNotificationManager.";

	/// <summary>
	/// Used as the wait condition after a boot or restart. Each null check is needed because
	/// UIManager and its door manager do not exist yet while the scene loads.
	/// </summary>
	static bool MenuOpen()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu
			&& UIManager.Instance != null && UIManager.Instance.DoorManagerInstance != null && UIManager.Instance.DoorManagerInstance.IsDoorOpened;
	}

	/// <summary>
	/// Read fresh on each access, so a value taken before an action can be compared with one taken
	/// after.
	/// </summary>
	static int Coins { get { return SessionDb.DB.currency.Get(CurrencyType.Coins); } }

	/// <summary>The main screen asks for the opt-in once its doors open; where it is not in the scene, the test asks.</summary>
	static PushNotificationAlert OptInAlert()
	{
		// The test runs the check itself only when MainScreenScroll is absent. Otherwise the
		// screen has already run the check when its doors opened.
		if (UnityEngine.Object.FindObjectOfType<MainScreenScroll>() == null) NotificationManager.Instance.CheckAndShowNotificationAlert();
		return UnityEngine.Object.FindObjectOfType<PushNotificationAlert>();
	}

	/// <summary>The player wins the first episode's battles (a set-up a long play reaches), then starts the game again.</summary>
	static void WinFirstEpisode(GameRun run)
	{
		// Three stars on every battle of episode 0. The restart then brings the main screen up
		// again, so its opt-in check runs against this progress.
		foreach (CombatStat battle in SessionDb.DB.GetAllEpisodes()[0].battles) battle.stars = 3;
		run.Restart();
		run.Until(MenuOpen, 30f);
	}

	/// <summary>The settings' social panel, opened by the rewards panel's social button (which opens past the tutorial,
	/// where a longer play takes the player).</summary>
	static SocialController OpenSocial(GameRun run)
	{
		SessionDb.DB.GetTutorialSession().IsTutorialCompleted = true;
		run.Press(UnityEngine.Object.FindObjectOfType<MainPanelRewards>().socialButton, "MainPanelRewards.OnCLickSocial");
		// Gives the panel time to appear before it is searched for.
		run.Wait(0.5f);
		return UnityEngine.Object.FindObjectOfType<SocialController>();
	}

	/// <summary>
	/// Flattens every batch the server received into one array of records, in arrival order.
	/// </summary>
	static string[] Records(GameRun run) { return run.Boot.Server.AnalyticsBatches.SelectMany(b => b).ToArray(); }

	[Fact]
	public void Opting_in_sends_the_device_push_token_to_the_server_and_keeps_the_first()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			WinFirstEpisode(run);
			string alert = GameRun.PathOf(OptInAlert());
			// "show" lists the paths of the controls on screen. The opt-in's OK button must be
			// among them before it is tapped by that path.
			Assert.Contains(alert + "/OkayButton", run.Cmd("show"));
			Assert.StartsWith("tapped", run.Cmd("tap " + alert + "/OkayButton"));
			// The service hands the device's token once the game registers.
			run.Until(() => run.Boot.Server.DeviceTokens.ContainsKey(SKApiHandler.Instance.Username), 5f);
			string token = run.Boot.Server.DeviceTokens[SKApiHandler.Instance.Username];
			// A second, different token from the service must not replace the first one the server
			// stored.
			FirebaseMessaging.TestSendToken("token-2");
			run.Wait(1f);
			Assert.Equal(token, run.Boot.Server.DeviceTokens[SKApiHandler.Instance.Username]);
			Assert.True(SessionDb.DB.isNotificationEnabled);
		}
	}

	[Fact]
	public void A_player_below_the_trigger_level_is_not_asked_to_opt_in()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Assert.Null(OptInAlert());
			// With no battle won the alert is never created, and the trigger level keeps its
			// starting value of 3.
			Assert.Equal(3, SessionDb.DB.notificationBarrier);
		}
	}

	[Fact]
	public void Asking_later_puts_the_alert_off_by_the_trigger_level_and_sends_no_token()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			WinFirstEpisode(run);
			Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(OptInAlert()) + "/AskMeLaterButton"));
			run.Wait(0.1f);
			// Asking later raises the trigger level from 3 to 6, so the progress of one episode no
			// longer qualifies.
			Assert.Equal(6, SessionDb.DB.notificationBarrier);
			// The check the main screen makes when it opens again.
			NotificationManager.Instance.CheckAndShowNotificationAlert();
			// A token arriving now must not reach the server, because the player has not opted in.
			FirebaseMessaging.TestSendToken("token-1");
			run.Wait(1f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<PushNotificationAlert>());
			Assert.Empty(run.Boot.Server.DeviceTokens);
		}
	}

	[Fact]
	public void Reminders_are_scheduled_on_quit_and_cancelled_when_the_game_comes_back()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// A player who opted in and has spent the free spin and die.
			SessionDb.DB.isNotificationEnabled = true;
			SessionDb.DB.GetDailySpinInfo().freeSpinCount = 0;
			SessionDb.DB.GetDailySpinInfo().freeDiceCount = 0;
			run.Wait(0.1f);
			// Quit schedules the reminders. The free-spin one and the 24-hour one are due in 86400
			// s, and the 48-hour one in 172800 s (2 × 86400).
			Application.Quit();
			LocalizationManager texts = LocalizationManager.Instance;
			Assert.Equal(new[] { "86400 " + texts.GetText("notificationFreeSpin"), "86400 " + texts.GetText("notification24"), "172800 " + texts.GetText("notification48") },
				EtceteraAndroid.Scheduled.Values.Select(n => n.secondsFromNow + " " + n.subtitle));
			// The native side receives the first reminder in milliseconds: 86400 s × 1000 =
			// 86400000.
			Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith(Bridge + "addNotification(86400000, Champions, Free Spin Wheel spins available,"));
			// The ids are kept to compare with the cancellations the next start makes.
			int[] ids = EtceteraAndroid.Scheduled.Keys.ToArray();

			// Coming back cancels each scheduled id in order, resets NotificationCount to 0 and
			// clears the native list. It schedules nothing new.
			run.Restart();
			run.Until(MenuOpen, 30f);
			Assert.Equal(ids, EtceteraAndroid.Cancelled);
			Assert.Equal(0, PlayerPrefs.GetInt("NotificationCount"));
			Assert.Contains(Bridge + "clearAll()", AndroidJavaObject.Calls);
			Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("addNotification"));
		}
	}

	[Fact]
	public void Pausing_schedules_the_reminders_with_the_lives_full_one_after_each_missing_life_and_resuming_clears_them()
	{
		// A player who opted in and has spent three of the five lives, as a play reaches it.
		using (GameRun run = HomeTests.Returning(s => { s.isNotificationEnabled = true; s.currency.Set(CurrencyType.Lives, 2); }))
		{
			// 100 s pass so the next life's countdown is partly run down. The range check below
			// expects between 1 and reset − 90 s to remain.
			run.Wait(100f);
			run.Cmd("pause");
			int reset = GameDb.DB.livesValues.GetLevelLivesData(0).resetTime;
			int nextLife = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
			Assert.InRange(nextLife, 1, reset - 90);
			// Two of five lives means three are missing. The first comes in nextLife seconds and
			// each further one after reset seconds. So the full-lives reminder is due at nextLife
			// + 2 × reset.
			Assert.Contains(EtceteraAndroid.Scheduled.Values, n => n.subtitle == LocalizationManager.Instance.GetText("energy_full") && n.secondsFromNow == nextLife + 2 * reset);
			Assert.Contains(EtceteraAndroid.Scheduled.Values, n => n.secondsFromNow == 86400 && n.subtitle == LocalizationManager.Instance.GetText("notification24"));
			run.Cmd("resume");
			// Resuming empties the schedule entirely, the lives reminder and the daily one alike.
			Assert.Empty(EtceteraAndroid.Scheduled);
		}
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, false)]
	public void No_reminder_is_scheduled_without_the_opt_in_or_before_the_launch_completes(bool optedIn, bool launched)
	{
		// When launched is false, a bare GameRun is used and Quit comes before the session
		// operations finish. The assert on sessionOperationsCompleted confirms this.
		using (GameRun run = launched ? GameRun.ToMainMenu() : new GameRun())
		{
			// Waits only until the manager and the session exist, which is enough to set the
			// opt-in flag.
			run.Until(() => GameManager.Instance != null && SessionDb.DB != null);
			SessionDb.DB.isNotificationEnabled = optedIn;
			Application.Quit();
			Assert.Equal(launched, GameManager.Instance.sessionOperationsCompleted);
			Assert.Empty(EtceteraAndroid.Scheduled);
			Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Contains("addNotification"));
		}
	}

	[Fact]
	public void Facebook_login_is_cancelled_so_connecting_and_inviting_pay_nothing()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// Balance before the presses, to prove neither press pays.
			int coins = Coins;
			SocialController social = OpenSocial(run);
			// Neither a login nor an invite succeeds with no logged-in user, so no reward runs and
			// the label still reads the "connect" text.
			run.Press(social, "SocialController.FBButtonClick");
			run.Press(social, "SocialController.AppInvitation");
			run.Wait(0.5f);
			Assert.False(FB.IsLoggedIn);
			Assert.Equal(LocalizationManager.Instance.GetText("connect"), social.facebookConnectText.text);
			Assert.Equal(coins, Coins);
			Assert.False(SessionDb.DB.isFBConnectedReward);
		}
	}

	[Fact]
	public void A_logged_in_player_gets_the_connect_reward_once()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			int coins = Coins;
			// Logged in before the panel opens, so it shows the "connected" text from the start.
			FB.TestLogIn("fb-1");
			SocialController social = OpenSocial(run);
			Assert.Equal(LocalizationManager.Instance.GetText("connected"), social.facebookConnectText.text);
			run.Press(social, "SocialController.Close");
			run.Wait(1f);
			OpenSocial(run);
			// After two openings the balance is up by 500, not 1000, so the connect reward was
			// paid once. The flag records it.
			Assert.Equal(coins + 500, Coins);
			Assert.True(SessionDb.DB.isFBConnectedReward);
		}
	}

	[Fact]
	public void An_invite_pays_50_coins_then_waits_out_its_minute_of_cooldown()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			FB.TestLogIn("fb-1");
			SocialController social = OpenSocial(run);
			int coins = Coins;
			run.Press(social, "SocialController.AppInvitation");
			// Right after the invite the timer shows the 60 s cooldown.
			Assert.Equal("01:00", social.timerText.text);
			run.Wait(0.1f);
			Assert.Equal(coins + 50, Coins);
			run.Press(social, "SocialController.AppInvitation");
			run.Wait(30f);
			// A press during the cooldown pays nothing: 30 s later the balance is still up by only
			// 50.
			Assert.Equal(coins + 50, Coins);
			run.Wait(31f);
			// 30 + 31 = 61 s passes the 60 s cooldown. The timer text then shows the reward amount
			// again, and the next invite pays.
			Assert.Equal("50", social.timerText.text);
			run.Press(social, "SocialController.AppInvitation");
			Assert.Equal(coins + 100, Coins);
		}
	}

	[Fact]
	public void A_share_the_person_cancels_is_logged_as_not_shared()
	{
		List<string> logged = new List<string>();
		Application.LogCallback log = (text, trace, type) => logged.Add(text);
		// Hooked before the run and removed in finally, so this list stops collecting lines once
		// the test ends, even if an assert fails.
		Application.logMessageReceived += log;
		try
		{
			using (GameRun run = GameRun.ToMainMenu())
			{
				FB.TestLogIn("fb-1");
				run.Press(OpenSocial(run), "SocialController.OnShareButtonClicked");
				run.Wait(0.5f);
				// Status=0 on the share event marks a share that was not made.
				Assert.Contains(logged, l => l.StartsWith("Analytics Facebook_Share") && l.Contains("Status=0"));
			}
		}
		finally { Application.logMessageReceived -= log; }
	}

	[Fact]
	public void The_like_button_opens_the_games_page()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			run.Press(OpenSocial(run), "SocialController.FBLikeAction");
			// The like action opens exactly one page and nothing else.
			Assert.Equal(new[] { "https://facebook.example/champions" }, Application.OpenedUrls);
		}
	}

	[Fact]
	public void Analytics_records_are_posted_to_the_server_in_batches_of_20()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			SocialController social = OpenSocial(run);
			for (int i = 0; i < 20; i++) run.Press(social, "SocialController.FBLikeAction");
			// Twenty presses fill one batch. Waiting for exactly one batch shows the records are
			// posted together once the twentieth is added.
			run.Until(() => run.Boot.Server.AnalyticsBatches.Count == 1, 5f);
			string[] batch = run.Boot.Server.AnalyticsBatches[0];
			Assert.Equal(20, batch.Length);
			Assert.All(batch, r => Assert.StartsWith("events/add?name=Facebook_Like&", r));
			Assert.Contains("&userName=" + SKApiHandler.Instance.Username + "&", batch[0]);
		}
	}

	[Fact]
	public void A_batch_the_server_did_not_take_goes_again_with_the_next_record()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			SocialController social = OpenSocial(run);
			// With the server stopped, the full batch of 20 fails to post.
			run.Boot.Server.Dispose();
			for (int i = 0; i < 20; i++) run.Press(social, "SocialController.FBLikeAction");
			run.Wait(2f);
			run.Boot.Server.Start();
			// Points the game at the restarted server's Url before the next record.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", run.Boot.Server.Url);
			run.Press(social, "SocialController.FBLikeAction");
			run.Until(() => run.Boot.Server.AnalyticsBatches.Count == 1, 5f);
			// The next record makes the game send again. The failed 20 go with it, so 20 + 1 = 21
			// records arrive in one batch.
			Assert.Equal(21, run.Boot.Server.AnalyticsBatches[0].Length);
		}
	}

	/// <summary>The version of the asset list the server answers.</summary>
	static string AssetListVersion(GameRun run)
	{
		using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient())
			return (string)(MiniJSON.Json.Deserialize(http.GetStringAsync(run.Boot.Server.Url + "/api/v1/v-1-3-3/unityAssets/unityAssetsList.json?unity_asset_type=2").Result) as Dictionary<string, object>)["version"];
	}

	[Fact]
	public void The_boot_downloads_each_bundle_of_the_asset_list_and_saves_the_lists_version()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Assert.Equal(AssetListVersion(run), PlayerPrefs.GetString("BundlesVersion"));
			List<AssetBundleModel> saved = AssetBundlesList.LoadFromFile().list;
			// The saved list matches the server's assets in order, id and reset time.
			Assert.Equal(GameDb.DB.unityAssets.Select(a => (a.unityAsset_Id, a.unityAsset_lastReset)), saved.Select(b => (b.ID, b.timeStamp)));
			// Each bundle's id is the failure message, so a bundle left undownloaded is named.
			Assert.All(saved, b => Assert.True(b.assetDownloaded && b.forceDownload, b.ID));
		}
	}

	/// <summary>A saved list of the version the server answers is kept as it is; of another version, it is merged with the
	/// server's: a bundle no longer listed is dropped, the listed ones are downloaded.</summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void A_saved_bundle_the_server_no_longer_lists_is_dropped_when_the_list_version_changes(bool sameVersion)
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			AssetBundlesList saved = new AssetBundlesList();
			// One bundle, id 7, that the server does not list.
			saved.list.Add(new AssetBundleModel { ID = "7", bundleName = "o962", timeStamp = "5", path = "https://cdn.example/o962" });
			AssetBundlesList.SaveToFile(saved);
			// The stored version either equals the server's or is "0", which forces a merge.
			PlayerPrefs.SetString("BundlesVersion", sameVersion ? AssetListVersion(run) : "0");
			run.Restart();
			run.Until(MenuOpen, 30f);
			// With the same version the saved list is kept untouched, so only "7" remains. With
			// another version it becomes exactly the server's ids, and "7" is gone.
			Assert.Equal(sameVersion ? new[] { "7" } : GameDb.DB.unityAssets.Select(a => a.unityAsset_Id).ToArray(), AssetBundlesList.LoadFromFile().list.Select(b => b.ID));
			Assert.Equal(AssetListVersion(run), PlayerPrefs.GetString("BundlesVersion"));
		}
	}

	/// <summary>
	/// Shared by the tests of this class. It holds the current hook so that Logged can take the
	/// previous one off before adding its own.
	/// </summary>
	static Application.LogCallback logHook;

	/// <summary>The lines logged from now on (the previous test's hook dropped).</summary>
	static List<string> Logged()
	{
		List<string> logged = new List<string>();
		Application.logMessageReceived -= logHook;
		logHook = (text, trace, type) => logged.Add(text);
		Application.logMessageReceived += logHook;
		return logged;
	}

	[Fact]
	public void A_bucket_code_typed_in_is_kept_and_the_next_start_fetches_that_buckets_game_info()
	{
		using (GameRun run = new GameRun())
		{
			run.Until(() => UnityEngine.Object.FindObjectOfType<ABTesting>() != null);
			ABTesting panel = UnityEngine.Object.FindObjectOfType<ABTesting>();
			// Types the code b-7 into the panel's input field, found by its path.
			run.Cmd("set " + GameRun.PathOf(panel.GetComponentInChildren<UnityEngine.UI.InputField>()) + " b-7");
			Assert.StartsWith("called", run.Cmd("call " + GameRun.PathOf(panel.btn) + " ABTesting.Submit"));
			run.UntilMainMenu();
			Assert.Equal("b-7", PlayerPrefs.GetString("ABGAMECODE"));
			// The code is stored at once, but this boot fetched no bucket's game info. Only the
			// next start fetches it.
			Assert.Empty(run.Boot.Server.GameInfoBuckets);
			run.Restart();
			run.UntilMainMenu();
			Assert.Equal(new[] { "b-7" }, run.Boot.Server.GameInfoBuckets);
		}
	}

	[Fact]
	public void The_intro_video_reports_its_completion_and_its_skip()
	{
		List<string> logged = Logged();
		List<string> raised = new List<string>();
		using (GameRun run = GameRun.ToMainMenu())
		{
			// Subscribed before the plays, so every finish is recorded.
			NativeHandler.OnVideoFinished += v => raised.Add(v);
			// The game's plays of its videos, and the native player's message that one was closed (skipped): no touch of the UI.
			NativeHandler native = new NativeHandler();
			// Each play raises OnVideoFinished with its id. The close message for ATMOOIntro
			// raises it again, giving three events in all.
			native.PlayVideo("Native", "ATMOOIntro", "intro.mp4", true);
			native.PlayVideo("Native", "BrandVideo", "brand.mp4");
			GameObject.Find("Native").SendMessage("onVideoClose", "ATMOOIntro");
			Assert.Equal(new[] { "ATMOOIntro", "BrandVideo", "ATMOOIntro" }, raised);
			Assert.Equal(new[] { "IntroVideo_Complete", "BrandVideo_Complete", "IntroVideo_Skip" },
				logged.Where(l => l.Contains("Video_")).Select(l => l.Split(' ')[1]));
			Assert.Contains("intro.mp4", Handheld.PlayedMovies);
		}
	}

	[Fact]
	public void The_splash_logs_the_builds_version()
	{
		List<string> logged = Logged();
		using (GameRun run = new GameRun())
		{
			run.Wait(0.1f);
			// The version must appear as a whole logged line of its own, which is what Contains on
			// the list tests.
			Assert.Contains("1.3.3", logged);
		}
	}
}
