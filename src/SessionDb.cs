using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The player's state and its rules: owned and locked heroes, currency, tokens, inventory, dice, story and live-event
/// progress, arenas, PvP reward statuses, daily spin, rewards and quests, achievements, tutorial and settings. A new
/// player's state is built from GameDb; the whole state is kept as JSON in ServerDB/SessionDb.
/// </summary>
public class SessionDb : MonoBehaviour
{
	const int OneDay = 86400;

	public static SessionDb DB;

	/// <summary>
	/// The same instance as DB (TutorialController reads it under this name).
	/// </summary>
	public static SessionDb sessionDb { get { return DB; } }

	#region Delegates

	public Action CheckDragTutorial;
	public Action EndCharacterUnlockAnim;
	public Action EnableDrag;
	public Action SetArtifact;
	public Action dicePanelTutorial;
	public Action updateHeroUI;
	public Action ChangeCharacterPic;
	public Action updateInventory;
	/// <summary>
	/// Raised when a standing quest gets progress.
	/// </summary>
	public Action updateActivities;
	public Action<string> OnDiceClaimed;
	public Action<string> DiceSpeedUpFactor;
	public Action<bool> ShowOfferBanner;
	public Action<AbilitiesModel> OnArtifactAssign;
	/// <summary>
	/// Raised by whoever changes a hero's level, rank or tier (Utility), with the hero id and the new value.
	/// </summary>
	public Action<string, int> OnCharacterLevelUp;
	public Action<string, int> OnCharacterRankUp;
	public Action<string, string> OnCharacterTierUp;
	public event Action<string> OnCharacterUnlock;

	#endregion

	#region Player data

	/// <summary>
	/// Kept in its own file (LocalDB/UserBasicInfo), not in the session.
	/// </summary>
	public UserInfo userInfo;
	public Currency currency = new Currency();
	public DailyQuestInfo dailyQuest;
	public UndoManager UndoManager = new UndoManager();

	List<CharacterInfo> characters = new List<CharacterInfo>();
	/// <summary>
	/// Heroes not unlocked yet that hold collected cards.
	/// </summary>
	List<CharacterInfo> lockedCharacters = new List<CharacterInfo>();
	List<TokenInfo> tokens = new List<TokenInfo>();
	List<ArtifactInfo> artifacts = new List<ArtifactInfo>();
	List<TrickInfo> tricks = new List<TrickInfo>();
	List<SynergyInfo> synergies = new List<SynergyInfo>();
	List<TreasureDiceInfo> treasureDice = new List<TreasureDiceInfo>();
	List<EpisodeInfo> episodes = new List<EpisodeInfo>();
	List<LiveEventsInfo> liveEvents = new List<LiveEventsInfo>();
	List<ArenaInfo> arenas = new List<ArenaInfo>();
	List<AchievementInfo> achievements = new List<AchievementInfo>();
	/// <summary>
	/// Progress of the standing (supplementary) quests.
	/// </summary>
	List<DailyQuestActivity> regularQuests = new List<DailyQuestActivity>();
	List<UnCollectedQuestInfo> unCollectedQuests = new List<UnCollectedQuestInfo>();
	OfferSessionInfo offerSession = new OfferSessionInfo();
	DailySpinInfo dailySpin = new DailySpinInfo();
	DailyRewardSession dailyReward = new DailyRewardSession();
	TutorialSession tutorialSession = new TutorialSession();
	UnseenRewardsInfo unseenRewards = new UnseenRewardsInfo();
	PvpLiveEventSession eventSession = new PvpLiveEventSession();
	PvPRewardStatusInfo pvpAttackStatus = new PvPRewardStatusInfo();
	PvPRewardStatusInfo pvpDefenceStatus = new PvPRewardStatusInfo();

	#endregion

	#region Battle state (not saved)

	public string[] SelectedHeroesCodes = new string[0];
	public CharacterInfo[] enemies = new CharacterInfo[0];
	public TrickInfo[] SelectedTricksData;
	/// <summary>
	/// The standing quests on offer, as built by MainScreenScroll.
	/// </summary>
	public List<DailyQuestActivity> questsActivities = new List<DailyQuestActivity>();
	public string BGCode;
	public string sInventoryName;
	public bool CallFromStore;
	public int liveEventBattleNode;
	/// <summary>
	/// Sum of all token counts.
	/// </summary>
	public int totalTokens;
	/// <summary>
	/// Seconds until the free hero die is ready, kept from freeHeroDiceEndTime.
	/// </summary>
	public long freeHeroDiceRemainingTime, inviteFriendRemainingTime;
	CharacterInfo[] heroes;

	/// <summary>
	/// The squad of the battle: copies of the selected heroes, taken on the first read after it was cleared.
	/// </summary>
	public CharacterInfo[] Heroes
	{
		get
		{
			if (heroes == null)
			{
				heroes = HeroesInfo(SelectedHeroesCodes);
			}
			return heroes;
		}
		set { heroes = value; }
	}

	#endregion

	#region Saved flags, counters, codes and timestamps (initial values are a new player's)

	public string profilePic = string.Empty;
	/// <summary>
	/// The name the player chose (PvP name).
	/// </summary>
	public string profileName;
	public string unlockedEpisodeCode;
	public string currentEpisodeCode = string.Empty;
	public string currentArenaCode = string.Empty;
	public string defaultArenaCode;
	public string screenPath = string.Empty;
	/// <summary>
	/// The last story squad, comma-separated hero codes.
	/// </summary>
	public string heroList;
	public string playerNameTs;

