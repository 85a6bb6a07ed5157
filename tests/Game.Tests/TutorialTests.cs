/*
 * Plays the tutorial paths end to end through a GameRun by sending taps, drags and handler calls,
 * and checks the tutorial state that TutorialController and SessionDb keep after each stage. The
 * static helpers find live scene objects fresh on every call, so none of them holds a reference
 * across a scene change. Tests chain them in a fixed order: open the story map, start a battle,
 * fight, then leave the results. Tests that begin mid-tutorial first write session state, either
 * through HomeTests.Returning or by saving SessionDb and restarting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Team = WizardController.Team;

/// <summary>
/// The tutorial a new player is led through (its groups and steps, the in-battle lessons, the dice), the dynamic
/// tutorials and the story dialogues, each driven by the taps the player makes.
/// </summary>
public class TutorialTests
{
	static TutorialController Tc { get { return TutorialController.Instance; } }
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }
	/// <summary>
	/// Hint popups are also found by this query, so they are filtered out and only the main
	/// tutorial box is tapped. The result is null while no box is on screen.
	/// </summary>
	static TutorialDialogueView Box { get { return Object.FindObjectsOfType<TutorialDialogueView>().FirstOrDefault(v => !(v is HintPopUp)); } }
	/// <summary>
	/// Looked up on every access, so it is null outside the battle scene and never points at an
	/// arena from an earlier battle.
	/// </summary>
	static ArenaManager Arena { get { return Find<ArenaManager>(); } }

	/// <summary>
	/// Gives the scene path string that the tap, drag and call commands of run.Cmd take.
	/// </summary>
	static string P(Component c) { return GameRun.PathOf(c); }

	/// <summary>Taps the tutorial box on screen and lets its closing animation end.</summary>
	static void TapBox(GameRun run)
	{
		// Waiting first guarantees that Box is not null when it is passed to Press.
		run.Until(() => Box != null);
		run.Press(Box, "TutorialDialogueView.ButtonAction");
		// Without this wait, the next Box lookup could still find the box that is closing and
		// press it a second time.
		run.Wait(1.2f);
	}

	/// <summary>The two boxes of the leader pick, then the leader's card and OK.</summary>
	static void PickLeader(GameRun run, int leader = 0)
	{
		// Two boxes must be tapped before the hero pick screen can be used.
		TapBox(run);
		TapBox(run);
		HeroSelectionController pick = Find<HeroSelectionController>();
		// The leader argument is a child index in the pick list, so 0 is the first card shown.
		run.Press(pick.content.transform.GetChild(leader), "HeroSelectionUINew.OnClickCharacter");
		run.Press(pick, "HeroSelectionController.OnClickOk");
	}

	/// <summary>Taps story on the home screen and an episode's card (the current one opens by itself); returns its
	/// battle nodes.</summary>
	internal static NewLevelItem[] OpenStoryMap(GameRun run, int episodeIndex = 0)
	{
		run.Press(Find<MainScreenScroll>(), "MainScreenScroll.OnClickStory");
		// Waits until there are enough episode cards for the requested index.
		run.Until(() => Object.FindObjectsOfType<EpisodeItem>().Length > episodeIndex);
		run.Wait(2f);
		// Sorting by sibling index makes episodeIndex follow the on-screen order rather than the
		// order FindObjectsOfType happens to return.
		EpisodeItem episode = Object.FindObjectsOfType<EpisodeItem>().OrderBy(e => e.transform.GetSiblingIndex()).ElementAt(episodeIndex);
		// The current episode's toggle is already on, so it is tapped only when it is off.
		if (!episode.episodeMain.GetComponent<UnityEngine.UI.Toggle>().isOn) run.Cmd("tap " + P(episode.episodeMain.transform));
		run.Wait(1f);
		// Nodes come back in hierarchy order, and the tests pick battles by index, such as [1] for
		// the second battle.
		return episode.levelPanelTrans.GetComponentsInChildren<NewLevelItem>();
	}

	/// <summary>Taps the battle node and the listed heroes on the squad screen, then Battle.</summary>
	internal static void StartBattle(GameRun run, NewLevelItem node)
	{
		run.Press(node, "NewLevelItem.OnClick");
		CharacterSelectionNewV2 squad = null;
		// The assignment inside the lambda keeps the squad screen that ended the wait.
		run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
		run.Wait(1f);
		// Every cell offered is pressed, so the squad is filled with all available heroes. The
		// cells are copied into an array before the presses begin.
		foreach (CSCharacterCell cell in squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().ToArray())
		{
			run.Press(cell, "CSCharacterCell.OnCharacterCellClick");
			run.Wait(1f);
		}
		run.Press(squad.BattleButton, "CharacterSelectionNewV2.BattleButtonClick", "False");
	}

	/// <summary>The player's fight: the story dialogues skipped, every enemy attack blocked by a tap on its prompt (or
	/// the block button), and on the hero's turn a double tap on the weakest enemy in base, until the battle ends (or the
	/// condition given holds). Returns the winning team.</summary>
	internal static Team Fight(GameRun run, System.Func<bool> until = null)
	{
		// When no condition is given, the fight runs until the game is over.
		until = until ?? (() => false);
		// A battle can open with a dialogue before it starts, so either state ends the wait.
		run.Until(() => Arena != null && (Arena.isBattleStarted || Find<DialogueView>() != null), 30f);
		ArenaManager arena = Arena;
		while (!arena.isGameOver)
		{
			TapToBlock prompt = null;
			// Waits for anything that calls for action. A block prompt found here is kept in
			// prompt. A left-side hero counts only when it is alive, has its attack ready and is
			// not already attacking.
			run.Until(() => arena.isGameOver || until() || Find<DialogueView>() != null || (prompt = Find<TapToBlock>()) != null || arena.tapToBlockButton.interactable
				|| WizardController.FindAll(Team.Left).Any(w => !w.IsDead && w.AttackReady && !w.attacking), 60f);
			// The caller's condition is checked before any tap, so the fight stops without acting.
			if (until()) break;
			// Stepping one frame lets the skipped dialogue go away before the next check.
			if (Find<DialogueView>() != null) { run.Press(Find<DialogueView>(), "DialogueView.SkipButtonClick"); FrameLoop.Step(); continue; }
			// Blocking always comes before attacking, so no enemy attack is left unanswered.
			if (prompt != null) { run.Cmd("tap " + P(prompt)); continue; }
			if (arena.tapToBlockButton.interactable) { run.Press(arena.tapToBlockButton, "ArenaManager.TapToBlock"); continue; }
			// Picks the living enemy in base with the lowest health. With healths 30 and 12, the
			// one at 12 is tapped. If no enemy is in base, a single frame passes and the loop
			// checks again.
			WizardController enemy = WizardController.FindAll(Team.Right).Where(w => !w.IsDead && w.InBase).OrderBy(w => w.health).FirstOrDefault();
			if (enemy != null && !arena.isGameOver) { run.Cmd("tap " + P(enemy)); run.Cmd("tap " + P(enemy)); }
			else FrameLoop.Step();
		}
		// When the loop ended through the condition, the game may not be over, and the value is
		// whatever the arena holds at that moment.
		return arena.winningTeam;
	}

	/// <summary>The results after the battle, each looked at before it is tapped: the dialogues, the result screen and the
	/// chest, back to the main menu.</summary>
	internal static void LeaveResults(GameRun run)
	{
		while (SceneManager.GetActiveScene().buildIndex != (int)Scenes.MainMenu)
		{
			BattleOver result = null;
			// Because && binds tighter than ||, the result screen ends the wait only once its
			// button can be pressed.
			run.Until(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu || Find<DialogueView>() != null || Find<BattleRewardDice>() != null
				|| (result = Find<BattleOver>()) != null && result.GetComponent<UnityEngine.UI.Button>().interactable, 30f);
			// One frame passes so that each item is seen on screen before it is tapped.
			FrameLoop.Step();
			if (Find<DialogueView>() != null) run.Press(Find<DialogueView>(), "DialogueView.SkipButtonClick");
			else if (Find<BattleRewardDice>() != null) run.Press(Find<BattleRewardDice>(), "BattleRewardDice.TapAction");
			else if (result == null || !result.GetComponent<UnityEngine.UI.Button>().interactable) continue;
			else run.Press(result, result.type == BattleOver.BattleOverType.BattleVictory ? "BattleOver.OnClickBattleVictory" : "BattleOver.OnClickBattleDefeat");
			run.Wait(0.5f);
		}
	}

	/// <summary>The heroes from the home screen and the hero's card tapped: its info screen.</summary>
	internal static CharacterInformationNew OpenHero(GameRun run, string name)
	{
		run.Press(Find<MainScreenScroll>(), "MainScreenScroll.OnClickCharacters");
		// Heroes are matched by their displayed name text.
		run.Until(() => Object.FindObjectsOfType<CharacterItem>().Any(c => c.CharacterName.text == name));
		run.Press(Object.FindObjectsOfType<CharacterItem>().First(c => c.CharacterName.text == name), "CharacterItem.OnClick");
		CharacterInformationNew info = null;
		run.Until(() => (info = Find<CharacterInformationNew>()) != null);
		run.Wait(1f);
		return info;
	}

	/// <summary>
	/// Runs once for each leader card, with the id that picking that card should add to the roster.
	/// </summary>
	[Theory]
	[InlineData(0, "o1276")]
	[InlineData(1, "o1277")]
	public void A_new_player_picks_a_leader_wins_the_first_battle_with_its_lessons_rolls_the_dice_and_wins_the_second_battle_to_the_end_of_the_tutorial(int card, string leader)
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			// A fresh run begins the tutorial at group 2.
			Assert.Equal(2, Tc.GetTutorialCurrentGroup());
			run.Until(() => Box != null);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialLeaderWelcome"), Box.descriptionText.text);
			PickLeader(run, card);
			run.Wait(0.5f);
			// Picking the leader completes group 2.
			Assert.Equal(2, SessionDb.DB.GetTutorialSession().groupCompleted);
			Assert.NotNull(SessionDb.DB.GetCharacterById(leader));

			NewLevelItem[] battles = OpenStoryMap(run);
			run.Until(() => Box != null);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialFirstEpisodeMap"), Box.descriptionText.text);
			Assert.Equal(3, Tc.GetTutorialCurrentStep());
			StartBattle(run, battles[0]);
			// The step moves from 3 on the map to 7 once the first battle opens.
			Assert.Equal(7, Tc.GetTutorialCurrentStep());
			Assert.Equal(Team.Left, Fight(run));
			// Winning the first battle marks both of its in-battle lessons as done.
			Assert.True(SessionDb.DB.isBasicAbilityAttackTutorialDone && SessionDb.DB.isSpecialDamageAttackTutorialDone);
			LeaveResults(run);
			// Leaving the results completes group 3 and the battle reward lesson.
			Assert.Equal(3, Tc.sessionInfo.groupCompleted);
			Assert.True(Tc.sessionInfo.isBattleRewardTutorialCompleted);

			DiceItem die = null;
			// Waits until the die can be claimed, which is when the dice lesson runs.
			run.Until(() => (die = Find<DiceItem>()) != null && die.diceState == DiceState.Claim_State);
			Assert.Equal("DiceReward", Tc.DynamicTutorialName);
			run.Press(die, "DiceItem.RollTapAction");
			run.Wait(1f);
			DiceRewardsPanel dice = Find<DiceRewardsPanel>();
			// Drags the panel's drag component onto the object tagged DiceDrop.
			run.Cmd("drag " + P(dice.dragComponent) + " " + P(GameObject.FindGameObjectWithTag("DiceDrop").transform));
			// At most four taps, two seconds apart, stopping as soon as the dice lesson is marked
			// complete.
			for (int i = 0; i < 4 && !Tc.sessionInfo.isDiceTutorialCompleted; i++) { run.Wait(2f); run.Cmd("call " + P(dice.tapAnyWhereButton) + " DiceRewardsPanel.OnTapAction"); }
			Assert.True(Tc.sessionInfo.isDiceTutorialCompleted);
			Assert.False(Tc.IsDynamicTutorialRunning);
			Assert.Equal(4, Tc.GetTutorialCurrentGroup());

			run.Press(dice, "DiceRewardsPanel.CloseButtonAction");
			run.Until(() => Find<DiceRewardsPanel>() == null);
			run.Until(() => Find<MainScreenScroll>() != null);
			run.Wait(1f);
			StartBattle(run, OpenStoryMap(run)[1]);
			// The hero the tutorial adds is the last one in the roster.
			string tutorialHero = SessionDb.DB.GetAllCharacters().Last().id;
			Assert.Equal(new[] { "o615", leader, tutorialHero }, SessionDb.DB.GetAllCharacters().Select(c => c.id));
			Assert.Contains(tutorialHero, new[] { "o2101", "o565" });
			// OrderBy puts false first, so the leader sorts ahead of the tutorial hero. This
			// checks that heroList holds exactly these two ids, in any order.
			Assert.Equal(new[] { leader, tutorialHero }, SessionDb.DB.heroList.Split(',').OrderBy(c => c == tutorialHero));
			Assert.Equal(Team.Left, Fight(run));
			LeaveResults(run);
			Assert.Equal(4, Tc.sessionInfo.groupCompleted);
			// Winning the second battle ends the whole tutorial.
			Assert.True(Tc.sessionInfo.IsTutorialCompleted);
		}
	}

	[Fact]
	public void A_lost_tutorial_battle_sends_the_group_back_to_its_first_step()
	{
		// The server's game info puts the second battle's enemy far above a new squad, so the player's fight is lost.
		string gameInfo = BootTests.GameInfoWith(info =>
		{
			// Only the first character of the first enemy group in combat o2002 is changed. Both
			// of its modifiers are set to 20.
			System.Text.Json.Nodes.JsonNode enemy = info["combats"].AsArray().First(c => c["id"]?.ToString() == "o2002")["enemies"][0]["characters"][0];
			enemy["enemyHealthModifier"] = 20;
			enemy["enemyDamageModifier"] = 20;
		}, true);
		using (GameRun run = new GameRun(gameInfoPath: gameInfo))
		{
			run.UntilMainMenu();
			// Where a play gets: the leader picked, the first battle won, the dice lesson done.
			TutorialSession tutorial = SessionDb.DB.GetTutorialSession();
			// Marks group 3 as done, along with the dice and reward lessons.
			tutorial.groupCompleted = 3;
			tutorial.isDiceTutorialCompleted = tutorial.isBattleRewardTutorialCompleted = true;
			Utility.UnlockCustomCharacterFirstOneTime("o1276");
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0);
			SessionDb.DB.heroList = "o1276";
			// The session is saved before the restart so the game reloads this state.
			SessionDb.DB.Save();
			run.Restart();
			run.UntilMainMenu();
			StartBattle(run, OpenStoryMap(run)[1]);
			// The step has moved past 1, so the later check of 1 shows that it was reset.
			Assert.True(Tc.GetTutorialCurrentStep() > 1);
			Assert.Equal(Team.Right, Fight(run));
			run.Until(() => Find<BattleOver>() != null);
			run.Wait(0.5f);
			Assert.Equal(BattleOver.BattleOverType.BattleDefeat, Find<BattleOver>().type);
			// After the loss the group stays at 4 and its step returns to 1.
			Assert.Equal(4, Tc.GetTutorialCurrentGroup());
			Assert.Equal(1, Tc.GetTutorialCurrentStep());
		}
	}

	[Fact]
	public void In_a_battle_with_two_enemies_the_target_lesson_goes_on_by_a_tap_on_the_enemy_not_targeted()
	{
		using (GameRun run = HomeTests.Returning(s =>
		{
			// Where the tutorial's battles leave a player: the first two battles won, their lessons done.
			foreach (string battle in new[] { "o2001", "o2002" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			s.isBasicAbilityAttackTutorialDone = s.isSpecialDamageAttackTutorialDone = true;
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o565"));
		}))
		{
			// The third battle node of the first episode.
			StartBattle(run, OpenStoryMap(run)[2]);
			string lesson = LocalizationManager.Instance.GetText("character_switching");
			run.Until(() => Find<HintPopUp>() != null && Find<HintPopUp>().descriptionText.text == lesson, 30f);
			Assert.False(SessionDb.DB.isTargetSelectionTutorialDone);
			// Tapping the enemy that is not targeted is what moves the lesson on, and that tap
			// also selects it.
			WizardController other = WizardController.FindAll(Team.Right).First(w => !w.isSelected);
			run.Cmd("tap " + P(other));
			Assert.True(SessionDb.DB.isTargetSelectionTutorialDone);
			Assert.True(other.isSelected);
		}
	}

	[Fact]
	public void The_hero_upgrade_tutorial_starts_when_a_hero_can_train_and_ends_with_the_training()
	{
		using (GameRun run = HomeTests.Returning(s =>
		{
			TutorialSession tutorial = s.GetTutorialSession();
			// Clearing these flags and the count lets the upgrade tutorial start again.
			tutorial.isCharacterGalleryTutorialCompleted = tutorial.isCharacterUpgradeTutorialCompleted = false;
			tutorial.characterUpgradeTutorialCount = 0;
			foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			s.GetCharacterById("o615").Level = 3;
			s.currency.Add(CurrencyType.Coins, 1000);
			// A level, coins and ten tokens are seeded so that hero o545 can be trained.
			s.AddToken(s.GetCharacterById("o545").GetTokenID(), 10);
		}))
		{
			run.Wait(1f);
			// The dynamic tutorial starts on the home screen without any tap.
			Assert.True(Tc.IsDynamicTutorialRunning);
			Assert.Equal("CharacterUpgrade", Tc.DynamicTutorialName);
			Assert.Equal(LocalizationManager.Instance.GetText("heroTrainReady"), Find<HintPopUp>().descriptionText.text);
			CharacterInformationNew info = OpenHero(run, "Mage");
			Assert.NotNull(GameObject.FindGameObjectWithTag("TutorialHand"));
			// A single level-up ends the tutorial and raises o545 to level 2.
			run.Press(info.StatsPanel.GetComponent<CharacterTrainingNew>(), "CharacterTrainingNew.LevelUpButtonAction");
			run.Wait(0.5f);
			Assert.False(Tc.IsDynamicTutorialRunning);
			Assert.True(Tc.sessionInfo.isCharacterUpgradeTutorialCompleted && Tc.sessionInfo.isCharacterGalleryTutorialCompleted);
			Assert.Equal(1, Tc.sessionInfo.characterUpgradeTutorialCount);
			Assert.Equal(2, SessionDb.DB.GetCharacterById("o545").Level);
		}
	}

	[Fact]
	public void The_story_dialogues_show_before_and_after_the_battle_with_next_and_skip()
	{
		using (GameRun run = HomeTests.Returning(s =>
		{
			foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o565"));
			// Heroes at level 5 are strong enough to win this battle.
			foreach (string hero in new[] { "o545", "o2101", "o565" }) s.GetCharacterById(hero).Level = 5;
		}))
		{
			// The first battle node of the second episode.
			StartBattle(run, OpenStoryMap(run, 1)[0]);
			DialogueView view = null;
			run.Until(() => (view = Find<DialogueView>()) != null, 30f);
			Assert.Equal("Turn back! These woods belong to the dark.", view.descriptionText.text);
			Assert.False(Arena.isBattleStarted);
			// The animation speed-up button is not shown while a dialogue is up.
			Assert.DoesNotContain("animSpeedUpButton", run.Cmd("show"));
			run.Press(view, "DialogueView.NextButtonClick");
			DialogueView next = UIManager.Instance.DialogueControllerInstance.dialogueView;
			// Pressing next brings up a new dialogue view instead of reusing the old one.
			Assert.NotEqual(view, next);
			Assert.Equal("We will see about that. Heroes, get ready!", next.descriptionText.text);
			run.Press(next, "DialogueView.SkipButtonClick");
			// Skipping closes the remaining dialogue and the battle starts.
			run.Until(() => Arena.isBattleStarted && Find<DialogueView>() == null);

			Assert.Equal(Team.Left, Fight(run));
			run.Until(() => (view = Find<DialogueView>()) != null, 30f);
			Assert.Equal("This is not over...", view.descriptionText.text);
			// The dialogue after the battle comes before the result screen, which appears only
			// once the dialogue is done.
			Assert.Null(Find<BattleOver>());
			run.Press(view, "DialogueView.NextButtonClick");
			run.Until(() => Find<BattleOver>() != null && Find<DialogueView>() == null, 30f);
		}
	}
}
