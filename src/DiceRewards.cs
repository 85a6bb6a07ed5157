/*
 * Fills and animates a reward card for a single object. SetAnimation writes the count, title and
 * name texts, then shows either the top or the bottom row of icons, depending on the destination.
 * The stored destination then steers the later calls PlayStartAnimation, PlayMoveAnimation and
 * PlayCollectorPopAnimation, which fire Animator triggers and bounce or pop the matching HUD
 * panel. For Inventory, a bottom rewards HUD is spawned half a second after the start trigger and
 * is later popped with a sound. SetAnimation must run first, since the other calls read _dest.
 */
using UnityEngine;
using UnityEngine.UI;


public class DiceRewards : MonoBehaviour
{

    public Image[] topImages;
    public Image[] bottomImages;
    public Image topGlowImage;
    public Image bottomGlowImage;
    public Text countText;
    public AudioSource audioSource;
    public Text topText;
    public Text bottomText;
    /// <summary>
    /// Set only by SetAnimation; until then it holds the enum's default value.
    /// </summary>
    Destination _dest;

    public void SetAnimation(Destination dest, string objectCode, string categoryCode, int count)
    {
        _dest = dest;
        // With a purchased multiplier offer the count shows as a product string, e.g. count 5 with
        // coinsCount 2 gives "5 x 2"; both checks require SessionDb.DB to exist.
        if (SessionDb.DB != null && SessionDb.DB.isCoinOfferPurchased && dest==Destination.Coins)
        {
            countText.text = count.ToString() + " x " + SessionDb.DB.coinsCount.ToString();
        }
        else if (SessionDb.DB != null && SessionDb.DB.isXpOfferPurchased && dest == Destination.Xp)
        {
            countText.text = count.ToString() + " x " + SessionDb.DB.xpCount.ToString();
        }
        else
        {
            countText.text = count.ToString();
        }
        // data may be null; only the Inventory branch reads it, and it falls back to empty texts.
        ATBaseModel data = GameDb.DB.GetObject(categoryCode, objectCode);
        // The shared font, when one is returned, is applied to both labels.
        if (Utility.GetFont() != null)
        {
            topText.font = Utility.GetFont();
            bottomText.font = Utility.GetFont();
        }
        // For destinations not listed below, the icons and labels are left as they were and only
        // the count and fonts are set.
        switch (_dest)
        {
            case Destination.Inventory:
                if (data != null)
                {
                    topText.text =data.tagName;
                    bottomText.text = data.name;
                }
                else
                {
                    topText.text = string.Empty;
                    bottomText.text = string.Empty;
                }
                for (int i = 0; i < topImages.Length; i++)
                {
                    topImages[i].gameObject.SetActive(false);
                }
                // The glow sprite is looked up by object code; if none is found, a fixed fallback
                // glow icon is used instead.
                bottomGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + objectCode + "_glow");
                bottomGlowImage.SetNativeSize();
                if (bottomGlowImage.sprite == null)
                {
                    bottomGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/o1070_glow");
                    bottomGlowImage.SetNativeSize();
                }
                bottomGlowImage.SetNativeSize();
                for (int i = 0; i < bottomImages.Length; i++)
                {
                    // i <= count turns on count + 1 images: a count of 2 shows indices 0, 1 and 2,
                    // and a count at or beyond the array length shows them all.
                    if (i <= count)
                        bottomImages[i].gameObject.SetActive(true);
                    else
                        bottomImages[i].gameObject.SetActive(false);
                    // Every image, shown or hidden, gets the same "_1" icon for the object and is
                    // resized to it.
                    bottomImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + objectCode + "_1");
                    bottomImages[i].SetNativeSize();
                }
                break;
            case Destination.Coins:
            case Destination.Gems:
            case Destination.Xp:
            case Destination.Lives:
                {
                    // Picks a localization key; Lives falls through to the last else and uses the
                    // energy tab title.
                    string titleText = string.Empty;
                    if (_dest == Destination.Coins)
                        titleText = "storeCoinsTab";
                    else if (_dest == Destination.Gems)
                        titleText = "storeGemsTab";
                    else if (_dest == Destination.Xp)
                        titleText = "xp";
                    else
                        titleText = "storeEnergyTab";
                    topText.text = LocalizationManager.Instance.GetText(titleText);
                    bottomText.text = string.Empty;
                    // Currency rewards use the top row, so the bottom row is hidden.
                    for (int i = 0; i < bottomImages.Length; i++)
                    {
                        bottomImages[i].gameObject.SetActive(false);
                    }
                    topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/" + objectCode + "_glow");
                    topGlowImage.SetNativeSize();
                    if(topGlowImage.sprite ==null)
                    {
                        topGlowImage.sprite = Utility.GetImageFromPath("UI/Icons/o1070_glow");
                        topGlowImage.SetNativeSize();
                    }

                    for (int i = 0; i < topImages.Length; i++)
                    {
                        // Same count + 1 rule as the bottom row.
                        if (i <= count)
                            topImages[i].gameObject.SetActive(true);
                        else
                            topImages[i].gameObject.SetActive(false);
                        topImages[i].sprite = Utility.GetImageFromPath("UI/Icons/" + objectCode + "_1");
                        topImages[i].SetNativeSize();
                    }
                }
                break;
        }
    }

    public void PlayStartAnimation()
    {
        // Inventory also schedules the bottom HUD 0.5 seconds after the hold trigger; the other
        // listed destinations only hold.
        switch (_dest)
        {
            case Destination.Inventory:
                GetComponent<Animator>().SetTrigger("TopHold");
                // Invoke needs this string to match the method name exactly.
                Invoke("ShowRewardsBottom", 0.5f);
                break;
            case Destination.Coins:
            case Destination.Gems:
            case Destination.Xp:
            case Destination.Lives:
                GetComponent<Animator>().SetTrigger("TopHold");
                break;
        }
    }
    void ShowRewardsBottom()
    {
        // Same setup as the bottom branch of DiceRewardAnimation.ShowHUD: the panel goes under
        // Level when the canvas has children, is placed 150 units up, then is filled for _dest.
        GameObject rewardTopHUD;
        rewardTopHUD = Instantiate(Resources.Load("Prefabs/UI/RewardHUD/RewardsBottom")) as GameObject;
        if(UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject levelGO = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            rewardTopHUD.transform.SetParent(levelGO.transform, false);
            levelGO.transform.SetAsLastSibling();
        }
        else
            rewardTopHUD.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        rewardTopHUD.transform.localScale = Vector3.one;
        rewardTopHUD.transform.localPosition = Vector3.zero;
        rewardTopHUD.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 150);
        rewardTopHUD.GetComponent<RewardsBottom>().SetRewardBottomHUDImages(_dest);

    }

    public void SetLoopAnim()
    {
        // Switches the card to its looping state, whatever _dest is.
        GetComponent<Animator>().SetTrigger("Loop");
    }

    public void PlayMoveAnimation()
    {
        // Each case sets TopHoldBack together with a destination trigger; both stay pending, and
        // the Animator's transitions decide the order in which they are consumed.
        switch (_dest)
        {
            case Destination.Inventory:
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
            case Destination.Lives:
                GetComponent<Animator>().SetTrigger("TopHoldBack");
                GetComponent<Animator>().SetTrigger("Lives");
                break;
        }
    }

    public void PlayCollectorPopAnimation()
    {
        switch (_dest)
        {
            case Destination.Inventory:
                // Looks up the spawned bottom HUD by tag; if it is not present yet, nothing pops
                // and no sound plays.
                if (GameObject.FindWithTag("RewardsBottom") != null)
                {
                    GameObject.FindWithTag("RewardsBottom").GetComponent<RewardsBottom>().PopRewardBottomHUD();
                    ATSoundManager.Instance.PlaySound(audioSource, audioSource.clip, false, 0);
                }
                break;
            case Destination.Coins:
                // Currency cases bounce the matching HUD panel only when the HUD controller
                // exists.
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
            case Destination.Lives:
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance.BouceLivesPanel();
                }
                break;
        }
    }
}
