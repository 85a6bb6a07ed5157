/*
 * Plays the home screens as a player would, by sending the game run text commands (call, tap,
 * drag, show, wait) and reading replies that begin with tapped, called or ignored. Each test
 * starts from HomeTests.Returning or a PvpRun and lets frames pass with Wait or Until. It then
 * checks the objects it finds in the scene and the SessionDb values. Disposing the run ends it, so
 * nothing carries into the next test.
 */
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
	/// <summary>
	/// Each row gives a hero, the number of its cards in the chest, and whether the cards are
	/// expected to unlock it. The first row reads o2101's count before the drag, so the returning
	/// player must already own that hero.
	/// </summary>
	[Theory]
	[InlineData("o2101", 5, false)]
	[InlineData("o565", 50, true)]
	public void A_die_of_hero_cards_opens_by_the_players_commands_credits_the_cards_and_names_them_on_a_tap(string hero, int cards, bool unlocks)
	{
		using (GameRun run = HomeTests.Returning())
		{
			// A chest on the knight, ready, holding a hero's cards: what a won battle leaves whose chest rewards (those not
			// instant) list cards (none of the shipped battles does).
			Utility.AddTreasureToCharacter("o1276", new List<CombatReward> { new CombatReward { categoryCode = "oc24", id = hero, rewardCount = cards } },
				ServerTimer.Instance.ServerTimeStamp, 1f, "", 0);
			run.Cmd("call HudController.DiceButtonClick");
			DiceItem die = null;
			// The assignment inside the condition keeps the die that was found, so it can be
			// pressed once it reaches the claim state.
			run.Until(() => (die = Object.FindObjectOfType<DiceItem>()) != null && die.diceState == DiceState.Claim_State);
			run.Press(die.claimButton, "DiceItem.RollTapAction");
			run.Wait(1);
			DiceRewardsPanel panel = Object.FindObjectOfType<DiceRewardsPanel>();
			// An unlocked hero is expected to end at 0 collected cards, so its count is not read.
			// Otherwise the count is taken before the drag credits the cards: for example, 3
			// before plus 5 gives 8 at the end.
			int before = unlocks ? 0 : SessionDb.DB.GetCharacterById(hero).collectedCardCount;
			// Drags the panel's drag part onto the object tagged DiceDrop, both given by their
			// scene paths.
			run.Cmd("drag " + GameRun.PathOf(panel.dragComponent) + " " + GameRun.PathOf(GameObject.FindGameObjectWithTag("DiceDrop").transform));
			run.Wait(3);
			if (unlocks)
			{
				// The hero's card is tapped to zoom, then collected.
				CharacterUnlockAnimation card = Object.FindObjectOfType<CharacterUnlockAnimation>();
				Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(card.transform.Find("Card"))));
				run.Wait(1);
				run.Press(card.Collect.transform, "CharacterUnlockAnimation.CollectAction");
			}
			// The summary's close button must take input before the reward cells are inspected and
			// before it is pressed below.
			run.Until(() => panel.consolidateRewardPanel.GetComponent<Button>().IsInteractable(), 15);
			// The summary's card reward tells what it is, and its info closes.
			TSRewardCell reward = panel.content.GetComponentsInChildren<TSRewardCell>().Last();
			run.Press(reward.infoButton, "TSRewardCell.OnRewardClick");
			RewardsInfo info = Object.FindObjectOfType<RewardsInfo>();
			Assert.Equal("Cards", info.rewardTitle.text);
			run.Press(info.transform.Find("CloseButton"), "RewardsInfo.OnClose");
			run.Wait(1);
			Assert.Null(Object.FindObjectOfType<RewardsInfo>());
			run.Press(panel.consolidateRewardPanel.transform, "DiceRewardsPanel.CloseButtonAction");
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
			// The coin balance is kept to show that a refused battle costs nothing.
			int coins = SessionDb.DB.currency.Get(CurrencyType.Coins);
			// With no hero picked the battle call is refused, and it is refused again after the
			// only hero is clicked out of the squad.
			Assert.StartsWith("ignored", pvp.Run.Cmd(battle));
			// A hero put in the squad and taken out again.
			pvp.Pick("o545");
			Assert.True(squad.BattleButton.IsInteractable());
			pvp.Call(Object.FindObjectsOfType<CSCharacterCell>().First(c => c.HeroSquadCell && c.CharacterCode == "o545"), "OnCharacterCellClick");
			Assert.StartsWith("ignored", pvp.Run.Cmd(battle));
			Assert.Equal(coins, SessionDb.DB.currency.Get(CurrencyType.Coins));
		}
	}

	[Fact]
	public void The_home_panels_list_their_close_buttons_and_close_by_them()
	{
		using (GameRun run = HomeTests.Returning(db => db.GetCharacterById("o615").Level = 3))
		{
			const string rewards = "call MainMenu/MainScreenScroll/Panel/Rewards/";
			// Each entry holds the command, or |-separated commands, that open a panel, then the
			// panel type, the name of its close child and the handler that closing runs. The daily
			// reward comes first because its open step is only a wait.
			foreach ((string open, System.Type panel, string close, string method) in new[]
			{
				// The daily reward opens by itself at the first start of the day.
				("wait 1", typeof(DailyRewards), "CloseButtonObj", "DailyRewards.CloseButtonAction"),
				(rewards + "dailyQuestButton MainPanelRewards.OnClickDailyQuest False", typeof(QuestView), "BackButton", "QuestView.BackButtonAction"),
				(rewards + "achievementButton MainPanelRewards.OnClickAchievement", typeof(AchievementView), "BackButton", "AchievementView.BackButtonAction"),
				// A player with no name yet meets the profile with its name open to edit, whose close comes once the edit is done.
				("call HudController.OpenPlayerInfo|wait 1|call HudCanvas/Panel/PlayerInfoNew(Clone)/Profile/editObject ProfileNameController.EditButtonAction",
					typeof(ProfileNameController), "closeButtonObj", "ProfileNameController.closeButtonClick"),
			})
			{
				foreach (string command in open.Split('|')) run.Cmd(command);
				run.Wait(1);
				string path = GameRun.PathOf((Component)Object.FindObjectOfType(panel)) + "/" + close;
				// The show listing must mark the close child as a button. The pattern stops after
				// "[button" so that further tags on the entry still match.
				Assert.Contains(path + " [button", run.Cmd("show"));
				Assert.StartsWith("called", run.Cmd("call " + path + " " + method));
				run.Wait(2);
				Assert.Null(Object.FindObjectOfType(panel));
			}
		}
	}

	[Fact]
	public void The_rating_prompt_closes_by_its_back_button_unrated()
	{
		// Three won battles of episode o962 are recorded before the start, and the test then waits
		// for the rating prompt to appear by itself.
		using (GameRun run = HomeTests.Returning(s => { foreach (string battle in new[] { "o2001", "o2002", "o2003" }) Utility.AddUpdateCompletedStoryModeBattle("o962", battle, 3, 0); }))
		{
			run.Until(() => Object.FindObjectOfType<RatingController>() != null);
			const string back = "TopMostCanvas/AlertLayer/RatingPanel(Clone)/BackButton";
			Assert.Contains(back + " [button]", run.Cmd("show"));
			Assert.StartsWith("tapped", run.Cmd("tap " + back));
			Assert.Null(Object.FindObjectOfType<RatingController>());
			// Leaving by the back button must not mark the game as rated.
			Assert.False(SessionDb.DB.isRate);
		}
	}

	[Fact]
	public void A_tap_on_a_store_tab_opens_its_view_alone()
	{
		using (GameRun run = HomeTests.Returning())
		{
			run.Cmd("call HudController.OpenStore Coins");
			run.Wait(0.5f);
			StoreScreen store = Object.FindObjectOfType<StoreScreen>();
			GameObject[] views = { store.OffersView, store.CoinsView, store.GemsView, store.DiceView, store.LivesView, store.WatchAdsView };
			// Taps the third tab and then the first, so both a switch away and a switch back are
			// checked.
			foreach (Toggle tab in new[] { store.allTabs[2], store.allTabs[0] })
			{
				Assert.StartsWith("tapped", run.Cmd("tap " + GameRun.PathOf(tab)));
				// A tab must leave active only the view whose name is its own with Tab replaced by
				// View, and it must be the only tab that is on.
				Assert.Equal(new[] { tab.name.Replace("Tab", "View") }, views.Where(v => v.activeSelf).Select(v => v.name));
				Assert.Equal(new[] { tab }, store.allTabs.Where(t => t.isOn));
			}
		}
	}

	[Fact]
	public void One_avatar_of_the_profile_is_chosen_at_a_time()
	{
		using (GameRun run = HomeTests.Returning())
		{
			run.Cmd("call HudController.OpenPlayerInfo");
			run.Wait(1);
			SelectAvatar[] avatars = Object.FindObjectsOfType<SelectAvatar>().Where(a => a.gameObject.activeInHierarchy).ToArray();
			// Picks an avatar that is not chosen yet, so the tap must change the choice; the
			// profile name then becomes its id followed by _1.
			SelectAvatar other = avatars.First(a => !a.GetComponent<Toggle>().isOn);
			run.Cmd("tap " + GameRun.PathOf(other));
			Assert.Equal(new[] { other }, avatars.Where(a => a.GetComponent<Toggle>().isOn));
			Assert.Equal(other.id + "_1", Object.FindObjectOfType<ProfileNameController>().profileName);
		}
	}

	[Fact]
	public void A_live_event_shows_each_stage_once_and_opens_the_open_one_alone()
	{
		using (PvpRun pvp = new PvpRun())
		{
			pvp.SaveSquad("Trials", "o545");
			BattleCell[] stages = Object.FindObjectsOfType<BattleCell>();
			// The labels are sorted so the order FindObjectsOfType returns does not matter; each
			// of 1 and 2 must appear exactly once.
			Assert.Equal(new[] { "1", "2" }, stages.SelectMany(s => s.GetComponentsInChildren<Text>()).Select(t => t.text).OrderBy(t => t));
			BattleCell open = stages.Single(s => s.unlocked.activeSelf), locked = stages.Single(s => s.locked.activeSelf);
			// A call on the locked stage's unlocked object must be ignored, so only the open stage
			// leads on.
			Assert.StartsWith("ignored", pvp.Run.Cmd("call " + GameRun.PathOf(locked.unlocked.transform) + " BattleCell.OnClickSelectionScreen"));
			pvp.Run.Press(open.unlocked.transform, "BattleCell.OnClickSelectionScreen");
			pvp.Run.Wait(1);
			Assert.Equal("LiveEvents/NewLiveEvent/LiveEventCharacterSelection2", UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName());
		}
	}
}
