/*
 * Runs the reward fly animation created by DailyRewards.ShowAnimation. SetAnimation stores the
 * destination and fills either the top image row (coins, gems, XP) or the bottom row (inventory,
 * characters, rewards) with the reward's sprites, enabling copies according to count.
 * PlayStartAnimation and PlayMoveAnimation then fire Animator triggers chosen by the stored
 * destination, so SetAnimation must run first. PlayCollectorPopAnimation bounces the HUD element
 * that matches the destination.
 */
using UnityEngine;
using UnityEngine.UI;
public class DailyRewardsAnimation : MonoBehaviour
{
    public Image[] topImages;
    public Image[] bottomImages;
    public Image topGlowImage;
    public Image bottomGlowImage;
    public Text countText;
    /// <summary>
    /// Set by SetAnimation and read by every play method to pick triggers and targets.
    /// </summary>
    private Destination _dest;
    public void SetAnimation(Destination dest,string categoryCode, string code,int count)
    {
        _dest = dest;
        countText.text = count.ToString();
        switch (_dest)
        {
            // Inventory and Characters fall through to the Rewards branch and share it.
            case Destination.Inventory:

            case Destination.Characters:

            case Destination.Rewards:
                for (int i = 0; i < topImages.Length; i++)
                {
                    topImages[i].enabled = false;
                }
                // Dice rewards hide the glow and show card sprites instead of id-based icons.
                if (categoryCode == "oc78")
                {
                    bottomGlowImage.gameObject.SetActive(false);
                    for (int i = 0; i < bottomImages.Length; i++)
                    {
                        // The i <= count check enables count + 1 images. For example, count 2
                        // enables indexes 0 to 2, and any count at or above the array length
                        // enables all of them.
                        if (i <= count)
                            bottomImages[i].enabled = true;
                        else
                            bottomImages[i].enabled = false;
                        bottomImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + "dailyRewardCard");
                        bottomImages[i].SetNativeSize();
                    }

                }else
                { 
                bottomGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_glow");
                bottomGlowImage.SetNativeSize();
                // Falls back to the o1070 glow when no glow sprite exists for this code.
                if (bottomGlowImage.sprite == null)
                {
                    bottomGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/o1070_glow");
                    bottomGlowImage.SetNativeSize();
                }
                bottomGlowImage.SetNativeSize();
                for (int i = 0; i < bottomImages.Length; i++)
                {
                    if (i <= count)
                        bottomImages[i].enabled = true;
                    else
                        bottomImages[i].enabled = false;
                    bottomImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_1");
                    bottomImages[i].SetNativeSize();
                }
                }
                break;

            case Destination.Coins:

            case Destination.Gems:

            case Destination.Xp:
                // Coins, gems and XP use only the top row, so the bottom row is hidden.
                for (int i = 0; i < bottomImages.Length; i++)
                {
                    bottomImages[i].enabled = false;
                }

                // Same glow lookup and o1070 fallback as the bottom row, applied to the top glow.
                topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_glow");
                topGlowImage.SetNativeSize();
                if (topGlowImage.sprite == null)
                {
                    topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/o1070_glow");
                    topGlowImage.SetNativeSize();
                }
                for (int i = 0; i < topImages.Length; i++)
                {
                    if (i <= count)
                        topImages[i].enabled = true;
                    else
                        topImages[i].enabled = false;
                    topImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_1");
                    topImages[i].SetNativeSize();
                }
                break;

        }

    }

    public void PlayStartAnimation()
    {
        switch (_dest)
        {
            case Destination.Inventory:
            case Destination.Characters:
            case Destination.Rewards:
                GetComponent<Animator>().SetTrigger("TopHold");
                // Creates the bottom reward HUD that this animation flies toward.
                var rewardsBottomObject = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
                //Parenting to the HUD canvas so that when the level is loaded we can clean this.
                if (UIManager.Instance.CanvasInstance.transform.childCount>0)
                {
                    var levelParent = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                    rewardsBottomObject.transform.SetParent(levelParent.transform, false);
                    levelParent.transform.SetAsLastSibling();
                }
                else
                    rewardsBottomObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);

                rewardsBottomObject.transform.localScale = Vector3.one;
                rewardsBottomObject.transform.localPosition = Vector3.zero;
                // Places the bottom HUD 150 units above its anchor.
                rewardsBottomObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150.0f);
                rewardsBottomObject.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(_dest);
                break;

            case Destination.Coins:

            case Destination.Gems:

            case Destination.Xp:
                GetComponent<Animator>().SetTrigger("TopHold");
                break;
        }
    }
    public void SetLoopAnim()
    {
        GetComponent<Animator>().SetTrigger("Loop");
    }
    public void PlayMoveAnimation()
    {
        switch (_dest)
        {
            case Destination.Inventory:
            case Destination.Characters:
            case Destination.Rewards:
                // Both triggers are set together; the Animator's transitions decide how they play
                // out.
                GetComponent<Animator>().SetTrigger("TopHoldBack");
                GetComponent<Animator>().SetTrigger("Bottom");
                break;
            case Destination.Coins:
                GetComponent<Animator>().SetTrigger("TopHoldBack");
                GetComponent<Animator>().SetTrigger("Coin");
                break;
            case Destination.Gems:
                GetComponent<Animator>().SetTrigger("TopHoldBack");
                GetComponent<Animator>().SetTrigger("Gem");
                break;
            case Destination.Xp:
                GetComponent<Animator>().SetTrigger("TopHoldBack");
                GetComponent<Animator>().SetTrigger("Xp");
                break;
        }
    }

    public void PlayCollectorPopAnimation()
    {
        // Bounces the bottom HUD found by tag, or the HUD's coins, gems or XP panel; each target
        // is skipped when it is missing.
        switch (_dest)
        {
            case Destination.Inventory:
            case Destination.Characters:
            case Destination.Rewards:
                if (GameObject.FindWithTag("RewardsBottom") != null)
                    GameObject.FindWithTag("RewardsBottom").GetComponent<RewardsBottom>().PopRewardBottomHUD();
                break;
            case Destination.Coins:
                if (UIManager.Instance.HudControllerInstance != null)
                    UIManager.Instance.HudControllerInstance.BouceCoinsPanel();
                break;
            case Destination.Gems:
                if (UIManager.Instance.HudControllerInstance != null)
                    UIManager.Instance.HudControllerInstance.BouceGemsPanel();
                break;
            case Destination.Xp:
                if (UIManager.Instance.HudControllerInstance != null)
                    UIManager.Instance.HudControllerInstance.BouceXpPanel();
                break;
        }
    }

}
