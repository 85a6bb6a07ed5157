/*
 * Drives the store and the reward features in a running game: buying with coins, gems, real money
 * and IAP credits, hero dice, daily rewards, the spin wheel, quests and achievements.
 * ReturningPlayer builds a fixed saved state once the session has loaded, so each test starts from
 * known tutorials, battles and character levels. The tests press controls by their handler's name,
 * confirm alerts through PressAlert, and judge the outcome by comparing balances read before and
 * after. Currency is set before the store or panel opens, because the cells and prices shown
 * depend on it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
	/// <summary>A returning player of level 4 who has won two battles and done the tutorial (the knight picked, the loot
	/// dice taught), as the saved game has it, at the main menu.</summary>
	static GameRun ReturningPlayer(string dataDir = null)
	{
		// dataDir lets a test start from a data directory it has prepared, as the IAP credit test
		// does.
		GameRun run = new GameRun(dataDir);
		// SessionDb is edited only after the session operations complete. The menu is awaited
		// afterwards, so it opens on the edited state.
		run.Until(() => GameManager.Instance != null && GameManager.Instance.sessionOperationsCompleted);
		// Every tutorial flag is set true with GroupCount 5, so no tutorial step interrupts the
		// tests.
		SessionDb.DB.GetTutorialSession().FromJsonObject(new JSONObject("{\"GroupCount\":5,\"TutorialCompleted\":true," +
			"\"DiceTutorialCompleted\":true,\"BattleRewardTutorialCompleted\":true,\"SpinWheelTutorialCompleted\":true," +
			"\"isDailyQuestTutorialCompleted\":true,\"isDailyRewardsTutorialCompleted\":true,\"isDiceFullTutorialCompleted\":true," +
			"\"TokenDialogueTutorialCompleted\":true,\"ArtifactsDialogueTutorialCompleted\":true,\"TricksDialogueTutorialCompleted\":true," +
			"\"CharacterUnlockCompleted\":true,\"CharacterCardCompleted\":true}"));
		SessionDb.DB.UnlockCharacter(GameDb.DB.GetCharacterById("o1276"));
		SessionDb.DB.isLootDiceTutorial = SessionDb.DB.isSimpleLootDiceTutorial = SessionDb.DB.isMightTokenCollected = true;
		// Only the first two battles of episode 0 get three stars.
		foreach (CombatStat battle in SessionDb.DB.GetAllEpisodes()[0].battles.Take(2)) battle.stars = 3;
		CharacterInfo player = SessionDb.DB.GetCharacterById("o615");
		player.xp = 450;
		player.Level = 4;
		run.UntilMainMenu();
		return run;
	}

	/// <summary>The store's cell showing that item.</summary>
	static StoreCell Cell(string title) { return Object.FindObjectsOfType<StoreCell>().Single(c => c.nameText.text == title); }

	static HudController Hud { get { return UIManager.Instance.HudControllerInstance; } }

	/// <summary>The player presses the right button (OK, Buy, ...) of the alert on screen.</summary>
	static void PressAlert(GameRun run)
	{
		// This always presses the current alert. Callers that may have no alert check CurrentAlert
		// first.
		run.Press(GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.transform, "AlertView.OnRightButtonClick");
	}

	[Theory]
	[InlineData("Coins", "Pile of Coins", 25, 0, 15, 500, 0)]
	[InlineData("Dice", "Loot Dice", 0, 150, 0, 50, 1)]
	[InlineData("Coins", "Pile of Coins", 5, 0, 5, 0, 0)]
	public void Buying_with_coins_or_gems_takes_the_price_and_gives_the_item(string tab, string item, int gems, int coins, int gemsAfter, int coinsAfter, int dice)
	{
		using (GameRun run = ReturningPlayer())
		{
			// What a play has earned.
			SessionDb.DB.currency.Set(CurrencyType.Gems, gems);
			SessionDb.DB.currency.Set(CurrencyType.Coins, coins);
			run.Press(Hud, "HudController.OpenStore", tab);
			run.Wait(0.5f);
			run.Press(Cell(item).buyButton, "StoreCell.BuyButtonClick");
			// The player confirms and closes the note of the purchase (a dice cell confirms by itself).
			for (int i = 0; i < 2 && GameManager.Instance.alertController.CurrentAlert != null; i++) PressAlert(run);
			run.Wait(0.2f);
			Assert.Equal(gemsAfter, SessionDb.DB.currency.Get(CurrencyType.Gems));
			Assert.Equal(coinsAfter, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal(dice, SessionDb.DB.GetAllTreasureDice().Count);
		}
	}

	[Fact]
	public void The_store_shows_the_cells_of_the_tab_it_opens_on_alone()
	{
		using (GameRun run = ReturningPlayer())
		{
			run.Cmd("call HudController.OpenStore Gems");
			run.Wait(0.5f);
			StoreCell[] shown = Object.FindObjectsOfType<StoreCell>();
			// Names are sorted because FindObjectsOfType gives no fixed order. Only the Gems tab's
			// two cells may exist.
			Assert.Equal(new[] { "Chest of Gems", "Handful of Gems" }, shown.Select(c => c.nameText.text).OrderBy(n => n));
		}
	}

	/// <summary>What a store item may give: coins, gems, lives, dice and the player's xp.</summary>
	static int[] Holdings()
	{
		// Fixed order: coins, gems, lives, dice, then the xp of o615.
		return new[] { SessionDb.DB.currency.Get(CurrencyType.Coins), SessionDb.DB.currency.Get(CurrencyType.Gems), SessionDb.DB.currency.Get(CurrencyType.Lives),
			SessionDb.DB.GetAllTreasureDice().Count, SessionDb.DB.GetCharacterById("o615").xp };
	}

	[Fact]
	public void Each_item_the_store_sells_for_coins_or_gems_is_given_when_bought()
	{
		using (GameRun run = ReturningPlayer())
		{
			foreach (string tab in new[] { "Offers", "Coins", "Gems", "Lives", "Dice" })
				for (int n = 0; ; n++)
				{
					// What a play has earned, and spent.
					SessionDb.DB.currency.Set(CurrencyType.Coins, 1000);
					SessionDb.DB.currency.Set(CurrencyType.Gems, 1000);
					// Out of lives, the next one due in an hour.
					SessionDb.DB.currency.Set(CurrencyType.Lives, 0);
					// With lives at 0 and the next one an hour away, an item that gives lives has
					// room to add one.
					SessionDb.DB.currency.LivesEndTime = ServerTimer.Instance.ServerTimeStamp + 3600;
					run.Cmd("call HudController.OpenStore " + tab);
					run.Wait(0.5f);
					// Only cells whose store entry has a non-empty productCostType are bought.
					// Single here also fails if two entries share a title.
					StoreCell[] cells = Object.FindObjectsOfType<StoreCell>().Where(c => GameDb.DB.stores.Single(i => i.title == c.nameText.text).productCostType != "")
						.OrderBy(c => c.nameText.text).ToArray();
					if (n == cells.Length) break;
					int[] before = Holdings();
					run.Press(cells[n].buyButton, "StoreCell.BuyButtonClick");
					while (GameManager.Instance.alertController.CurrentAlert != null) PressAlert(run);
					run.Wait(0.2f);
					int[] after = Holdings();
					// The item passes if any one holding grew. Its name is the failure message.
					Assert.True(Enumerable.Range(0, before.Length).Any(i => after[i] > before[i]), cells[n].nameText.text + " gave nothing");
				}
		}
	}

	[Fact]
	public void A_real_money_item_is_given_only_when_the_store_reports_it_paid()
	{
		using (GameRun run = ReturningPlayer())
		{
			run.Press(Hud, "HudController.OpenStore", "Gems");
			run.Wait(0.2f);
			StoreCell gems = Cell("Handful of Gems");
			run.Press(gems.buyButton, "StoreCell.BuyButtonClick");
			run.Wait(0.2f);
			// A press with no payment completed gives nothing.
			Assert.Equal(0, SessionDb.DB.currency.Get(CurrencyType.Gems));
			for (int i = 1; i <= 2; i++)
			{
				// Marks the next billing for this product as paid. Each paid press adds 100 gems:
				// 100, then 200.
				Billing.BillingService.TestCompleteNext("com.example.champions.gems100");
				run.Press(gems.buyButton, "StoreCell.BuyButtonClick");
				run.Wait(0.2f);
				Assert.Equal(100 * i, SessionDb.DB.currency.Get(CurrencyType.Gems));
			}
		}
	}

	[Fact]
	public void After_a_data_reset_the_IAP_credits_pay_for_a_real_money_item()
	{
		// A fresh temporary directory, so no other test's PlayerPrefs are present. Reload reads
		// the prefs from it.
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-test-" + System.Guid.NewGuid().ToString("N"));
		System.Environment.SetEnvironmentVariable("GAME_DATA_DIR", dir);
		PlayerPrefs.Reload();
		// What the reset leaves on the device (SKApiHandler.DataResetCallback): the credits of 5 dollars spent.
		PlayerPrefs.SetInt("dataReset", 1);
		PlayerPrefs.SetInt("isCompensationRequired", 1);
		PlayerPrefs.SetInt("isIAPConversion", 1);
		PlayerPrefs.SetInt("IapCredits", 5);
		using (GameRun run = ReturningPlayer(dir))
		{
			Assert.Equal(5, SessionDb.DB.IapCredits);
			run.Press(Hud, "HudController.OpenStore", "Gems");
			run.Wait(0.2f);
			// With credits available, Handful of Gems shows its price as "1".
			Assert.Equal("1", Cell("Handful of Gems").costText.text);
			int gems = SessionDb.DB.currency.Get(CurrencyType.Gems);
			run.Press(Cell("Chest of Gems").buyButton, "StoreCell.BuyButtonClick");
			run.Wait(0.2f);
			// Chest of Gems gives 550 gems and uses all 5 credits. Conversion then ends.
			Assert.Equal(gems + 550, SessionDb.DB.currency.Get(CurrencyType.Gems));
			Assert.Equal(0, SessionDb.DB.IapCredits);
			Assert.False(SessionDb.DB.isIAPConversion);
			run.Press(Cell("Handful of Gems").buyButton, "StoreCell.BuyButtonClick");
			run.Wait(0.2f);
			// With no credits left and no payment completed, Handful of Gems gives nothing.
			Assert.Equal(gems + 550, SessionDb.DB.currency.Get(CurrencyType.Gems));
		}
	}

	[Fact]
	public void The_starter_pack_offer_is_shown_from_the_store_and_bought()
	{
		using (GameRun run = ReturningPlayer())
		{
			run.Press(Hud, "HudController.OpenStore", "Offers");
			run.Wait(0.2f);
			// The offer is opened from its banner, not the buy button.
			run.Press(Cell("Starter Pack").bannerButton.transform, "StoreCell.ShowBanner");
			run.Wait(0.2f);
			StarterPack pack = Object.FindObjectOfType<StarterPack>();
			Assert.Equal("$4.99", pack.cost.text);
			Billing.BillingService.TestCompleteNext("com.example.champions.starterpack");
			run.Press(pack.costButton, "StarterPack.BuyButonClick");
			run.Wait(0.2f);
			// Once paid, the pack closes and three dice of code o1470 are held.
			Assert.Null(Object.FindObjectOfType<StarterPack>());
			Assert.Equal(3, SessionDb.DB.GetAllTreasureDice().Count(d => d.tresureCode == "o1470"));
			// Store entry o1920 is no longer valid after the purchase.
			Assert.False(Utility.IsValid(GameDb.DB.GetStoreById("o1920")));
		}
	}

	[Fact]
	public void An_offers_pop_up_names_its_rewards_and_the_offer_stays_in_its_tab()
	{
		using (GameRun run = ReturningPlayer())
		{
			run.Cmd("call HudController.OpenStore Offers");
			run.Wait(0.5f);
			run.Press(Cell("Starter Pack").bannerButton.transform, "StoreCell.ShowBanner");
			run.Wait(0.5f);
			// Only texts whose parent is named "Name" are taken, in the order the panel holds
			// them.
			Assert.Equal(new[] { "Coins", "Gems", "Token Pack" }, Object.FindObjectOfType<StarterPack>().rewardPanelTransform.GetComponentsInChildren<Text>()
				.Where(t => t.transform.parent.name == "Name").Select(t => t.text));
			run.Cmd("call StarterPack.CloseButtonAction");
			run.Cmd("call HudController.OpenStore Offers");
			run.Wait(0.5f);
			// Closing the pop-up without buying leaves the offer and its price in the Offers tab.
			Assert.Equal("$4.99", Cell("Starter Pack").costText.text);
		}
	}

	/// <summary>The chest of a won battle on the knight, as the victory screen leaves it: a die opening in the given seconds
	/// (its token first, if asked).</summary>
	static void HeroDie(int seconds, bool tokenFirst = false)
	{
		// LINQ's OrderBy is stable. So with tokenFirst the category oc88 rewards move to the
		// front, and the rest keep their order.
		List<CombatReward> chest = GameDb.DB.GetDiceById("o1470").diceRewards.Select(r => r.Duplicate()).OrderBy(r => tokenFirst && r.categoryCode == "oc88" ? 0 : 1).ToList();
		// The die opens at the server time now plus seconds. GemsFactor is passed with it.
		Utility.AddTreasureToCharacter("o1276", chest, ServerTimer.Instance.ServerTimeStamp + seconds, GameDb.DB.masterValues.GemsFactor, "", 0);
	}

	/// <summary>Drags the die of the rewards panel onto its drop area.</summary>
	static void DragDie(GameRun run, DiceRewardsPanel panel)
	{
		// The drop area is found by the DiceDrop tag. The harness answers "dragged" when the drag
		// reached it.
		Assert.StartsWith("dragged", run.Cmd("drag " + GameRun.PathOf(panel.dragComponent) + " " + GameRun.PathOf(GameObject.FindGameObjectWithTag("DiceDrop").transform)));
	}

	[Fact]
	public void A_hero_die_counts_down_then_opens_for_its_rewards_at_any_time_of_a_run()
	{
		using (GameRun run = ReturningPlayer())
		{
			// Five minutes into the run, where a clock summed in floats once ran the panel's slide-back before its Invoke.
			HeroDie(300);
			run.Press(Hud, "HudController.DiceButtonClick");
			run.Wait(0.5f);
			DiceItem die = Object.FindObjectOfType<DiceItem>();
			Assert.Equal(DiceState.Timer_State, die.diceState);
			// 300 s shows as "05:00".
			Assert.Equal("05:00", die.timerText.text);
			// 301 s passes the 300 s end by a second, so the die can be claimed.
			run.Wait(301);
			Assert.Equal(DiceState.Claim_State, die.diceState);
			run.Press(die.claimButton, "DiceItem.RollTapAction");
			run.Wait(1);
			DragDie(run, Object.FindObjectOfType<DiceRewardsPanel>());
			run.Until(() => SessionDb.DB.GetCharacterById("o1276").tresureChest.Count == 0, 30);
			// The ranges are the bounds the die's random rewards may give.
			Assert.InRange(SessionDb.DB.currency.Get(CurrencyType.Coins), 50, 99);
			Assert.InRange(SessionDb.DB.currency.Get(CurrencyType.Gems), 2, 4);
			Assert.InRange(SessionDb.DB.GetTokenCount("o1441"), 1, 2);
		}
	}

	[Fact]
	public void A_die_holding_the_players_first_token_waits_on_its_hint_for_a_tap_and_opens()
	{
		using (GameRun run = ReturningPlayer())
		{
			// A player who has not had a token yet: the first one shows the tokens' hint.
			SessionDb.DB.GetTutorialSession().isTokenDialogueTutorialCompleted = false;
			// Zero seconds, so the die is claimable at once.
			HeroDie(0, true);
			run.Cmd("call HudController.DiceButtonClick");
			DiceItem die = null;
			run.Until(() => (die = Object.FindObjectOfType<DiceItem>()) != null && die.diceState == DiceState.Claim_State);
			run.Cmd("call " + GameRun.PathOf(die.claimButton) + " DiceItem.RollTapAction");
			run.Wait(1);
			DiceRewardsPanel panel = Object.FindObjectOfType<DiceRewardsPanel>();
			DragDie(run, panel);
			run.Wait(15);
			// Fifteen seconds after the drag the token is still not given, because the hint waits
			// for a tap.
			Assert.Equal(0, SessionDb.DB.GetTokenCount("o1441"));
			// The exact reply shows the tap handler ran once with no error text.
			Assert.Equal("called DiceRewardsPanel.OnTapAction\n", run.Cmd("call " + GameRun.PathOf(panel.tapAnyWhereButton) + " DiceRewardsPanel.OnTapAction"));
			run.Until(() => SessionDb.DB.GetCharacterById("o1276").tresureChest.Count == 0, 30);
			Assert.InRange(SessionDb.DB.GetTokenCount("o1441"), 1, 2);
			run.Cmd("call DiceRewardsPanel.CloseButtonAction");
			run.Until(() => Object.FindObjectOfType<DiceRewardsPanel>() == null);
			run.Cmd("call HudController.OpenStore Coins");
			// After the panel closes, the store screen opens normally.
			Assert.Equal("Store/StoreScreen", UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName());
		}
	}

	[Theory]
	[InlineData(25, true)]
	[InlineData(9, false)]
	public void A_hero_die_opens_at_once_for_the_gems_of_its_time_left(int gems, bool opened)
	{
		using (GameRun run = ReturningPlayer())
		{
			// An hour left, which costs 10 gems to open at once.
			HeroDie(3600);
			SessionDb.DB.currency.Set(CurrencyType.Gems, gems);
			run.Press(Hud, "HudController.DiceButtonClick");
			run.Wait(0.5f);
			DiceItem die = Object.FindObjectOfType<DiceItem>();
			run.Press(die.claimButton, "DiceItem.RollTapAction");
			PressAlert(run);
			run.Wait(0.2f);
			// With 25 gems the die opens and 25 − 10 = 15 remain. With 9 the purchase fails, and
			// the die and gems stay as they were.
			Assert.Equal(opened ? DiceState.Claim_State : DiceState.Timer_State, die.diceState);
			Assert.Equal(opened ? gems - 10 : gems, SessionDb.DB.currency.Get(CurrencyType.Gems));
			// diceEndTime is a string of seconds. Opening moves it to now or earlier.
			Assert.Equal(opened, int.Parse(SessionDb.DB.GetCharacterById("o1276").diceEndTime) <= ServerTimer.Instance.ServerTimeStamp);
		}
	}

	[Fact]
	public void Todays_daily_reward_is_claimed_once()
	{
		using (GameRun run = ReturningPlayer())
		{
			// The panel appears by itself within 2 s of the menu opening.
			run.Until(() => Object.FindObjectOfType<DailyRewards>() != null, 2);
			DailyRewards panel = Object.FindObjectOfType<DailyRewards>();
			Assert.Equal("100", panel.rewardCountText.text);
			run.Press(panel.claimButton, "DailyRewards.ClaimButtonAction");
			run.Wait(3);
			// The player starts with no coins, so the claim's 100 is the whole balance.
			Assert.Equal(100, SessionDb.DB.currency.Get(CurrencyType.Coins));
			Assert.Equal(DailyRewardItem.DailyRewardStatus.Claimed, DailyRewardCalculation.GetTodayStatus());
			Assert.False(panel.claimButton.interactable);
			run.Press(panel.CloseButtonObj.transform, "DailyRewards.CloseButtonAction");
			run.Wait(1);
			// What the menu does each time its doors open.
			GameManager.Instance.ShowDailyRewards();
			run.Wait(1);
			// Today is already claimed, so the panel is not shown again.
			Assert.Null(Object.FindObjectOfType<DailyRewards>());
		}
	}

	/// <summary>The wheel's prizes as the player holds them: coins, xp, gems and fire tokens.</summary>
	static int[] Prizes()
	{
		// Fixed order: coins, xp of o615, gems, token o1444.
		return new[] { SessionDb.DB.currency.Get(CurrencyType.Coins), SessionDb.DB.GetCharacterById("o615").xp,
			SessionDb.DB.currency.Get(CurrencyType.Gems), SessionDb.DB.GetTokenCount("o1444") };
	}

	/// <summary>Spins and says which prize (its index in Prizes) grew, by how much.</summary>
	static (int, int) Spin(GameRun run, SpinWheel wheel)
	{
		int[] before = Prizes();
		run.Press(wheel.spinButton, "SpinWheel.SpinButtonAction");
		run.Wait(1);
		run.Until(() => !wheel.isSpinning, 10);
		int[] after = Prizes();
		// Exactly one prize must have changed, or the spin gave more or less than one prize.
		int[] won = Enumerable.Range(0, 4).Where(i => after[i] != before[i]).ToArray();
		Assert.Single(won);
		return (won[0], after[won[0]] - before[won[0]]);
	}

	/// <summary>The rewards page's spin button, and the wheel it opens.</summary>
	static SpinWheel OpenWheel(GameRun run)
	{
		// The third argument is passed to the handler as "False".
		run.Press(Object.FindObjectOfType<MainPanelRewards>().spinButton, "MainPanelRewards.OnClickSpin", "False");
		run.Wait(1);
		return Object.FindObjectOfType<SpinWheel>();
	}

	[Fact]
	public void The_daily_wheel_gives_the_prize_it_stops_on_for_the_free_spin_then_for_gems()
	{
		using (GameRun run = ReturningPlayer())
		{
			// What a play has earned.
			SessionDb.DB.currency.Set(CurrencyType.Gems, 10);
			SpinWheel wheel = OpenWheel(run);
			// Prize sizes by index in Prizes: 200 coins, 80 xp, 8 gems or 4 tokens.
			int[] counts = { 200, 80, 8, 4 };
			(int prize, int count) = Spin(run, wheel);
			Assert.Equal(counts[prize], count);
			Assert.Equal(0, SessionDb.DB.GetDailySpinInfo().freeSpinCount);
			// Gems are read after the free spin, which may itself have won 8.
			int gems = SessionDb.DB.currency.Get(CurrencyType.Gems);
			run.Press(wheel.buySpinButtonObject.transform, "SpinWheel.BuySpinButtonAction");
			PressAlert(run);
			PressAlert(run);
			// A bought spin costs 5 gems, taken after both alerts are pressed.
			Assert.Equal(gems - 5, SessionDb.DB.currency.Get(CurrencyType.Gems));
			(prize, count) = Spin(run, wheel);
			Assert.Equal(counts[prize], count);
		}
	}

	/// <summary>The wheel's opening clip ends in LaunchCompleted, which shows its close, spins left or not.</summary>
	[Fact]
	public void A_wheel_opened_again_with_no_spin_left_shows_its_close_once_open_and_the_close_removes_it()
	{
		using (GameRun run = ReturningPlayer())
		{
			SpinWheel wheel = OpenWheel(run);
			// This uses the free spin, so the wheel reopens with none left.
			Spin(run, wheel);
			run.Press(wheel.closeButton, "SpinWheel.CloseAction");
			run.Wait(1);
			run.Press(OpenWheel(run).closeButton, "SpinWheel.CloseAction");
			run.Wait(1);
			Assert.Null(Object.FindObjectOfType<SpinWheel>());
		}
	}

	[Fact]
	public void A_spin_counts_for_the_daily_quest_whose_reward_is_then_collected()
	{
		using (GameRun run = ReturningPlayer())
		{
			MainPanelRewards rewards = Object.FindObjectOfType<MainPanelRewards>();
			Spin(run, OpenWheel(run));
			// A single Spin quest must exist, and the spin completed it.
			DailyQuestActivity quest = SessionDb.DB.GetDailyQuestInfo().questActivityList.Single(q => q.questActivity == QuestActivity.Spin);
			Assert.True(quest.isCompleted);
			run.Press(rewards.dailyQuestButton, "MainPanelRewards.OnClickDailyQuest", "False");
			run.Wait(1);
			// The quest day's timer counts down while the panel is open.
			Text timer = Object.FindObjectOfType<QuestView>().timerText;
			string shown = timer.text;
			run.Wait(3);
			Assert.NotEqual(shown, timer.text);
			// Items with an empty title are left out. The spin quest must be the only one
			// claimable.
			QuestItem[] items = Object.FindObjectsOfType<QuestItem>().Where(i => i.titleText.text != "").ToArray();
			Assert.Equal(new[] { "Spin the wheel" }, items.Where(i => i.claimButton.interactable).Select(i => i.titleText.text));
			int xp = SessionDb.DB.GetCharacterById("o615").xp;
			run.Press(items.Single(i => i.claimButton.interactable).claimButton, "QuestItem.ClaimButtonAction");
			// Claiming gives o615 30 xp and marks the reward collected.
			Assert.Equal(xp + 30, SessionDb.DB.GetCharacterById("o615").xp);
			Assert.True(quest.isRewardCollected);
		}
	}

	[Fact]
	public void Opening_a_die_earns_the_first_star_of_its_achievement_and_the_star_is_claimed()
	{
		using (GameRun run = ReturningPlayer())
		{
			MainPanelRewards rewards = Object.FindObjectOfType<MainPanelRewards>();
			// "True" opens the treasure panel on a die the player can drag.
			run.Press(rewards.treasureButton, "MainPanelRewards.OnClickTreasures", "True");
			run.Wait(1);
			DragDie(run, Object.FindObjectOfType<DiceRewardsPanel>());
			// The free die is opened once its count drops to 0.
			run.Until(() => SessionDb.DB.GetDailySpinInfo().freeDiceCount == 0, 30);
			AchievementInfo dice = SessionDb.DB.GetAchievementById("o3504");
			Assert.Equal(1, dice.starCollected);
			run.Press(rewards.achievementButton, "MainPanelRewards.OnClickAchievement");
			run.Wait(3);
			AchievementItem item = Object.FindObjectsOfType<AchievementItem>().Single(i => i.titleText.text == "Open # dice");
			Assert.True(item.claimButtonObj.activeSelf && item.claimButton.interactable);
			int gems = SessionDb.DB.currency.Get(CurrencyType.Gems);
			run.Press(item.claimButton, "AchievementItem.ClaimButtonAction");
			// The first star pays 5 gems.
			Assert.Equal(gems + 5, SessionDb.DB.currency.Get(CurrencyType.Gems));
			// The first star is marked claimed and the other two remain.
			Assert.Equal("1,0,0", dice.status);
			Assert.False(item.claimButtonObj.activeSelf);
		}
	}

	[Fact]
	public void The_wheels_ad_spin_is_refused_while_no_ad_is_ready_and_given_once_an_ad_finishes()
	{
		using (GameRun run = ReturningPlayer())
		{
			SpinWheel wheel = OpenWheel(run);
			Spin(run, wheel);
			// With the free spin used, the ad offer appears.
			Assert.True(wheel.spinAdRewards.activeSelf);
			run.Press(wheel.spinAdRewards.transform.Find("AdButton"), "SpinWheel.FreeWheelAdButton");
			run.Wait(0.5f);
			// No ad is ready, so an alert shows and no spin is given.
			Assert.NotNull(Object.FindObjectOfType<AdRewardsAlert>());
			Assert.Equal(0, SessionDb.DB.GetDailySpinInfo().freeSpinCount);
			// The next ad request finishes, so the next press earns a spin.
			Advertisement.TestFinishNext();
			run.Press(wheel.spinAdRewards.transform.Find("AdButton"), "SpinWheel.FreeWheelAdButton");
			run.Wait(0.5f);
			Assert.Equal(1, SessionDb.DB.GetDailySpinInfo().freeSpinCount);
			Assert.True(wheel.spinButtonObject.activeSelf);
			Assert.True(SessionDb.DB.isAdsSpin);
		}
	}

	[Theory]
	[InlineData(true, DailyRewardItem.DailyRewardStatus.Claimed)]
	[InlineData(false, DailyRewardItem.DailyRewardStatus.Missed)]
	public void A_day_later_the_next_reward_is_ready_and_a_day_left_unclaimed_is_missed(bool claimed, DailyRewardItem.DailyRewardStatus firstDay)
	{
		using (GameRun run = ReturningPlayer())
		{
			run.Until(() => Object.FindObjectOfType<DailyRewards>() != null, 2);
			if (claimed) run.Press(Object.FindObjectOfType<DailyRewards>().claimButton, "DailyRewards.ClaimButtonAction");
			DailyRewardSession days = SessionDb.DB.GetDailyRewardInfo();
			Assert.Equal(claimed ? DailyRewardItem.DailyRewardStatus.Claimed : DailyRewardItem.DailyRewardStatus.ReadyToClaim, DailyRewardCalculation.GetTodayStatus());
			run.Cmd("pause");
			// One day plus a second, so the next reward day has begun.
			run.Cmd("wait 86401");
			run.Cmd("resume");
			run.Wait(1);
			Assert.Equal(DailyRewardItem.DailyRewardStatus.ReadyToClaim, DailyRewardCalculation.GetTodayStatus());
			Assert.Equal(2, days.today);
			// Day 1's status shows whether it was claimed or missed. Either way the next day is
			// ready.
			Assert.Equal((int)firstDay, days.dayStatusList[0].status);
		}
	}
}
