using System;
using System.Collections.Generic;

/// <summary>
/// The game's tuning values from the game info: unlock levels, ads and rewards, combat timings, store prices, links
/// and the versions the game info supports.
/// </summary>
[Serializable]
public class MasterValuesInfo
{
	// Unlock levels
	public int dailySpinUnlockLevel;
	public int pvpUnlockLevel;
	public int dailyRewardUnlockLevel;
	public int liveEventsUnlockLevel;
	public int rankUpEnableLevel;
	public int startingLevelForAnnoucement;
	public int enableTimeoutLevel;
	public int coolDownLevel;
	public int skipAnimEpisode;
	public int skipAnimLevel;

	// Ads
	public int adsStartLevel;
	public int adsStartEpisode;
	public int adsResartAfterIap;
	public int adGoldRewards;
	public int adGemsRewards;
	public int adSpinRewards;

	// Rewards and counters
	public int pvpRewardDelayCounter;
	public int synergyXp;
	public int rateScreenRepeat;
	public int defaultLives;
	public int complementoryGems;
	public int tricksUse;
	public int wrongGestureCounter;
	public int missCountforMojo;
	public int offerPackLevel;
	public int chestDamageReduction;
	public int noOfBlocksForAllHereosAttackCombo;
	public int noOfBlocksForBlastCombo;

	// Combat and dice
	public int typeBonusChance;
	public int minBlockValue;
	public int maxBlockValue;
	public int hardModeHealthPercentage;
	public int pauseTurnTime;
	public int freeHeroDiceTime;
	public int freeHeroDiceSpeedUpFactor;
	public int diceClaimTimeOffset;
	public float GemsFactor;
	public float tapToBlockCoolDownDuration;
	public float tapToBlockDuration;
	public float delayBetweenInitialHeroesCooldown;
	public float coolDownDuration;
	public float livesCost;

	/// <summary>
	/// Dice codes as "category-id".
	/// </summary>
	public string dailyFreeDieCode;
	public string heroFreeDieCode;
	/// <summary>
	/// "spins,cost in gems".
	/// </summary>
	public string dailySpinPurchase;
	/// <summary>
	/// Comma-separated "oc71-tierId" or "oc24-characterId" entries the tutorial unlocks.
	/// </summary>
	public string tutorialUnlockTiers;
	public string storeRedirectLink;
	public string rateLink;
	public string serverDownTitle;
	public string serverDownMsg;
	public string forceUpdateMsg;
	public string bucketName;
	public string bucketCode;
	/// <summary>
	/// Stamp of the PvP name list; a new stamp makes the game download the list again.
	/// </summary>
	public string playerNameTs;
	public bool enableServerDown;

	/// <summary>
	/// Episode number and level number at which the rating prompt first shows.
	/// </summary>
	public List<string> rateScreen = new List<string>();
	public List<string> notificationAlertTriggerLevel = new List<string>();
	/// <summary>
	/// Game versions that may run with this game info; any other version is asked to update.
	/// </summary>
	public List<string> supportedVersions = new List<string>();
}
