/*
 * Shows one combat reward as an icon plus an amount or amount range, and opens a detail popup for
 * that reward when tapped. SetData stores the reward and fills the icon and text; OnRewardClick
 * later reuses that stored reward, so SetData must run before a click.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiceRewardInfo : MonoBehaviour
{
    public Image RewardIcon;
    public Text range;

	CombatReward _rewardsInfo;

    // Use this for initialization
    void Start()
    {
        // Keeps the prefab's own font when the utility returns none.
        if (Utility.GetFont() != null)
        {
            range.font = Utility.GetFont();
        }
    }

    public void SetData(CombatReward reward)
    {
        _rewardsInfo = reward;
        // Icon lookup falls back from the reward id to its category code; the "oc71" category then
        // takes its "_1h" variant instead of "_1".
        RewardIcon.sprite = Utility.GetIconsImage(reward.id + "_1");
        if (RewardIcon.sprite == null)
        {
            RewardIcon.sprite = Utility.GetIconsImage(reward.categoryCode + "_1");
            if (reward.categoryCode == "oc71")
            {
                RewardIcon.sprite = Utility.GetIconsImage(reward.categoryCode + "_1h");
            }
        }

        int tempMin = (int)reward.minAmount;
        int tempMax = (int)reward.maxAmount;
        // Equal amounts show a single number, e.g. min 5 and max 5 give "5", while 2 and 8 give "2
        // - 8".
        if (reward.minAmount != reward.maxAmount)
        {
            range.text = tempMin.ToString() + " - " + tempMax.ToString();
        }
        else
        {
            range.text = tempMin.ToString();
        }
    }

	string GetRewardName(string categoryCode, string code)
	{
		string name = "Contain Atleast";
		switch (categoryCode)
		{
		case "oc52":
			name = LocalizationManager.Instance.GetText("artifacts");
			break;
		case "oc50":
			name = LocalizationManager.Instance.GetText("tricks");
			break;
		case "oc88":
			name = LocalizationManager.Instance.GetText("tokens");
			break;
		case "oc58":
			switch (code)
			{
			case "o1070":
				name = LocalizationManager.Instance.GetText("storeCoinsTab");
				break;
			case "o1069":
				name = LocalizationManager.Instance.GetText("storeGemsTab");
				break;
			case "o1068":
				name = LocalizationManager.Instance.GetText("xp");
				break;
			}
			break;
		}
		return name;
	}

	public void OnRewardClick()
	{		
		// Taps are ignored until the tutorial is finished and while a dynamic tutorial is running.
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
			return;
		if (GameManager.Instance.uiManager.HudControllerInstance != null)
		{
			GameObject player = Instantiate(Resources.Load("Prefabs/UI/Characters/RewardInfo")) as GameObject;

			// Passing false keeps the prefab's local layout rather than its world position under
			// the HUD.
			player.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);

			player.transform.GetComponent<RewardsInfo>().SetUI(_rewardsInfo);
		}
	}
}
