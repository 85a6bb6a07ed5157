/*
 * Holds one character's stats, equipment and progress, and converts it to and from JSON. Per-level
 * stats come from arrays indexed by level minus one, and fall back to the base field when the
 * array is empty or shorter than the level. Abilities unlocked by rank are found by filtering
 * baseAttackInfo against ranksStats and the current rank. Tier-based limits look up a TierInfo
 * through GameDb.DB, which also turns card counts into currency rewards. FromJsonObject rebuilds
 * artifacts and tricks from catalogue entries in GameDb.DB, so that database must be loaded before
 * it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class CharacterInfo : ATBaseModel {
	/// <summary>
	/// Kinds of ability a character slot can hold. None marks an empty slot, and GetSlotUnlockLevel
	/// leaves it out of its counts; CharacterSlots(string[]) parses these member names from text.
	/// </summary>
	public  enum AbilityType{
		None,
		Artifacts,
		Tricks,
		AttackAbility,
	}
	/// <summary>
	/// Members carry explicit numbers, so a stored value keeps its meaning whatever the member
	/// order. IsSummon, IsTreasureChest and IsCustomCharacter test baseCharacterTypes against these
	/// values.
	/// </summary>
	public  enum BaseCharacterType{
		None = 0,
		Hero = 1016,
		Custom_Hero = 1017,
		Boss = 1018,
		Mini_Boss =1019,
		Henchman = 1020,
		Summon = 1021,
		Treasure_Chest = 1765,
	}

	/// <summary>
	/// Fallback used by Health and HealthForLevel whenever healthValues has no entry for the
	/// requested level.
	/// </summary>
	public int baseHealth;
	public int baseDamage;
	public int xp;
	/// <summary>
	/// Rank is 1-based. It decides which entries of baseAttackInfo and ranksStats apply, and which
	/// rank requirement RankCardMaxCount and RankTokenMaxCount read.
	/// </summary>
	public int rank = 1;
	public string replacedCharacterName;
	public AttackInfo[] baseAttackInfo;
	public AbilityTutorial[] abilityTutorialInfo;
	public WizardController.CharacterType characterType;
	/// <summary>
	/// The constructor replaces this initializer with an array of CharacterSlotsCount nulls.
	/// ToJsonObject and FromJsonObject keep empty positions as empty objects and nulls.
	/// </summary>
	public ArtifactInfo[] artifacts = new ArtifactInfo[4];
	public TrickInfo[] tricks;
	public int baseCriticalPercentage;
	public float favoritePercentage;
	public float bonusDamage;
	public int baseDefaultCards;
	/// <summary>
	/// IsSummon and IsTreasureChest return true only when the matching type is the single entry
	/// here.
	/// </summary>
	public BaseCharacterType[] baseCharacterTypes;
	public string diceEndTime;
	public float speedUpFactor;
	public List<CombatReward> tresureChest;
	public int collectedCardCount;
	public bool isUnlocked;
	public bool isUnlockedForever;
	public string[] synerGies;
	/// <summary>
	/// The text after the first '-' is the tier id that the MaxCount properties look up, so "t-5"
	/// looks up "5". The string must therefore contain a hyphen.
	/// </summary>
	public string tier;
	public string battleId;
	public string pvpRewardId;
	public string episodeId;
	public int totalAbility;
	public string baseTier;
	/// <summary>
	/// Per-level tables indexed by level minus one; a level past the end of a table uses the
	/// matching base field.
	/// </summary>
	public int[] healthValues;
	public int[] damageValues;
	public int[] xpValues;
	public int[] criticalPercentages;
	public int[] unlockCards;
	public float[] favoritePercentages;
	public float[] bonusDamges;
	/// <summary>
	/// Static and shared by all instances. It sets the length of the default artifacts and tricks
	/// arrays and of a default CharacterSlots.
	/// </summary>
	public static int CharacterSlotsCount = 4;
	/// <summary>
	/// Entry i describes the slots available at level i+1; Slots() reuses the last entry for higher
	/// levels.
	/// </summary>
	public CharacterSlots[] characterSlots;
	public ATBaseModel[] consumables;
	/// <summary>
	/// Each entry gives one ability's level from a given rank onward. GetRankAbilities,
	/// GetAbilityUnlockRank, GetAbilityLevelUpRank and GetAbilityLevel all query this list and
	/// treat null as no entries.
	/// </summary>
	public List<RankStats> ranksStats;
	public List<TierStats> tierStats;
	public int battleType;
    /// <summary>
    /// None is -1, so the remaining builds are numbered from 0 upward.
    /// </summary>
    public  enum CharacterBuild{
        None=-1,
        Assault,
        Support,
        Healer,
        Tank
    }
    public CharacterBuild characterBuild;
    public int maxrank = 1;

    /// <summary>
    /// Every array is replaced with an empty one, or with CharacterSlotsCount nulls for artifacts
    /// and tricks, so the Length checks in the getters work on a fresh instance. Progress starts at
    /// level 1, rank 1 and zero xp.
    /// </summary>
    public CharacterInfo () {
		baseAttackInfo = new AttackInfo[]{};
		artifacts = new ArtifactInfo[CharacterSlotsCount];
		tricks = new TrickInfo[CharacterSlotsCount];
		baseCharacterTypes = new BaseCharacterType[]{};
		// A single default CharacterSlots, so Slots() always has an entry to fall back to.
		characterSlots = new CharacterSlots[1];
		abilityTutorialInfo = new AbilityTutorial[]{};
		healthValues = new int[]{};
		damageValues = new int[]{};
		xpValues = new int[]{};
		criticalPercentages = new int[]{};
		unlockCards = new int[]{};
		favoritePercentages = new float[]{};
		bonusDamges = new float[]{};
		synerGies = new string[]{};
		tresureChest = new List<CombatReward>(){};
		rank = 1;
        level = 1;
        xp = 0;
        totalAbility = 0;
        battleType = 0;
        characterBuild = CharacterBuild.None;
    }

    // Character DashBoard Summon Function
	public bool IsSummon()
	{
		// True only when Summon is the sole entry; a summon that also has another type, or an
		// empty array, returns false.
		if (!((IEnumerable<BaseCharacterType>)this.baseCharacterTypes).Contains (BaseCharacterType.Summon) || this.baseCharacterTypes.Length > 1) {
			return false;
		}
		return true;
	}

	// Character DashBoard Chest Function
	public bool IsTreasureChest() {
		// Same single-entry rule as IsSummon, applied to Treasure_Chest.
		if (!((IEnumerable<BaseCharacterType>)this.baseCharacterTypes).Contains (BaseCharacterType.Treasure_Chest) || this.baseCharacterTypes.Length > 1) {
			return false;
		}
		return true;
	}

	// Tier Handling
	public int RankCardMaxCount {
		get {
			// Returns 0 when the tier or its id part is empty. Returns -1 when the tier is unknown
			// or rank exceeds the tier's rank list. Otherwise returns the card count of the
			// current rank's requirement.
			if (string.IsNullOrEmpty (this.tier)) {
				return 0;
			} else {
				string tierId = tier.Split(new char[] { '-' })[1];
				if (string.IsNullOrEmpty (tierId)) {
					return 0;
				} else {
					TierInfo tierInfo = GameDb.DB.GetTierById(tierId);
					if (tierInfo != null && rank <= tierInfo.ranksRequirements.Count) {
						return tierInfo.RankRequirements (rank).cardCount;
					} else {
						return -1;
					}
				}
			}
		}
	}

	public int RankTokenMaxCount {
		get{
			if (string.IsNullOrEmpty(this.tier)) {
				return 0;
			} else {
				// Same lookup as RankCardMaxCount, with the same 0 and -1 results, but returns the
				// rank requirement's token count.
				string tierId = this.tier.Split (new char[] {'-'})[1];
				if (string.IsNullOrEmpty (tierId)) {
					return 0;
				} else {
					TierInfo tierInfo = GameDb.DB.GetTierById (tierId);
					if (tierInfo != null && this.rank <= tierInfo.ranksRequirements.Count) {
						return tierInfo.RankRequirements (this.rank).tokenCount;
					} else{
						return -1;
					}
				}
			}
		}
	}

	public int LevelTokenMaxCount {
		get {
			if (string.IsNullOrEmpty(this.tier)) {
				return 0;
			} else {
				string tierId = this.tier.Split (new char[] { '-' })[1];
				if (string.IsNullOrEmpty (tierId)) {
					return 0;
				} else {
					TierInfo tierInfo = GameDb.DB.GetTierById (tierId);
					// The comparison is strict, so a level equal to the number of level
					// requirements yields -1. With 10 entries, only levels 1 to 9 return a token
					// count.
					if (tierInfo != null && this.Level < tierInfo.levelsRequirements.Count) {
						return tierInfo.LevelRequirements (this.Level).tokenCount;
					} else {
						return -1;
					}
				}
			}
		}
	}

	// Check if custom character
	public bool IsCustomCharacter {
		get {
			// True when any entry is Custom_Hero; unlike IsSummon, it need not be the only type.
			return Array.FindAll (baseCharacterTypes, type => type == BaseCharacterType.Custom_Hero).Length > 0;
		}
	}

	// Level Handling
	public int Level {
		// Wraps the level field inherited from ATBaseModel, which the per-level lookups index as
		// level minus one.
		get {
			return this.level;
		}

		set {
			this.level = value;
		}
	}

	// Rank Handling
	public int Rank {
		get {
			return this.rank;
		}

		set {
			rank = value;
		}
	}

	// Xp getter function
	public int Xp {
		get {
			return this.xp;
		}
	}

	// Health getter function
	public int Health {
		get {
			// Level is 1-based. With healthValues {100, 120, 140}, level 2 gives 120, and level 4
			// falls back to baseHealth.
			return healthValues.Length == 0 || healthValues.Length < Level ? baseHealth : healthValues [Level - 1];
		}
	}

	// Damage getter
	public int Damage {
		get {
			// Same fallback rule as Health, using damageValues and baseDamage.
			return damageValues.Length == 0 || damageValues.Length < Level ? baseDamage : damageValues [Level - 1];
		}
	}

	// Health for level getter
	public int HealthForLevel(int level) {
		// Same lookup as Health, but for any given level rather than the current one.
		return healthValues.Length == 0 || healthValues.Length < level ? baseHealth : healthValues [level - 1];
	}

	// Damage for level getter
	public int DamageForLevel(int level) {
		return  damageValues.Length == 0 || damageValues.Length < level ? baseDamage : damageValues [level - 1];
	}

	// Getter to get Critical Percentage for level
	public int CriticalPercentageForLevel(int level) {
		// Same 1-based lookup, with baseCriticalPercentage as the fallback.
		return criticalPercentages.Length == 0 || criticalPercentages.Length < level ? baseCriticalPercentage : criticalPercentages [level - 1];
	}

	// Updated power calculation
	public int Power {
		get {
			// If either table is empty, base and current stats are averaged: baseHealth 100 and
			// baseDamage 20 give (100+100+20+20)/5 = 48. Otherwise damage is weighted by 6.18 and
			// the sum is truncated before dividing: Damage 20 and Health 100 give (int)223.6 =
			// 223, then 223/5 = 44.
			return healthValues.Length == 0 || damageValues.Length == 0 ? (baseHealth + Health + baseDamage + Damage) / 5 : (int)((float)Damage * 6.18f + Health) / 5;
		}
	}

	// Get Base Attack Info
	public AttackInfo[] GetAttackInfo(WizardController.Team team) {
		// Keeps attacks already unlocked at the current rank that belong to the given team or to
		// both teams; the order follows baseAttackInfo.
		return Array.FindAll (this.baseAttackInfo, (AttackInfo it) => it.unlockRank <= this.rank && (it.team == team || it.team == WizardController.Team.Both));
	}

	/// <summary>
	/// Ignores team and returns every attack unlocked at or below the current rank.
	/// </summary>
	public AttackInfo[] GetAttackInfo() {
		return Array.FindAll (this.baseAttackInfo, (AttackInfo it) => it.unlockRank <= this.rank );
	}

	/// <summary>
	/// Same filter, but against a rank the caller supplies instead of the character's own.
	/// </summary>
	public AttackInfo[] GetAttackInfo(int rank) {
		return Array.FindAll (this.baseAttackInfo, (AttackInfo it) => it.unlockRank <= rank );
	}

	/// <summary>
	/// Returns the first attack whose unlock rank equals the given rank exactly, or null.
	/// </summary>
	public AttackInfo GetLevelAttackInfo(int rank){
		return Array.Find (this.baseAttackInfo, (AttackInfo it) => it.unlockRank == rank);
	}

	public AbilityTutorial GetAbilityTutorial() {
		// Only the attack unlocked exactly at the current rank is considered, so a tutorial is
		// found only at the rank where an ability first appears. The result is null otherwise, or
		// when no tutorial entry matches that attack's id.
		AttackInfo attackInfo = GetLevelAttackInfo (this.rank);
		if (attackInfo != null) {
			string attackCode = attackInfo.id;
			AbilityTutorial abilityTutorialInfo = Array.Find (this.abilityTutorialInfo, (AbilityTutorial info) => info.abilityCode == attackCode);
			return abilityTutorialInfo;
		}
		return null;
	}

	/// <summary>
	/// The default level 1 reads the first table entry. An empty table, or a level past its end,
	/// returns favoritePercentage.
	/// </summary>
	public float FavoritePercentage(int level = 1) {
		return favoritePercentages.Length == 0 || favoritePercentages.Length < level ? favoritePercentage : favoritePercentages [level - 1];
	}

	public float BonusDamage( int level = 1 ){
		return bonusDamges.Length == 0 || bonusDamges.Length < level ? bonusDamage : bonusDamges [level - 1];
	}

	public AbilityType[] Slots(int level = 1){
		// Levels above the number of entries reuse the last entry: with 3 entries, level 5 returns
		// characterSlots[2].slots.
		if (characterSlots.Length < level) {
			return characterSlots [characterSlots.Length - 1].slots;
		}
		return characterSlots [level - 1].slots;
	}

	// Update Gesture based ability information 
	public void UpdateGestureAbility(string abilityCode) {
		// Marks the first tutorial entry with this code as done; an unknown code changes nothing.
		// ToJsonObject saves the flag as "gestureval".
		int gestureToggleIndex = Array.FindIndex (abilityTutorialInfo, (AbilityTutorial a)=> a.abilityCode == abilityCode);
		if (gestureToggleIndex != -1) {
			abilityTutorialInfo [gestureToggleIndex].value = true;
		}
	}

	// Get Slot unlock level
	public int GetSlotUnlockLevel(int slotIndex) {

		// Stays -1 when no level matches.
		int unlockLevel = -1;
		// Converts the 0-based slot index into the number of filled slots needed to reach that
		// slot.
		slotIndex = slotIndex + 1;

		// Returns the first level whose count of non-None slots equals that number exactly. With
		// filled counts 1, 1, 2, 3 per level, slot index 1 needs 2 and resolves to level 3.
		for (int i = 0; i < characterSlots.Length; i++) {
			CharacterInfo.AbilityType[] slots = characterSlots [i].slots;
			int officialSlotsCount = Array.FindAll (slots, s => s != CharacterInfo.AbilityType.None).Length;
			if (slotIndex == officialSlotsCount) {
				unlockLevel = i + 1;
				break;
			}
		}
		return unlockLevel;
	}

	// Get Rank Abilities
	public AttackInfo[] GetRankAbilities(int rank){
        // Rank 0 is treated as rank 1.
        if (rank == 0)
        {
            rank = 1;
        }
		List<AttackInfo> attacksList = new List<AttackInfo>();
		AttackInfo baseAttack = null;
		AttackInfo attackInfo = null;

		// Any exception stops the scan, and the attacks collected so far are returned.
		try {
			if (this.ranksStats != null) {
				// Takes every rank entry at or below the requested rank, in list order, and keeps
				// only its ability stats.
				List<RankAbilityStats> filteredAbilitesBasedOnLevel = ranksStats.Where(delegate(RankStats rankStats) {
						return rankStats != null && rankStats.rank <= rank;
					}).Select(rankStats => rankStats.abilityStats).ToList();
				if (filteredAbilitesBasedOnLevel != null) {
					foreach (RankAbilityStats item in filteredAbilitesBasedOnLevel) {
						if (item != null && this.baseAttackInfo != null) {
							// Entries whose ability code has no match in baseAttackInfo are
							// skipped.
							baseAttack = Array.Find (this.baseAttackInfo, (AttackInfo info) => info != null && info.id == item.abilityCode);
							if (baseAttack != null) {
								bool predicate(AttackInfo attack)
								{
									return attack != null && attack.id == baseAttack.id;
								}
								// Each ability appears once in the result. The first hit adds a
								// Duplicate() of the base attack, so level changes land on that
								// object rather than on the baseAttackInfo entry. Later hits reuse
								// it.
								attackInfo = attacksList.Find (predicate);
								if (attackInfo == null) {
									attackInfo = (AttackInfo)baseAttack.Duplicate ();
									attacksList.Add (attackInfo);
								}
								// Later entries overwrite earlier ones, so the level ends as that
								// of the last matching entry in ranksStats order. Entries for
								// ranks 1 and 3 with levels 1 and 2 give level 2 at rank 3.
								attackInfo.level = item.abilityLevel;
							}
						}
					}
				}
			}
		} catch(Exception) {
		}

		return attacksList.ToArray ();
	}

	public int GetAbilityUnlockRank( string code ){
		// Stays rank 1 when ranksStats is null, empty, or has no entry for the code.
		int unlockRank = 1;
		if (ranksStats != null && ranksStats.Count > 0) {
			RankStats[] res = ranksStats.Where (stats => stats.abilityStats.abilityCode == code).ToArray ();
			if (res != null && res.Length > 0) {
				// Takes the rank of the first entry for this code at ability level 1.
				unlockRank = res.Where( stats => stats.abilityStats.abilityLevel == 1).FirstOrDefault().rank;
			}
		}
		return unlockRank;
	}

	public int GetAbilityLevelUpRank( string code, int characterAbilityLevel ){
		// Same search as GetAbilityUnlockRank, but for the entry at the given ability level; for
		// example, level 2 returns the rank at which the ability reaches level 2.
		int unlockRank = 1;
		if (ranksStats != null && ranksStats.Count > 0) {
			RankStats[] res = ranksStats.Where (stats => stats.abilityStats.abilityCode == code).ToArray ();
			if (res != null && res.Length > 0) {
				unlockRank = res.Where( stats => stats.abilityStats.abilityLevel == characterAbilityLevel).FirstOrDefault().rank;
			}
		}
		return unlockRank;
	}

	public int GetAbilityLevel(string abilityObjectCode, int characterRank) {
		int abilityLevel = 1;

		if (ranksStats != null && ranksStats.Count > 0) {
			// Takes the highest level among this ability's entries at or below the rank, and
			// defaults to 1. Entries at ranks 1, 4 and 7 with levels 1, 2 and 3 give 2 for rank 5.
			List<RankAbilityStats> filteredRankAbilities = ranksStats.Where(rankStats => rankStats.abilityStats.abilityCode == abilityObjectCode && rankStats.rank <= characterRank).Select(rankStats => rankStats.abilityStats).ToList();
			if (filteredRankAbilities != null && filteredRankAbilities.Count > 0) {
				abilityLevel = filteredRankAbilities.Max(t => t.abilityLevel);
			}
		}
		return abilityLevel;
	}

	/// <summary>
	/// Arrays are copied with Clone, which makes a new array holding the same element objects.
	/// Artifacts, tricks, slots and tutorial entries are therefore shared with the original.
	/// baseCharacterTypes, tresureChest, ranksStats and tierStats are assigned directly and shared
	/// outright. Fields not set here, such as unlockCards and consumables, keep the constructor's
	/// defaults.
	/// </summary>
	public override ATBaseModel Duplicate () {
		CharacterInfo info = new CharacterInfo();
		info.categoryCode = this.categoryCode;
		info.description = this.description;
		info.id = this.id;
		info.name = this.name;
		info.baseHealth = this.baseHealth;
		info.baseDamage = this.baseDamage;
		info.xp = this.xp;
		info.level = this.level;
		info.rank = this.rank;
		info.replacedCharacterName = this.replacedCharacterName;
		// A new array holding the same AttackInfo objects.
		info.baseAttackInfo = this.baseAttackInfo.ToList().ToArray();
		info.characterType = this.characterType;
		info.artifacts = (ArtifactInfo[])this.artifacts.Clone();
		info.tricks = (TrickInfo[])this.tricks.Clone();
		info.baseCriticalPercentage = this.baseCriticalPercentage;
		info.baseCharacterTypes = this.baseCharacterTypes;
		info.tresureChest = this.tresureChest;
		info.diceEndTime = this.diceEndTime;
		info.speedUpFactor = this.speedUpFactor;
		info.baseDefaultCards = this.baseDefaultCards;
		info.collectedCardCount = this.collectedCardCount;
		info.isUnlocked = this.isUnlocked;
		info.isUnlockedForever = this.isUnlockedForever;
		info.tier = this.tier;
		info.baseTier = this.baseTier;
		info.synerGies = (string[])this.synerGies.Clone();
		info.battleId = this.battleId;
		info.pvpRewardId = this.pvpRewardId;
		info.episodeId = this.episodeId;
		info.totalAbility = this.totalAbility;
		info.bonusDamage = this.bonusDamage;
		info.favoritePercentage = this.favoritePercentage;
		info.healthValues = (int[])this.healthValues.Clone();
		info.damageValues = (int[])this.damageValues.Clone();
		info.xpValues = (int[])this.xpValues.Clone();
		info.criticalPercentages = (int[])this.criticalPercentages.Clone();
		info.favoritePercentages = (float[])this.favoritePercentages.Clone();
		info.bonusDamges = (float[])this.bonusDamges.Clone();
		info.characterSlots = (CharacterSlots[])this.characterSlots.Clone();
		info.abilityTutorialInfo = (AbilityTutorial[])this.abilityTutorialInfo.Clone();
		info.battleType = this.battleType;
		info.ranksStats = ranksStats;
		info.tierStats = tierStats;
		info.maxrank = this.maxrank;
		info.characterBuild = characterBuild;
		return info;
	}

	public GameObject GetPrefab() {
		// Loads the resource at Characters/<name>/<id>.<name> and instantiates it, so each call
		// creates another scene object.
		return  GameObject.Instantiate( Resources.Load ("Characters/" + this.name + "/" + this.id + "." + this.name ) as GameObject);
    }

    // Debuging purposes only
    public override string ToString() {
		return string.Format ("[CharacterInfo: id={0}, name={1}, baseHealth={2}, baseDamage={3}, xp={4}, rank={5}]", id, name, baseHealth, baseDamage, xp, rank);
	}

	public string GetTokenID() {
		// Maps characterType to a fixed id string; types other than the five listed return an
		// empty string.
		string tokenId = string.Empty;
		switch (this.characterType) {
		case WizardController.CharacterType.Dark:
			tokenId = "o1445";
			break;
		case WizardController.CharacterType.Fire:
			tokenId = "o1444";
			break;
		case WizardController.CharacterType.Magic:
			tokenId = "o1442";
			break;
		case WizardController.CharacterType.Might:
			tokenId = "o1441";
			break;
		case WizardController.CharacterType.Science:
			tokenId = "o1443";
			break;
		}
		return tokenId;
	}

	// To JsonObject
	public override JSONObject ToJsonObject() {
		// Starts from the base model's fields, then adds this character's progress and equipment.
		JSONObject jsonObject = base.ToJsonObject ();

		// Xp and Rank 
		jsonObject.AddField ("xp", this.xp);
		jsonObject.AddField ("rank", this.rank);

		// Artifacts
		if (this.artifacts != null) {
			JSONObject artifactsObj = new JSONObject (JSONObject.Type.ARRAY);
			Array.ForEach (this.artifacts, (ArtifactInfo a) => {
				JSONObject eobj = new JSONObject (JSONObject.Type.OBJECT);
				// Null slots and slots without an id are still written, as empty objects, so array
				// positions survive the round trip through FromJsonObject.
				if (a != null && !string.IsNullOrEmpty(a.id)) {
					eobj.AddField ("id", a.id);
					eobj.AddField ("categoryCode", a.categoryCode);
					eobj.AddField ("level", a.level);
					eobj.AddField ("remainingUsage", a.remainingUsage);
				}
				artifactsObj.Add(eobj);
			});
			jsonObject.AddField ("artifacts", artifactsObj);
		}

		// Tricks
		if (this.tricks != null) {
			JSONObject tricksObj = new JSONObject (JSONObject.Type.ARRAY);
			Array.ForEach (this.tricks, (TrickInfo a) => {
				JSONObject eobj = new JSONObject (JSONObject.Type.OBJECT);
				if (a != null && !string.IsNullOrEmpty(a.id)) {
					eobj.AddField ("id", a.id);
					eobj.AddField ("categoryCode", a.categoryCode);
					eobj.AddField ("level", a.level);
					eobj.AddField ("remainingUsage", a.remainingUsage);
				}
				tricksObj.Add(eobj);
			});
			jsonObject.AddField ("tricks", tricksObj);
		}

		// Ability tutorial info
		if (this.abilityTutorialInfo != null) {
			JSONObject abilitytutorialInfo = new JSONObject (JSONObject.Type.ARRAY);
			Array.ForEach (this.abilityTutorialInfo, (AbilityTutorial a) => {
				JSONObject eobj = new JSONObject (JSONObject.Type.OBJECT);
				// Null tutorial entries are likewise written as empty objects to keep their
				// positions.
				if( a != null ){
					eobj.AddField("attackId", a.abilityCode);
					eobj.AddField("gestureval", a.value);
				}
				abilitytutorialInfo.Add(eobj);
			});
			jsonObject.AddField ("abilityTutorialInfo", abilitytutorialInfo);
		}

		// endTime and SpeedUpFactor are written only when a treasure chest list exists.
		if (this.tresureChest != null) {
			JSONObject tresureChestsObj = new JSONObject (JSONObject.Type.ARRAY);
			tresureChest.ForEach (a => {
				JSONObject e = new JSONObject (JSONObject.Type.OBJECT);
				e.AddField ("treasureCode", a.id);
				e.AddField ("treasureCategory", a.categoryCode);
				e.AddField ("treasureCount", a.rewardCount);
				e.AddField ("unlockStyle", a.UnlockStyle);
				//Used to get If Treasure Chest Is Bonus or normal
				tresureChestsObj.Add (e);
			});
			jsonObject.AddField ("treasureChest", tresureChestsObj);
			jsonObject.AddField ("endTime", this.diceEndTime);
			jsonObject.AddField ("SpeedUpFactor", this.speedUpFactor);
		}
		jsonObject.AddField ("tier", this.tier);
		jsonObject.AddField ("baseTier", this.baseTier);
		jsonObject.AddField ("cardCount", this.collectedCardCount);
		jsonObject.AddField ("isUnlocked", this.isUnlocked);
		jsonObject.AddField ("battleId", this.battleId);
		jsonObject.AddField ("episodeId", this.episodeId);
		jsonObject.AddField ("totalAbility", this.totalAbility);
		jsonObject.AddField ("battleType", this.battleType);
		jsonObject.AddField ("pvpRewardId", this.pvpRewardId);
		return jsonObject;
	}

	public override void FromJsonObject (JSONObject jsonObj) {
		base.FromJsonObject (jsonObj);
		this.xp = (int)jsonObj ["xp"].i;
		this.rank = (int)jsonObj ["rank"].i;
		this.diceEndTime = jsonObj ["endTime"].str;
		this.speedUpFactor = (float)Utility.GetJSONObjectFloat (jsonObj ["SpeedUpFactor"], 1);

		// A missing or empty tier leaves the current value in place; baseTier below follows the
		// same rule.
		if (jsonObj.keys.Contains("tier") && !string.IsNullOrEmpty(jsonObj ["tier"].str)) {
			this.tier = jsonObj ["tier"].str;
		}
		if (jsonObj.keys.Contains ("baseTier") && !string.IsNullOrEmpty(jsonObj ["baseTier"].str)) {
			this.baseTier = jsonObj ["baseTier"].str;
		}
		this.collectedCardCount = (int)jsonObj ["cardCount"].i;
		this.isUnlocked = jsonObj ["isUnlocked"].b;
		this.battleId = jsonObj ["battleId"].str;
        JSONObject pvpReward = jsonObj["pvpRewardId"];
        // pvpRewardId, like battleType below, is only overwritten when its key is present.
        if (pvpReward != null)
        {
            pvpRewardId = jsonObj["pvpRewardId"].str;
        }
        this.episodeId = jsonObj ["episodeId"].str;
		this.totalAbility = (int)jsonObj ["totalAbility"].i;
        if (jsonObj["battleType"] != null)
        {
            battleType = (int)jsonObj["battleType"].i;
        }
		// Artifact
		JSONObject artifactObj = jsonObj ["artifacts"];
		// Rebuilds the array position by position. Empty objects become null. Every other entry
		// comes from the GameDb.DB artifact with the same id, via Duplicate(), with the saved
		// level and remaining uses applied.
		if (artifactObj != null) {
			List<ArtifactInfo> artifactInfos = new List<ArtifactInfo> ();
			foreach (JSONObject en in artifactObj.list) {
				ArtifactInfo eninfo =  null;
				if(en.Count > 0 && !string.IsNullOrEmpty(en["id"].str)){
					eninfo =  GameDb.DB.GetArtifactById( en ["id"].str ).Duplicate() as ArtifactInfo;
					eninfo.level = (int)en ["level"].i;
					eninfo.remainingUsage = (int)en ["remainingUsage"].i;
				}
				artifactInfos.Add (eninfo);
			}
			this.artifacts = artifactInfos.ToArray ();
		}

		// Tricks
		JSONObject tricksObj = jsonObj ["tricks"];
		// Same rebuild as for artifacts, using GameDb.DB.GetTrickById.
		if (tricksObj != null) {
			List<TrickInfo> trickInfos = new List<TrickInfo> ();
			foreach (JSONObject en in tricksObj.list) {
				TrickInfo eninfo =  null;
				if(en.Count > 0 && !string.IsNullOrEmpty(en["id"].str)){
					eninfo =  GameDb.DB.GetTrickById( en ["id"].str ).Duplicate() as TrickInfo;
					eninfo.level = (int)en ["level"].i;
					eninfo.remainingUsage = (int)en ["remainingUsage"].i;
				}
				trickInfos.Add (eninfo);
			}
			this.tricks = trickInfos.ToArray ();
		}

		// AbilityTutorialInfo
		JSONObject abilitytutorialInfo = jsonObj ["abilityTutorialInfo"];
		if (abilitytutorialInfo != null) {
			List<AbilityTutorial> abilitytutorialInfoList = new List<AbilityTutorial> ();
			foreach (JSONObject en in abilitytutorialInfo.list) {
				AbilityTutorial ebility = null;
				// Empty objects stay null. An object without an attackId becomes an entry with the
				// constructor's empty code and false value.
				if( en.Count > 0 ){
					ebility = new AbilityTutorial ();
					if( !string.IsNullOrEmpty(en["attackId"].str ) ){
						ebility.abilityCode = en ["attackId"].str;
						ebility.value = en ["gestureval"].b;
					}
				}
				abilitytutorialInfoList.Add( ebility );
			}
			this.abilityTutorialInfo = abilitytutorialInfoList.ToArray ();
		}

		// Treasure Chest 
		JSONObject treasureObj = jsonObj ["treasureChest"];
		// Replaces tresureChest with a new list built from the saved entries.
		if (treasureObj != null) {
			List<CombatReward> treasureInfos = new List<CombatReward> ();
			foreach (JSONObject t in treasureObj.list) {
				CombatReward trinfo = new CombatReward ();
				trinfo.id = t ["treasureCode"].str;
				trinfo.categoryCode = t ["treasureCategory"].str;
				trinfo.rewardCount = (int)t ["treasureCount"].i;
				//Used to get If Treasure Chest Is Bonus or normal
				trinfo.UnlockStyle = Utility.JSONObjectInt (t ["unlockStyle"], 0);
				treasureInfos.Add (trinfo);
			}
			tresureChest = treasureInfos;
		}
	}
}

/// <summary>
/// One row of a character's rank table: the rank from which abilityStats takes effect.
/// </summary>
[Serializable]
public class RankStats {
	public int rank;
	public RankAbilityStats abilityStats;
}

/// <summary>
/// Ability settings for one rank entry. GetRankAbilities copies abilityLevel onto matching attacks,
/// and the other lookups match on abilityCode and abilityLevel.
/// </summary>
[Serializable]
public class RankAbilityStats {
	public string abilityCode;
	public int abilityLevel;
	public int repeatCycle;
	public int triggerAtHealthPercentage;
	public int isNonGestureAbility;
}

[Serializable]
public class TierStats {
	public TierInfoStats tierInfoStats;
}

[Serializable]
public class TierInfoStats {
	public float modifierValue;
	public int stars;
	public float healthModifierValue;
}

/// <summary>
/// Per-tier progress tables: level, rank and tier requirements, plus card-to-currency conversion
/// rates. CharacterInfo's MaxCount properties reach these through GameDb.DB.
/// </summary>
[Serializable]
public class TierInfo : ATBaseModel {
	
	public List<LevelRequirement> levelsRequirements = new List<LevelRequirement>();
	public List<RankRequirement> ranksRequirements = new List<RankRequirement>();
	public List<TierRequirement> tiersRequirements = new List<TierRequirement>();
	public List<CardConversion> cardConversions = new List<CardConversion>();
	public List<CardConversion> levelUpCardConversions = new List<CardConversion>();

	[Serializable]
	public class LevelRequirement {
		public int cost;
		public int levelDiceDuration;
		public int levelSpeedUpCost;
		public int xpValue;
		public int tokenCount;
	}

	[Serializable]
	public class RankRequirement {
		public int cardCount;
		public int tokenCount; 
		public int xpValue;
	}

	[Serializable]
	public class TierRequirement {
		public int cardCount;
		public int coinsCount;
		public int xpValue;
	}

	[Serializable]
	public class CardConversion{
		public string currencyCategory;
		public string currencyId;
		public int currencyValue;
		public int numberOfCards;
		public float chanceofAppearance;
	}

	#region level requirements
	public LevelRequirement LevelRequirements(int currentLevel) {
		// Levels at or beyond the list count are first lowered to count minus one, then the entry
		// at level minus one is read. With 10 entries, level 4 reads index 3 and level 12 reads
		// index 8.
		if (levelsRequirements.Count <= currentLevel) {
			currentLevel = levelsRequirements.Count - 1;
		}
		return levelsRequirements [currentLevel - 1];
	}
	#endregion

	#region rank requirements
	public RankRequirement RankRequirements(int currentrank) {
		// Ranks beyond the list are lowered to count minus one before the 1-based lookup. With 5
		// entries, rank 5 reads index 4 and rank 7 reads index 3.
		if (ranksRequirements.Count < currentrank) {
			currentrank = ranksRequirements.Count - 1;
		}
		return ranksRequirements [currentrank - 1];
	}
	#endregion
	#region tier requirements
	public TierRequirement TierRequirements(int currentTierStats) {
		// Unlike the level and rank lookups, this index is 0-based and not clamped.
		return tiersRequirements [ currentTierStats];
	}
	#endregion

	#region tier requirements
	/// <summary>
	/// Builds one reward per conversion rule. Each reward is instant and not compulsory, and uses
	/// chanceofAppearance as its distribution percentage.
	/// </summary>
	public List<CombatReward> ConversionRewards(int cardsCount) {

		List<CombatReward> rewards = new List<CombatReward> ();
		for (int i = 0; i < cardConversions.Count; i++) {

			CombatReward reward = new CombatReward();
			CardConversion crd = cardConversions [i];
			// Integer division drops leftover cards before multiplying: 25 cards at 10 cards per 3
			// units gives 25/10 = 2, times 3 = 6. numberOfCards must be non-zero.
			int rewardAmount = cardsCount / crd.numberOfCards * crd.currencyValue;
			reward.categoryCode = crd.currencyCategory;
			reward.id = crd.currencyId;
			reward.rewardCount = rewardAmount;
			reward.instantReward = 1;
			reward.distributionPercentage = crd.chanceofAppearance;
			reward.compulsory = 0;
			rewards.Add (reward);
		}
		return rewards;
	}
	/// <summary>
	/// Same conversion as ConversionRewards, but from the levelUpCardConversions table.
	/// </summary>
	public List<CombatReward> ConversionLevelUpRewards(int cardsCount) {

		List<CombatReward> rewards = new List<CombatReward> ();
		for (int i = 0; i < levelUpCardConversions.Count; i++) {

			CombatReward reward = new CombatReward();
			CardConversion crd = levelUpCardConversions [i];
			int rewardAmount = cardsCount / crd.numberOfCards * crd.currencyValue;
			reward.categoryCode = crd.currencyCategory;
			reward.id = crd.currencyId;
			reward.rewardCount = rewardAmount;
			reward.instantReward = 1;
			reward.distributionPercentage = crd.chanceofAppearance;
			reward.compulsory = 0;
			rewards.Add (reward);
		}
		return rewards;
	}

	#endregion
}

[Serializable]
public class RaceInfo : ATBaseModel {
	public string strongAgainst;
	public string weakAgainst;
}

/// <summary>
/// value starts false and is set true by UpdateGestureAbility; ToJsonObject saves the pair as
/// attackId and gestureval.
/// </summary>
[Serializable]
public class AbilityTutorial {
	public string abilityCode;
	public bool value;
	public AbilityTutorial() {
		abilityCode = string.Empty;
		value = false;
	}
}

[Serializable]
public class CharacterSlots {

	public CharacterInfo.AbilityType[] slots;

	public CharacterSlots() {
		// The default slot list has CharacterSlotsCount entries, all None, because None is the
		// enum's zero member.
		slots = new CharacterInfo.AbilityType[CharacterInfo.CharacterSlotsCount];
	}

	public CharacterSlots (string[] s) {
		// A null array or an empty first entry yields no slots. Each name is parsed with
		// Enum.Parse, which throws on a name that is not a member; "Tricks" becomes
		// AbilityType.Tricks.
		if (s != null && !string.IsNullOrEmpty (s [0])) {
			slots = new CharacterInfo.AbilityType[ s.Length ];
			for (int i = 0; i < slots.Length; i++) {
				slots [i] = (CharacterInfo.AbilityType)Enum.Parse (typeof(CharacterInfo.AbilityType), s [i]);
			}
		} else {
			slots = new CharacterInfo.AbilityType[  ]{ };
		}
	}
}

[Serializable]
public class BackGroundInfo : ATBaseModel {
	public string code;
}
