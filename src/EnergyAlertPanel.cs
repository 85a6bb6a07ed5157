using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offered instead of a battle the player has too little energy for, while ads are on: the battle's cost in energy
/// for watching an ad, or for the same number of gems. The ad reward alert shows the result and adds the energy.
/// </summary>
public class EnergyAlertPanel : MonoBehaviour
{
	public Text energyCountText;
	int energyCount;

	/// <summary>
	/// characterSelection is the squad screen asking, or null from a map node.
	/// </summary>
	public void Init(int energyCost, CharacterSelectionNewV2 characterSelection)
	{
		energyCount = energyCost;
		energyCountText.text = energyCost.ToString();
	}

	public void OnWatchAdClick()
	{
		AdManager.Instance.ShowAd(OnVideoWatched, "Energy");
	}

	public void OnBuyClick()
	{
		ShowRewardAlert().PurchaseAlertUI(energyCount, true);
		Destroy(gameObject);
	}

	public void OnCloseClick()
	{
		Destroy(gameObject);
	}

	void OnVideoWatched(bool isVideoWatched)
	{
		AdRewardsAlert alert = ShowRewardAlert();
		if (isVideoWatched)
		{
			alert.EnergyAlertUI(energyCount, true);
		}
		else
		{
			alert.AdsNOtAvailable();
		}
		Destroy(gameObject);
	}

	AdRewardsAlert ShowRewardAlert()
	{
		GameObject alert = Instantiate(Resources.Load("Prefabs/UI/Alerts/AdRewardAlertPanel")) as GameObject;
		alert.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
		return alert.GetComponent<AdRewardsAlert>();
	}
}
