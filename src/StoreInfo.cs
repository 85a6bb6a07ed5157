using System;
/// <summary>
/// Store info. For the  classes inheritance purpose 
/// we are using another property called category code from ATBaseModel. 
/// as for the currenct categories we need different behavior, that will be easy to implment using that particular field.
/// </summary>
[Serializable]
public class StoreInfo:ATBaseModel {

	public string parent;
	
	/// <summary>
	/// Price shown to the player in US dollars.
	/// </summary>
	public float costUsd; 
	
	public string title;

	/// <summary>
	/// Lower values sort first; 0 is the most preferred.
	/// </summary>
	public int order; // 0- most preffered 
	
	public float percentage; // the percentage that appera on the  clock edge pr 50% off on pill , fixed per type

	public string productType; // gold, rubby, artifact
	public int productAmount;
	public int actualProductAmount;

	public string productCostType; // else coins , rubies , others as description have to construct
	public int productCostAmount;

	public float productPercentage;  // to display they have extra how much percentage of the atcual amount

	public string timeForOffer;

	public string offerString;
	public bool isLocalTime;

	public string subTitle;

	public string rewardDescription;
	public bool isOneTimeOffer;
	public long purchaseCounter;
	public int offerDisplayOrder;
	public float bonusPercentage;
	public int discountPercentage;
	
	public string offerStartTime;
	public string offerEndTime;
	public string offerRewardText;
	public int showOnlyInOffer;
	public string linkedAnnouncement;
	public bool offerBasedOnInstall;
	public bool showBannerOnLaunch;
	
	/// <summary>
	/// Lets items that share one product identifier still show their own price.
	/// </summary>
	public float dummyCostUsd; // This is useful for specif price in case where we need different cost for each item in the store, event if we use one ProductIdentifier.
	/// <summary>
	/// Initialised to empty so a store entry without an identifier is never null.
	/// </summary>
	public string productIdentifier = string.Empty;
	public string dummyProductIdentifier = string.Empty;
	public string offerPackBG;
	public string characterCardImage;
	public int amountPercentage;
	public bool resetOffer;
	public string offerEffectDuration;
}
