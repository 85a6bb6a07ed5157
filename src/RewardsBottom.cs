/*
 * Shows a bottom HUD badge for heroes, inventory or rewards, with a count of pending items.
 * SetRewardBottomHUDImages sets the title, icon and count for a destination and remembers that
 * destination. A later PopRewardBottomHUD then re-reads the count from the same source, plays the
 * pop animation and plays the collect sound.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardsBottom : MonoBehaviour
{
    public Text rewardBottomTitle;
    public Text rewardBottomCount;
    public Image rewardBottomIcon;
    public GameObject target;
    private Destination hudDest;

    public void SetRewardBottomHUDImages(Destination dest)
    {
        int totalRewards = 0;
        hudDest = dest;

        // The title keeps its default font unless a font is returned.
        if (Utility.GetFont() != null)
        {
            rewardBottomTitle.font = Utility.GetFont();
        }
        switch (dest)
        {
            // Heroes and inventory counts come from UnseenRewardSession, and the rewards count
            // comes from RewardsSession's cached total. Any other destination leaves the title,
            // icon and count as they were but still launches the animation.
            case Destination.Characters:
                rewardBottomTitle.text = LocalizationManager.Instance.GetText("bottomHudHeroes");
                rewardBottomIcon.sprite = Resources.Load<Sprite>("Images/UI/heroesIcon");
                totalRewards = UnseenRewardSession.Instance.GetTotalCharacterRewardsCount();
                rewardBottomCount.text = "" + totalRewards;
                break;
            case Destination.Inventory:
                {
                    rewardBottomTitle.text = LocalizationManager.Instance.GetText("bottomHudInventory");
                    rewardBottomIcon.sprite = Resources.Load<Sprite>("Images/UI/inventoryIcon");
                    totalRewards = UnseenRewardSession.Instance.GetTotalInventoryRewardsCount();
                    rewardBottomCount.text = "" + totalRewards;
                    break;
                }
            case Destination.Rewards:
                {
                    rewardBottomTitle.text = LocalizationManager.Instance.GetText("bottomHudRewards");
                    rewardBottomIcon.sprite = Resources.Load<Sprite>("Images/UI/rewardsIcon");
                    totalRewards = RewardsSession.Instance.GetTotalRewardsCount();
                    rewardBottomCount.text = "" + totalRewards;
                    break;
                }
        }
        // Resizes the image to the loaded sprite's pixel size, so each icon keeps its own
        // dimensions.
        rewardBottomIcon.SetNativeSize();
        this.GetComponent<Animator>().SetTrigger("Launch");
    }

    public void PopRewardBottomHUD()
    {
        int totalRewards = 0;
        // Uses the destination stored by the setup call. Before any setup it holds the enum's zero
        // value.
        switch (hudDest)
        {
            case Destination.Characters:
                totalRewards = UnseenRewardSession.Instance.GetTotalCharacterRewardsCount();
                rewardBottomCount.text = "" + totalRewards;
                break;
            case Destination.Inventory:
                totalRewards = UnseenRewardSession.Instance.GetTotalInventoryRewardsCount();
                rewardBottomCount.text = "" + totalRewards;
                break;
            case Destination.Rewards:
                totalRewards = RewardsSession.Instance.GetTotalRewardsCount();
                rewardBottomCount.text = "" + totalRewards;
                break;
        }
        // The count is written before the Pop trigger, so the badge shows the new number as it
        // pops.
        this.GetComponent<Animator>().SetTrigger("Pop");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Collect_To_Inventory);
    }

    public void HideRewardBottomHUD()
    {
        Destroy(this.gameObject);
    }
}
