/*
 * Builds the leaderboard reward panel for one live event. Init groups the event's arena rewards
 * into one list per tier, skipping Bottom, and works out the player's tier when the event is
 * completed and own rank data exists. setUI then spawns a category cell per tier, highlights the
 * player's tier with their rank and swaps the description for the player's details. Init also
 * fires a PvP_Open analytics event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventRewardDetails : MonoBehaviour
{

    public GameObject RewardCategoryPanel;
    public GameObject DescriptionText;
    public GameObject UserDetails;

    public Image ProfilePicImage;
    public Text UserRankText;

    private LiveEventsInfo liveEventInfo;
    private LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes userLeaderBoardCategoryType;
    private bool isAlreadyPlayed = true;

    /// <summary>
    /// Only used when own PVP data is passed in; totalUser is never changed here.
    /// </summary>
    private int userRank = 15;
    private int totalUser = 50;

    /// <summary>
    /// Each tier's list holds every arena reward whose allType includes that tier, so a reward can
    /// appear under several tiers.
    /// </summary>
    private Dictionary<LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes, List<ArenaRewards>> allCategoryRewards = new Dictionary<LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes, List<ArenaRewards>>();

    void Start()
    {

    }

    public void Init(LiveEventsInfo info, PVPUser ownData)
    {
        liveEventInfo = info;
        if (ownData != null)
        {
            userRank = ownData.pvpRank;
        }
        foreach (LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes type in Enum.GetValues(typeof(LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes)))
        {
            if (type != LeaderBoardRewardsDistribution.LeadboardRewardDistributionTypes.Bottom)
            {
                // Filters the event's rewards by tier membership and keeps the original reward
                // order within each tier.
                var rewards = liveEventInfo.arenaRewards.Where((entity) => entity.allType.Contains(type)).ToList();
                allCategoryRewards.Add(type, rewards);
            }
        }
        isAlreadyPlayed = Utility.IsLiveEventCompleted(info.id) && ownData != null;
        // The player's tier is only set after the event is completed and own rank data exists;
        // otherwise it keeps the enum's default value, and the isAlreadyPlayed check stops a
        // false match.
        if (isAlreadyPlayed)
        {
            userLeaderBoardCategoryType = Utility.GetUserRewardCategory(liveEventInfo, userRank, totalUser);
        }
        setUI();
        Dictionary<string,object> param = new Dictionary<string, object>();
        param.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

        var selectedEpisodeCode = UILocalStatus.GetCurrentEpisodeCode();
        if (!string.IsNullOrEmpty(selectedEpisodeCode))
        {
            param.Add("episodeCode", selectedEpisodeCode);
        }

        param.Add("pvpID",info.id);
        AnalyticsManager.FireAnalyticsEvent("PvP_Open",param);
    }

    /// <summary>
    /// Spawns one cell per tier next to the template, then hides the template. Only the cell
    /// matching the player's tier gets the rank display.
    /// </summary>
    private void setUI()
    {
        foreach (var type in allCategoryRewards)
        {
            LeaderboardCategoryCell cell = Instantiate(RewardCategoryPanel).GetComponent<LeaderboardCategoryCell>();
            cell.transform.SetParent(RewardCategoryPanel.transform.parent, false);
            var category = (int)type.Key;
            var entityList = type.Value;
            cell.Init(category, entityList);
            if (userLeaderBoardCategoryType == type.Key && isAlreadyPlayed)
            {
                DescriptionText.SetActive(false);
                UserDetails.SetActive(true);
                UserRankText.text = "#" + userRank;
                cell.setUIForUserRank(userRank);
            }
        }
        RewardCategoryPanel.SetActive(false);
        ProfilePicImage.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
    }

    /// <summary>
    /// Turns the rank into a percentile rounded up, then walks the cumulative tier percentages to
    /// the first tier that covers it. For example, rank 15 of 50 is 30%, and with tiers of 10, 20
    /// and 70 the running total reaches 30 at the second tier. If the percentages never reach the
    /// percentile, the tier is left unchanged.
    /// </summary>
    private void calculateUserRewardCategory()
    {
        int rewardCounter = 0;
        int percent = Mathf.CeilToInt(100f * ((float)userRank / (float)totalUser));
        for (int j = 0; j < liveEventInfo.leaderBoardRewardsDistribution.Count; j++)
        {
            rewardCounter += liveEventInfo.leaderBoardRewardsDistribution[j].percentage;
            if (percent <= rewardCounter)
            {
                userLeaderBoardCategoryType = liveEventInfo.leaderBoardRewardsDistribution[j].type;
                break;
            }
        }
    }
}