	public int IapCredits, LootDiceCount, simpleLootDiceCount, StoreWatchAdsCount;
	/// <summary>
	/// Parts of the PvP name; -1 while none is chosen.
	/// </summary>
	public int pnID = -1, fnId = -1, lnId = -1;
	public int pvpBattleWinCounter, diceClaimCount, gameStartTime, notificationBarrier, battleCountForRate,
		battleCountForAds, CharacterSelectionTutorialCount, adsRewardedCounter, gemsSpent, rateLevel, bgMusicCounter,
		AnalyticsCoinsSpent, AnalyticsGemsSpent, userAge, quitTimeStamp, dailyRewardShowTimeStamp;

	/// <summary>
	/// Reward multipliers of the coins, XP and lives boosts.
	/// </summary>
	public float coinsCount = 1, xpCount = 1, livesCount = 1;
	public float showOfferLevel, showEpisodeIndex;

	public long coinOfferPurchaseTime, livesOfferPurchasedTime, xpOfferPurchasedTime, coinOfferEndTime,
		livesOfferEndTime, xpOfferEndTime, coinOfferPurchasedTimePrevious, livesOfferPurchasedTimePrevious,
		xpOfferPurchasedTimePrevious, inviteFriendEndTime, StoreWatchAdsLeftTime, freeHeroDiceEndTime;

	public bool isBattleDefeatTutorial, isSimpleLootDiceTutorial, isLootDiceTutorial, isHealTutorialDone,
		isBasicAbilityAttackTutorialDone, isSpecialDamageAttackTutorialDone, isTargetSelectionTutorialDone,
		isTauntTutorialDone, GamePlayTutorialFinish, CharacterSelectionTutorialCompleted, isIAPConversion,
		isLivesOfferPurchased, isCoinOfferPurchased, isXpOfferPurchased, isPackOfferShown, isQuitPackOfferShown, dataReset,
		isCompensationRequired;
	public bool isAdsEnabled = true, isAdwatch, isAdsSpin, StoreWatchAdsInitialization = true, IsThirdBattleOver,
		IsSecondBattleOver, isCoinRewards, isCCleveledUp, isHeroDiceClaim, isFirstDailyRewards = true, isMightTokenCollected,
		isLiveRewardClaimed, isActivityQuestShow, isFirstTimeLiveAdded, underAge, isRateEnabled = true, isRate,
		isNotificationEnabled, isPvPNameShow, isFBConnectedReward, isInviteReqSendReward;

	/// <summary>
	/// The fields above that the session file keeps, by name.
	/// </summary>
	static readonly string[] SavedFields =
	{
		"profilePic", "profileName", "unlockedEpisodeCode", "currentEpisodeCode", "currentArenaCode", "defaultArenaCode",
		"screenPath", "heroList", "playerNameTs",
		"IapCredits", "LootDiceCount", "simpleLootDiceCount", "StoreWatchAdsCount", "pnID", "fnId", "lnId",
		"pvpBattleWinCounter", "diceClaimCount", "gameStartTime", "notificationBarrier", "battleCountForRate",
		"battleCountForAds", "CharacterSelectionTutorialCount", "adsRewardedCounter", "gemsSpent", "rateLevel",
		"bgMusicCounter", "AnalyticsCoinsSpent", "AnalyticsGemsSpent", "userAge", "quitTimeStamp", "dailyRewardShowTimeStamp",
		"coinsCount", "xpCount", "livesCount", "showOfferLevel", "showEpisodeIndex",
		"coinOfferPurchaseTime", "livesOfferPurchasedTime", "xpOfferPurchasedTime", "coinOfferEndTime", "livesOfferEndTime",
		"xpOfferEndTime", "coinOfferPurchasedTimePrevious", "livesOfferPurchasedTimePrevious", "xpOfferPurchasedTimePrevious",
		"inviteFriendEndTime", "StoreWatchAdsLeftTime", "freeHeroDiceEndTime",
		"isBattleDefeatTutorial", "isSimpleLootDiceTutorial", "isLootDiceTutorial", "isHealTutorialDone",
		"isBasicAbilityAttackTutorialDone", "isSpecialDamageAttackTutorialDone", "isTargetSelectionTutorialDone",
		"isTauntTutorialDone", "GamePlayTutorialFinish", "CharacterSelectionTutorialCompleted", "isIAPConversion",
		"isLivesOfferPurchased", "isCoinOfferPurchased", "isXpOfferPurchased", "isPackOfferShown", "isQuitPackOfferShown",
		"dataReset", "isCompensationRequired", "isAdsEnabled", "isAdwatch", "isAdsSpin", "StoreWatchAdsInitialization",
		"IsThirdBattleOver", "IsSecondBattleOver", "isCoinRewards", "isCCleveledUp", "isHeroDiceClaim", "isFirstDailyRewards",
		"isMightTokenCollected", "isLiveRewardClaimed", "isActivityQuestShow", "isFirstTimeLiveAdded", "underAge",
		"isRateEnabled", "isRate", "isNotificationEnabled", "isPvPNameShow", "isFBConnectedReward", "isInviteReqSendReward",
	};

	/// <summary>
	/// The saved fields as a new player has them, taken in Awake.
	/// </summary>
	JSONObject newPlayerValues;

	/// <summary>
	/// The display name: the chosen name, else the name the server gave the account.
	/// </summary>
	public string ProfileName
	{
		get { return string.IsNullOrEmpty(profileName) ? DefaultProfileName : profileName; }
		set { profileName = value; }
	}

	public string DefaultProfileName
	{
		get { return userInfo.defaultProfileName; }
		set { userInfo.defaultProfileName = value; }
	}

	#endregion

