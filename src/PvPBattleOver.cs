/*
 * Shows the trophy result after an arena battle. SetData must be called first: it stores the
 * outcome and callback and shows the previous score, the change and the current badge.
 * AddRewardTrophies then applies that change to pvpUserDetails, updates the counters and badge,
 * enables the tap button, and may unlock the next arena. In both methods, a stored revenge id
 * selects the defence trophy values; otherwise the attack values apply. AnimationOver runs the
 * callback and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PvPBattleOver : MonoBehaviour
{
	public Text previousTrophyText;
	public Text addTrophyText;
	public Text totalTrophyText;
	public Image trophyIcon;
	private Action OnAnimationComplete;
	private string mBattleType;
	public Button tapButton;

	public void SetData(string battleType , Action OnClickAction = null)
	{
		OnAnimationComplete = OnClickAction;
		mBattleType = battleType;

		ArenaInfo arenaInfo = GameDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);

		previousTrophyText.text = GameManager.Instance.pvpUserDetails.eventScore.ToString ();

		// Only the exact string "victory" counts as a win; any other value takes the loss path.
		if (mBattleType == "victory") {
			if (!string.IsNullOrEmpty (UILocalStatus.GetRevengeId ())) {
				addTrophyText.text = "+" + arenaInfo.defenceWinTrophies.ToString();
				// Win trophies are credited to achievements here, when the result is first shown,
				// not in AddRewardTrophies.
				AchievementsController.Instance.AddCountForType (Achievements_Type.Trophies, Achievements_SubType.Collect, arenaInfo.defenceWinTrophies);
			} else {
				addTrophyText.text = "+" + arenaInfo.attackWinTrophies.ToString();
				AchievementsController.Instance.AddCountForType (Achievements_Type.Trophies, Achievements_SubType.Collect, arenaInfo.attackWinTrophies);
			}
		} else {
			// A player with zero trophies sees no change on a loss, so both texts are blanked.
			if (GameManager.Instance.pvpUserDetails.eventScore == 0) {
				addTrophyText.text = string.Empty;
				previousTrophyText.text = string.Empty;
			} else {
				if (!string.IsNullOrEmpty (UILocalStatus.GetRevengeId ())) {
					// Loss values are shown without a "+" and are added as given in
					// AddRewardTrophies.
					addTrophyText.text = arenaInfo.defenceLostTrophies.ToString ();
				} else {
					addTrophyText.text = arenaInfo.attackLostTrophies.ToString ();
				}
			}
		}
		//show the badge here
		trophyIcon.sprite = Utility.GetImageFromPath ("Images/LiveEvent/Trophies/trophies big/" + arenaInfo.GetTrophyRangeId (GameManager.Instance.pvpUserDetails.eventScore)+"_1");
	}

	public void AddRewardTrophies()
	{
		ArenaInfo arenaInfo = GameDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);

		int newTrophyValue = 0;

		if (mBattleType == "victory") {
			if (!string.IsNullOrEmpty (UILocalStatus.GetRevengeId ())) {
				totalTrophyText.text = (GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.defenceWinTrophies).ToString ();
				newTrophyValue = GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.defenceWinTrophies;

				GameManager.Instance.pvpUserDetails.eventScore += arenaInfo.defenceWinTrophies;
				GameManager.Instance.pvpUserDetails.winBattles += 1;
			} else {
				totalTrophyText.text = (GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.attackWinTrophies).ToString ();
				newTrophyValue = GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.attackWinTrophies;

				GameManager.Instance.pvpUserDetails.eventScore += arenaInfo.attackWinTrophies;
				GameManager.Instance.pvpUserDetails.winBattles += 1;
			}
		} else {

			if (!string.IsNullOrEmpty (UILocalStatus.GetRevengeId ())) {
				totalTrophyText.text = (GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.defenceLostTrophies).ToString ();
				newTrophyValue = GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.defenceLostTrophies;
				GameManager.Instance.pvpUserDetails.eventScore += arenaInfo.defenceLostTrophies;
				GameManager.Instance.pvpUserDetails.lossBattle += 1;
			} else {
				totalTrophyText.text = (GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.attackLostTrophies).ToString ();
				newTrophyValue = GameManager.Instance.pvpUserDetails.eventScore + arenaInfo.attackLostTrophies;
				GameManager.Instance.pvpUserDetails.eventScore += arenaInfo.attackLostTrophies;
				GameManager.Instance.pvpUserDetails.lossBattle += 1;
			}
		}

		// The score never stays below zero. For example, a score of 10 plus a loss value of -30
		// gives -20, which is reset to 0 and blanks all three texts. The badge below still uses
		// newTrophyValue, which is -20 in that example.
		if (GameManager.Instance.pvpUserDetails.eventScore <= 0) {
			addTrophyText.text = string.Empty;
			previousTrophyText.text = string.Empty;
			totalTrophyText.text = string.Empty;
			GameManager.Instance.pvpUserDetails.eventScore = 0;
		}

		//Change the badge to new updated one here
		trophyIcon.sprite = Utility.GetImageFromPath ("Images/LiveEvent/Trophies/trophies big/" + arenaInfo.GetTrophyRangeId (newTrophyValue)+"_1");
		// The tap button becomes usable only after the reward has been applied.
		tapButton.interactable = true;
		SetNextArenaCode ();
	}

	/// <summary>
	/// To detroy the game object after animation stops
	/// </summary>
	public void AnimationOver()
	{
		if (OnAnimationComplete != null) {
			OnAnimationComplete ();
		}
		Destroy (gameObject);
	}

	/// <summary>
	/// Finds the arena listed right after the current one. If the new score meets that arena's
	/// minimum trophies, it is unlocked and made the current arena.
	/// </summary>
	private void SetNextArenaCode()
	{
		System.Collections.Generic.List<ArenaInfo> arenaList = GameDb.DB.GetAllArenaInfo ();
		string nextArenaKey = string.Empty;
		bool isSetNextArena = false;
		for (int i = 0; i < arenaList.Count; i++) {
			ArenaInfo arena = arenaList [i];
			//Find next arena data
			string arenaKey = arena.id;
			if (isSetNextArena) {
				nextArenaKey = arenaKey;
				break;
			}
			if (arenaKey == RewardsHandler.Instance.episodeCode) {
				isSetNextArena = true;
			}
		}

		// The key stays empty when the current arena is last in the list or is not found, and then
		// nothing changes.
		if (nextArenaKey != string.Empty) {
			//Check next arena score
			ArenaInfo arenaInfo = GameDb.DB.GetArenaById (nextArenaKey);
			if (GameManager.Instance.pvpUserDetails.eventScore >= arenaInfo.minTrophiesRange) {
				//If completed then Unlock
				SessionDb.DB.UnlockArenaById (arenaInfo.id);
				//and set current code
				UILocalStatus.SetCurrentArenaCode (arenaInfo.id);
			}
		}
	}
}
