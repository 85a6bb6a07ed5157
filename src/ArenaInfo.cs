/*
 * Holds one arena's configuration and per-player progress as a serializable model built on
 * ATBaseModel. Duplicate copies every field into a new instance. FromJsonObject and ToJsonObject
 * persist only the unlock flag, the saved character list, the next dates and battleWin on top of
 * what the base class handles. GetTrophyRangeId maps a trophy count to the id of the matching
 * entry in trophyRewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class ArenaInfo : ATBaseModel {
    public string timeForEvent;
    public MatchingAlgorithm[] pvpDescription;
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
    public int totalPlayedCount;
    public int totalWonCount;
    public int[] difficultyPercentages;
    public CombatMode combatMode;

    public int attackWinTrophies;
    public int attackLostTrophies;
    public int defenceWinTrophies;
    public int defenceLostTrophies;
    public int revengeCoolDown;
    public int defenceClaimExpiresIn;
    public int dailyRewardClaimDuration;
    public string storyDialogues;
    public string rewardDescription;
    public int entryCost;
    public CombatReward[] rewards;
    public CombatReward[] revengeRewards;
    /// <summary>
    /// Starts as an empty array rather than null, so GetTrophyRangeId can run its query before any
    /// reward data is assigned and fall through to its default id.
    /// </summary>
    public TrophiesReward[] trophyRewards = new TrophiesReward[0];
    public int minTrophiesRange;
    public int maxTrophiesRange;

    // live event info
    public bool isUnlocked;
    public WizardController.CharacterType[] liveEventsheroesRequirements;
    public string arenaType;
    public string startDate;
    public string endDate;
    public string nextStartDate;
    public string nextEndDate;
    public string eventRepeatationDate;
    public string eventDescription;

    public int battleWin;
    public long battleWinCondition;

    public int unlockday;

    /// <summary>
    /// Initialised here so FromJsonObject can clear it and ToJsonObject can iterate it on a fresh
    /// instance without a null check.
    /// </summary>
    public List<string> liveEventCharList = new List<string>();
    /// <summary>
    /// Builds a new ArenaInfo and assigns each field from this one. Arrays and liveEventCharList
    /// are assigned by reference, so the copy and the original share them. Adding to the copy's
    /// liveEventCharList, or FromJsonObject clearing it, also changes the source.
    /// </summary>
    public override ATBaseModel Duplicate() {
        var result = new ArenaInfo();
        result.categoryCode = this.categoryCode;
        result.id = this.id;
        result.name = this.name;
        result.description = this.description;
        result.timeForEvent = this.timeForEvent;
        result.pvpDescription = this.pvpDescription;
        result.minPowerRange = this.minPowerRange;
        result.maxPowerRange = this.maxPowerRange;
        result.minPlayerLevelRange = this.minPlayerLevelRange;
        result.maxPlayerLevelRange = this.maxPlayerLevelRange;
        result.minHealthRange = this.minHealthRange;
        result.maxHealthRange = this.maxHealthRange;
        result.minDamageRange = this.minDamageRange;
        result.maxDamageRange = this.maxDamageRange;
        result.minEventScoreRange = this.minEventScoreRange;
        result.maxEventScoreRange = this.maxEventScoreRange;
        result.totalPlayedCount = this.totalPlayedCount;
        result.totalWonCount = this.totalWonCount;
        result.difficultyPercentages = this.difficultyPercentages;
        result.combatMode = this.combatMode;
        result.attackWinTrophies = this.attackWinTrophies;
        result.attackLostTrophies = this.attackLostTrophies;
        result.defenceWinTrophies = this.defenceWinTrophies;
        result.defenceLostTrophies = this.defenceLostTrophies;
        result.revengeCoolDown = this.revengeCoolDown;
        result.defenceClaimExpiresIn = this.defenceClaimExpiresIn;
        result.dailyRewardClaimDuration = this.dailyRewardClaimDuration;
        result.storyDialogues = this.storyDialogues;
        result.rewardDescription = this.rewardDescription;
        result.entryCost = this.entryCost;
        result.rewards = this.rewards;
        result.revengeRewards = this.revengeRewards;
        result.minTrophiesRange = this.minTrophiesRange;
        result.maxTrophiesRange = this.maxTrophiesRange;
        result.isUnlocked = this.isUnlocked;
        result.trophyRewards = this.trophyRewards;
        result.liveEventCharList = this.liveEventCharList;
        result.liveEventsheroesRequirements = this.liveEventsheroesRequirements;
        result.arenaType = this.arenaType;
        result.startDate = this.startDate;
        result.endDate = this.endDate;
        result.nextStartDate = this.nextStartDate;
        result.battleWin = this.battleWin;
        result.battleWinCondition = this.battleWinCondition;
        result.eventRepeatationDate = this.eventRepeatationDate;
        result.nextEndDate = this.nextEndDate;
        result.eventDescription = this.eventDescription;
        result.unlockday = this.unlockday;
        return result;
    }

    public override void FromJsonObject(JSONObject jsonObj) {
        // Base fields are read first; the fields below then come from the same JSON object.
        base.FromJsonObject(jsonObj);
        isUnlocked = jsonObj["isUnlocked"].b;
        // The list is replaced only when savedCharacters is present; if the key is absent,
        // whatever liveEventCharList already holds is kept. Null entries are skipped, so an array
        // of three items with one null yields two ids.
        if (jsonObj["savedCharacters"] != null) {
            var list = jsonObj["savedCharacters"].list;
            this.liveEventCharList.Clear();
            foreach (var item in list) {
                if (item == null) continue;
                string id = item.str;
                this.liveEventCharList.Add(id);
            }
        }
        #region LIVE_EVENT_FIELDS
        if (jsonObj["nextStartDate"] != null) {
            this.nextStartDate = jsonObj["nextStartDate"].str;
        }
        if (jsonObj["battleWin"] != null) {
            // battleWin arrives as a string and is parsed with int.Parse, matching ToJsonObject,
            // which writes it with ToString; a non-numeric string throws FormatException.
            this.battleWin = int.Parse(jsonObj["battleWin"].str);
        }
        if (jsonObj["nextEndDate"] != null) {
            this.nextEndDate = jsonObj["nextEndDate"].str;
        }
        #endregion
    }
    /// <summary>
    /// Writes the base fields, then the same keys FromJsonObject reads, so this output can be read
    /// back into an instance.
    /// </summary>
    public override JSONObject ToJsonObject() {
        var jsonObject = base.ToJsonObject();
        jsonObject.AddField("isUnlocked", this.isUnlocked);
        #region LIVE_EVENT_FUELDS
        jsonObject.AddField("nextEndDate", this.nextEndDate);
        jsonObject.AddField("nextStartDate", this.nextStartDate);
        jsonObject.AddField("battleWin", battleWin.ToString());
        // The saved ids go into a JSON array under savedCharacters in list order; an empty list
        // still writes an empty array rather than omitting the key.
        var savedCharactersArray = new JSONObject(JSONObject.Type.ARRAY);
        this.liveEventCharList.ForEach(obj => {
            savedCharactersArray.Add(obj);
        });
        jsonObject.AddField("savedCharacters", savedCharactersArray);
        #endregion
        return jsonObject;
    }

    /// <summary>
    /// Returns the trophyRangeId of the first trophyRewards entry whose MinTrophies to MaxTrophies
    /// range contains the count, with both bounds inclusive. For example, with ranges 0–99 (id 1)
    /// and 100–199 (id 2), a count of 100 returns 2. If ranges overlap, array order decides; if
    /// none match or the array is empty, 1 is returned.
    /// </summary>
    public int GetTrophyRangeId(int currentTrophyCount) {
        var trophyReward = this.trophyRewards.Where(entity => entity.MinTrophies <= currentTrophyCount && entity.MaxTrophies >= currentTrophyCount).ToList().FirstOrDefault();
        if (trophyReward != null) {
            return trophyReward.trophyRangeId;
        }
        return 1; // this is default return statement 
    }

}
