/*
 * Fills a row of card slots with one character's art and level, then plays the card Animator.
 * SetData caps the visible slots at ten, hides every slot before showing the used ones, and fires
 * the "Start" trigger. EndAnimation fires "Back" and then "End". PlayCollectorPopAnimation asks a
 * tagged RewardsBottom object to pop its HUD.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class CharacterCardAnimation : MonoBehaviour
{
    public Image[] BGs;
    public Text[] levelTexts;
    public Text countText;
    public Image[] icons;
    public Image[] levelIcons;

    public void TriggerStartAnimation()
    {
        GetComponent<Animator>().SetTrigger("Start");
    }
    public void SetData(CharacterInfo characterInfo, int count)
    {
        int showCount = count;
        // At most ten slots are filled, but countText shows the real count: a count of 14 fills 10
        // slots and displays "14".
        if (showCount > 10)
        {
            showCount = 10;
        }
        countText.text = count.ToString();
        Sprite icon = Utility.GetImageFromPath("Images/UI/Icons/" + characterInfo.id + "_10");
        Sprite character_UI_BG = Resources.Load<Sprite>("Images/Characters Gallary/card_" + (int)characterInfo.characterType);
        Sprite characterlevel_ui_bg = Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + (int)characterInfo.characterType);
        string lvl = Utility.GetCharacterLevel(characterInfo.id, false).ToString();
        // Hiding all children of every slot first keeps slots from an earlier, larger call from
        // staying visible.
        for (int i = 0; i < BGs.Length; i++)
        {
            for (int j = 0; j < BGs[i].transform.parent.childCount; j++)
            {
                BGs[i].transform.parent.GetChild(j).gameObject.SetActive(false);
            }
        }
        // Each of BGs, levelIcons, levelTexts and icons needs at least showCount entries.
        for (int i = 0; i < showCount; i++)
        {            
            BGs[i].sprite = character_UI_BG;
            levelIcons[i].sprite = characterlevel_ui_bg;
            levelTexts[i].text = lvl;
            icons[i].sprite = icon;
            icons[i].SetNativeSize();
            for (int j = 0; j < BGs[i].transform.parent.childCount; j++)
            {
                BGs[i].transform.parent.GetChild(j).gameObject.SetActive(true);
            }
            
        }
        GetComponent<Animator>().SetTrigger("Start");
    }
    public void EndAnimation()
    {
        GetComponent<Animator>().SetTrigger("Back");
        GetComponent<Animator>().SetTrigger("End");
    }
    public void PlayCollectorPopAnimation()
    {
        // The RewardsBottom call is skipped when no object has the tag.
        if (GameObject.FindWithTag("RewardsBottom") != null)
            GameObject.FindWithTag("RewardsBottom").GetComponent<RewardsBottom>().PopRewardBottomHUD();
    }
}