	void Awake()
	{
		DB = this;
		DontDestroyOnLoad(gameObject);
		userInfo = UserInfo.LoadFromFile();
		newPlayerValues = new JSONObject(JSONObject.Type.OBJECT);
		WriteFields(newPlayerValues);
	}

	/// <summary>
	/// Keeps the free hero die countdown and the daily spin up to date with the server clock (not before it is known).
	/// </summary>
	void Update()
	{
		int now = ServerTimer.Instance.ServerTimeStamp;
		if (now == 0)
		{
			return;
		}
		if (freeHeroDiceEndTime > 0)
		{
			freeHeroDiceRemainingTime = Math.Max(0, freeHeroDiceEndTime - now);
		}
		dailySpin.Refresh(now);
	}

	#region Characters

	public CharacterInfo GetCharacterById(string id)
	{
		return characters.Find(c => c.id == id);
	}

	public CharacterInfo[] GetAllCharacters()
	{
		return characters.ToArray();
	}

	public CharacterInfo GetLockedCharacterById(string id)
	{
		return lockedCharacters.Find(c => c.id == id);
	}

	public CharacterInfo[] GetAllLockedCharacters()
	{
		return lockedCharacters.ToArray();
	}

	/// <summary>
	/// Keeps a copy of a locked hero with its collected cards, replacing the one kept before.
	/// </summary>
	public void AddLockedCharacter(CharacterInfo info)
	{
		lockedCharacters.RemoveAll(c => c.id == info.id);
		lockedCharacters.Add((CharacterInfo)info.Duplicate());
	}

	/// <summary>
	/// Makes a copy of the hero (with its cards) an owned, unlocked hero, drops it from the locked ones and raises
	/// OnCharacterUnlock. An owned hero is left as it is.
	/// </summary>
	public void UnlockCharacter(CharacterInfo info)
	{
		if (GetCharacterById(info.id) != null)
		{
			return;
		}
		CharacterInfo character = (CharacterInfo)info.Duplicate();
		character.isUnlocked = true;
		lockedCharacters.RemoveAll(c => c.id == info.id);
		characters.Add(character);
		if (OnCharacterUnlock != null)
		{
			OnCharacterUnlock(info.id);
		}
	}

	public List<CharacterInfo> GetCharactersByType(WizardController.CharacterType type)
	{
		return characters.FindAll(c => c.characterType == type);
	}

	public int GetCharacterTypeCount(WizardController.CharacterType type)
	{
		return GetCharactersByType(type).Count;
	}

	/// <summary>
	/// Owned heroes of a tier, given as "oc71-&lt;tier id&gt;".
	/// </summary>
	public List<CharacterInfo> GetCharactersByTier(string tier)
	{
		return characters.FindAll(c => c.tier == tier);
	}

	public List<CharacterInfo> GetAllNonCustomCharacters()
	{
		return characters.FindAll(c => !c.IsCustomCharacter);
	}

	/// <summary>
	/// Owned heroes that carry a hero die (a treasure chest).
	/// </summary>
	public List<CharacterInfo> GetAllTreasureCharacters()
	{
		return characters.FindAll(c => c.tresureChest != null && c.tresureChest.Count > 0);
	}

	public List<CharacterInfo> GetTreasureCharacterInfoByTier(string tier)
	{
		return GetAllTreasureCharacters().FindAll(c => c.tier == tier);
	}

	/// <summary>
	/// The hero carrying the die won in the PvP attack with this battle id.
	/// </summary>
	public CharacterInfo GetCharacterByPvPBattleId(string battleId)
	{
		return characters.Find(c => c.pvpRewardId == battleId);
	}

	/// <summary>
	/// Copies of the owned heroes with these codes; unknown codes are left out.
	/// </summary>
	public CharacterInfo[] HeroesInfo(string[] codes)
	{
		return codes.Select(GetCharacterById).Where(c => c != null).Select(c => (CharacterInfo)c.Duplicate()).ToArray();
	}

	#endregion

	#region Tokens, inventory, synergies

	public int GetTokenCount(string id)
	{
		TokenInfo token = tokens.Find(t => t.id == id);
		return token == null ? 0 : token.count;
	}

	/// <summary>
	/// Adds (or with a negative count, spends) tokens of a kind; a count never goes below zero.
	/// </summary>
	public void AddToken(string id, int count)
	{
		TokenInfo token = tokens.Find(t => t.id == id);
		if (token == null)
		{
			token = new TokenInfo();
			token.id = id;
			tokens.Add(token);
		}
		token.AddCount(count);
		UpdateTotalTokensCount();
	}

	public void UpdateTotalTokensCount()
	{
		totalTokens = tokens.Sum(t => t.count);
	}

	public ArtifactInfo[] GetAllArtifacts()
	{
		return artifacts.ToArray();
	}

	public TrickInfo[] GetAllTricks()
	{
		return tricks.ToArray();
	}

	public AbilitiesModel GetArtifact(string id, int level)
	{
		return artifacts.Find(a => a.id == id && a.level == level);
	}

	/// <summary>
	/// An artifact or trick the player owns, by category code.
	/// </summary>
	public ATBaseModel GetObject(string categoryCode, string id)
	{
		switch (categoryCode)
		{
			case Constants.Artifact_category:
				return artifacts.Find(a => a.id == id);
			case Constants.Trick_category:
				return tricks.Find(t => t.id == id);
		}
		return null;
	}

