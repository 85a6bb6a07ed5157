/*
 * Shows the player's end-of-event leaderboard rewards and pays them out. Init keeps only the
 * rewards whose allType contains the category Utility.GetUserRewardCategory returns for the
 * player's rank out of totalUser, draws one cell per reward and hides the claim button when the
 * rewards are already claimed. ClaimButtonClick credits each reward to SessionDb, hides the button
 * and records the event as collected.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardRewardClaim : MonoBehaviour
{
    public GameObject RewardCell;
    public Text UserRankText;
    public GameObject ClaimButton;
    /// <summary>
    /// userRank is only used when ownData is set; with no ownData no rewards apply. totalUser is never
    /// updated from data.
    /// </summary>
    private int userRank = 15;
    private int totalUser = 50;

    private List<ArenaRewards> typeRewards;

    private LiveEventsInfo liveEventInfo;

    /// <summary>
    /// Without ownData there is no rank: the reward list is empty, the claim button is hidden as if
    /// claimed, and the rank text is cleared.
    /// </summary>
    public void Init(LiveEventsInfo info, bool isRewardClaimed, PVPUser ownData)
    {
        if(ownData != null)
        {
            userRank = ownData.pvpRank;
        }
        else
        {
            isRewardClaimed = true;
        }
        // Keeps every reward of the event whose allType includes the player's category, so a rank
        // can match several rewards or none.
        typeRewards = ownData == null ? new List<ArenaRewards>() : info.arenaRewards.Where(entity => entity.allType.Contains(Utility.GetUserRewardCategory(info, userRank, totalUser))).ToList();
        liveEventInfo = info;
        setUI(isRewardClaimed);
        // This has to come after setUI, which writes userRank into the same text.
        if(ownData == null)
        {
            UserRankText.text = string.Empty;
        }
    }

    void setUI(bool isRewardClaimed)
    {
        for (int i = 0; i < typeRewards.Count; i++)
        {
            // An oc88 reward with no id gets a random token code stored on the list entry, so the
            // icon shown and the token credited on claim are the same.
            if (typeRewards[i].categoryCode == "oc88"  && string.IsNullOrEmpty(typeRewards[i].id))
            {
                typeRewards[i].id = Utility.GetRandomTokenCode();
            }
            GameObject obj = Instantiate(RewardCell);
            obj.transform.SetParent(RewardCell.transform.parent, false);
            Image icon = obj.transform.Find("Icon").GetComponent<Image>();
            Text text = obj.transform.Find("CountText").GetComponent<Text>();
            icon.sprite = Utility.GetIconsImage(typeRewards[i].id + "_1");
            text.text = typeRewards[i].rewardCount.ToString();
        }

        RewardCell.SetActive(false);
        if (isRewardClaimed)
        {
            ClaimButton.SetActive(false);
        }
        UserRankText.text = userRank.ToString();
    }

    /// <summary>
    /// Null ids are skipped and unlisted codes credit nothing; token rewards also register an
    /// unseen reward under their category. The button is hidden and the event recorded as collected
    /// even when nothing was credited.
    /// </summary>
    public void ClaimButtonClick()
    {
        for (int i = 0; i < typeRewards.Count; i++)
        {
            if (typeRewards[i].id != null)
            {
                switch (typeRewards[i].id)
                {
                    case "o1070":
                        SessionDb.DB.currency.Add(CurrencyType.Coins, typeRewards[i].rewardCount);
                        break;
                    case "o1069":
                        SessionDb.DB.currency.Add(CurrencyType.Gems, typeRewards[i].rewardCount);
                        break;
                    case "o1068":
                        Utility.UpdateCharacterXp("o615", typeRewards[i].rewardCount, true, false);
                        break;
                    case "o1445":
                    case "o1444":
                    case "o1442":
                    case "o1441":
                    case "o1443":
                        SessionDb.DB.AddToken(typeRewards[i].id, typeRewards[i].rewardCount);
                        UnseenRewardSession.Instance.AddUnseenReward(typeRewards[i].categoryCode, typeRewards[i].rewardCount, string.Empty, string.Empty);
                        break;
                }
            }
        }
        ClaimButton.SetActive(false);
        SessionDb.DB.SetLiveEventLeaderboardRewardCollected(liveEventInfo.id);
    }
}
