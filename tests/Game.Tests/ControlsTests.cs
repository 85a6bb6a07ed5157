using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The controls the tables give the home screens, played by the player's commands: the cards a die gives, the taps that
/// switch tabs and close panels, and the squad a battle needs.
/// </summary>
public class ControlsTests
{
	[Theory]
	[InlineData("o2101", 5, false)]
	[InlineData("o565", 50, true)]
	public void A_die_of_hero_cards_opens_by_the_players_commands_credits_the_cards_and_names_them_on_a_tap(string hero, int cards, bool unlocks)
	{
		using (GameRun run = HomeTests.Returning())
		{
			// A won arena battle's chest on the knight, whose rewards are a hero's cards (as the Silver arena's are), ready.
			Utility.AddTreasureToCharacter("o1276", new List<CombatReward> { new CombatReward { categoryCode = "oc24", id = hero, rewardCount = cards } },
				ServerTimer.Instance.ServerTimeStamp, 1f, "", 0);
			run.Cmd("call HudController.DiceButtonClick");
			DiceItem die = null;
			run.Until(() => (die = Object.FindObjectOfType<DiceItem>()) != null && die.diceState == DiceState.Claim_State);
			run.Cmd("call " + GameRun.PathOf(die.claimButton) + " DiceItem.RollTapAction");
			run.Wait(1);
			DiceRewardsPanel panel = Object.FindObjectOfType<DiceRewardsPanel>();
			int before = unlocks ? 0 : SessionDb.DB.GetCharacterById(hero).collectedCardCount;
			run.Cmd("drag " + GameRun.PathOf(panel.dragComponent) + " " + GameRun.PathOf(GameObject.FindGameObjectWithTag("DiceDrop").transform));
			run.Wait(3);
			if (unlocks)
			{
				// The hero's card is tapped to zoom, then collected.
				CharacterUnlockAnimation card = Object.FindObjectOfType<CharacterUnlockAnimation>();
				Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(card.transform.Find("Card"))));
				run.Wait(1);
				Assert.StartsWith("called", run.Cmd("call " + GameRun.PathOf(card.Collect.transform) + " CharacterUnlockAnimation.CollectAction"));
			}
			run.Until(() => panel.consolidateRewardPanel.GetComponent<Button>().IsInteractable(), 15);
			// The summary's card reward tells what it is, and its info closes.
			TSRewardCell reward = panel.content.GetComponentsInChildren<TSRewardCell>().Last();
			run.Cmd("call " + GameRun.PathOf(reward.infoButton) + " TSRewardCell.OnRewardClick");
			RewardsInfo info = Object.FindObjectOfType<RewardsInfo>();
			Assert.Equal("Cards", info.rewardTitle.text);
			run.Cmd("call " + GameRun.PathOf(info.transform.Find("CloseButton")) + " RewardsInfo.OnClose");
			run.Wait(1);
			Assert.Null(Object.FindObjectOfType<RewardsInfo>());
			Assert.StartsWith("called", run.Cmd("call " + GameRun.PathOf(panel.consolidateRewardPanel.transform) + " DiceRewardsPanel.CloseButtonAction"));
			run.Until(() => Object.FindObjectOfType<DiceRewardsPanel>() == null);
			Assert.Null(Object.FindObjectOfType<CharacterCardAnimation>());
			Assert.Null(Object.FindObjectOfType<CharacterUnlockAnimation>());
			CharacterInfo owned = SessionDb.DB.GetCharacterById(hero);
			Assert.NotNull(owned);
			Assert.Equal(unlocks ? 0 : before + cards, owned.collectedCardCount);
		}
	}

	[Fact]
	public void An_arena_battle_cannot_start_with_an_empty_squad()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.Call(pvp.OpenArena(), "OnClickNextAction");
			pvp.Run.Wait(1);
			CharacterselectionArenaLiveEvent squad = Object.FindObjectOfType<CharacterselectionArenaLiveEvent>();
			string battle = "call " + GameRun.PathOf(squad.BattleButton) + " CharacterselectionArenaLiveEvent.ContinueButtonClick";
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			Assert.StartsWith("ignored", pvp.Run.Cmd(battle));
			// A hero put in the squad and taken out again.
			pvp.Pick("o545");
			Assert.True(squad.BattleButton.IsInteractable());
			pvp.Call(Object.FindObjectsOfType<CSCharacterCell>().First(c => c.HeroSquadCell && c.CharacterCode == "o545"), "OnCharacterCellClick");
			Assert.StartsWith("ignored", pvp.Run.Cmd(battle));
			Assert.Equal(coins, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}
}