	/// <summary>
	/// Adds count (or spends, when negative) artifacts of this id and level to the inventory.
	/// </summary>
	public void AddArtifact(string id, int level, int count)
	{
		ArtifactInfo artifact = (ArtifactInfo)GetArtifact(id, level);
		if (artifact == null)
		{
			artifact = (ArtifactInfo)GameDb.DB.GetArtifactById(id).Duplicate();
			artifact.level = level;
			artifact.count = 0;
			artifacts.Add(artifact);
		}
		artifact.AddCount(count);
	}

	/// <summary>
	/// Adds count (or spends, when negative) tricks of this id and level to the inventory.
	/// </summary>
	public void AddTrick(string id, int level, int count)
	{
		TrickInfo trick = tricks.Find(t => t.id == id && t.level == level);
		if (trick == null)
		{
			trick = (TrickInfo)GameDb.DB.GetTrickById(id).Duplicate();
			trick.level = level;
			trick.count = 0;
			tricks.Add(trick);
		}
		trick.AddCount(count);
	}

	/// <summary>
	/// Adds uses (or spends them, when negative) to the trick in a hero's slot; a slot with no use left is emptied.
	/// </summary>
	public void AddTrickToCharacter(string characterId, string trickId, int level, int count, int slot)
	{
		TrickInfo[] slots = GetCharacterById(characterId).tricks;
		if (slots[slot] == null || slots[slot].id != trickId)
		{
			slots[slot] = (TrickInfo)GameDb.DB.GetTrickById(trickId).Duplicate();
			slots[slot].level = level;
			slots[slot].remainingUsage = 0;
		}
		slots[slot].remainingUsage += count;
		if (slots[slot].remainingUsage <= 0)
		{
			slots[slot] = null;
		}
	}

	/// <summary>
	/// Adds uses (or spends them, when negative) to the artifact in a hero's slot; a slot with no use left is emptied.
	/// </summary>
	public void AddArtifactToCharacter(string characterId, string artifactId, int level, int count, int slot)
	{
		ArtifactInfo[] slots = GetCharacterById(characterId).artifacts;
		if (slots[slot] == null || slots[slot].id != artifactId)
		{
			slots[slot] = (ArtifactInfo)GameDb.DB.GetArtifactById(artifactId).Duplicate();
			slots[slot].level = level;
			slots[slot].remainingUsage = 0;
		}
		slots[slot].remainingUsage += count;
		if (slots[slot].remainingUsage <= 0)
		{
			slots[slot] = null;
		}
	}

	/// <summary>
	/// True when the hero has this artifact equipped with uses left.
	/// </summary>
	public bool IsArtifactUsed(string characterId, string artifactId)
	{
		CharacterInfo character = GetCharacterById(characterId);
		return character != null && Array.Exists(character.artifacts, a => a != null && a.id == artifactId && a.remainingUsage > 0);
	}

	public SynergyInfo GetSynergiestById(string id)
	{
		return synergies.Find(s => s.id == id);
	}

	/// <summary>
	/// Adds XP to a synergy, which levels up while its XP reaches the next level's, up to its last level.
	/// </summary>
	public void UpdateSynergyXP(string id, int xp)
	{
		SynergyInfo synergy = GetSynergiestById(id);
		if (synergy == null)
		{
			synergy = (SynergyInfo)GameDb.DB.GetSynergyById(id).Duplicate();
			synergies.Add(synergy);
		}
		synergy.currentXP += xp;
		while (synergy.level < synergy.synergyStats.Count && synergy.currentXP >= synergy.NextLevelXP)
		{
			synergy.currentXP -= synergy.NextLevelXP;
			synergy.level++;
		}
	}

	#endregion

	#region Dice

	public List<TreasureDiceInfo> GetAllTreasureDice()
	{
		return treasureDice;
	}

	public void AddTreasureDice(TreasureDiceInfo info)
	{
		treasureDice.Add(info);
	}

	public void RemoveTreasureDice(TreasureDiceInfo info)
	{
		treasureDice.Remove(info);
	}

	public TreasureDiceInfo GetTreasureDiceInfo(string code)
	{
		return treasureDice.Find(d => d.tresureCode == code);
	}

	/// <summary>
	/// Hero dice whose timer has run out.
	/// </summary>
	public int GetClaimableDiceCount()
	{
		int now = ServerTimer.Instance.ServerTimeStamp;
		return GetAllTreasureCharacters().Count(c => int.Parse(c.diceEndTime) <= now);
	}

	/// <summary>
	/// True when every owned hero that can carry a die already carries one.
	/// </summary>
	public bool IsChestSlotsFull()
	{
		return characters.FindAll(c => !c.IsCustomCharacter && !c.IsSummon() && !c.IsTreasureChest()).TrueForAll(c => c.tresureChest.Count > 0);
	}

	#endregion

	#region Story progress

	public EpisodeInfo GetEpisode(string code)
	{
		return episodes.Find(e => e.id == code);
	}

	public EpisodeInfo[] GetAllEpisodes()
	{
		return episodes.ToArray();
	}

	/// <summary>
	/// Won battles (with stars) of the episode at this 0-based index; 0 for an index out of range.
	/// </summary>
	public int GetFinishedLevelsInEpisode(int episodeIndex)
	{
		return episodeIndex >= 0 && episodeIndex < episodes.Count ? episodes[episodeIndex].battles.Count(b => b.stars > 0) : 0;
	}

	/// <summary>
	/// 1-based index of the first episode with a battle not won yet; the last one when all are won.
	/// </summary>
	public int GetCurrentEpisodeIndex()
	{
		int index = episodes.FindIndex(e => Array.Exists(e.battles, b => b.stars <= 0));
		return index < 0 ? episodes.Count : index + 1;
	}

	public string GetCurrentEpisodeCode()
	{
		int index = GetCurrentEpisodeIndex();
		return index > 0 ? episodes[index - 1].id : string.Empty;
	}

