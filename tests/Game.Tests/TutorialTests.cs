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
	static TutorialDialogueView Box { get { return Object.FindObjectsOfType<TutorialDialogueView>().FirstOrDefault(v => !(v is HintPopUp)); } }
	static ArenaManager Arena { get { return Find<ArenaManager>(); } }

	/// <summary>Taps the tutorial box on screen and lets its closing animation end.</summary>
	static void TapBox(GameRun run)
	{
		run.Until(() => Box != null);
		Box.ButtonAction();
		run.Wait(1.2f);
	}

	/// <summary>The two boxes of the leader pick, then OK on the leader offered.</summary>
	static void PickLeader(GameRun run)
	{
		TapBox(run);
		TapBox(run);
		Find<HeroSelectionController>().OnClickOk();
	}

	/// <summary>Taps story on the home screen and an episode's card; returns its battle nodes.</summary>
	static NewLevelItem[] OpenStoryMap(GameRun run, int episodeIndex = 0)
	{
		Find<MainScreenScroll>().OnClickStory();
		run.Until(() => Object.FindObjectsOfType<EpisodeItem>().Length > episodeIndex);
		EpisodeItem episode = Object.FindObjectsOfType<EpisodeItem>().OrderBy(e => e.transform.GetSiblingIndex()).ElementAt(episodeIndex);
		episode.episodeMain.GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		run.Wait(1f);
		return episode.levelPanelTrans.GetComponentsInChildren<NewLevelItem>();
	}

	/// <summary>The player's fight: the story dialogues skipped, every enemy attack blocked, and on the hero's turn a
	/// double tap on the weakest enemy in base. Returns the winning team.</summary>
	static Team Fight(GameRun run)
	{
		run.Until(() => Arena != null && (Arena.isBattleStarted || Find<DialogueView>() != null), 30f);
		ArenaManager arena = Arena;
		while (!arena.isGameOver)
		{
			run.Until(() => arena.isGameOver || Find<DialogueView>() != null || arena.isTapToBlockTutorial || arena.tapToBlockButton.interactable
				|| WizardController.FindAll(Team.Left).Any(w => !w.IsDead && w.AttackReady && !w.attacking), 60f);
			if (Find<DialogueView>() != null) { Find<DialogueView>().SkipButtonClick(); FrameLoop.Step(); continue; }
			if (arena.isTapToBlockTutorial || arena.tapToBlockButton.interactable) { arena.TapToBlock(); FrameLoop.Step(); continue; }
			WizardController enemy = WizardController.FindAll(Team.Right).Where(w => !w.IsDead && w.InBase).OrderBy(w => w.health).FirstOrDefault();
			if (enemy != null && !arena.isGameOver) { GameRun.Tap(enemy.transform.position + Vector3.up); GameRun.Tap(enemy.transform.position + Vector3.up); }
			else FrameLoop.Step();
		}
		return arena.winningTeam;
	}

	/// <summary>The results after the battle, each looked at before it is tapped: the dialogues, the result screen and the
	/// chest, back to the main menu.</summary>
	static void LeaveResults(GameRun run)
	{
		while (SceneManager.GetActiveScene().buildIndex != (int)Scenes.MainMenu)
		{
			BattleOver result = null;
			run.Until(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu || Find<DialogueView>() != null || Find<BattleRewardDice>() != null
				|| (result = Find<BattleOver>()) != null && result.GetComponent<UnityEngine.UI.Button>().interactable, 30f);
			FrameLoop.Step();
			if (Find<DialogueView>() != null) Find<DialogueView>().SkipButtonClick();
			else if (Find<BattleRewardDice>() != null) Find<BattleRewardDice>().TapAction();
			else if (result == null || !result.GetComponent<UnityEngine.UI.Button>().interactable) continue;
			else if (result.type == BattleOver.BattleOverType.BattleVictory) result.OnClickBattleVictory();
			else result.OnClickBattleDefeat();
			run.Wait(0.5f);
		}
	}

	[Fact]
	public void A_new_player_picks_the_leader_hero_in_group_2()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			Assert.Equal(2, Tc.GetTutorialCurrentGroup());
			run.Until(() => Box != null);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialLeaderWelcome"), Box.descriptionText.text);
			TapBox(run);
			Assert.Equal(2, Tc.GetTutorialCurrentStep());
			TapBox(run);
			Assert.Equal(3, Tc.GetTutorialCurrentStep());
			HeroSelectionController pick = Find<HeroSelectionController>();
			Assert.Equal("o1276", pick.id);
			pick.OnClickOk();
			run.Wait(0.5f);
			Assert.Equal(3, Tc.GetTutorialCurrentGroup());
			Assert.Equal(2, SessionDb.DB.GetTutorialSession().groupCompleted);
			Assert.NotNull(SessionDb.DB.GetCharacterById("o1276"));
		}
	}

	[Fact]
	public void A_new_player_wins_the_first_story_battle_with_its_lessons_rolls_the_dice_and_wins_the_second_battle_to_the_end_of_the_tutorial()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			PickLeader(run);
			NewLevelItem[] battles = OpenStoryMap(run);
			run.Until(() => Box != null);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialFirstEpisodeMap"), Box.descriptionText.text);
			Assert.Equal(3, Tc.GetTutorialCurrentStep());
			battles[0].OnClick();
			CharacterSelectionNewV2 squad = null;
			run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
			run.Wait(1f);
			Assert.Equal(4, Tc.GetTutorialCurrentStep());
			squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().First().OnCharacterCellClick();
			run.Wait(1f);
			Assert.Equal(LocalizationManager.Instance.GetText("tutorialFirstSquadInfo"), Find<HintPopUp>().descriptionText.text);
			Assert.Equal(6, Tc.GetTutorialCurrentStep());
			Assert.True(squad.BattleButton.interactable);
			squad.BattleButtonClick(false);
			Assert.Equal(7, Tc.GetTutorialCurrentStep());

			Assert.Equal(Team.Left, Fight(run));
			Assert.True(SessionDb.DB.isBasicAbilityAttackTutorialDone && SessionDb.DB.isSpecialDamageAttackTutorialDone);
			LeaveResults(run);
			Assert.Equal(3, Tc.sessionInfo.groupCompleted);
			Assert.True(Tc.sessionInfo.isBattleRewardTutorialCompleted);

			DiceItem die = null;
			run.Until(() => (die = Find<DiceItem>()) != null && die.diceState == DiceState.Claim_State);
			Assert.Equal("DiceReward", Tc.DynamicTutorialName);
			die.RollTapAction();
			run.Wait(1f);
			DiceRewardsPanel dice = Find<DiceRewardsPanel>();
			UnityEngine.EventSystems.PointerEventData drag = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
			dice.dragComponent.OnBeginDrag(drag);
			dice.dragComponent.OnDrag(drag);
			dice.dragComponent.OnEndDrag(drag);
			for (int i = 0; i < 4 && !Tc.sessionInfo.isDiceTutorialCompleted; i++) { run.Wait(2f); run.Cmd("call " + GameRun.PathOf(dice.tapAnyWhereButton) + " DiceRewardsPanel.OnTapAction"); }
			Assert.True(Tc.sessionInfo.isDiceTutorialCompleted);
			Assert.False(Tc.IsDynamicTutorialRunning);
			Assert.Equal(4, Tc.GetTutorialCurrentGroup());

			dice.CloseButtonAction();
			run.Until(() => Find<DiceRewardsPanel>() == null);
			run.Until(() => Find<MainScreenScroll>() != null);
			run.Wait(1f);
			NewLevelItem[] map = OpenStoryMap(run);
			map[1].OnClick();
			run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
			run.Wait(1f);
			Assert.Equal(4, Tc.GetTutorialCurrentStep());
			CSCharacterCell[] listed = squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().ToArray();
			string tutorialHero = SessionDb.DB.GetAllCharacters().Last().id;
			Assert.Equal(new[] { "o615", "o1276", tutorialHero }, SessionDb.DB.GetAllCharacters().Select(c => c.id));
			Assert.Contains(tutorialHero, new[] { "o2101", "o565" });
			Assert.Equal(new[] { tutorialHero }, listed.Select(c => c.CharacterCode));
			Assert.Contains("o1276", squad.selectedHeroesCodes);
			foreach (CSCharacterCell cell in listed) { cell.OnCharacterCellClick(); run.Wait(1f); }
			Assert.True(squad.BattleButton.interactable);
			squad.BattleButtonClick(false);
			Assert.Equal(Team.Left, Fight(run));
			LeaveResults(run);
			Assert.Equal(4, Tc.sessionInfo.groupCompleted);
			Assert.True(Tc.sessionInfo.IsTutorialCompleted);
		}
	}

	[Fact]
	public void A_lost_tutorial_battle_sends_the_group_back_to_its_first_step()
	{
		using (GameRun run = GameRun.ToMainMenu())
		{
			TutorialSession tutorial = SessionDb.DB.GetTutorialSession();
			tutorial.groupCompleted = 3;
			tutorial.isDiceTutorialCompleted = tutorial.isBattleRewardTutorialCompleted = true;
			Utility.UnlockCustomCharacterFirstOneTime("o1276");
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0);
			SessionDb.DB.heroList = "o1276";
			SessionDb.DB.Save();
			run.Restart();
			run.Until(() => SceneManager.GetActiveScene().buildIndex == (int)Scenes.MainMenu && UIManager.Instance.DoorManagerInstance.IsDoorOpened, 30f);
			OpenStoryMap(run)[1].OnClick();
			CharacterSelectionNewV2 squad = null;
			run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
			run.Wait(1f);
			foreach (CSCharacterCell cell in squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().ToArray()) { cell.OnCharacterCellClick(); run.Wait(1f); }
			squad.BattleButtonClick(false);
			Assert.True(Tc.GetTutorialCurrentStep() > 1);

			// The squad is worn down to its last breath, so the player's fight is lost.
			run.Until(() => Arena != null && Arena.isBattleStarted, 30f);
			foreach (WizardController hero in WizardController.FindAll(Team.Left)) hero.health = 1;
			Assert.Equal(Team.Right, Fight(run));
			run.Until(() => Find<BattleOver>() != null);
			run.Wait(0.5f);
			Assert.Equal(BattleOver.BattleOverType.BattleDefeat, Find<BattleOver>().type);
			Assert.Equal(4, Tc.GetTutorialCurrentGroup());
			Assert.Equal(1, Tc.GetTutorialCurrentStep());
		}
	}

	[Fact]
	public void The_hero_upgrade_tutorial_starts_when_a_hero_can_train_and_ends_with_the_training()
	{
		using (GameRun run = HomeTests.Returning(s =>
		{
			TutorialSession tutorial = s.GetTutorialSession();
			tutorial.isCharacterGalleryTutorialCompleted = tutorial.isCharacterUpgradeTutorialCompleted = false;
			tutorial.characterUpgradeTutorialCount = 0;
			foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			s.GetCharacterById("o615").Level = 3;
			s.currency.Add(CurrencyType.Coins, 1000);
			s.AddToken(s.GetCharacterById("o545").GetTokenID(), 10);
		}))
		{
			run.Wait(1f);
			Assert.True(Tc.IsDynamicTutorialRunning);
			Assert.Equal("CharacterUpgrade", Tc.DynamicTutorialName);
			Assert.Equal(LocalizationManager.Instance.GetText("heroTrainReady"), Find<HintPopUp>().descriptionText.text);
			Find<MainScreenScroll>().OnClickCharacters();
			run.Until(() => Object.FindObjectsOfType<CharacterItem>().Any(c => c.CharacterName.text == "Mage"));
			Object.FindObjectsOfType<CharacterItem>().First(c => c.CharacterName.text == "Mage").OnClick();
			CharacterInformationNew info = null;
			run.Until(() => (info = Find<CharacterInformationNew>()) != null);
			run.Wait(1f);
			Assert.NotNull(GameObject.FindGameObjectWithTag("TutorialHand"));
			info.StatsPanel.GetComponent<CharacterTrainingNew>().LevelUpButtonAction();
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
			foreach (string hero in new[] { "o545", "o2101", "o565" }) s.GetCharacterById(hero).Level = 5;
		}))
		{
			OpenStoryMap(run, 1)[0].OnClick();
			CharacterSelectionNewV2 squad = null;
			run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
			run.Wait(1f);
			foreach (CSCharacterCell cell in squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().ToArray()) cell.OnCharacterCellClick();
			Assert.True(squad.BattleButton.interactable);
			squad.BattleButtonClick(false);
			DialogueView view = null;
			run.Until(() => (view = Find<DialogueView>()) != null, 30f);
			Assert.Equal("Turn back! These woods belong to the dark.", view.descriptionText.text);
			Assert.False(Arena.isBattleStarted);
			view.NextButtonClick();
			DialogueView next = UIManager.Instance.DialogueControllerInstance.dialogueView;
			Assert.NotEqual(view, next);
			Assert.Equal("We will see about that. Heroes, get ready!", next.descriptionText.text);
			next.SkipButtonClick();
			run.Until(() => Arena.isBattleStarted && Find<DialogueView>() == null);

			Assert.Equal(Team.Left, Fight(run));
			run.Until(() => (view = Find<DialogueView>()) != null, 30f);
			Assert.Equal("This is not over...", view.descriptionText.text);
			Assert.Null(Find<BattleOver>());
			view.NextButtonClick();
			run.Until(() => Find<BattleOver>() != null && Find<DialogueView>() == null, 30f);
		}
	}
}
