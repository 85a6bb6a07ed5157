/*
 * Drives the running game through its home screen the way a player does, with the player's
 * commands and button presses, then checks the saved game and the screens that result. Returning
 * builds most runs: it boots to the main menu, writes a finished tutorial and a test's own
 * progress into SessionDb, saves, and restarts so the game loads that data as a returning
 * player's. OpenStory, Expand, OpenHero, OpenSquad and Tap chain the navigation the tests need,
 * and each waits for its screen before returning. Every test disposes its GameRun through using,
 * and each run works in a fresh temporary data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class HomeTests
{
	/// <summary>A player back after the tutorial: the first start leaves the saved game as the tutorial does (leader
	/// and tutorial hero picked, the mage won, every tutorial done), then the game starts again on that data. The setup
	/// puts in the saved game what a longer play reaches (stars, heroes, levels, coins, items).</summary>
	public static GameRun Returning(Action<SessionDb> setup = null)
	{
		// Booting to the main menu first lets the first start create the saved game in
		// SessionDb.DB, which the writes below then change.
		GameRun run = GameRun.ToMainMenu();
		TutorialSession t = SessionDb.DB.GetTutorialSession();
		// Group 5, the completed flag and the lesson flags below leave the tutorial session as a
		// finished tutorial leaves it.
		t.groupCompleted = 5;
		t.IsTutorialCompleted = true;
		t.isDiceTutorialCompleted = t.isCharacterGalleryTutorialCompleted = t.isCharacterUpgradeTutorialCompleted = t.isCharacterRankUpTutorialCompleted = true;
		t.isPvpTutorialCompleted = t.isHardModeTutorialCompleted = t.isArtifactTutorialCompleted = t.isTricksTutorialCompleted = true;
		t.characterUpgradeTutorialCount = t.characterTutorialCount = 2;
		// The leader goes in through the first-pick path, and the profile picture set below
		// follows the same id_1 form that the first-run pick test expects for the Pyro.
		Utility.UnlockCustomCharacterFirstOneTime("o1276");
		Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2101"));
		Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o545"));
		SessionDb.DB.profilePic = "o1276_1";
		SessionDb.DB.CharacterSelectionTutorialCompleted = true;
		// The setup runs after the defaults, so it can override them (lives, coins, levels,
		// tokens), and before Save, so its changes reach disk.
		setup?.Invoke(SessionDb.DB);
		// Save must come before Restart: Restart drops the world and starts again on the same data
		// folder, so the new run sees only what was saved.
		SessionDb.DB.Save();
		run.Restart();
		// Allows 30 game seconds for the restarted game to load the main menu with its door open;
		// a slower start fails the test.
		run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30f);
		return run;
	}

	/// <summary>
	/// Waits up to Until's default 20 game seconds for any object of T, then looks it up again
	/// because the condition keeps nothing; when several exist, FindObjectOfType returns one of
	/// them.
	/// </summary>
	static T Find<T>(GameRun run) where T : Object
	{
		run.Until(() => Object.FindObjectOfType<T>() != null);
		return Object.FindObjectOfType<T>();
	}

	/// <summary>
	/// Returns the message text of the alert on screen, or null when none shows, so tests can
	/// compare it with a localized string.
	/// </summary>
	static string AlertText()
	{
		GameObject alert = GameManager.Instance.alertController.CurrentAlert;
		return alert == null ? null : alert.GetComponent<AlertView>().m_TextMessage.text;
	}

	/// <summary>
	/// Looked up on every read, because a restart or a scene change replaces the home screen
	/// object.
	/// </summary>
	static MainScreenScroll Home { get { return Object.FindObjectOfType<MainScreenScroll>(); } }
	static int Lives { get { return SessionDb.DB.currency.Get(CurrencyType.Lives); } }

	/// <summary>Opens the story map from the home screen; returns the episode cards once they show.</summary>
	internal static EpisodeItem[] OpenStory(GameRun run)
	{
		// Waits until exactly two episode cards exist, then gives the map two seconds to settle
		// before the cards are returned.
		run.Press(Home, "MainScreenScroll.OnClickStory");
		run.Until(() => Object.FindObjectsOfType<EpisodeItem>().Length == 2);
		run.Wait(2f);
		return Object.FindObjectsOfType<EpisodeItem>();
	}

	/// <summary>Taps an episode card; returns its battle nodes.</summary>
	internal static NewLevelItem[] Expand(GameRun run, EpisodeItem episode)
	{
		// Taps the card only while its Toggle is off, so a card that is already open stays as it
		// is; a locked episode gives no nodes.
		if (!episode.episodeMain.GetComponent<Toggle>().isOn) Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(episode.episodeMain)));
		run.Wait(0.5f);
		// Tests index the result by position, so index 0 is the first node under the level panel.
		return episode.levelPanelTrans.GetComponentsInChildren<NewLevelItem>();
	}

	/// <summary>Opens the heroes page and taps the hero's card; returns the hero info screen.</summary>
	static CharacterInformationNew OpenHero(GameRun run, string name)
	{
		run.Press(Home, "MainScreenScroll.OnClickCharacters");
		Find<CharacterGallery>(run);
		run.Wait(0.5f);
		// Picks the gallery card by its displayed name, so the name must match the hero's shown
		// text exactly.
		run.Press(Object.FindObjectsOfType<CharacterItem>().First(c => c.CharacterName.text == name), "CharacterItem.OnClick");
		CharacterInformationNew info = Find<CharacterInformationNew>(run);
		run.Wait(0.5f);
		return info;
	}

	internal static CharacterSelectionNewV2 OpenSquad(GameRun run, NewLevelItem node)
	{
		// Waits for the squad screen, then half a second, so its cells have been built before a
		// test reads them.
		run.Press(node.ClickButton, "NewLevelItem.OnClick");
		CharacterSelectionNewV2 squad = Find<CharacterSelectionNewV2>(run);
		run.Wait(0.5f);
		return squad;
	}

	internal static void Tap(GameRun run, CharacterSelectionNewV2 squad, string hero)
	{
		// Finds the hero's cell among the available ones by its character code; First throws when
		// the hero is not listed there.
		run.Press(squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().First(c => c.CharacterCode == hero), "CSCharacterCell.OnCharacterCellClick");
		// One frame after the press lets the squad screen update its slots before the next tap or
		// assertion reads them.
		FrameLoop.Step();
	}

	/// <summary>The store opened by the HUD's button, or by "Buy More" on the alert of a battle the player has no lives
	/// for: the HUD's counters stay throughout, and Back leaves the store.</summary>
	[Theory]
	[InlineData(5)]
	[InlineData(0)]
	public void The_HUD_keeps_its_counters_in_the_store_and_its_back_button_leaves_it(int lives)
	{
		using (GameRun run = Returning(s => s.currency.Set(CurrencyType.Lives, lives)))
		{
			// With no lives, the store is reached the way such a player reaches it: the node's
			// click raises the alert, and its right button opens the store.
			if (lives == 0)
			{
				run.Cmd("call MainScreenScroll.OnClickStory");
				run.Until(() => Object.FindObjectsOfType<EpisodeItem>().Length == 2);
				run.Wait(2f);
				run.Cmd("tap " + GameRun.PathOf(Object.FindObjectsOfType<EpisodeItem>()[0].episodeMain));
				run.Wait(0.5f);
				run.Press(Object.FindObjectsOfType<NewLevelItem>().First().ClickButton, "NewLevelItem.OnClick");
				run.Wait(1f);
				run.Cmd("call AlertView.OnRightButtonClick");
			}
			else run.Cmd("call HudController.OpenStore Coins");
			NavigationController navigation = UIManager.Instance.NavigationControllerInstance;
			// Both paths must end on the same store screen, which is what lets one set of
			// assertions cover both rows.
			run.Until(() => navigation.GetCurrentScreenName() == "Store/StoreScreen");
			run.Wait(0.5f);
			// The lives counter shows the count set up, followed by a slash; what follows the
			// slash is not checked.
			Assert.Contains("HudCanvas/Panel/Hud/TopHUD/LivesText: " + lives + "/", run.Cmd("show"));
			// The exact echo proves the command found the HUD and called BackClick.
			Assert.Equal("called HudController.BackClick\n", run.Cmd("call HudController.BackClick"));
			run.Wait(0.5f);
			Assert.NotEqual("Store/StoreScreen", navigation.GetCurrentScreenName());
			// The coin counter is still there after the store closes; the setup adds no coins.
			Assert.Contains("HudCanvas/Panel/Hud/TopHUD/CoinText: 0", run.Cmd("show"));
		}
	}

	/// <summary>
	/// Each row pairs a command that opens a panel with the command that closes it, and gives the
	/// panel type that must exist in between and be gone afterwards.
	/// </summary>
	[Theory]
	[InlineData("call HudController.OpenPlayerInfo", "call ProfileNameController.closeButtonClick", typeof(ProfileNameController))]
	[InlineData("call HudController.SettingsTap", "tap HudCanvas/Panel/MainMenuSettings(Clone)/continueButton", typeof(PauseScreen))]
	[InlineData("call MainScreenScroll.OnClickArena", "call LockedItemUI.OclickClose", typeof(LockedItemUI))]
	[InlineData("call MainPanelRewards.OnClickSpin False", "call SpinWheel.CloseAction", typeof(SpinWheel))]
	[InlineData("call HudController.DiceButtonClick", "call DicePanel.CloseButtonAction", typeof(DicePanel))]
	public void A_panel_over_the_home_closes_by_its_button(string open, string close, Type panel)
	{
		using (GameRun run = Returning(s =>
		{
			s.GetCharacterById("o615").Level = 3;
			// Gives o545 a treasure built from die o1470's rewards, due 3600 seconds after the
			// server's current time.
			Utility.AddTreasureToCharacter("o545", GameDb.DB.GetDiceById("o1470").diceRewards.ToList(), ServerTimer.Instance.ServerTimeStamp + 3600, 1f, "", 0);
		}))
		{
			run.Cmd(open);
			run.Wait(1f);
			Assert.NotNull(Object.FindObjectOfType(panel));
			run.Cmd(close);
			// Two seconds allow for the panel's closing animation before the destroyed panel is
			// looked up.
			run.Wait(2f);
			Assert.Null(Object.FindObjectOfType(panel));
		}
	}

	[Fact]
	public void The_story_map_locks_the_episodes_after_the_first_unfinished_and_the_battles_after_the_first_not_won()
	{
		// Only the first battle is won, with 3 stars.
		using (GameRun run = Returning(s => Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0)))
		{
			EpisodeItem[] episodes = OpenStory(run);
			// The second episode stays locked while the first is unfinished, so its card expands
			// to no nodes.
			Assert.Empty(Expand(run, episodes[1]));
			// The won battle and the next one can be clicked; the third cannot.
			Assert.Equal(new[] { true, true, false }, Expand(run, episodes[0]).Select(n => n.ClickButton.gameObject.activeSelf));
			// The card counts only the three stars of the single battle won.
			Assert.Equal("3/12", episodes[0].earnedStars.text);
		}
	}

	[Fact]
	public void A_squad_fills_its_slots_and_starts_the_battle_with_its_tricks_for_its_lives()
	{
		using (GameRun run = Returning(s =>
		{
			// Two stars on o2001, hero o565 unlocked and trick o3102 owned give node 1's squad a
			// third hero to seat and a trick to load.
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 0);
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o565"));
			s.AddTrick("o3102", 1, 2);
		}))
		{
			CharacterSelectionNewV2 squad = OpenSquad(run, Expand(run, OpenStory(run)[0])[1]);
			run.Press(squad.tricksPanel.loadedTricks[0].GetComponent<CSTrickCell>(), "CSTrickCell.OnTricksClick");
			Tap(run, squad, "o2101");
			Tap(run, squad, "o545");
			// With two heroes seated, Battle stays disabled; the third enables it, so this battle
			// needs all three slots filled.
			Assert.False(squad.BattleButton.interactable);
			Tap(run, squad, "o565");
			Assert.True(squad.BattleButton.interactable);
			int lives = Lives;
			run.Press(squad.BattleButton, "CharacterSelectionNewV2.BattleButtonClick", "False");
			run.Until(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Scenes.Combat);
			// Starting the battle costs exactly one life.
			Assert.Equal(lives - 1, Lives);
			// The list is saved in slot order, not tap order: o545 was tapped after o2101 but
			// comes first.
			Assert.Equal("o545,o2101,o565", SessionDb.DB.heroList);
			// Node 1 is the battle after the one won, so battle o2002 is the one started.
			Assert.Equal("o2002", RewardsHandler.Instance.battleCode);
			Assert.Equal(new[] { "o3102" }, Globals.Instance.battleTricks.Select(t => t.id));
		}
	}

	[Theory]
	[InlineData(2, CombatDifficulty.Normal)]
	[InlineData(3, CombatDifficulty.Hard)]
	public void A_battle_won_with_the_stars_hard_mode_asks_for_is_replayed_hard(int stars, CombatDifficulty difficulty)
	{
		// Two stars keep the replay Normal; three stars show the hard-mode marker, and the squad
		// screen then sets Hard.
		using (GameRun run = Returning(s => Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", stars, 0)))
		{
			NewLevelItem node = Expand(run, OpenStory(run)[0])[0];
			// The marker checked is the object two levels above the first hard-mode star.
			Assert.Equal(difficulty == CombatDifficulty.Hard, node.HardModeStars[0].transform.parent.parent.gameObject.activeSelf);
			OpenSquad(run, node);
			Assert.Equal(difficulty, GameManager.Instance.combatDifficulty);
		}
	}

	[Theory]
	[InlineData(3, 3, true)]
	[InlineData(3, 2, false)]
	[InlineData(2, 3, false)]
	public void Auto_win_takes_a_three_star_battle_once_the_first_three_are_won(int battlesWon, int stars, bool autoWin)
	{
		using (GameRun run = Returning(s =>
		{
			// Wins the first battlesWon battles with 3 stars; the call after it then rewrites
			// o2001's stars with the row's count. Row (3, 2, false), for example, has all three
			// battles won but the first at 2 stars.
			foreach (string battle in new[] { "o2001", "o2002", "o2003" }.Take(battlesWon)) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", stars, 0);
		}))
		{
			NewLevelItem node = Expand(run, OpenStory(run)[0])[0];
			int lives = Lives;
			// The auto-win toggle shows only where auto-win may be taken.
			Assert.Equal(autoWin, run.Cmd("call " + GameRun.PathOf(node.autoWinTickMark.transform.parent) + " NewLevelItem.ToggleAutoWin").StartsWith("called"));
			run.Press(node.ClickButton, "NewLevelItem.OnClick");
			run.Wait(2f);
			// With auto-win, the node's click goes straight to the victory screen and spends one
			// life; without it, the squad screen opens and no life is spent yet.
			Assert.Equal(autoWin, GameManager.Instance.isAutoWin);
			Assert.Equal(autoWin, GameObject.Find("Canvas").transform.Find("BattleVictory") != null);
			Assert.Equal(autoWin ? lives - 1 : lives, Lives);
			Assert.Equal(!autoWin, Object.FindObjectOfType<CharacterSelectionNewV2>() != null);
		}
	}

	[Fact]
	public void Auto_win_of_a_battle_of_a_finished_episode_does_not_count_the_episode_again()
	{
		// A player who won the first episode's battles with three stars, its achievement counted, as a long play reaches it.
		using (GameRun run = Returning(s =>
		{
			// Every battle of o962 is won with 3 stars, and achievement o3502 already counts one
			// item, so a second count would read 2.
			foreach (CombatStat battle in GameDb.DB.GetEpisodeById("o962").battles) Utility.AddUpdateCompletedStoryModeBattle("o962", battle.id, 3, 0);
			s.GetAchievementById("o3502").itemCount = s.GetAchievementById("o3502").starCollected = 1;
		}))
		{
			// The battle's squad screen visited and left by back, which tells the game the battle the auto-win then takes.
			OpenSquad(run, Expand(run, OpenStory(run)[0])[0]);
			// Leaves the squad screen by the HUD's Back button and waits for the map to return.
			run.Press(UIManager.Instance.HudControllerInstance.BackButton.transform, "HudController.BackClick");
			run.Wait(2f);
			// The map's cards are looked up again after Back, because the ones OpenStory returned
			// may have been replaced.
			NewLevelItem node = Expand(run, Object.FindObjectsOfType<EpisodeItem>()[0])[0];
			run.Press(node.autoWinTickMark.transform.parent, "NewLevelItem.ToggleAutoWin");
			run.Press(node.ClickButton, "NewLevelItem.OnClick");
			// Waits for the battle-over screen before the auto-win flag and the achievement are
			// read.
			Find<BattleOver>(run);
			run.Wait(2f);
			Assert.True(GameManager.Instance.isAutoWin);
			// The achievement still counts one, so replaying a battle of a finished episode does
			// not count the episode again.
			Assert.Equal(1, SessionDb.DB.GetAchievementById("o3502").itemCount);
		}
	}

	[Fact]
	public void A_battle_without_the_lives_it_costs_asks_for_more_and_opens_no_squad()
	{
		using (GameRun run = Returning(s => s.currency.Set(CurrencyType.Lives, 0)))
		{
			run.Press(Expand(run, OpenStory(run)[0])[0].ClickButton, "NewLevelItem.OnClick");
			run.Wait(1f);
			// The alert must show the localized more-energy message, and no squad screen may open
			// behind it.
			Assert.Equal(LocalizationManager.Instance.GetText("moreEnergy"), AlertText());
			Assert.Null(Object.FindObjectOfType<CharacterSelectionNewV2>());
		}
	}

	/// <summary>
	/// In node 1's battle, o545 and o2101 take the first two slots, and the empty third keeps
	/// Battle disabled. In node 2's battle, no tapped hero fits the first slot, so it stays null
	/// and is not required, and Battle enables.
	/// </summary>
	[Theory]
	[InlineData(1, false, "o545", "o2101", null)]
	[InlineData(2, true, null, "o2101", "o545")]
	public void Heroes_take_the_slot_of_their_type_first_and_slots_no_hero_can_take_are_not_required(int node, bool battle, params string[] slots)
	{
		// Winning the first two battles makes nodes 1 and 2 playable.
		using (GameRun run = Returning(s => { Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0); Utility.AddUpdateCompletedStoryModeBattle("o962", "o2002", 3, 0); }))
		{
			CharacterSelectionNewV2 squad = OpenSquad(run, Expand(run, OpenStory(run)[0])[node]);
			Tap(run, squad, "o2101");
			Tap(run, squad, "o545");
			// Slots are compared in order, with null for an empty slot.
			Assert.Equal(slots, squad.selectedHeroesCodes);
			Assert.Equal(battle, squad.BattleButton.interactable);
		}
	}

	[Fact]
	public void The_last_squad_comes_back_in_its_slots()
	{
		// The saved list "o2101,o545" is read back into the slots by hero type, so o545 comes
		// first, and that hero leaves the available list.
		using (GameRun run = Returning(s => { Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0); s.heroList = "o2101,o545"; }))
		{
			CharacterSelectionNewV2 squad = OpenSquad(run, Expand(run, OpenStory(run)[0])[1]);
			Assert.Equal(new[] { "o545", "o2101", null }, squad.selectedHeroesCodes);
			Assert.DoesNotContain(squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>(), c => c.CharacterCode == "o545");
		}
	}

	[Fact]
	public void Hero_info_shows_the_heros_stats_abilities_and_synergies()
	{
		using (GameRun run = Returning())
		{
			CharacterInformationNew info = OpenHero(run, "Mage");
			CharacterInfo mage = SessionDb.DB.GetCharacterById("o545");
			// Level 1, rank 1, health 100 and damage 20 are this hero's starting values; the power
			// is compared with what CharacterInfo computes.
			Assert.Equal(new[] { "1", "1", "100", "20", mage.Power.ToString() }, new[] { info.LevelText, info.RankText, info.HealthText, info.DamageText, info.PowerValueText }.Select(t => t.text));
			run.Press(info.abilityTab, "CharacterInformationNew.AbilityTabClick", "False");
			Assert.True(info.AbilityPanel.activeSelf);
			// At rank 1 both of the hero's ability cells show level 1.
			Assert.Equal(new[] { "Level 1", "Level 1" }, info.AbiltyCellCache.transform.parent.GetComponentsInChildren<AbilityCell>().Select(c => c.UnlockLevelText.text));
			run.Press(info.synergyTab, "CharacterInformationNew.SynergyTabClick");
			Assert.True(info.SynergyPanel.activeSelf);
			Assert.Equal(new[] { "Might" }, info.SynergyCellCache.transform.parent.GetComponentsInChildren<SynergyCell>().Select(c => c.synergyNameText.text));
		}
	}

	/// <summary>
	/// 1000 coins and 10 tokens train to level 2 and leave 900, so the level costs 100 coins. 50
	/// coins has the tokens but not the coins, so the level stays 1 and the more-coins alert shows.
	/// 4 tokens is under the 5 the button needs, so it stays disabled and the coins are untouched.
	/// </summary>
	[Theory]
	[InlineData(1000, 10, 2, 900)]
	[InlineData(50, 10, 1, 50)]
	[InlineData(1000, 4, 1, 1000)]
	public void Training_a_hero_a_level_takes_coins_and_tokens(int coins, int tokens, int level, int coinsLeft)
	{
		using (GameRun run = Returning(s =>
		{
			s.GetCharacterById("o615").Level = 3;
			s.currency.Add(CurrencyType.Coins, coins);
			// Adds the tokens under o545's own token id.
			s.AddToken(s.GetCharacterById("o545").GetTokenID(), tokens);
		}))
		{
			CharacterTrainingNew training = OpenHero(run, "Mage").StatsPanel.GetComponent<CharacterTrainingNew>();
			Assert.Equal(tokens >= 5, training.trainButton.interactable);
			// The press happens only when the button is enabled, because Press fails the test when
			// the player ignores it.
			if (training.trainButton.interactable) run.Press(training.trainButton, "CharacterTrainingNew.LevelUpButtonAction");
			run.Wait(0.5f);
			CharacterInfo mage = SessionDb.DB.GetCharacterById("o545");
			Assert.Equal(level, mage.Level);
			Assert.Equal(coinsLeft, SessionDb.DB.currency.Get(CurrencyType.Coins));
			// The more-coins alert must show in the 50-coin row only.
			Assert.Equal(coins == 50, AlertText() == LocalizationManager.Instance.GetText("moreCoins"));
			if (level == 2)
			{
				// Halfway through its clip, the pop-up turns to the level and health reached.
				CharacterLevelUpAnimation popUp = Find<CharacterLevelUpAnimation>(run);
				run.Wait(1f);
				// The expected health comes from HealthForLevel(2), so the check follows the
				// game's numbers rather than a fixed value.
				Assert.Equal(new[] { "2", mage.HealthForLevel(2).ToString() }, new[] { popUp.characterLevelText1.text, popUp.healthText.text });
			}
		}
	}

	[Fact]
	public void A_hero_does_not_train_on_the_tokens_of_another_kind()
	{
		using (GameRun run = Returning(s =>
		{
			s.GetCharacterById("o615").Level = 3;
			s.currency.Add(CurrencyType.Coins, 1000);
			// The tokens go under o1276's token id, not o545's.
			s.AddToken(s.GetCharacterById("o1276").GetTokenID(), 10);
		}))
		{
			CharacterTrainingNew training = OpenHero(run, "Mage").StatsPanel.GetComponent<CharacterTrainingNew>();
			Assert.False(training.trainButton.interactable);
			// The disabled button is still called; the level and the coins must stay unchanged.
			run.Cmd("call " + GameRun.PathOf(training.trainButton) + " CharacterTrainingNew.LevelUpButtonAction");
			run.Wait(0.5f);
			Assert.Equal((1, 1000), (SessionDb.DB.GetCharacterById("o545").Level, SessionDb.DB.currency.Get(CurrencyType.Coins)));
		}
	}

	[Fact]
	public void Quitting_with_the_screen_of_a_hero_just_trained_open_logs_no_error()
	{
		using (GameRun run = Returning(s =>
		{
			s.GetCharacterById("o615").Level = 3;
			s.currency.Add(CurrencyType.Coins, 1000);
			s.AddToken(s.GetCharacterById("o545").GetTokenID(), 10);
		}))
		{
			CharacterTrainingNew training = OpenHero(run, "Mage").StatsPanel.GetComponent<CharacterTrainingNew>();
			run.Cmd("call " + GameRun.PathOf(training.trainButton) + " CharacterTrainingNew.LevelUpButtonAction");
			run.Wait(0.5f);
			// Collects only exceptions logged while the game quits and restarts; the handler is
			// removed in finally, so a failing restart does not leave it attached.
			List<string> errors = new List<string>();
			Application.LogCallback log = (text, trace, type) => { if (type == LogType.Exception) errors.Add(text); };
			Application.logMessageReceived += log;
			try { run.Restart(); }
			finally { Application.logMessageReceived -= log; }
			Assert.Empty(errors);
		}
	}

	[Fact]
	public void Ranking_a_hero_up_takes_its_ranks_coins_and_levels_up_the_abilities_of_the_new_rank()
	{
		// Rank 2 and 100 coins: the rank-up to 3 leaves 90, so this rank costs 10 coins.
		using (GameRun run = Returning(s => { s.currency.Add(CurrencyType.Coins, 100); s.GetCharacterById("o545").rank = 2; }))
		{
			CharacterInformationNew info = OpenHero(run, "Mage");
			run.Press(info.StatsPanel.GetComponent<CharacterTrainingNew>().upgradeButton, "CharacterTrainingNew.RankUpButtonAction");
			Assert.Equal(3, SessionDb.DB.GetCharacterById("o545").rank);
			Assert.Equal(90, SessionDb.DB.currency.Get(CurrencyType.Coins));
			// The pop-up shows the level the ability rises from, then the level reached.
			AbilityCellAnimation popUp = Find<AbilityCellAnimation>(run);
			// The pop-up first shows the level the ability rises from, and after about a second
			// and a half the level it reaches.
			Assert.Equal("Level 1", popUp.UnlockLevelText.text);
			run.Wait(1.5f);
			Assert.Equal("Level 2", popUp.UnlockLevelText.text);
			run.Until(() => Object.FindObjectOfType<AbilityCellAnimation>() == null, 10f);
			Assert.True(info.AbilityPanel.activeSelf);
			// Once the pop-up is gone, the first ability shows level 2 and the second stays at
			// level 1.
			Assert.Equal(new[] { "Level 2", "Level 1" }, info.AbiltyCellCache.transform.parent.GetComponentsInChildren<AbilityCell>().Select(c => c.UnlockLevelText.text));
		}
	}

	[Fact]
	public void Ranking_a_hero_up_from_the_squad_screen_keeps_the_rank_and_the_coins_spent_after_a_restart()
	{
		// A Mage of rank 2 with the coins of the next rank, the first battle won, as a long play reaches it.
		using (GameRun run = Returning(s => { Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 0); s.currency.Add(CurrencyType.Coins, 100); s.GetCharacterById("o545").rank = 2; }))
		{
			CharacterSelectionNewV2 squad = OpenSquad(run, Expand(run, OpenStory(run)[0])[1]);
			CSCharacterCell mage = squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().First(c => c.CharacterCode == "o545");
			// Holding the squad cell for one second opens the hero's info screen over the squad
			// screen.
			Assert.StartsWith("held", run.Cmd("hold " + GameRun.PathOf(mage) + " 1"));
			CharacterInformationNew info = Find<CharacterInformationNew>(run);
			run.Wait(0.5f);
			run.Press(info.StatsPanel.GetComponent<CharacterTrainingNew>().upgradeButton, "CharacterTrainingNew.RankUpButtonAction");
			// No error may have been logged by ranking up from the squad screen.
			Assert.Empty(FrameLoop.Errors);
			Assert.Equal((3, 90), (SessionDb.DB.GetCharacterById("o545").rank, SessionDb.DB.currency.Get(CurrencyType.Coins)));
			// Restart keeps the data folder, so the rank and coins read once the menu is back come
			// from what the rank-up saved.
			run.Restart();
			run.UntilMainMenu();
			Assert.Equal((3, 90), (SessionDb.DB.GetCharacterById("o545").rank, SessionDb.DB.currency.Get(CurrencyType.Coins)));
		}
	}

	[Fact]
	public void A_level_1_player_whose_hero_has_the_tokens_to_train_opens_its_card_and_leaves_the_heroes_by_back()
	{
		// Where a new Knight player is at level 1: the tutorial's die and the Knight's free hero die gave 6 Might tokens,
		// the upgrade lesson not yet had.
		using (GameRun run = Returning(s =>
		{
			// Reopens the gallery and upgrade lessons and gives coins and the leader's tokens, so
			// the hero has what it needs to train at player level 1.
			TutorialSession t = s.GetTutorialSession();
			t.isCharacterGalleryTutorialCompleted = t.isCharacterUpgradeTutorialCompleted = false;
			t.characterUpgradeTutorialCount = 0;
			s.currency.Add(CurrencyType.Coins, 110);
			s.AddToken(s.GetCharacterById("o1276").GetTokenID(), 6);
		}))
		{
			CharacterInformationNew info = OpenHero(run, "Knight");
			// Opening the card must not start a lesson that would block the buttons below.
			Assert.False(TutorialController.Instance.IsDynamicTutorialRunning);
			run.Press(info.StatsPanel.GetComponent<CharacterTrainingNew>().upgradeButton, "CharacterTrainingNew.RankUpButtonAction");
			Assert.Equal(2, SessionDb.DB.GetCharacterById("o1276").rank);
			// Both pop-ups must be gone before the screen closes, so the close button is not
			// pressed under an animation.
			run.Until(() => Object.FindObjectOfType<AbilityCellAnimation>() == null && Object.FindObjectOfType<CharacterRankUpAnimation>() == null, 10f);
			run.Press(info.transform.Find("CloseButton"), "CharacterInformationNew.DestroyScreen");
			run.Wait(0.5f);
			run.Press(UIManager.Instance.HudControllerInstance.BackButton.transform, "HudController.BackClick");
			// Back must take the player out of the gallery entirely.
			run.Until(() => Object.FindObjectOfType<CharacterGallery>() == null);
		}
	}

	[Fact]
	public void Tiering_a_hero_up_takes_the_cards_and_coins_of_the_next_tier()
	{
		// 120 cards and 2500 coins tier up to oc71-o1013 and leave 20 cards and 500 coins, so this
		// tier takes 100 cards and 2000 coins.
		using (GameRun run = Returning(s => { s.currency.Add(CurrencyType.Coins, 2500); s.GetCharacterById("o545").collectedCardCount = 120; }))
		{
			run.Press(OpenHero(run, "Mage").StatsPanel.GetComponent<CharacterTrainingNew>().tierUpButton, "CharacterTrainingNew.TierUpButtonAction");
			CharacterInfo mage = SessionDb.DB.GetCharacterById("o545");
			Assert.Equal("oc71-o1013", mage.tier);
			Assert.Equal(20, mage.collectedCardCount);
			Assert.Equal(500, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}

	[Fact]
	public void A_tier_up_short_of_coins_names_the_coins_missing()
	{
		// With 1500 of the 2000 coins, the tier stays oc71-o1012 and the alert names the 500
		// missing.
		using (GameRun run = Returning(s => { s.currency.Add(CurrencyType.Coins, 1500); s.GetCharacterById("o545").collectedCardCount = 120; }))
		{
			CharacterTrainingNew training = OpenHero(run, "Mage").StatsPanel.GetComponent<CharacterTrainingNew>();
			run.Press(training.tierUpButton, "CharacterTrainingNew.TierUpButtonAction");
			Assert.Equal("oc71-o1012", SessionDb.DB.GetCharacterById("o545").tier);
			Assert.Equal(LocalizationManager.Instance.GetText("youNeed") + " 500 Coins", training.levelUpAlert.GetComponent<LevelUpAlertView>().descriptionText.text);
		}
	}

	[Fact]
	public void An_artifact_equipped_leaves_the_inventory_and_comes_back_when_taken_off()
	{
		// Adds two copies of artifact o3201 under key 1, the same key GetArtifact reads below.
		using (GameRun run = Returning(s => s.AddArtifact("o3201", 1, 2)))
		{
			CharacterInformationNew info = OpenHero(run, "Mage");
			CharacterInfoArtifact slot = info.ArtifactTrans.GetChild(0).GetComponent<CharacterInfoArtifact>();
			// Tapping the hero's first artifact slot opens the artifact selection panel.
			Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(slot)));
			ArtifactsSelection panel = Find<ArtifactsSelection>(run);
			ArtifactsItem amulet = panel.availableItem.transform.parent.GetComponentsInChildren<ArtifactsItem>().First();
			run.Press(amulet.artifactButton.transform, "ArtifactsItem.selectArtifact");
			run.Press(panel, "ArtifactsSelection.OkButtonClick");
			CharacterInfo mage = SessionDb.DB.GetCharacterById("o545");
			Assert.Equal("o3201", mage.artifacts[0].id);
			// Equipping takes one copy out of the inventory, leaving 1 of the 2.
			Assert.Equal(1, SessionDb.DB.GetArtifact("o3201", 1).count);
			Assert.Equal("Amulet", slot.searchText.text);
			// Taking it off empties the slot and returns the copy, back to 2.
			run.Press(amulet.closeButton.transform, "ArtifactsItem.closeAction");
			Assert.Null(mage.artifacts[0]);
			Assert.Equal(2, SessionDb.DB.GetArtifact("o3201", 1).count);
		}
	}

	[Fact]
	public void A_level_1_hero_holds_as_many_artifacts_as_its_open_slots_and_shows_the_levels_that_open_the_others()
	{
		using (GameRun run = Returning(s => { s.AddArtifact("o3201", 1, 2); s.AddArtifact("o3202", 1, 2); }))
		{
			run.Cmd("call MainScreenScroll.OnClickCharacters");
			run.Until(() => Object.FindObjectsOfType<CharacterItem>().Any(c => c.CharacterName.text == "Mage"));
			run.Cmd("call " + GameRun.PathOf(Object.FindObjectsOfType<CharacterItem>().First(c => c.CharacterName.text == "Mage")) + " CharacterItem.OnClick");
			CharacterInformationNew info = Find<CharacterInformationNew>(run);
			run.Wait(0.5f);
			CharacterInfoArtifact[] slots = info.ArtifactTrans.GetComponentsInChildren<CharacterInfoArtifact>();
			// A level 1 hero has one open slot; the other three show the levels that open them.
			Assert.Equal(new[] { "Artifact", "Unlocks at level 2", "Unlocks at level 4", "Unlocks at level 5" }, slots.Select(s => s.searchText.text));
			run.Cmd("tap " + GameRun.PathOf(slots[0]));
			ArtifactsSelection panel = Find<ArtifactsSelection>(run);
			// Every listed artifact is selected, yet only one ends up equipped, since only one
			// slot is open.
			foreach (ArtifactsItem item in panel.availableItem.transform.parent.GetComponentsInChildren<ArtifactsItem>())
				run.Cmd("call " + GameRun.PathOf(item.artifactButton.transform) + " ArtifactsItem.selectArtifact");
			Assert.Single(SessionDb.DB.GetCharacterById("o545").artifacts, a => a != null);
			run.Cmd("call ArtifactsSelection.OkButtonClick");
			run.Wait(1f);
			Assert.Null(Object.FindObjectOfType<ArtifactsSelection>());
			Assert.Equal("Amulet", slots[0].searchText.text);
		}
	}

	[Fact]
	public void The_name_wheels_rest_on_the_words_they_turn_to_and_the_profile_saves_them()
	{
		// Starts the three name wheels at indices 1, 2 and 3.
		using (GameRun run = Returning(s => { s.pnID = 1; s.fnId = 2; s.lnId = 3; }))
		{
			run.Cmd("call HudController.OpenPlayerInfo");
			ProfileNameController profile = Find<ProfileNameController>(run);
			SnapScrollrect[] wheels = { profile.firstNameSnap, profile.secondNameSnap, profile.thirdNameSnap };
			// A wheel rests when its content's y offset equals its index times 60; index 2, for
			// example, rests at y 120.
			Func<bool> resting = () => wheels.All(w => ((RectTransform)w.content).anchoredPosition.y == w.currentIndex * 60);
			// More than one child on the first wheel means its entries have been built.
			run.Until(() => profile.firstNameSnap.content.childCount > 1 && resting());
			Assert.Equal(new[] { 1, 2, 3 }, wheels.Select(w => w.currentIndex));
			run.Cmd("call ProfileNameController.RandomButtonAction");
			run.Until(() => profile.saveButton.interactable && resting());
			run.Cmd("call " + GameRun.PathOf(profile.saveButton) + " ProfileNameController.SaveButtonAction");
			// Waits until the server has a name under this player's username and the saved profile
			// name matches it.
			run.Until(() => run.Boot.Server.Names.TryGetValue(SKApiHandler.Instance.Username, out string name) && SessionDb.DB.profileName == name);
			// The wheel indices the wheels rest on are the ones saved in the profile.
			Assert.Equal(wheels.Select(w => w.currentIndex), new[] { SessionDb.DB.pnID, SessionDb.DB.fnId, SessionDb.DB.lnId });
		}
	}

	[Theory]
	[InlineData("player@mail.example", 1)]
	[InlineData("player", 0)]
	public void The_rating_prompt_sends_the_support_mail_with_a_valid_address(string email, int mails)
	{
		// With the first three battles won, the rating prompt is on the home screen once the game
		// starts.
		using (GameRun run = Returning(s => { foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0); }))
		{
			RatingController rating = Find<RatingController>(run);
			// Text goes to the input field's parent object, which the set command fills.
			run.Cmd("set " + GameRun.PathOf(rating._emailText.transform.parent) + " " + email);
			run.Cmd("set " + GameRun.PathOf(rating._commentText.transform.parent) + " Great game");
			Assert.True(rating.sendButton.interactable);
			run.Cmd("call " + GameRun.PathOf(rating.sendButton) + " RatingController.OnClickSend");
			run.Wait(2f);
			// Counts the server's support mails that carry this address and comment: one for a
			// valid address, none otherwise.
			Assert.Equal(mails, run.Boot.Server.SupportMails.Count(m => m["email"] == email && m["description"] == "Great game"));
			Assert.Equal(mails == 1, SessionDb.DB.isRate);
			// Unity's == reports a destroyed object as null, so the prompt closes after a valid
			// send and stays open after an invalid one.
			Assert.Equal(mails == 0, rating != null);
		}
	}

	[Fact]
	public void An_event_that_lasts_a_day_from_the_start_is_listed_for_a_new_player()
	{
		// Copies the shipped game info, sets the first live event to 86400 seconds, and writes it
		// to a temp file that this run's server hands out.
		JsonObject info = JsonNode.Parse(File.ReadAllText(Path.Combine(Resources.Folder, "LocalGameInfo", "GameInfo.json"))).AsObject();
		info["liveEvents"][0]["liveEventDuration"] = "86400";
		string gameInfo = Path.Combine(Path.GetTempPath(), "gameinfo-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(gameInfo, info.ToJsonString());
		using (GameRun run = new GameRun(gameInfoPath: gameInfo))
		{
			run.UntilMainMenu();
			// The events open from the player's level 4.
			SessionDb.DB.GetCharacterById("o615").Level = 4;
			run.Cmd("call MainScreen_LiveEventItem.TestArenaTap");
			run.Wait(3f);
			LiveEventItemNew card = Object.FindObjectsOfType<LiveEventItemNew>().Single(c => c.Title.text == "Trials");
			// A few seconds have passed since the start, so a day-long event reads 23h 59m.
			Assert.StartsWith("Ends in: 23h 59m", card.timerText.text);
		}
	}

	/// <summary>Each day of one run brings new daily quests: the day's spin counts for the new day's quest, and the panel
	/// opened once a day is over shows the new quests and their timer.</summary>
	[Fact]
	public void A_day_later_in_the_same_run_the_quest_panel_shows_the_new_days_quests()
	{
		// A player of the spin wheel's level, which rank-ups after the tutorial reach.
		using (GameRun run = Returning(db => db.GetCharacterById("o615").Level = 4))
		{
			MainPanelRewards rewards = Find<MainPanelRewards>(run);
			// Passes a day of 86400 seconds with the game paused, then resumes and runs one second
			// so the game meets the new day.
			void Day() { run.Cmd("pause"); run.Cmd("wait 86400"); run.Cmd("resume"); run.Wait(1); }
			void Spin()
			{
				// The "False" argument goes to OnClickSpin as the player's call passes it.
				run.Press(rewards.spinButton, "MainPanelRewards.OnClickSpin", "False");
				SpinWheel wheel = Find<SpinWheel>(run);
				run.Wait(1);
				run.Press(wheel.spinButton, "SpinWheel.SpinButtonAction");
				run.Until(() => !wheel.isSpinning);
				run.Press(wheel.closeButton, "SpinWheel.CloseAction");
				run.Wait(1);
			}
			// The quests' counts and claim texts, as the panel opened shows them with its timer.
			string[] Quests()
			{
				run.Press(rewards.dailyQuestButton, "MainPanelRewards.OnClickDailyQuest", "False");
				QuestView view = Find<QuestView>(run);
				run.Wait(1);
				// A minus sign in the timer would mean a countdown already past its end.
				Assert.DoesNotContain("-", view.timerText.text);
				// Quest rows with an empty title are skipped; each entry is its count followed by
				// its claim text.
				string[] quests = view.GetComponentsInChildren<QuestItem>().Where(i => i.titleText.text != "").Select(i => i.countText.text + " " + i.claimButtonText.text).ToArray();
				run.Press(view.transform.Find("BackButton"), "QuestView.BackButtonAction");
				run.Wait(1);
				return quests;
			}
			Spin();
			Day();
			Spin();
			// After a spin, a day and a second spin, only one quest has started, and it reads "1/1
			// Claim": the first spin counted toward the previous day.
			Assert.Equal(new[] { "1/1 Claim" }, Quests().Where(q => !q.StartsWith("0/")));
			Day();
			// One more day later, every quest starts again at zero.
			Assert.All(Quests(), q => Assert.StartsWith("0/", q));
		}
	}

	[Fact]
	public void With_the_days_free_spin_spent_the_home_spin_button_counts_down_to_the_next()
	{
		// A player of the spin wheel's level, which rank-ups after the tutorial reach.
		using (GameRun run = Returning(db => db.GetCharacterById("o615").Level = 4))
		{
			run.Press(Find<MainPanelRewards>(run).spinButton, "MainPanelRewards.OnClickSpin", "False");
			SpinWheel wheel = Find<SpinWheel>(run);
			run.Wait(1);
			run.Press(wheel.spinButton, "SpinWheel.SpinButtonAction");
			run.Until(() => !wheel.isSpinning);
			run.Press(wheel.closeButton, "SpinWheel.CloseAction");
			run.Wait(2);
			MainScreen_SpinWheel spin = Home.spinWheelItems;
			Assert.True(spin.gameObject.activeInHierarchy);
			Assert.True(spin.timerText.gameObject.activeInHierarchy);
			// The home timer must match the formatted remaining time of the daily spin.
			Assert.Equal(TimeCalculation.ConvertSecToString(SessionDb.DB.GetDailySpinInfo().spinRemainingTime), spin.timerText.text);
			// At least one nonzero digit means the countdown has time left.
			Assert.Matches("[1-9]", spin.timerText.text);
		}
	}

	[Theory]
	[InlineData(0, "Store/StoreScreen")]
	[InlineData(3, "CharacterGallery/CharacterGalleryNewPanel")]
	[InlineData(4, "Inventory/InventoryNew")]
	public void The_bottom_bar_pages_open_their_screens_over_the_home(int page, string screen)
	{
		using (GameRun run = Returning())
		{
			// The page index goes to SelectView as a string argument.
			run.Press(Home.bottomHUD, "BottomHUD.SelectView", page.ToString());
			run.Until(() => UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName() == screen);
			// The main menu's tagged object is gone while the page's screen is open.
			Assert.Null(GameObject.FindGameObjectWithTag("MainMenu"));
		}
	}

	[Theory]
	[InlineData(-250, 3)]
	[InlineData(250, 1)]
	[InlineData(-150, 2)]
	public void A_swipe_past_200_points_turns_one_page(float drag, int page)
	{
		using (GameRun run = Returning())
		{
			MainScreenScroll home = Home;
			// The pager's drag events (StartDrag, EndDrag) are wired in the editor; the ScrollRect stand-in moves no content,
			// so the finger's move is the panel set where the drag takes it.
			run.Press(home, "MainScreenScroll.StartDrag");
			// Pages sit at -2360 times their index, so the home at page 2 is at -4720. A drag of
			// -250 passes the 200-point threshold to page 3, +250 goes to page 1, and -150 falls
			// short and snaps back to page 2.
			home.panel.anchoredPosition = new Vector2(-4720 + drag, 0);
			// One frame lets the pager see the moved panel before the drag ends.
			FrameLoop.Step();
			run.Press(home, "MainScreenScroll.EndDrag");
			run.Wait(3f);
			Assert.Equal(-2360 * page, home.panel.anchoredPosition.x);
		}
	}

	[Fact]
	public void The_arena_stays_locked_below_its_player_level()
	{
		using (GameRun run = Returning())
		{
			run.Press(Home, "MainScreenScroll.OnClickArena");
			LockedItemUI locked = Find<LockedItemUI>(run);
			// The lock notice ends with the level needed, 5.
			Assert.EndsWith(" 5", locked.description.text);
			// No screen opens on the navigation stack behind the notice.
			Assert.Equal(string.Empty, UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName());
		}
	}

	[Fact]
	public void The_first_run_pick_makes_the_tapped_hero_the_leader()
	{
		// A fresh run with no saved game starts in the tutorial's hero pick.
		using (GameRun run = GameRun.ToMainMenu())
		{
			HeroSelectionController pick = Find<HeroSelectionController>(run);
			// Advances the tutorial dialogue until step 3, where the hero cards can be picked.
			while (TutorialController.Instance.GetTutorialCurrentStep() < 3)
			{
				run.Press(Find<TutorialDialogueView>(run), "TutorialDialogueView.ButtonAction");
				run.Wait(1.2f);
			}
			HeroSelectionUINew pyro = pick.content.GetComponentsInChildren<HeroSelectionUINew>().First(h => h.heroName.text == "Pyro");
			run.Press(pyro, "HeroSelectionUINew.OnClickCharacter");
			run.Press(pick, "HeroSelectionController.OnClickOk");
			// The Pyro becomes the unlocked leader, the Knight is not unlocked, and the profile
			// picture follows the Pyro.
			Assert.NotNull(SessionDb.DB.GetCharacterById("o1277"));
			Assert.Null(SessionDb.DB.GetCharacterById("o1276"));
			Assert.Equal("o1277_1", SessionDb.DB.profilePic);
		}
	}

	[Theory]
	[InlineData("MightCharactersTab", "Brute,Knight,Rock")]
	[InlineData("UnLockedCharactersTab", "Brute,Knight,Mage")]
	[InlineData("LockedCharactersTab", "Blaze,Ember,Gizmo,Pyro,Rock,Sage,Shade,Shifter,Tinker,Wraith")]
	public void Gallery_tabs_show_their_heroes(string tab, string heroes)
	{
		using (GameRun run = Returning())
		{
			run.Press(Home, "MainScreenScroll.OnClickCharacters");
			CharacterGallery gallery = Find<CharacterGallery>(run);
			run.Wait(0.5f);
			run.Press(gallery, "CharacterGallery." + tab);
			// Names are sorted before they are joined, so each row lists its heroes alphabetically
			// rather than in gallery order.
			Assert.Equal(heroes, string.Join(",", gallery.coverFlow.GetComponentsInChildren<CharacterItem>().Select(c => c.CharacterName.text).OrderBy(n => n)));
		}
	}
}