	/// <summary>
	/// The first battle of the current episode not won yet, else its last battle.
	/// </summary>
	public string GetCurrentBattleCode()
	{
		int index = GetCurrentEpisodeIndex();
		if (index == 0)
		{
			return string.Empty;
		}
		CombatStat[] battles = episodes[index - 1].battles;
		CombatStat battle = Array.Find(battles, b => b.stars <= 0) ?? battles.LastOrDefault();
		return battle == null ? string.Empty : battle.id;
	}

	/// <summary>
	/// 0-based position of a battle in its episode; -1 when either is unknown.
	/// </summary>
	public int GetCurrentBattleIndex(string episodeCode, string battleCode)
	{
		EpisodeInfo episode = GetEpisode(episodeCode);
		return episode == null ? -1 : Array.FindIndex(episode.battles, b => b.id == battleCode);
	}

	public int GetEpisodeWonBattlesCount()
	{
		return episodes.Sum(e => e.battles.Count(b => b.stars > 0));
	}

	public int GetEpisodeHardBattlesCount()
	{
		return episodes.Sum(e => e.battles.Count(b => b.hardStar > 0));
	}

	/// <summary>
	/// The record of a story battle, or of a battle of a live event the player has joined; null when unknown.
	/// </summary>
	CombatStat GetBattleStat(string episodeCode, string battleCode)
	{
		EpisodeInfo episode = GetEpisode(episodeCode);
		if (episode != null)
		{
			return Array.Find(episode.battles, b => b.id == battleCode);
		}
		LiveEventsInfo liveEvent = GetLiveEventById(episodeCode);
		return liveEvent == null ? null : liveEvent.BattleStat.Find(b => b.id == battleCode);
	}

	public bool GetChestGivenInBattle(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.isChestGiven == true;
	}

