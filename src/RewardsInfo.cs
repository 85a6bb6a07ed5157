/*
 * Shows a popup that describes one CombatReward. SetUI saves the reward id and category in fields,
 * adjusts fonts and text sizing for the language, and picks an icon with fallbacks. It takes the
 * title from GetRewardName, which also writes the description text as a side effect. Two
 * categories are looked up in SessionDb through the saved fields, so GetRewardName depends on
 * SetUI having run first. OnClose starts the exit animation, and Remove destroys the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardsInfo : MonoBehaviour
{
    public Text rewardCounts;
    public Text rewardTitle;
    public Text rewardDescription;
    public Image icon;
    /// <summary>
    /// Set by SetUI and read by GetRewardName for the SessionDb lookup.
    /// </summary>
    string rewardID;
    string catagaryCode;

    public void SetUI(CombatReward rewardInfo)
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
        string code = rewardInfo.id;
        rewardID = code;
        catagaryCode = rewardInfo.categoryCode;
        if(Utility.GetFont() != null)
        {
            rewardDescription.font = Utility.GetFont();
            rewardTitle.font = Utility.GetFont();
        }

        // Japanese text gets a fixed size of 200, best fit between 90 and 200, and tighter
        // spacing; Korean only gets wider line spacing; other languages keep the inspector values.
        if(LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            rewardDescription.lineSpacing = 1f;
            rewardDescription.resizeTextMinSize = 90;
            rewardDescription.resizeTextMaxSize = 200;
            rewardDescription.fontSize = 200;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
        {
            rewardDescription.lineSpacing = 1.3f;
        }

        // These two ids use a different icon variant, so "o1069" is looked up as "o1069_2_1".
        if (code == "o1069")
            code = code + "_2";
        else if (code == "o1070")
            code = code + "_2";
        icon.sprite = Utility.GetIconsImage(code + "_1");
        // If no icon exists for the id, the category icon is used, and category "oc71" takes its
        // "_1h" variant instead.
        if (icon.sprite == null)
        {
            icon.sprite = Utility.GetIconsImage(rewardInfo.categoryCode + "_1");
            if(rewardInfo.categoryCode == "oc71")
            {
                icon.sprite = Utility.GetIconsImage(rewardInfo.categoryCode + "_1h");
            }
        }
        string rewardName = GetRewardName(rewardInfo.categoryCode, rewardInfo.id);
        rewardTitle.text = rewardName;
        // The count text is always cleared, whatever the reward.
        rewardCounts.text = string.Empty;
        // For "oc71", the title and description from GetRewardName are replaced by fixed hero
        // texts.
        if(rewardInfo.categoryCode == "oc71")
        {
            rewardTitle.text = LocalizationManager.Instance.GetText("hero");
            rewardDescription.text = LocalizationManager.Instance.GetText("unlock_hero");
        }
    }

    /// <summary>
    /// Returns the title and sets rewardDescription along the way. An unknown category, or an
    /// unknown code under "oc58", returns an empty string and leaves the description unchanged.
    /// </summary>
    string GetRewardName(string categoryCode, string code)
    {
        string name = string.Empty;
        switch (categoryCode)
        {
            case "oc52":

                // The lookup uses the fields saved by SetUI rather than the parameters; SetUI
                // passes the same values. When no object is found, generic localized texts are
                // shown instead.
                ATBaseModel dataOb = SessionDb.DB.GetObject(catagaryCode, rewardID);
                if (dataOb != null)
                {
                    name = dataOb.name;
                    rewardDescription.text = dataOb.description;
                    break;
                }
                else
                {
                    name = LocalizationManager.Instance.GetText("artifacts");
                    rewardDescription.text = LocalizationManager.Instance.GetText("artifacts_reward_des");
                }
                break;
            case "oc50":
                ATBaseModel data = SessionDb.DB.GetObject(catagaryCode, rewardID);
                if (data != null)
                {
                    name = data.name;
                    rewardDescription.text = data.description;
                    break;
                }
                else
                {
                    name = LocalizationManager.Instance.GetText("tricks");
                    rewardDescription.text = LocalizationManager.Instance.GetText("tricks_reward_des");
                }
                break;
            case "oc24":
                name = LocalizationManager.Instance.GetText("cards");
                rewardDescription.text = LocalizationManager.Instance.GetText("earn_card");
                break;
            case "oc78":
                name = LocalizationManager.Instance.GetText("hero_dice");
                rewardDescription.text = LocalizationManager.Instance.GetText("unlock_character");
                break;
            case "oc88":
                // Any code other than the five listed falls through to the token texts.
                switch (code)
                {
                    case "o1441":
                        name = LocalizationManager.Instance.GetText("might");
                        rewardDescription.text = LocalizationManager.Instance.GetText("might_des");
                        break;
                    case "o1442":
                        name = LocalizationManager.Instance.GetText("magic");
                        rewardDescription.text = LocalizationManager.Instance.GetText("magic_des");
                        break;
                    case "o1443":
                        name = LocalizationManager.Instance.GetText("science");
                        rewardDescription.text = LocalizationManager.Instance.GetText("science_des");
                        break;
                    case "o1444":
                        name = LocalizationManager.Instance.GetText("fire");
                        rewardDescription.text = LocalizationManager.Instance.GetText("fire_des");
                        break;
                    case "o1445":
                        name = LocalizationManager.Instance.GetText("dark");
                        rewardDescription.text = LocalizationManager.Instance.GetText("dark_des");
                        break;
                    default:
                        name = LocalizationManager.Instance.GetText("tokens");
                        rewardDescription.text = LocalizationManager.Instance.GetText("token_description");
                        break;
                }
                break;
            case "oc58":
                switch (code)
                {
                    case "o1070":
                        name = LocalizationManager.Instance.GetText("storeCoinsTab");
                        rewardDescription.text = LocalizationManager.Instance.GetText("coin_description");
                        break;
                    case "o1069":
                        name = LocalizationManager.Instance.GetText("storeGemsTab");
                        rewardDescription.text = LocalizationManager.Instance.GetText("gem_description");
                        break;
                    case "o1068":
                        name = LocalizationManager.Instance.GetText("xp");
                        rewardDescription.text = LocalizationManager.Instance.GetText("xp_description");
                        break;
                    case "o1548":
                        name = LocalizationManager.Instance.GetText("rewardsSpin");
                        rewardDescription.text = LocalizationManager.Instance.GetText("free_spin_des");
                        break;
                    case "o1071":
                        name = LocalizationManager.Instance.GetText("storeEnergyTab");
                        rewardDescription.text = LocalizationManager.Instance.GetText("energy_description");
                        break;
                }
                break;
        }
        return name;
    }

    public void OnClose()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        GetComponent<Animator>().SetTrigger("BackSlide");
    }

    public void Remove()
    {
        Destroy(gameObject);
    }
}
