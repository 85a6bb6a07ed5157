/*
 * Contract for an ad provider: initialize it, request an ad, show it with a watched callback, then
 * reward the user.
 */
using UnityEngine;

public interface IAdNetwork
{
	bool IsInitialized { get; set; }
	string DrivenType { get; set; }

	void Initialize();
	void RequestAd();
	bool ShowAd(Globals.StatusCallback onVideoWatched, string drivenType);
	void RewardUser(bool isAdShown);


}