	public void SetChestGivenInBattle(string episodeCode, string battleCode, bool value)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.isChestGiven = value;
		}
	}

	public bool GetHardChestGivenInBattle(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.isHardChestGiven == true;
	}

	public void SetHardChestGivenInBattle(string episodeCode, string battleCode, bool value)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.isHardChestGiven = value;
		}
	}

	/// <summary>
	/// The token given for the battle's first win; null when none.
	/// </summary>
	public string GetTokenGivenInBattle(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.tokenId;
	}

	public void SetTokenGivenInBattle(string episodeCode, string battleCode, string tokenId)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.tokenId = tokenId;
		}
	}

	public int GetCombatTries(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.tries ?? 0;
	}

	public void IncreaseCombatTries(string episodeCode, string battleCode)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.tries++;
		}
	}

	public bool GetUnlockAnimationPlayed(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.isUnlockedAnimationPlayed == true;
	}

	public void SetUnlockAnimationPlayed(string episodeCode, string battleCode, bool value)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.isUnlockedAnimationPlayed = value;
		}
	}

	public bool GetHardUnlockAnimationPlayed(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.isHardUnlockAnimationPlayed == true;
	}

	public void SetHardUnlockedAnimationPlayed(string episodeCode, string battleCode, bool value)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.isHardUnlockAnimationPlayed = value;
		}
	}

	public bool GetHardPlayedAnimationPlayed(string episodeCode, string battleCode)
	{
		return GetBattleStat(episodeCode, battleCode)?.isHardPlayedAnimationPlayed == true;
	}

	public void SetHardPlayedAnimationPlayed(string episodeCode, string battleCode, bool value)
	{
		CombatStat stat = GetBattleStat(episodeCode, battleCode);
		if (stat != null)
		{
			stat.isHardPlayedAnimationPlayed = value;
		}
	}

	#endregion

	#region Live events, arenas, PvP

	public LiveEventsInfo GetLiveEventById(string id)
	{
		return liveEvents.Find(e => e.id == id);
	}

	public List<LiveEventsInfo> GetAllLiveEvents()
	{
		return liveEvents;
	}

	/// <summary>
	/// Joins the player to a live event with the squad saved on info (heroTeam): a fresh copy of the event is kept,
	/// or the kept one gets the squad.
	/// </summary>
	public void AddLiveEventInfoForCharacter(LiveEventsInfo info, string id)
	{
		LiveEventsInfo liveEvent = GetLiveEventById(id);
		if (liveEvent == null)
		{
			liveEvent = NewLiveEvent(info);
			liveEvent.id = id;
			liveEvents.Add(liveEvent);
		}
		liveEvent.heroTeam = new List<string>(info.heroTeam);
	}

	public void RemoveLiveEventById(string id)
	{
		liveEvents.RemoveAll(e => e.id == id);
	}

	public void SetLiveEventLeaderboardRewardCollected(string id)
	{
		if (GetLiveEventById(id) == null)
		{
			AddLiveEventInfoForCharacter(GameDb.DB.GetLiveEventById(id), id);
		}
		GetLiveEventById(id).isRewardCollected = true;
	}

	public ArenaInfo GetArenaById(string id)
	{
		return arenas.Find(a => a.id == id);
	}

	public void AddArena(ArenaInfo info)
	{
		arenas.Add((ArenaInfo)info.Duplicate());
	}

	public void UnlockArenaById(string id)
	{
		if (GetArenaById(id) == null)
		{
			AddArena(GameDb.DB.GetArenaById(id));
		}
		GetArenaById(id).isUnlocked = true;
	}

	public PvpLiveEventSession GetEventSessionInfo()
	{
		return eventSession;
	}

	/// <summary>
	/// Status of the reward of an attack (0 pending, 1 claimed, 2 missed); an id already kept keeps its status.
	/// </summary>
	public void AddPvPAttackStatusInfo(string battleId, int status = 0)
	{
		pvpAttackStatus.AddBattleRewardStatusItem(battleId, status);
	}

	public void UpdatePvPAttackStatusInfo(string battleId, int status)
	{
		pvpAttackStatus.UpdateBattleRewardStatus(battleId, status);
	}

	public PvPBattleRewardStatus GetPVPAttackStatusForBattleId(string battleId)
	{
		return pvpAttackStatus.battleRewardStatusList.Find(s => s.battleId == battleId);
	}

	/// <summary>
	/// Status of the reward of a defence, from the time the battle was played.
	/// </summary>
	public void AddPvPDefenceStatusInfo(string battleId, int status, int playedTimeStamp)
	{
		pvpDefenceStatus.AddBattleRewardStatusItem(battleId, status, playedTimeStamp);
	}

	public void UpdatePvPDefenceStatusInfo(string battleId, int status)
	{
		pvpDefenceStatus.UpdateBattleRewardStatus(battleId, status);
	}

	public PvPBattleRewardStatus GetPVPDefenceStatusForBattleId(string battleId)
	{
		return pvpDefenceStatus.battleRewardStatusList.Find(s => s.battleId == battleId);
	}

	#endregion

	#region Quests and achievements

	public DailyQuestInfo GetDailyQuestInfo()
	{
		return dailyQuest;
	}

	/// <summary>
	/// Picks a new daily quest for the player's level when there is none or its day has passed, with its activities
	/// from the start, and starts the quest day.
	/// </summary>
	public void SetQuest()
	{
		int now = ServerTimer.Instance.ServerTimeStamp;
		if (dailyQuest != null && now - dailySpin.dailyQuestStartTimeStamp < OneDay)
		{
			return;
		}
		int level = Utility.GetCharacterLevel("o615", true);
		List<DailyQuestInfo> quests = GameDb.DB.GetAllDailyQuests().FindAll(q => q.questStartValue <= level && level <= q.questEndValue);
		if (quests.Count == 0)
		{
			return;
		}
		DailyQuestInfo quest = (DailyQuestInfo)quests[UnityEngine.Random.Range(0, quests.Count)].Duplicate();
		quest.questActivityList = new List<DailyQuestActivity>();
		quest.AddQuestActivities();
		quest.questActivityList = quest.questActivityList.ConvertAll(NewActivity);
		dailyQuest = quest;
		dailySpin.dailyQuestStartTimeStamp = now;
	}

	/// <summary>
	/// The progress of the standing quests.
	/// </summary>
	public List<DailyQuestActivity> GetAllQuestActivity()
	{
		return regularQuests;
	}

	public DailyQuestActivity GetQuestByCode(string categoryCode, string id)
	{
		return regularQuests.Find(q => q.questObjectCategory == categoryCode && q.id == id);
	}

	/// <summary>
	/// Starts keeping a standing quest with its first count (a kept one gets its counts from the caller) and raises
	/// updateActivities.
	/// </summary>
	public void SetRegularQuestCount(string id, int count)
	{
		if (regularQuests.Find(q => q.id == id) == null)
		{
			DailyQuestActivity quest = NewActivity(GameDb.DB.GetDailyQuestActivityById(id));
			quest.AddCount(count);
			regularQuests.Add(quest);
		}
		if (updateActivities != null)
		{
			updateActivities();
		}
	}

	/// <summary>
	/// Restarts the standing quests of a category once all of them are collected.
	/// </summary>
	public void RefershQuestList(string categoryCode)
	{
		foreach (DailyQuestActivity quest in regularQuests.FindAll(q => q.questObjectCategory == categoryCode))
		{
			quest.SetCount();
			quest.isCompleted = false;
			quest.isRewardCollected = false;
		}
	}

	public void RemoveUnCollectedQuest(UnCollectedQuestInfo info)
	{
		unCollectedQuests.Remove(info);
	}

	public List<AchievementInfo> GetAllAchievements()
	{
		return achievements;
	}

	public AchievementInfo GetAchievementById(string id)
	{
		return achievements.Find(a => a.id == id);
	}

	static DailyQuestActivity NewActivity(DailyQuestActivity source)
	{
		DailyQuestActivity activity = (DailyQuestActivity)source.Duplicate();
		activity.SetCount();
		activity.isCompleted = false;
		activity.isRewardCollected = false;
		return activity;
	}

	#endregion

	#region Sub-records

	public OfferSessionInfo GetOfferSessionInfo()
	{
		return offerSession;
	}

	public DailySpinInfo GetDailySpinInfo()
	{
		return dailySpin;
	}

	public DailyRewardSession GetDailyRewardInfo()
	{
		return dailyReward;
	}

	public TutorialSession GetTutorialSession()
	{
		return tutorialSession;
	}

	public UnseenRewardsInfo GetUnseenRewardsInfo()
	{
		return unseenRewards;
	}

	#endregion

	#region New player and persistence

	static string SessionPath
	{
		get { return Utility.DataPathWithDirectory("ServerDB") + "/SessionDb" + SKConstants.FILE_FORMAT_TALSAREL_ME; }
	}

	/// <summary>
	/// Makes the state a new player's: the heroes GameDb marks unlocked, no currency, every story episode and
	/// achievement from the start, the first episode current, the arena with the lowest trophy range as default, the tutorial at the leader pick,
	/// and the saved fields as declared.
	/// </summary>
	public void LoadHUDDefaultValues()
	{
		GameDb gameDb = GameDb.DB;
		characters = gameDb.GetAllCharacters().Where(c => c.isUnlocked).Select(Copy).ToList();
		lockedCharacters = new List<CharacterInfo>();
		currency.Set(CurrencyType.Coins, 0);
		currency.Set(CurrencyType.Gems, 0);
		currency.Set(CurrencyType.Lives, 0);
		currency.LivesEndTime = 0;
		tokens = new List<TokenInfo>();
		artifacts = new List<ArtifactInfo>();
		tricks = new List<TrickInfo>();
		synergies = new List<SynergyInfo>();
		treasureDice = new List<TreasureDiceInfo>();
		episodes = gameDb.GetAllEpisodes().Select(NewEpisode).ToList();
		liveEvents = new List<LiveEventsInfo>();
		arenas = new List<ArenaInfo>();
		achievements = gameDb.GetAllAchievements().Select(Copy).ToList();
		dailyQuest = null;
		regularQuests = new List<DailyQuestActivity>();
		unCollectedQuests = new List<UnCollectedQuestInfo>();
		offerSession = new OfferSessionInfo();
		dailySpin = new DailySpinInfo();
		dailyReward = new DailyRewardSession();
		// A fresh session starts past the intro group (as SessionSyncHandler.CreateFreshSession marks it).
		tutorialSession = new TutorialSession { groupCompleted = 1 };
		unseenRewards = new UnseenRewardsInfo();
		eventSession = new PvpLiveEventSession();
		pvpAttackStatus = new PvPRewardStatusInfo();
		pvpDefenceStatus = new PvPRewardStatusInfo();
		// The version check sets the start time before the session is read (SKApiHandler); it is kept.
		int startTime = gameStartTime;
		ReadFields(newPlayerValues);
		gameStartTime = startTime;
		ArenaInfo firstArena = gameDb.GetAllArenaInfo().OrderBy(a => a.minTrophiesRange).FirstOrDefault();
		defaultArenaCode = firstArena == null ? string.Empty : firstArena.id;
		// The first episode is current, so a new player's story map opens its card (the tutorial has the cards' toggles off).
		currentEpisodeCode = episodes.Count == 0 ? string.Empty : episodes[0].id;
		UpdateTotalTokensCount();
	}

	/// <summary>
	/// Loads the saved session over a new player's state; with no saved file the new player's state stays.
	/// </summary>
	public void ReadSessionFile()
	{
		LoadHUDDefaultValues();
		if (File.Exists(SessionPath))
		{
			FromJsonObject(new JSONObject(FileEncryptor.Read(SessionPath)));
		}
	}

	public void Write()
	{
		FileEncryptor.Write(SessionPath, ToJson(false));
	}

	public void Save()
	{
		Write();
	}

	/// <summary>
	/// The session as compact JSON text, escaped for a URL query when escapeForUrl is set.
	/// </summary>
	public string ToJson(bool escapeForUrl)
	{
		string json = ToJsonObject().Print();
		return escapeForUrl ? WWW.EscapeURL(json) : json;
	}

	JSONObject ToJsonObject()
	{
		JSONObject json = new JSONObject(JSONObject.Type.OBJECT);
		WriteFields(json);
		json.AddField("currency", currency.ToJsonObject());
		json.AddField("characters", ToArray(characters, c => c.ToJsonObject()));
		json.AddField("lockedCharacters", ToArray(lockedCharacters, c => c.ToJsonObject()));
		json.AddField("tokens", ToArray(tokens, t => t.ToJsonObject()));
		json.AddField("artifacts", ToArray(artifacts, a => a.ToJsonObject()));
		json.AddField("tricks", ToArray(tricks, t => t.ToJsonObject()));
		json.AddField("synergies", ToArray(synergies, s => s.ToJsonObject()));
		json.AddField("treasureDice", ToArray(treasureDice, d => d.ToJsonObject()));
		json.AddField("episodes", ToArray(episodes, e => e.ToJsonObject()));
		json.AddField("liveEvents", ToArray(liveEvents, e => e.ToJsonObject()));
		json.AddField("arenas", ToArray(arenas, a => a.ToJsonObject()));
		json.AddField("achievements", ToArray(achievements, a => a.ToJsonObject()));
		if (dailyQuest != null)
		{
			json.AddField("dailyQuest", dailyQuest.ToJsonObject());
		}
		json.AddField("regularQuests", ToArray(regularQuests, q => q.ToJsonObject()));
		json.AddField("unCollectedQuests", ToArray(unCollectedQuests, q => q.ToJsonObject()));
		json.AddField("offers", offerSession.ToJsonObject());
		json.AddField("dailySpin", dailySpin.ToJsonObject());
		json.AddField("dailyReward", dailyReward.ToJsonObject());
		json.AddField("tutorial", tutorialSession.ToJsonObject());
		json.AddField("unseenRewards", unseenRewards.ToJsonObject());
		json.AddField("eventSession", eventSession.ToJsonObject());
		json.AddField("pvpAttackStatus", pvpAttackStatus.ToJsonObject());
		json.AddField("pvpDefenceStatus", pvpDefenceStatus.ToJsonObject());
		return json;
	}

	/// <summary>
	/// Records are rebuilt from copies of their GameDb entries with the saved part applied; records GameDb no longer
	/// has are dropped.
	/// </summary>
	void FromJsonObject(JSONObject json)
	{
		ReadFields(json);
		currency.FromJsonObject(json["currency"]);
		characters = Restore(json["characters"], id => Copy(GameDb.DB.GetCharacterById(id)));
		lockedCharacters = Restore(json["lockedCharacters"], id => Copy(GameDb.DB.GetCharacterById(id)));
		tokens = json["tokens"].list.ConvertAll(t => { TokenInfo token = new TokenInfo(); token.FromJsonObject(t); return token; });
		artifacts = Restore(json["artifacts"], id => Copy(GameDb.DB.GetArtifactById(id)));
		tricks = Restore(json["tricks"], id => Copy(GameDb.DB.GetTrickById(id)));
		synergies = Restore(json["synergies"], id => Copy(GameDb.DB.GetSynergyById(id)));
		treasureDice = json["treasureDice"].list.ConvertAll(d => { TreasureDiceInfo dice = new TreasureDiceInfo(); dice.FromJsonObject(d); return dice; });
		foreach (JSONObject episodeObj in json["episodes"].list)
		{
			EpisodeInfo episode = GetEpisode(episodeObj["id"].str);
			if (episode != null)
			{
				episode.FromJsonObject(episodeObj);
			}
		}
		liveEvents = Restore(json["liveEvents"], id => NewLiveEvent(GameDb.DB.GetLiveEventById(id)));
		arenas = Restore(json["arenas"], id => Copy(GameDb.DB.GetArenaById(id)));
		foreach (JSONObject achievementObj in json["achievements"].list)
		{
			AchievementInfo achievement = GetAchievementById(achievementObj["id"].str);
			if (achievement != null)
			{
				achievement.FromJsonObject(achievementObj);
			}
		}
		JSONObject questObj = json["dailyQuest"];
		if (questObj != null)
		{
			dailyQuest = Copy(GameDb.DB.GetAllDailyQuests().Find(q => q.id == questObj["id"].str));
			if (dailyQuest != null)
			{
				dailyQuest.FromJsonObject(questObj);
			}
		}
		regularQuests = Restore(json["regularQuests"], id => Copy(GameDb.DB.GetDailyQuestActivityById(id)));
		unCollectedQuests = json["unCollectedQuests"].list.ConvertAll(q => { UnCollectedQuestInfo quest = new UnCollectedQuestInfo(); quest.FromJsonObject(q); return quest; });
		offerSession.FromJsonObject(json["offers"]);
		dailySpin.FromJsonObject(json["dailySpin"]);
		dailyReward.FromJsonObject(json["dailyReward"]);
		tutorialSession.FromJsonObject(json["tutorial"]);
		unseenRewards.FromJsonObject(json["unseenRewards"]);
		eventSession.FromJsonObject(json["eventSession"]);
		pvpAttackStatus.FromJsonObject(json["pvpAttackStatus"]);
		pvpDefenceStatus.FromJsonObject(json["pvpDefenceStatus"]);
		pvpAttackStatus.RemoveAllOldData();
		pvpDefenceStatus.RemoveAllOldData();
		UpdateTotalTokensCount();
	}

	void WriteFields(JSONObject json)
	{
		foreach (string name in SavedFields)
		{
			FieldInfo field = typeof(SessionDb).GetField(name);
			object value = field.GetValue(this);
			if (field.FieldType == typeof(string)) json.AddField(name, (string)value);
			else if (value is bool flag) json.AddField(name, flag);
			else if (value is int number) json.AddField(name, number);
			else if (value is long time) json.AddField(name, time);
			else json.AddField(name, (float)value);
		}
	}

	void ReadFields(JSONObject json)
	{
		foreach (string name in SavedFields)
		{
			FieldInfo field = typeof(SessionDb).GetField(name);
			JSONObject value = json[name];
			if (value == null)
			{
				continue;
			}
			if (field.FieldType == typeof(string)) field.SetValue(this, value.str);
			else if (field.FieldType == typeof(bool)) field.SetValue(this, value.b);
			else if (field.FieldType == typeof(int)) field.SetValue(this, (int)value.i);
			else if (field.FieldType == typeof(long)) field.SetValue(this, value.i);
			else field.SetValue(this, value.f);
		}
	}

	static JSONObject ToArray<T>(IEnumerable<T> items, Func<T, JSONObject> toJson)
	{
		JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
		foreach (T item in items)
		{
			array.Add(toJson(item));
		}
		return array;
	}

	/// <summary>
	/// Each saved record applied to the new record newModel gives for its id (null: left out).
	/// </summary>
	static List<T> Restore<T>(JSONObject array, Func<string, T> newModel) where T : ATBaseModel
	{
		List<T> models = new List<T>();
		foreach (JSONObject item in array.list)
		{
			T model = newModel(item["id"].str);
			if (model != null)
			{
				model.FromJsonObject(item);
				models.Add(model);
			}
		}
		return models;
	}

	static T Copy<T>(T source) where T : ATBaseModel
	{
		return source == null ? null : (T)source.Duplicate();
	}

	/// <summary>
	/// A story episode with every battle not played yet.
	/// </summary>
	static EpisodeInfo NewEpisode(EpisodeInfo source)
	{
		EpisodeInfo episode = (EpisodeInfo)source.Duplicate();
		episode.battles = Array.ConvertAll(source.battles, b => new CombatStat { id = b.id });
		return episode;
	}

	/// <summary>
	/// A live event the player starts: every battle not played yet, no saved heroes.
	/// </summary>
	static LiveEventsInfo NewLiveEvent(LiveEventsInfo source)
	{
		if (source == null)
		{
			return null;
		}
		LiveEventsInfo liveEvent = (LiveEventsInfo)source.Duplicate();
		liveEvent.BattleStat = source.BattleStat.ConvertAll(b => new CombatStat { id = b.id });
		liveEvent.liveEventCharList = new List<string>();
		liveEvent.heroInfoList = new List<CharacterInfo>();
		liveEvent.heroTeam = new List<string>();
		return liveEvent;
	}

	#endregion
}
