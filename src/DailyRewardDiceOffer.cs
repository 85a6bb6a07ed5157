/*
 * Shows one day's tile in a daily reward dice offer: setData writes the localized day label
 * followed directly by the day number, applies the shared font when one exists, stores the reward
 * and sets the tile's status.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardDiceOffer : MonoBehaviour
{
    public Text dayNameText;

    public GameObject glowObj, tickObject, crossObject;

    public Image icon;

    public DayReward currentReward;

    public void setData(string code, int count, DailyRewardItem.DailyRewardStatus status, DayReward dayReward, bool isTodaysItem, int dayNumber)
    {
        // Unlike DailyRewardItem, no space is placed between the localized word and the number.
        dayNameText.text = LocalizationManager.Instance.GetText("day") + dayNumber;
        if (Utility.GetFont() != null)
        {
            dayNameText.font = Utility.GetFont();
        }

        this.currentReward = dayReward;
        this.ChangeStatus(status);
    }

    public void ChangeStatus(DailyRewardItem.DailyRewardStatus status, bool isButtonTapped = false)
    {
        // A 40% alpha white tint is used to fade claimed and missed icons.
        Color fadedColor = new Color(1f, 1f, 1f, 0.4f);
        switch (status)
        {
            // Claimed fades the icon and shows the tick but leaves the day label's color as it is.
            case DailyRewardItem.DailyRewardStatus.Claimed:
                icon.color = fadedColor;
                tickObject.SetActive(true);
                crossObject.SetActive(false);
                break;

            case DailyRewardItem.DailyRewardStatus.NotClaimed:
            // Both unclaimed states only hide the tick and the cross.
            case DailyRewardItem.DailyRewardStatus.ReadyToClaim:
                tickObject.SetActive(false);
                crossObject.SetActive(false);
                break;

            // Missed also tints the day label with a translucent warm color and shows the cross.
            case DailyRewardItem.DailyRewardStatus.Missed:
                icon.color = fadedColor;
                dayNameText.color = new Color32(255, 206, 143, 100);
                tickObject.SetActive(false);
                crossObject.SetActive(true);
                break;
        }
    }
}
