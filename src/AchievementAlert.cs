/*
 * Shows an achievement pop-up. SetData stores the info, resets the position and starts the launch
 * animation. After 0.3 s, SetInfo fills in the reward text and triggers a star animation, and 2 s
 * later EndAnimation triggers the end state. Other code can call the public EndAnimationBeginEvent
 * to reveal the earned stars, and DesroyObject to remove the pop-up.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public class AchievementAlert : MonoBehaviour {

	public Text RewardText;
	AchievementInfo Achievementinfo ;

	public void SetData(AchievementInfo _info){
		Achievementinfo = _info;
		transform.localPosition = new Vector3(0, -800.00f, 0);
        transform.GetComponent<Animator>().SetTrigger("Launch");
		Invoke("SetInfo",0.3f);
	}
	void SetInfo(){
		int star = Achievementinfo.starCollected ;
		List<AchievementReward> rewardlist = Achievementinfo.achievementRewardsList;
		// Counts below 2 become 1, so 0 stars uses the first reward. starCollected must not exceed
		// the number of rewards.
		if(star < 2){
			star = 1;
		}
		AchievementReward reward = rewardlist[star - 1];
		// Each run of characters other than letters, digits and spaces is replaced by the
		// milestone. For example, "Collect # coins" with milestone 50 becomes "Collect 50 coins".
		RewardText.text = Regex.Replace(Achievementinfo.name, "[^0-9a-zA-Z  ]+", reward.achievementMilestones.ToString());
		switch (star)
		{
			case 0:
			case 1:
				transform.GetComponent<Animator>().SetTrigger("Star1");
				break;
			case 2:
				transform.GetComponent<Animator>().SetTrigger("Star2");
				break;
			case 3:
				transform.GetComponent<Animator>().SetTrigger("Star3");
				break;
			// Reached only when the count is above 3. The object is destroyed, although
			// EndAnimation is still scheduled.
			default:				
				Destroy(this.gameObject);
				break;
		}
		Invoke("EndAnimation",2f);
	}
	void EndAnimation(){
		transform.GetComponent<Animator>().SetTrigger("End");
	}
	public void EndAnimationBeginEvent(){
		// Uses the raw count, so 0 and 1 both show one star, and values above 3 show none.
		switch (Achievementinfo.starCollected)
		{
			case 0:
			case 1:
				transform.Find("Star1_Parent/Star1").gameObject.SetActive(true);				
				break;
			case 2:
				transform.Find("Star1_Parent/Star1").gameObject.SetActive(true);
				transform.Find("Star2_Parent/Star2").gameObject.SetActive(true);
				break;
			case 3:
				transform.Find("Star1_Parent/Star1").gameObject.SetActive(true);
				transform.Find("Star2_Parent/Star2").gameObject.SetActive(true);
				transform.Find("Star3_Parent/Star3").gameObject.SetActive(true);
				break;
		}
	}
	public void DesroyObject(){
		transform.localPosition = new Vector3(0, -800.00f, 0);
		Destroy(this.gameObject);
	}
}
