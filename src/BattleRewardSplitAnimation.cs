/*
 * Drives a reward icon that splits toward a destination. SetAnimation stores the destination and
 * count, and for the three center destinations loads glow and icon sprites by code.
 * PlayCollectorPopAnimation later uses the stored destination to bounce the matching HUD panel or
 * the rewards bar. SetLoopAnim fires the "Loop" trigger on this object's Animator.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleRewardSplitAnimation : MonoBehaviour
{
    public Image[] topImages;
    public Image topGlowImage;
    public Text countText;

    Destination _dest;
    public void SetAnimation(Destination dest, string categoryCode, string code, int count)
    {
        _dest = dest;
        countText.text = count.ToString();

        switch (_dest)
        {
            case Destination.XpCenter:
            case Destination.CoinsCenter:
            case Destination.GemsCenter:
                topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_glow");
                topGlowImage.SetNativeSize();
                // When no glow sprite exists for the code, the "o1070" glow is used instead.
                if (topGlowImage.sprite == null)
                {
                    topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + "o1070" + "_glow");
                    topGlowImage.SetNativeSize();
                }
                for (int i = 0; i < topImages.Length; i++)
                {
                    // The test i <= count enables count + 1 images. For example, a count of 2
                    // enables indices 0, 1 and 2 and disables the rest.
                    if (i <= count)
                    {
                        topImages[i].enabled = true;
                    }
                    else
                    {
                        topImages[i].enabled = false;
                    }
                    topImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + code + "_1");
                }
                break;
        }
    }

    public void SetLoopAnim()
    {
        GetComponent<Animator>().SetTrigger("Loop");
    }

    public void PlayCollectorPopAnimation()
    {
        // XpCenter bounces the XP panel just like Xp, while CoinsCenter, GemsCenter and any
        // unlisted destination do nothing.
        switch (_dest)
        {
            case Destination.Inventory:
            case Destination.Characters:
            case Destination.Rewards:
                // The rewards bar is found by its "RewardsBottom" tag, and nothing happens when no
                // such object exists.
                if (GameObject.FindWithTag("RewardsBottom") != null)
                {
                    GameObject.FindWithTag("RewardsBottom").GetComponent<RewardsBottom>().PopRewardBottomHUD();
                }
                break;

            case Destination.Coins:
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance.BouceCoinsPanel();
                }
                break;

            case Destination.Gems:
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance.BouceGemsPanel();
                }
                break;

            case Destination.Xp:
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance.BouceXpPanel();
                }
                break;

            case Destination.XpCenter:
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance.BouceXpPanel();
                }
                break;
        }
    }
}
