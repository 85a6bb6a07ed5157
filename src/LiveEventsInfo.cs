/*
 * Holds a live event's setup and the player's progress in it: schedule strings, arena restrictions
 * and rewards, trophy bands, PvP matching ranges, per-level cost entries, battle stats and saved
 * heroes. EntryCost, BattleReward and RevengeReward index liveEventCostModel by level and fall
 * back to its last entry, and GetTrophyRangeId maps a trophy count to a band. FromJsonObject and
 * ToJsonObject exchange the progress fields on top of the base model's JSON. Duplicate gives the
 * copy a new BattleStat list but shares the other lists and arrays it assigns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class LiveEventsInfo : ATBaseModel
{
    /// <summary>
    /// Stays at -1 until FromJsonObject reads "eventStar".
    /// </summary>
    public int eventStar = -1;
    public string timeForEvent;
    public string eventStartDate;
    public string liveEventDuration;
    public string eventRestrictionDetails;
    public int heroCount;
    public int enemyCount;
    public string arenaType;
    public List<ArenaRestriction> arenaRestriction;
    public List<LeaderBoardRewardsDistribution> leaderBoardRewardsDistribution;
    public List<ArenaRewards> arenaRewards;
    /// <summary>
    /// Stored under the "savedCharacters" key in JSON.
    /// </summary>
    public List<string> liveEventCharList = new List<string>();
    public string characterCode;
    public bool isRewardCollected;
    public TrophiesReward[] trophyRewards = new TrophiesReward[0];
    public MatchingAlgorithm[] pvpDescription;

    #region PVPCompatibilityMatchingParameters
    /// <summary>
    /// Each min/max pair bounds one stat for PvP matching; nothing in this class reads them.
    /// </summary>
    public int minPowerRange;
    public int maxPowerRange;
    public int minHealthRange;
    public int maxHealthRange;
    public int minDamageRange;
    public int maxDamageRange;
    public int minPlayerLevelRange;
    public int maxPlayerLevelRange;
    public int minEventScoreRange;
    public int maxEventScoreRange;
    #endregion
   
    public int totalPlayedCount;
    public int totalWonCount;
    public int[] difficultyPercentages;
    public string tresureChestCode;
    public string diceEndTime;
    public float speedUpFactor;
    public int revangeCoolDown;
    public int defenceClaimExpiresIn;
    public int dailyRewardClaimDuration;
    public int attackWinTrophies;
    public int attackLostTrophies;
    public int defenceWinTrophies;
    public int defenceLostTrophies;
    /// <summary>
    /// Ordered by level: EntryCost, BattleReward and RevengeReward read the entry at index level,
    /// and a level past the end reads the last entry.
    /// </summary>
    public LiveEventCostModel[] liveEventCostModel;
    public int rewardClaimedTime;
    public CombatMode combatMode;

    /// <summary>
    /// Filled from, and written to, the "heroArray" key.
    /// </summary>
    public List<string> heroTeam = new List<string>();
    public List<ChapterStat> chapterStatsList = new List<ChapterStat>();
    public List<CombatStat> BattleStat = new List<CombatStat>();
    /// <summary>
    /// Filled with CharacterInfo models looked up in GameDb.DB during FromJsonObject.
    /// </summary>
    public List<CharacterInfo> heroInfoList = new List<CharacterInfo>();

    public LiveEventsInfo()
    {
    }

    /// <summary>
    /// Only BattleStat gets a new list, and even that list holds the same CombatStat objects;
    /// difficultyPercentages, liveEventCharList, chapterStatsList, heroInfoList, trophyRewards and
    /// liveEventCostModel are shared with the source, so edits to their contents show in both.
    /// </summary>
    public override ATBaseModel Duplicate()
    {
        LiveEventsInfo model = new LiveEventsInfo();

        model.id = this.id;
        model.categoryCode = this.categoryCode;
        model.description = this.description;
        model.level = this.level;
        model.name = this.name;
        model.cost = this.cost;
        model.currencyType = this.currencyType;

        model.arenaType = this.arenaType;
         
        model.BattleStat = this.BattleStat.ToList();
        model.eventStar = this.eventStar;
        model.isRewardCollected = isRewardCollected;
        model.characterCode = characterCode;

        model.totalPlayedCount = this.totalPlayedCount;
        model.totalWonCount = this.totalWonCount;
        model.difficultyPercentages = this.difficultyPercentages;
        model.liveEventCharList = this.liveEventCharList;
        model.chapterStatsList = this.chapterStatsList;
        model.heroInfoList = heroInfoList;
        model.tresureChestCode = this.tresureChestCode;
        model.diceEndTime = this.diceEndTime;
        model.speedUpFactor = this.speedUpFactor;
        model.trophyRewards = trophyRewards;

        model.timeForEvent = timeForEvent;
        model.liveEventDuration = this.liveEventDuration;
        model.eventStartDate = this.eventStartDate;
        model.eventRestrictionDetails = eventRestrictionDetails;


        model.revangeCoolDown = revangeCoolDown;
        model.defenceClaimExpiresIn = defenceClaimExpiresIn;
        model.dailyRewardClaimDuration = dailyRewardClaimDuration;
        model.attackWinTrophies = attackWinTrophies;
        model.attackLostTrophies = attackLostTrophies;
        model.defenceWinTrophies = defenceWinTrophies;
        model.defenceLostTrophies = defenceLostTrophies;
        model.rewardClaimedTime = rewardClaimedTime;
        model.liveEventCostModel = liveEventCostModel;

        model.combatMode = combatMode;
        return model;
    }

    /// <summary>
    /// Returns the entry cost for a level. With three entries, level 1 reads index 1 and level 5
    /// reads index 2, the last entry. With no entries the cost is 0.
    /// </summary>
    public int EntryCost(int level)
    {
        int gemsCost = 0;

        if (liveEventCostModel.Length > 0)
        {
            if (level < liveEventCostModel.Length)
            {
                gemsCost = liveEventCostModel[level].entryCost;
            }
            else
            {
                gemsCost = liveEventCostModel[liveEventCostModel.Length - 1].entryCost;
            }
        }

        return gemsCost;
    }

    /// <summary>
    /// Uses the same lookup as EntryCost to return battle rewards; the result is null when there
    /// are no cost entries.
    /// </summary>
    public CombatReward[] BattleReward(int level)
    {
        CombatReward[] battleReward = null;

        if (liveEventCostModel.Length > 0)
        {
            if (level < liveEventCostModel.Length)
            {
                battleReward = liveEventCostModel[level].battleReward;
            }
            else
            {
                battleReward = liveEventCostModel[liveEventCostModel.Length - 1].battleReward;
            }
        }

        return battleReward;
    }

    /// <summary>
    /// Uses the same lookup for revenge rewards; the result is null when there are no cost entries.
    /// </summary>
    public CombatReward[] RevengeReward(int level)
    {
        CombatReward[] revengeReward = null;

        if (liveEventCostModel.Length > 0)
        {
            if (level < liveEventCostModel.Length)
            {
                revengeReward = liveEventCostModel[level].revengeReward;
            }
            else
            {
                revengeReward = liveEventCostModel[liveEventCostModel.Length - 1].revengeReward;
            }
        }

        return revengeReward;
    }

    /// <summary>
    /// Returns the trophyRangeId of the first band whose MinTrophies and MaxTrophies, both
    /// inclusive, contain the count. For a band of 0 to 99, a count of 99 matches and 100 does not.
    /// With no match the method returns 1.
    /// </summary>
    public int GetTrophyRangeId(int currentTrophyCount)
    {
        TrophiesReward entity = trophyRewards.Where(x => x.MinTrophies <= currentTrophyCount && x.MaxTrophies >= currentTrophyCount).ToList().FirstOrDefault();
        if (entity != null)
        {
            return entity.trophyRangeId;
        }

        return 1;
    }

    /// <summary>
    /// Reads the base fields first and then the event fields. Most keys are optional and leave
    /// their field unchanged when missing, but arenaType, eventStar, isRewardCollected and
    /// characterCode are read without a presence check.
    /// </summary>
    public override void FromJsonObject(JSONObject jsonObj)
    {
        base.FromJsonObject(jsonObj);
        JSONObject battlesObj = jsonObj["battles"];
        // A present "battles" array replaces BattleStat entirely with freshly parsed stats.
        if (battlesObj != null)
        {
            List<CombatStat> statList = new List<CombatStat>();
            foreach (JSONObject battleObj in battlesObj.list)
            {
                CombatStat battle = new CombatStat();
                battle.FromJsonObject(battleObj);
                statList.Add(battle);
            }
            BattleStat = statList;
        }

        JSONObject charArrayObj = jsonObj["heroInfoList"];
        if (charArrayObj != null && charArrayObj.IsArray)
        {
            foreach (JSONObject charObj in charArrayObj.list)
            {
                // Non-object entries are skipped. Each remaining entry is resolved in GameDb.DB by
                // its categoryCode and id, filled from the entry and added as a CharacterInfo;
                // entries with no matching model are dropped.
                if (charObj == null || !charObj.IsObject)
                {
                    continue;
                }

                ATBaseModel model = GameDb.DB.GetObject(charObj["categoryCode"].str, charObj["id"].str);
                if (model != null)
                {
                    model.FromJsonObject(charObj);
                    heroInfoList.Add((CharacterInfo) model);
                }
            }
        }

		if (jsonObj["savedCharacters"] != null)
		{
			List<JSONObject> savedCharacters = jsonObj["savedCharacters"].list;
			// Cleared before refilling, so the list mirrors the saved array; null elements are
			// skipped.
			liveEventCharList.Clear();
			foreach (JSONObject x in savedCharacters)
			{
				if (x == null)
				{
					continue;
				}

				string str = x.str;
				liveEventCharList.Add(str);
			}
		}

        if (jsonObj["heroArray"] != null)
        {
            List<JSONObject> heroArray = jsonObj["heroArray"].list;
            // Cleared and refilled in the same way as liveEventCharList.
            heroTeam.Clear();
            foreach (JSONObject x in heroArray)
            {
                if (x == null)
                {
                    continue;
                }

                string str = x.str;
                heroTeam.Add(str);
            }
        }

        if (jsonObj["timeForEvent"] != null)
        {
            timeForEvent = jsonObj["timeForEvent"].str;
        }

        if (jsonObj["eventRestrictionDetails"] != null)
        {
            eventRestrictionDetails = jsonObj["eventRestrictionDetails"].str;
        }

        if (jsonObj["eventStartDate"] != null)
        {
            eventStartDate = jsonObj["eventStartDate"].str;
        }

        if (jsonObj["liveEventDuration"] != null)
        {
            liveEventDuration = jsonObj["liveEventDuration"].str;
        }

        arenaType = jsonObj["arenaType"].str;
        eventStar = (int)jsonObj["eventStar"].i;
        isRewardCollected = jsonObj["isRewardCollected"].b;
        characterCode = jsonObj["characterCode"].str;

        // The current value is passed as the fallback, so a missing key keeps the existing count.
        totalPlayedCount = Utility.JSONObjectInt(jsonObj["totalPlayedCount"], totalPlayedCount);
        totalWonCount = Utility.JSONObjectInt(jsonObj["totalWonCount"], totalWonCount);

        // diceEndTime and speedUpFactor are read only when "tresureChestCode" is present.
        if (jsonObj["tresureChestCode"] != null)
        {
            tresureChestCode = jsonObj["tresureChestCode"].str;
            diceEndTime = jsonObj["diceEndTime"].str;
            // Reads "speedUpFactor" as ToJsonObject writes it.
            speedUpFactor = (float)(Utility.GetJSONObjectFloat(jsonObj["speedUpFactor"], 1.0f));
        }

        if (jsonObj["rewardClaimedTime"] != null)
        {
            rewardClaimedTime = (int)jsonObj["rewardClaimedTime"].i;
        }

    }

    /// <summary>
    /// Writes the fields that FromJsonObject reads, under the same keys, on top of the base JSON.
    /// </summary>
    public override JSONObject ToJsonObject()
    {
        JSONObject obj = base.ToJsonObject();
        obj.AddField("id", id);
        // Battles are written only when there are some, so reading back JSON without a "battles"
        // key leaves BattleStat unchanged instead of emptying it.
        if (BattleStat.Count > 0)
        {
            JSONObject starsJson = new JSONObject(JSONObject.Type.ARRAY);
            Array.ForEach(BattleStat.ToArray(), (obj1) =>
            {
                starsJson.Add(obj1.ToJsonObject());
            });
            obj.AddField("battles", starsJson);
        }

        // Drops null entries and entries with an empty id from the field itself, so serializing
        // also changes this object's heroInfoList.
        heroInfoList = heroInfoList.FindAll(obj1 => obj1 != null && !string.IsNullOrEmpty(obj1.id)); 
        if (heroInfoList.Count > 0)
        {
            JSONObject charArray = new JSONObject(JSONObject.Type.ARRAY);
            heroInfoList.ForEach(obj1 =>
            {
                charArray.Add(obj1.ToJsonObject());
            });
            obj.AddField("heroInfoList", charArray);
        }

        // heroArray and savedCharacters are always written, even as empty arrays, so reading them
        // back clears the matching lists.
        JSONObject savedCharactersArray = new JSONObject(JSONObject.Type.ARRAY);
        liveEventCharList.ForEach(obj1 =>
        {
            savedCharactersArray.Add(obj1);
        });

        JSONObject heroArray = new JSONObject(JSONObject.Type.ARRAY);
        heroTeam.ForEach(obj1 =>
        {
            heroArray.Add(obj1);
        });
        obj.AddField("heroArray", heroArray);
        obj.AddField("savedCharacters", savedCharactersArray);
        obj.AddField("arenaType", arenaType);
        obj.AddField("liveEventDuration", liveEventDuration);

        obj.AddField("timeForEvent", timeForEvent);
        obj.AddField("eventStartDate", eventStartDate);
        obj.AddField("eventRestrictionDetails", eventRestrictionDetails);
        obj.AddField("eventStar", eventStar);
        obj.AddField("characterCode", characterCode);

        obj.AddField("isRewardCollected", isRewardCollected);
        obj.AddField("totalPlayedCount", totalPlayedCount);
        obj.AddField("totalWonCount", totalWonCount);

        obj.AddField("tresureChestCode", tresureChestCode);
        obj.AddField("speedUpFactor", speedUpFactor);
        obj.AddField("diceEndTime", diceEndTime);
        obj.AddField("rewardClaimedTime", rewardClaimedTime);

        return obj;
    }
}

[Serializable]
public class LeaderBoardRewardsDistribution
{
    public LeadboardRewardDistributionTypes type;
    public int percentage;

    public enum LeadboardRewardDistributionTypes
    {
        None,
        Gold,
        Silver,
        Bronze,
        Bottom,
    }
}

[Serializable]
public class ArenaRestriction
{
    public int rankCondition;
    public WizardController.CharacterType raceCondition;
    public ArenaRestrictionTypes type;

    public enum ArenaRestrictionTypes
    {
        None,
        StartRank,
        EndRank,
        Race,
        UnlockLevel,
        EvenMatch,
    }
}

/// <summary>
/// Adds a battle id and a list of leaderboard distribution types to a reward. The inherited
/// Duplicate builds a plain CombatReward, so its result carries neither battleId nor allType.
/// </summary>
[Serializable]
public class ArenaRewards : CombatReward
{
    public string battleId;
    public List<LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes> allType;
}

/// <summary>
/// One trophy band, which GetTrophyRangeId matches inclusively at both ends.
/// </summary>
[Serializable]
public class TrophiesReward
{
    public int MinTrophies;
    public int MaxTrophies;
    public int trophyRangeId;
    public CombatReward[] rewards;
}
