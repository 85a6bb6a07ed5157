/*
 * Shows one quest row: its name, its progress as itemCount/requiredCount, and its gem, coin and XP
 * rewards. The claim button is enabled only once the count is met and the reward is not yet
 * collected. Claiming credits each positive reward to the session, spawns a fly-to animation per
 * reward, removes the quest from the session and fires an analytics event. Two timed calls, Remove
 * and RemoveHUD, check each other so the row lingers until the HUD hiding has run.
 */
using UnityEngine;

using System.Collections.Generic;

using UnityEngine.UI;

public class QuestRemainingItem : MonoBehaviour
{
	public Text titleText;
	public Text taskCountText;
	public Button claimButton;

	public GameObject rewardPanelObj;

	public GameObject gemsPanel;
	public GameObject xpPanel;
	public GameObject coinsPanel;

	public Text gemsCount;
	public Text xpCount;
	public Text coinsCount;
	public Text claimButtonText;

	public Image gemsIcon;
	public Image xpIcon;
	public Image coinIcon;

	private UnCollectedQuestInfo _info = null;

	// Sound variables
	public AudioSource audioSource;
	public AudioClip ac_ClaimButton;
	public AudioClip ac_rewardsReveal;

	public void SetData(UnCollectedQuestInfo info){

		// Kept for ClaimButtonAction, which reads and updates the same info object.
		_info = info;

		titleText.text = _info.name;

		// For example, 3 of 5 items shows "3/5".
		taskCountText.text = _info.itemCount + "/" + _info.requiredCount;

		SetRewards ();
	}
	
	private void SetRewards(){

		bool rewardCollected = _info.isRewardCollected;

		// Panels for zero rewards are deactivated here and never reactivated by this class.
		if (rewardCollected == false) {

			if (_info.GemsReward > 0)
				gemsCount.text = _info.GemsReward.ToString ();
			else
				gemsPanel.SetActive (false);

			if (_info.GoldReward > 0)
				coinsCount.text = _info.GoldReward.ToString ();
			else
				coinsPanel.SetActive (false);

			if (_info.XPReward > 0)
				xpCount.text = _info.XPReward.ToString ();
			else
				xpPanel.SetActive (false);

			// With requiredCount 5, a count of 5 or more enables the button and 4 disables it.
			if (_info.itemCount >= _info.requiredCount) {
				
				claimButton.interactable = true;
			
			} else {
				
				claimButton.interactable = false;
			
			}
			
		} else {

			claimButton.interactable = false;
			rewardPanelObj.SetActive (false);

			claimButtonText.text = "Completed";

		}

	}

	/// <summary>
	/// Each reward above zero is granted with its own fly-to animation. The quest is then marked
	/// collected and removed from the session, and the row hides itself after one second and is
	/// destroyed once any pending HUD hiding has run.
	/// </summary>
	public void ClaimButtonAction(){

		ATSoundManager.Instance.PlaySound (audioSource, ac_ClaimButton, false);
		
		// Each code passed below is the one AddRewardToSession's switch routes to the matching
		// reward type.
		if (_info.GemsReward > 0) {

			AddRewardToSession("o1069", _info.GemsReward, gemsIcon);
		} 

		if (_info.GoldReward > 0) {

			AddRewardToSession("o1070", _info.GoldReward, coinIcon);
		} 

		if (_info.XPReward > 0) {

			AddRewardToSession("o1068", _info.XPReward, xpIcon);
		}

		claimButton.interactable = false;

		// The flag is set before SetRewards so that call takes the collected branch, hiding the
		// rewards and showing "Completed".
		_info.isRewardCollected = true;

		SetRewards ();

		
		SessionDb.DB.RemoveUnCollectedQuest (_info);

		// If no reward was above zero, no RemoveHUD is pending, so Remove destroys the row
		// outright after one second.
		Invoke ("Remove", 1f);

		Dictionary<string, object> DailyQuestClaim = new Dictionary<string, object>();
		int currentPlayerLevel = Utility.GetCharacterLevel("o615", true);

		DailyQuestClaim.Add("currentPlayerLevel", currentPlayerLevel);
		DailyQuestClaim.Add("questName", _info.name);

		AnalyticsManager.FireAnalyticsEvent("Daily_Quests_Claim", DailyQuestClaim);
	}

	private void Remove(){
		
		// RemoveHUD fires two seconds after each reward animation. The row is only hidden here,
		// and the last RemoveHUD call destroys it.
		if (IsInvoking ("RemoveHUD")) {
			gameObject.SetActive (false);
			return;
		}

		Destroy (this.gameObject);
	}

	void AddRewardToSession(string objectCode, int count, Image rewardIcon){
		
		// A code matching none of the cases grants nothing and shows no animation.
		switch (objectCode) {
			
		case "o1070":
			
			SessionDb.DB.currency.Add (CurrencyType.Coins, count);
			
			ShowAnimation (Destination.Coins, count, rewardIcon);
			
			break;
			
		case "o1069":
			
			SessionDb.DB.currency.Add (CurrencyType.Gems, count);
			
			ShowAnimation (Destination.Gems, count, rewardIcon);
			
			break;
			
		case "o1068":
			
			Utility.UpdateCharacterXp ("o615", count, true, true);
			
			ShowAnimation (Destination.Xp, count, rewardIcon);
			
			break;
			
		}
	}

	void ShowAnimation(Destination destination, int count, Image rewardIcon){

		// The animation is parented to the canvas and reset to unit scale at the canvas centre
		// before Init sends it towards its destination.
		GameObject animationObj = Instantiate(Resources.Load ("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
		animationObj.transform.SetParent (UIManager.Instance.CanvasInstance.transform);
		animationObj.transform.localScale = Vector3.one;
		animationObj.transform.localPosition = Vector3.zero;

		animationObj.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, destination, count, null);

		ATSoundManager.Instance.PlaySound (audioSource, ac_rewardsReveal, false);

		// One call is queued per reward, so a claim with three rewards queues three RemoveHUD
		// calls.
		Invoke ("RemoveHUD", 2f);
	}

	void RemoveHUD(){

		// Each HUD is looked up by tag and hidden only if present; a missing tag is skipped.
		GameObject rewardBottom = (GameObject.FindWithTag ("RewardsBottom") != null) ? GameObject.FindWithTag ("RewardsBottom") : null;

		if (rewardBottom != null){

			RewardsBottom bottom = rewardBottom.GetComponent<RewardsBottom> ();

			bottom.HideRewardBottomHUD();
		}

		GameObject rewardTopXp = (GameObject.FindWithTag ("RewardTopXp") != null) ? GameObject.FindWithTag ("RewardTopXp") : null;

		if (rewardTopXp != null){
			
			RewardTopXp bottom = rewardTopXp.GetComponent<RewardTopXp> ();
			
			bottom.HideRewardTopXpHUD();
		}

		GameObject rewardTop = (GameObject.FindWithTag ("RewardTop") != null) ? GameObject.FindWithTag ("RewardTop") : null;

		if (rewardTop != null){
			
			RewardTop bottom = rewardTop.GetComponent<RewardTop> ();
			
			bottom.HideRewardTopHUD();
		}

		// Only the call that finds the row hidden and no further RemoveHUD pending destroys it.
		if (!gameObject.activeSelf && !IsInvoking ("RemoveHUD"))
			Destroy (this.gameObject);

	}
}
