using System.Linq;
using UnityEngine;
using Xunit;
using Team = WizardController.Team;

/// <summary>
/// The heroes a player gets by the cards of the shipped game info: a battle's chest that unlocks one, the loot dice that
/// bring one to its tier-up, and the heal lesson that a hero of Mend so had gives.
/// </summary>
public class CardsTests
{
	static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

	/// <summary>A returning knight player who has won the first episode's battles with their lessons (the taunt's
	/// included), its heroes trained as a long play's tokens allow.</summary>
	static GameRun PastTheFirstEpisode(System.Action<SessionDb> setup = null)
	{
		return HomeTests.Returning(s =>
		{
			foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0);
			s.isBasicAbilityAttackTutorialDone = s.isSpecialDamageAttackTutorialDone = s.isTargetSelectionTutorialDone = s.isTauntTutorialDone = true;
			foreach (string hero in new[] { "o1276", "o2101", "o545" }) s.GetCharacterById(hero).Level = 5;
			setup?.Invoke(s);
		});
	}

	[Fact]
	public void The_chest_of_the_second_episodes_first_battle_unlocks_the_sage_when_its_die_opens()
	{
		using (GameRun run = PastTheFirstEpisode())
		{
			TutorialTests.StartBattle(run, TutorialTests.OpenStoryMap(run, 1)[0]);
			Assert.Equal(Team.Left, TutorialTests.Fight(run));
			TutorialTests.LeaveResults(run);
			Assert.Null(SessionDb.DB.GetCharacterById("o2106"));
			run.Cmd("call HudController.DiceButtonClick");
			DiceItem die = null;
			run.Until(() => (die = Find<DiceItem>()) != null && die.diceState == DiceState.Claim_State, 90f);
			run.Press(die.claimButton, "DiceItem.RollTapAction");
			DiceRewardsPanel panel = null;
			run.Until(() => (panel = Find<DiceRewardsPanel>()) != null);
			run.Cmd("drag " + GameRun.PathOf(panel.dragComponent) + " " + GameRun.PathOf(GameObject.FindGameObjectWithTag("DiceDrop").transform));
			CharacterUnlockAnimation card = null;
			run.Until(() => (card = Find<CharacterUnlockAnimation>()) != null);
			Assert.Equal("Sage", card.transform.Find("topText").GetComponent<UnityEngine.UI.Text>().text);
			Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(card.transform.Find("Card"))));
			run.Wait(1);
			run.Press(card.Collect.transform, "CharacterUnlockAnimation.CollectAction");
			Assert.NotNull(SessionDb.DB.GetCharacterById("o2106"));
		}
	}

	/// <summary>The hero's ability card dragged by the player onto the fighter, once the lesson's hint asks for it.</summary>
	static void Lesson(GameRun run, string text, string hero, string ability, System.Func<WizardController, bool> target)
	{
		string lesson = LocalizationManager.Instance.GetText(text);
		TutorialTests.Fight(run, () => Find<HintPopUp>() != null && Find<HintPopUp>().descriptionText.text == lesson);
		TrickItemUI card = Find<ArenaManager>().ArenaGameUI.abilities.First(c => c.draggableWizard != null && c.draggableWizard.id == hero && c.trickData.id == ability);
		run.Cmd("drag " + GameRun.PathOf(card) + " " + GameRun.PathOf(WizardController.FindAll(Team.Left).First(target)));
	}

	[Fact]
	public void The_taunt_and_heal_lessons_come_to_the_gizmo_and_sage_of_the_chest_and_their_end_shows_the_auto_and_speed_buttons()
	{
		// The sage, as the chest of the episode's first battle gives it (the test above), and the gizmo, as a long play's
		// daily loot dice bring its cards, fielded without the knight: the taunt lesson comes to the gizmo, as it comes to a
		// pyro player's, who has no knight.
		using (GameRun run = PastTheFirstEpisode(s =>
		{
			s.isTauntTutorialDone = false;
			Utility.AddUpdateCompletedStoryModeBattle("o963", "o2011", 3, 0);
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2106"));
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2105"));
			s.GetCharacterById("o2105").Level = 5;
		}))
		{
			run.Press(TutorialTests.OpenStoryMap(run, 1)[1], "NewLevelItem.OnClick");
			CharacterSelectionNewV2 squad = null;
			run.Until(() => (squad = Find<CharacterSelectionNewV2>()) != null);
			run.Wait(1f);
			foreach (string hero in new[] { "o2105", "o2106", "o545" })
				run.Press(squad.AvailableCharacterCellCache.transform.parent.GetComponentsInChildren<CSCharacterCell>().First(c => c.CharacterCode == hero), "CSCharacterCell.OnCharacterCellClick");
			run.Press(squad.BattleButton, "CharacterSelectionNewV2.BattleButtonClick", "False");
			Lesson(run, "taunt_tutorial", "o2105", "o3006", w => w.id == "o2105");
			run.Until(() => SessionDb.DB.isTauntTutorialDone);
			Assert.StartsWith("ignored", run.Cmd("tap GameUI/autoGame"));
			Lesson(run, "heal_tutorial", "o2106", "o3004", w => w.HealthPercentage <= 80);
			ArenaManager arena = Find<ArenaManager>();
			run.Until(() => SessionDb.DB.isHealTutorialDone && arena.ArenaGameUI.autoGame.activeSelf);
			Assert.True(arena.animSpeedUpButton.gameObject.activeSelf);
			// The lesson's text stands in the hint's panel, which a hide switches off.
			Assert.Contains("HintPopUp/animationPanel/descriptionText: " + LocalizationManager.Instance.GetText("heal_tutorial"), run.Cmd("show"));
			Assert.StartsWith("tapped", run.Cmd("tap GameUI/autoGame"));
			Assert.True(arena.IsAutoPlayEnabled);
		}
	}

	[Fact]
	public void The_mage_of_the_loot_dice_tiers_up_once_they_bring_its_cards_to_the_next_tiers_count()
	{
		using (GameRun run = HomeTests.Returning(s =>
		{
			// A long play's loot dice (the tutorial's first ones given) and battles: the mage's cards and the coins, one die short.
			s.isLootDiceTutorial = s.isSimpleLootDiceTutorial = s.isMightTokenCollected = true;
			s.GetCharacterById("o545").collectedCardCount = 95;
			s.currency.Add(CurrencyType.Coins, 2100);
		}))
		{
			run.Cmd("call HudController.OpenStore Dice");
			run.Wait(0.5f);
			run.Press(Object.FindObjectsOfType<StoreCell>().Single(c => c.nameText.text == "Loot Dice").buyButton, "StoreCell.BuyButtonClick");
			run.Cmd("call HudController.DiceButtonClick");
			DiceNoCharacterItem die = null;
			run.Until(() => (die = Find<DiceNoCharacterItem>()) != null && die.diceState == DiceState.Claim_State);
			run.Press(die.claimButton, "DiceNoCharacterItem.RollTapAction");
			DiceRewardsPanel panel = null;
			run.Until(() => (panel = Find<DiceRewardsPanel>()) != null);
			run.Cmd("drag " + GameRun.PathOf(panel.dragComponent) + " " + GameRun.PathOf(GameObject.FindGameObjectWithTag("DiceDrop").transform));
			for (int i = 0; i < 8 && !panel.consolidateRewardPanel.GetComponent<UnityEngine.UI.Button>().IsInteractable(); i++)
				{ run.Wait(2); run.Cmd("call " + GameRun.PathOf(panel.tapAnyWhereButton) + " DiceRewardsPanel.OnTapAction"); }
			run.Press(panel.consolidateRewardPanel.transform, "DiceRewardsPanel.CloseButtonAction");
			int cards = SessionDb.DB.GetCharacterById("o545").collectedCardCount, coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			Assert.InRange(cards, 100, 104);

			run.Until(() => Find<DiceRewardsPanel>() == null);
			run.Cmd("call HudController.BackClick");
			run.Until(() => Find<MainScreenScroll>() != null);
			CharacterInformationNew info = TutorialTests.OpenHero(run, "Mage");
			run.Press(info.StatsPanel.GetComponent<CharacterTrainingNew>().tierUpButton, "CharacterTrainingNew.TierUpButtonAction");
			TierInfo rare = GameDb.DB.GetTierById("o1013");
			Assert.Equal("oc71-o1013", SessionDb.DB.GetCharacterById("o545").tier);
			Assert.Equal(cards - rare.TierRequirements(0).cardCount, SessionDb.DB.GetCharacterById("o545").collectedCardCount);
			Assert.Equal(coins - rare.TierRequirements(0).coinsCount, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}
}
