using System.Collections.Generic;

/// <summary>
/// Rewarded video ads, through the Unity Ads network object of the scene, and their analytics.
/// </summary>
public class AdManager
{
	static AdManager instance;

	public static AdManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AdManager();
			}
			return instance;
		}
	}

	/// <summary>
	/// Shows an ad for drivenType (the screen asking); the callback tells whether it was watched to the end, and
	/// gets false at once when no ad can be shown.
	/// </summary>
	public void ShowAd(Globals.StatusCallback onVideoWatched, string drivenType)
	{
		UnityAdNetwork network = UnityAdNetwork.Instance;
		if (!network.IsInitialized)
		{
			network.Initialize();
		}
		if (!network.ShowAd(onVideoWatched, drivenType))
		{
			onVideoWatched(false);
		}
	}

	public void LogAnalyticsEvent(string eventName, string drivenType, string adNetwork)
	{
		AnalyticsManager.FireAnalyticsEvent(eventName, new Dictionary<string, object> { { "drivenType", drivenType }, { "adNetwork", adNetwork } });
	}
}
