/*
 * Renders one leaderboard reward tier: Init stores the medal number and that tier's rewards and
 * draws the row at once, and setUIForUserRank additionally marks the row as the one holding the
 * current player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardCategoryCell : MonoBehaviour
{
    public Image medalIcon;
    public Text medalText;
    public GameObject RewardPanel;
    public GameObject UserRankObject;
    public Text UserRankText;
    public GameObject BG;
    public Image UserRankImage;

    private int medalNo;
    private  List<ArenaRewards> typeRewards;

    public void Init(int no, List<ArenaRewards> rewards)
    {
        typeRewards = rewards;
        medalNo = no;
        setUI();
    }

    void setUI()
    {
        // The medal sprite is loaded by number, so medal 3 loads Images/Leaderboard/3.
        medalIcon.sprite = Utility.GetImageFromPath("Images/Leaderboard/" + medalNo);
        medalText.text = medalNo.ToString();
        UserRankImage.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
        // One cloned panel per reward sits beside the template, which is then hidden; an empty
        // list leaves only the hidden template.
        for (int i = 0; i < typeRewards.Count; i++)
        {
            
            GameObject obj = Instantiate(RewardPanel);
            obj.transform.SetParent(RewardPanel.transform.parent, false);
            Image icon = obj.transform.Find("Icon").GetComponent<Image>();
            Text text = obj.transform.Find("CountText").GetComponent<Text>();
            icon.sprite = Utility.GetIconsImage(typeRewards[i].id+"_1");
            text.text = typeRewards[i].rewardCount.ToString();
        }
        RewardPanel.SetActive(false);
    }

    public void setUIForUserRank(int userRank)
    {
        UserRankObject.SetActive(true);
        BG.SetActive(true);
        // The medal shrinks to 60% to make room for the rank badge, shown as #12 for rank 12.
        medalIcon.transform.localScale = Vector3.one*0.6f;
        UserRankText.text = "#" + userRank.ToString();
    }
}
