/*
 * Renders one day of the daily reward calendar. SetUIElements picks the icon from the reward code
 * or category, fills the count and day label, applies the status and starts the "Launch" animation
 * for today's item. ChangeStatus fades and marks claimed or missed days and can play a tick
 * animation when the player taps.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardItem : MonoBehaviour
{
	public GameObject tickObject, crossObject;

	public Image icon, bg;

	public Text countText, dayNameText;

	public DayReward currentReward;

	public Animator itemAnimator;

	public void SetUIElements(string code, int count, DailyRewardStatus status, DayReward dayReward, bool isTodaysItem, int dayNumber)
	{
		// The code "o1069" is shown with the icon of "o436".
		if (code == "o1069")
			code = "o436";

		// Rewards in category "oc78" use the generic card icon; others load the sprite named by
		// the code plus "_1".
		if(dayReward.categoryCode == "oc78")
        {
			icon.sprite = Utility.GetIconsImage("dailyRewardCard");
        }
		else
        {
			icon.sprite = Utility.GetIconsImage(code + "_1");
		}

		// Only "o1070" resizes the image to its sprite's native size.
		if (code == "o1070")
			icon.SetNativeSize();

		if (Utility.GetFont() != null)
			dayNameText.font = Utility.GetFont();

		countText.text = count.ToString ();
		dayNameText.text = LocalizationManager.Instance.GetText("day") + " " + dayNumber;
		
		ChangeStatus(status);

		currentReward = dayReward;

		// Only today's tile gets the "Launch" trigger.
		if (isTodaysItem)
		{
			itemAnimator.SetTrigger("Launch");
		}
	}

	public void ChangeStatus(DailyRewardStatus status, bool isButtonTapped = false)
	{
		Color fadedColor = new Color (1f, 1f, 1f, 0.4f);

		switch (status)
		{
			// Claimed and Missed apply the same fading to the icon, background and day label; they
			// differ only in which mark is shown.
			case DailyRewardStatus.Claimed:
				icon.color = fadedColor;
				bg.color = fadedColor;
				dayNameText.color = new Color32 (255, 206, 143, 100);

				tickObject.SetActive (true);
				crossObject.SetActive (false);
				break;

			case DailyRewardStatus.NotClaimed:
			case DailyRewardStatus.ReadyToClaim:
				tickObject.SetActive (false);
				crossObject.SetActive (false);
				break;

			case DailyRewardStatus.Missed:
				icon.color = fadedColor;
				bg.color = fadedColor;
				dayNameText.color = new Color32 (255, 206, 143, 100);

				tickObject.SetActive (false);
				crossObject.SetActive (true);
				break;
		}

		// The tick animation plays only when the change comes from a tap, not on the first render
		// through SetUIElements.
		if(isButtonTapped)
        {
			itemAnimator.SetTrigger("ItemTick");
		}
	}

	/// <summary>
	/// The statuses are Claimed, NotClaimed, ReadyToClaim and Missed, and DailyRewardDiceOffer uses
	/// the same set.
	/// </summary>
	public enum DailyRewardStatus
	{
		Claimed,
		NotClaimed,
		ReadyToClaim,
		Missed
	}
}
