/*
 * Checks the data layer through its own calls rather than the screens. Most tests start a run to
 * the main menu, read GameDb records and the player's SessionDb, and change them through Utility
 * and SessionDb calls. They then check the results, the events raised and the HUD texts. The
 * theories on health, damage and abilities build a CharacterInfo by hand and need no run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The game's data: GameDb from the shipped game info, the player's SessionDb and the model rules.</summary>
public class DataTests
{
	[Fact]
	public void GameDb_finds_the_shipped_records_by_id_and_lists_them_and_a_new_player_starts_from_it()
	{
		using (GameRun.ToMainMenu())
		{
			GameDb db = GameDb.DB;
			Assert.Equal("Mage", db.GetCharacterById("o545").name);
			Assert.Equal("Rare", db.GetTierById("o1013").name);
			Assert.Equal("The Ambush", db.GetCombatById("o2002").name);
			Assert.Null(db.GetCharacterById("o999"));
			Assert.Equal(1, db.GetEpisodeNo("o963"));
			Assert.Equal(2, db.GetCombatLevel("o962", "o2002"));
			List<CharacterInfo> rare = db.GetCharactersByTier("o1013");
			Assert.Contains(rare, c => c.id == "o2106");
			// A character's tier is stored as the tier category and the tier id joined by a dash,
			// here oc71-o1013.
			Assert.All(rare, c => Assert.Equal("oc71-o1013", c.tier));
			List<StoreInfo> dice = db.GetAllStoresForProductType(Constants.TREASURE_DICE_category);
			Assert.Contains(dice, s => s.id == "o1149");
			Assert.All(dice, s => Assert.StartsWith("oc78-", s.productType));
			Assert.Contains(db.GetAllLockedCharacters(), c => c.id == "o2101");
			Assert.DoesNotContain(db.GetAllLockedCharacters(), c => c.id == "o615");
			// GetObject by category returns a record with the same id as GetCharacterById, but a
			// different instance.
			ATBaseModel card = db.GetObject(Constants.CHARACTER_CARD_CATEGORY, "o545");
			Assert.Equal("o545", card.id);
			Assert.NotSame(db.GetCharacterById("o545"), card);

			SessionDb session = SessionDb.DB;
			// A new player owns only o615 and starts in episode o962 with no battles won.
			Assert.Equal(new[] { "o615" }, session.GetAllCharacters().Select(c => c.id));
			Assert.Equal(0, session.GetEpisodeWonBattlesCount());
			Assert.Equal("o962", session.GetCurrentEpisodeCode());
		}
	}

	[Fact]
	public void Unlocking_a_character_gives_the_player_a_copy_with_its_cards()
	{
		using (GameRun.ToMainMenu())
		{
			SessionDb db = SessionDb.DB;
			string unlocked = null;
			db.OnCharacterUnlock += id => unlocked = id;
			// The record is duplicated, so the card count set here never reaches GameDb, as the
			// check below confirms.
			CharacterInfo locked = (CharacterInfo)GameDb.DB.GetCharacterById("o2101").Duplicate();
			locked.collectedCardCount = 7;
			db.AddLockedCharacter(locked);
			// Unlocking from the locked list moves the character to the owned list with its cards,
			// removes it from the locked list and raises OnCharacterUnlock with its id.
			Utility.UnlockCharacter(db.GetLockedCharacterById("o2101"));
			CharacterInfo owned = db.GetCharacterById("o2101");
			Assert.True(owned.isUnlocked);
			Assert.Equal(7, owned.collectedCardCount);
			Assert.Null(db.GetLockedCharacterById("o2101"));
			Assert.Equal("o2101", unlocked);
			Assert.False(GameDb.DB.GetCharacterById("o2101").isUnlocked);
			owned.Level = 3;
			// Unlocking a character the player already owns keeps the owned object and its level.
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2101"));
			Assert.Same(owned, db.GetCharacterById("o2101"));
			Assert.Equal(3, owned.Level);
		}
	}

	/// <summary>The player's level is the one its total xp reaches in the xp table (0, 100, 250, 450, 700), up to the
	/// last; the HUD shows it.</summary>
	[Theory]
	[InlineData(99, 1)]
	[InlineData(100, 2)]
	[InlineData(260, 3)]
	[InlineData(5000, 5)]
	public void Xp_raises_the_level_it_reaches(int xp, int level)
	{
		using (GameRun.ToMainMenu())
		{
			// Stays 0 unless OnCharacterLevelUp fires. For example, 99 xp is below the 100 of
			// level 2, so the level stays 1 and no event comes. 260 passes 250 but not 450, giving
			// 3, and 5000 stops at the last level, 5.
			int raisedTo = 0;
			SessionDb.DB.OnCharacterLevelUp += (id, to) => raisedTo = to;
			Utility.UpdateCharacterXp("o615", xp, true, true);
			Assert.Equal(level, Utility.GetCharacterLevel("o615"));
			Assert.Equal(level > 1 ? level : 0, raisedTo);
			Assert.Equal(level > 1, SessionDb.DB.isCCleveledUp);
			Assert.Equal(level.ToString(), UIManager.Instance.HudControllerInstance.CCLevelText.text);
		}
	}

	[Fact]
	public void Rank_and_tier_up_cost_what_the_tier_asks_and_bring_the_next_costs()
	{
		using (GameRun.ToMainMenu())
		{
			SessionDb db = SessionDb.DB;
			// The mage starts at rank 1 of the common tier, so its card maximum is that tier's
			// rank-1 card need.
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o545"));
			CharacterInfo mage = db.GetCharacterById("o545");
			TierInfo common = GameDb.DB.GetTierById("o1012"), rare = GameDb.DB.GetTierById("o1013");
			db.currency.Add(CurrencyType.Coins, 2000);
			Assert.Equal(common.RankRequirements(1).cardCount, mage.RankCardMaxCount);

			// The test pays the rank cost itself. The balance check below shows that
			// UpdateCharacterRank charges nothing more, and that the rank-1 token maximum equals
			// the tier's rank-1 token count.
			db.currency.Deduct(CurrencyType.Coins, mage.RankTokenMaxCount, "upgrade");
			Utility.UpdateCharacterRank("o545", 2);
			Assert.Equal(2000 - common.RankRequirements(1).tokenCount, db.currency.Get(CurrencyType.Coins));
			Assert.Equal(common.RankRequirements(2).cardCount, mage.RankCardMaxCount);
			Assert.Equal(common.RankRequirements(2).tokenCount, mage.RankTokenMaxCount);

			// The tier-up cost is the common tier's first tier requirement. After the move to the
			// rare tier, the maxima come from that tier at the current rank 2.
			db.currency.Deduct(CurrencyType.Coins, common.TierRequirements(0).coinsCount, "TierUp");
			Utility.UpdateCharacterTier("o545", "oc71-o1013");
			Assert.Equal(2000 - common.RankRequirements(1).tokenCount - common.TierRequirements(0).coinsCount, db.currency.Get(CurrencyType.Coins));
			Assert.Equal(rare.RankRequirements(2).cardCount, mage.RankCardMaxCount);
			Assert.Equal(rare.LevelRequirements(1).tokenCount, mage.LevelTokenMaxCount);

			// A rank past the rare tier's last row has no next cost, which shows as -1.
			Utility.UpdateCharacterRank("o545", rare.ranksRequirements.Count + 1);
			Assert.Equal(-1, mage.RankCardMaxCount);
		}
	}

	[Fact]
	public void Currency_earned_and_spent_shows_on_the_HUD_never_goes_below_zero_and_a_shortfall_is_told()
	{
		using (GameRun.ToMainMenu())
		{
			Currency currency = SessionDb.DB.currency;
			HudController hud = UIManager.Instance.HudControllerInstance;
			currency.Add(CurrencyType.Coins, 150);
			// The HUD coin text follows each change: 150, then 100 after spending 50, which is
			// also counted as coins spent.
			Assert.Equal("150", hud.CoinText.text);
			currency.Deduct(CurrencyType.Coins, 50, "upgrade");
			Assert.Equal("100", hud.CoinText.text);
			Assert.Equal(50, SessionDb.DB.AnalyticsCoinsSpent);
			// Spending 10 gems that are not held leaves the gem balance at 0.
			currency.Deduct(CurrencyType.Gems, 10, "upgrade");
			Assert.Equal(0, currency.Get(CurrencyType.Gems));

			// Asking for 160 coins while holding 100 fails and opens an alert showing the 60
			// missing. With false as the third argument, 100 passes and the check spends nothing.
			Assert.False(currency.Contains(CurrencyType.Coins, 160));
			AlertView alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
			Assert.Equal("60", alert.m_TextValue.text);
			Assert.True(currency.Contains(CurrencyType.Coins, 100, false));
			Assert.Equal(100, currency.Get(CurrencyType.Coins));
		}
	}

	[Fact]
	public void Won_battles_keep_their_stars_and_move_the_story_on()
	{
		using (GameRun.ToMainMenu())
		{
			SessionDb db = SessionDb.DB;
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 3, 0);
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2002", 2, 0);
			// Two of the episode's battles are finished, and o2003, the next one, is current.
			Assert.Equal(2, db.GetFinishedLevelsInEpisode(0));
			Assert.Equal("o2003", db.GetCurrentBattleCode());
			Assert.False(Utility.IsEpisodeCompleted("o962"));

			// The third win completes o962 and moves the story to episode o963 at battle o2011.
			// Its last argument of 1 is what GetEpisodeHardBattlesCount counts.
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2003", 1, 1);
			Assert.True(Utility.IsEpisodeCompleted("o962"));
			Assert.Equal(2, db.GetCurrentEpisodeIndex());
			Assert.Equal("o963", db.GetCurrentEpisodeCode());
			Assert.Equal("o2011", db.GetCurrentBattleCode());
			Assert.Equal(3, Utility.GetStoryModeBattleStar("o962", "o2001"));
			Assert.Equal(1, db.GetEpisodeHardBattlesCount());

			// A record with -1 stars does not complete o2011, and the won count stays at the three
			// battles of o962.
			Utility.AddUpdateCompletedStoryModeBattle("o963", "o2011", -1, -1);
			Assert.False(Utility.IsStoryModeBattleCompleted("o963", "o2011"));
			Assert.Equal(3, db.GetEpisodeWonBattlesCount());
		}
	}

	[Fact]
	public void A_session_written_and_read_back_is_the_same()
	{
		using (GameRun.ToMainMenu())
		{
			SessionDb db = SessionDb.DB;
			db.currency.Add(CurrencyType.Coins, 321);
			db.currency.LivesEndTime = 12345;
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o2101"));
			Utility.UnlockCharacter(GameDb.DB.GetCharacterById("o545"));
			db.AddLockedCharacter(GameDb.DB.GetCharacterById("o2102"));
			Utility.UpdateCharacterXp("o545", 260);
			Utility.UpdateCharacterRank("o545", 2);
			db.AddToken(Constants.MightTokenCode, 4);
			db.AddArtifact("o3201", 1, 2);
			db.AddTrick("o3101", 1, 3);
			db.AddTrickToCharacter("o545", "o3101", 1, 2, 0);
			db.AddArtifactToCharacter("o545", "o3201", 1, 1, 1);
			db.AddTreasureDice(new TreasureDiceInfo { tresureCode = "o1470", battleCode = "o2001", episodeInfo = "o962", name = "Loot Dice", endTime = 99 });
			Utility.AddUpdateCompletedStoryModeBattle("o962", "o2001", 2, 1);
			db.SetChestGivenInBattle("o962", "o2001", true);
			db.IncreaseCombatTries("o962", "o2002");
			db.AddPvPAttackStatusInfo("b1", 1);
			db.isLootDiceTutorial = true;
			db.IapCredits = 7;
			// The JSON taken before writing is the reference that the read-back must match
			// exactly.
			string written = db.ToJson(false);

			db.Write();
			db.ReadSessionFile();
			Assert.Equal(written, db.ToJson(false));
			Assert.Equal(321, db.currency.Get(CurrencyType.Coins));
			Assert.Equal("o3101", db.GetCharacterById("o545").tricks[0].id);
		}
	}

	/// <summary>Health and damage come from the level's entry of the tables, past them (or without them) from the base
	/// values; power weighs damage by 6.18.</summary>
	[Theory]
	[InlineData(true, 1, 100, 20, 44)]
	[InlineData(true, 5, 140, 28, 62)]
	[InlineData(true, 7, 100, 20, 44)]
	[InlineData(false, 3, 100, 20, 48)]
	public void A_characters_health_damage_and_power_follow_its_level(bool tables, int level, int health, int damage, int power)
	{
		// With tables, level n reads entry n-1, so level 5 gives 140 and 28. Level 7 is past the
		// five entries and falls back to the base 100 and 20, as level 3 does without tables.
		CharacterInfo mage = new CharacterInfo { baseHealth = 100, baseDamage = 20, level = level };
		if (tables)
		{
			mage.healthValues = new[] { 100, 110, 120, 130, 140 };
			mage.damageValues = new[] { 20, 22, 24, 26, 28 };
		}
		Assert.Equal(health, mage.Health);
		Assert.Equal(damage, mage.Damage);
		Assert.Equal(health, mage.HealthForLevel(level));
		Assert.Equal(damage, mage.DamageForLevel(level));
		Assert.Equal(power, mage.Power);
	}

	/// <summary>An ability's level at a rank is the highest its rank rows give at or below that rank.</summary>
	[Theory]
	[InlineData(0, 1, 2)]
	[InlineData(2, 1, 2)]
	[InlineData(3, 2, 2)]
	public void A_characters_abilities_follow_its_rank(int rank, int shotLevel, int abilities)
	{
		CharacterInfo mage = new CharacterInfo
		{
			baseAttackInfo = new[] { new AttackInfo { id = "o3002" }, new AttackInfo { id = "o3003" } },
			ranksStats = new List<RankStats>
			{
				new RankStats { rank = 1, abilityStats = new RankAbilityStats { abilityCode = "o3002", abilityLevel = 1 } },
				new RankStats { rank = 1, abilityStats = new RankAbilityStats { abilityCode = "o3003", abilityLevel = 1 } },
				new RankStats { rank = 3, abilityStats = new RankAbilityStats { abilityCode = "o3002", abilityLevel = 2 } },
			},
		};
		// Rank 2 has no row of its own, so o3002 keeps level 1 from rank 1, and rank 3 raises it
		// to 2. Rank 0, below every row, still lists both abilities at level 1.
		AttackInfo[] attacks = mage.GetRankAbilities(rank);
		Assert.Equal(abilities, attacks.Length);
		Assert.Equal(shotLevel, attacks.First(a => a.id == "o3002").level);
		// For the rank-0 row, GetAbilityLevel is asked at rank 1 instead, where o3002 is at level
		// 1.
		Assert.Equal(rank == 0 ? 1 : shotLevel, mage.GetAbilityLevel("o3002", rank == 0 ? 1 : rank));
		// Rank 3 is the first rank whose rows give o3002 level 2.
		Assert.Equal(3, mage.GetAbilityLevelUpRank("o3002", 2));
	}

	[Fact]
	public void A_characters_json_read_back_gives_the_same_character()
	{
		using (GameRun.ToMainMenu())
		{
			// Works on a duplicate so the GameDb record is left unchanged.
			CharacterInfo mage = (CharacterInfo)GameDb.DB.GetCharacterById("o545").Duplicate();
			mage.level = 3;
			mage.xp = 260;
			mage.rank = 2;
			mage.collectedCardCount = 9;
			mage.tier = "oc71-o1013";
			mage.tricks[0] = (TrickInfo)GameDb.DB.GetTrickById("o3101").Duplicate();
			mage.artifacts[2] = (ArtifactInfo)GameDb.DB.GetArtifactById("o3201").Duplicate();
			mage.tresureChest = new List<CombatReward> { new CombatReward { id = "o1070", categoryCode = "oc58", rewardCount = 40, UnlockStyle = 1 } };
			mage.diceEndTime = "500";
			JSONObject json = mage.ToJsonObject();

			CharacterInfo read = (CharacterInfo)GameDb.DB.GetCharacterById("o545").Duplicate();
			// The JSON goes through its text form into a fresh duplicate, and the re-serialized
			// text must match the first exactly.
			read.FromJsonObject(new JSONObject(json.ToString()));
			Assert.Equal(json.ToString(), read.ToJsonObject().ToString());
			Assert.Equal(3, read.Level);
			// The second trick slot, not set above, comes back null.
			Assert.Null(read.tricks[1]);
			Assert.Equal("o3201", read.artifacts[2].id);
			Assert.Equal(40, read.tresureChest[0].rewardCount);
		}
	}
}
