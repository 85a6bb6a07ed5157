/*
 * Shows Unity Ads rewarded videos behind the IAdNetwork interface. ShowAd mutes audio, logs the
 * watch and stores the caller's callback in a static field. HandleShowResult passes the ad's
 * result to RewardUser, which restores audio, invokes that callback once, and logs and counts a
 * claim when the video finished.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdNetwork : MonoBehaviour, IAdNetwork {
	static Globals.StatusCallback OnVideoWatched;
	private static UnityAdNetwork instance;
	public static UnityAdNetwork Instance
	{ 
		get
		{
			if (instance == null)
				instance = GameObject.Find("UnityAdNetwork").GetComponent<UnityAdNetwork>();
			return instance;
		}
	}

	
	public bool IsInitialized
	{
		get;set;
	}

	public string DrivenType {
		get;set;
	}

	public void Initialize(){
		if (Utility.IsInternetAvailable()) {
			Advertisement.debugMode = false;
			IsInitialized = Advertisement.isInitialized;
		} else {
			// Without internet, Initialize is handed to Globals to retry later, with 30f.
			Globals.Instance.CheckForInternet (30f, Initialize);
		}

	}

	public void RequestAd(){}

	public bool ShowAd(Globals.StatusCallback onVideoWatched, string drivenType){
		if (IsInitialized &&  Advertisement.IsReady ("rewardedVideo")) {
			ShowOptions options = new ShowOptions ();
			options.resultCallback = HandleShowResult;
			Globals.Instance.DisableAudio (true);
			// A second ShowAd before a result arrives replaces the pending callback.
			OnVideoWatched = onVideoWatched;
			DrivenType = drivenType;
			AdManager.Instance.LogAnalyticsEvent ("Ad_Watch",DrivenType,"UnityAds");

			Advertisement.Show ("rewardedVideo", options);
			return true;
		}
		return false;
	}

	public void RewardUser(bool isAdShown){

		Globals.Instance.DisableAudio (false);

		if (OnVideoWatched != null) {
			OnVideoWatched (isAdShown);
			// Cleared after one call so a repeated result cannot invoke it again.
			OnVideoWatched = null;
			if (isAdShown) {
				AdManager.Instance.LogAnalyticsEvent ("Ad_Claim",DrivenType,"UnityAds");
				if (SessionDb.DB != null) {
					SessionDb.DB.adsRewardedCounter++;
				}
			}
		}
		DrivenType = string.Empty;
	}

	private void HandleShowResult (ShowResult result) {
		// Only Finished rewards; Skipped and Failed both report false.
		if (result == ShowResult.Finished) {
			RewardUser (true);
		} else if (result == ShowResult.Skipped) {
			RewardUser (false);
		} else if (result == ShowResult.Failed) {
			RewardUser (false);
		}
	}


}
