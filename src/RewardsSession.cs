/*
 * Keeps a lazily created, shared tally of claimable rewards and available store offers for badges.
 * Refresh recomputes each part from session data (treasure dice, free spins, daily reward, daily
 * quests, achievements), and RefershTotalCount sums them. The Add methods adjust or recompute one
 * part, re-sum, and ask the registered main screen to redraw its badge. Offers are counted at
 * construction and again on ChangeOfferCount. Fields act as caches, so getters such as
 * GetTotalRewardsCount return the last computed value.
 */
using System;
using System.Collections.Generic;

public class RewardsSession
{
    private static RewardsSession _rewardsSession;
    private int _treasureDiceCount = 0;
    private int _freeSpinCount = 0;
    private int _freeDiceCount = 0;
    private int _dailyRewardCount = 0;
    private int _dailyQuestCount = 0;
    private int _achievementCount = 0;
    private int _totalRewardsCount = 0;
    private int _totalOffersCount = 0;
    /// <summary>
    /// Set through SetMainPanel. While it is null, count changes are still stored, but no screen is
    /// told to redraw.
    /// </summary>
    private MainScreenScroll _mainScreenPanel;

    public RewardsSession()
    {
        // Both reward counts and the offer count are filled in here, on the first access to
        // Instance.
        Refresh();
        CalculateOfferCount();
    }

    public static RewardsSession Instance
    {
        get
        {
            if (_rewardsSession == null)
            {
                _rewardsSession = new RewardsSession();
            }
            return _rewardsSession;
        }
    }

    public void Refresh()
    {
        // RefershTotalCount sums the fields set by the calls above it, so it must stay last.
        GetFreeDiceCount();
        CalculateAchievementCount();
        CalculateTreasureDiceCount();
        GetDailyRewardsCount();
        GetFreeSpinCount();
        GetDailyQuestCount();
        GetRegularQuestCount();
        RefershTotalCount();
    }

    public void SetMainPanel(MainScreenScroll scroll)
    {
        _mainScreenPanel = scroll;
    }

    public int GetTotalRewardsCount()
    {
        return _totalRewardsCount;
    }

    public int GetTreasureDiceCount()
    {
        return _treasureDiceCount;
    }

    public int GetFreeSpinCount()
    {
        // The raw spin count is kept in the field even below the unlock level, and only the
        // returned value is zeroed. RefershTotalCount applies the same level check again.
        _freeSpinCount = SessionDb.DB.GetDailySpinInfo().freeSpinCount;
        int unlockDicesDailylevel = 0;
        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            unlockDicesDailylevel = 0;
        }
        else
        {
            unlockDicesDailylevel = _freeSpinCount;
        }
        return unlockDicesDailylevel;
    }

    public int GetFreeDiceCount()
    {
        // Unlike spins, the dice field itself is set to zero below the unlock level.
        int character_level = Utility.GetCharacterLevel("o615", true);
        if (character_level < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            _freeDiceCount = 0;
        }
        else
        {
            _freeDiceCount = SessionDb.DB.GetDailySpinInfo().freeDiceCount;
        }

        return _freeDiceCount;
    }

    public int GetDailyRewardsCount()
    {
        _dailyRewardCount = 0;
        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel < GameDb.DB.masterValues.dailyRewardUnlockLevel)
        {
            return 0;
        }

        // At most one daily reward counts: 1 when today's reward is ready to claim, otherwise 0.
        // Players below the unlock level get 0.
        DailyRewardItem.DailyRewardStatus status = DailyRewardCalculation.GetTodayStatus();
        if (status == DailyRewardItem.DailyRewardStatus.ReadyToClaim)
        {
            _dailyRewardCount = 1;
        }
        return _dailyRewardCount;
    }

    public int GetRegularQuestCount()
    {
        int quest_count = 0;
        List<DailyQuestActivity> activityList = SessionDb.DB.GetAllQuestActivity();
        for (int i = 0; i < activityList.Count; i++)
        {
            DailyQuestActivity record = activityList[i];
            // A quest counts when its reward is uncollected and its item count has reached the
            // target. For example, 5 of 5 counts and 4 of 5 does not.
            if (!record.isRewardCollected && record.itemCount >= record.activityCount)
            {
                quest_count++;
            }
        }
        return quest_count;
    }

    public int GetDailyQuestCount()
    {
        _dailyQuestCount = 0;
        DailyQuestInfo info = SessionDb.DB.GetDailyQuestInfo();
        if (info != null)
        {
            for (int i = 0; i < info.questActivityList.Count; i++)
            {
                DailyQuestActivity record = info.questActivityList[i];
                // Uses the same test but also skips quests already marked Complete. Missing quest
                // info leaves the count at 0.
                if (!record.isRewardCollected && record.itemCount >= record.activityCount && record.questActivity != QuestActivity.Complete)
                {
                    _dailyQuestCount++;
                }

            }
        }
        return _dailyQuestCount;
    }

    public void AddQuestCompleted()
    {
        // Re-reads quest progress rather than adding to it, so calling this twice has the same
        // effect as calling it once.
        GetDailyQuestCount();
        GetRegularQuestCount();
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
    }

    public int GetAchievementCount()
    {
        return _achievementCount;
    }

    public void AddTreasureDiceCount(int count, string drivenType = "")
    {
        // The dice count is recomputed from session data rather than increased by count. The count
        // argument only decides whether the analytics event fires, and that event reports the
        // recomputed total.
        CalculateTreasureDiceCount();
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
        if(UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance.UpdateDiceText();
        }
        if (UnityEngine.Object.FindObjectOfType<StoreScreenWithHud>() != null)
        {
            UnityEngine.Object.FindObjectOfType<StoreScreenWithHud>().UpdateDiceText();
        }
        if(count>0)
        {
            Dictionary<string, object> data1 = new Dictionary<string, object>();
            data1.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
            data1.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
            data1.Add("drivenType", drivenType);
            data1.Add("currentDiceCount", _treasureDiceCount);
            data1.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            data1.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            AnalyticsManager.FireAnalyticsEvent("Dice_Rewards_Found", data1);
        }
    }

    public void AddDailyRewardCount(int count)
    {
        // These Add methods increment daily reward, spins, dice and achievements, and the next
        // Refresh overwrites the increments with freshly read values.
        _dailyRewardCount += count;
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
    }

    public void AddDailySpinCount(int count)
    {
        _freeSpinCount += count;
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
    }

    public void AddDailyDiceCount(int count)
    {
        _freeDiceCount += count;
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
    }

    public void AddAchievementCompleted(int count)
    {
        _achievementCount += count;
        RefershTotalCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshRewardsCount();
        }
    }

    private void CalculateAchievementCount()
    {
        _achievementCount = 0;

        List<AchievementInfo> achievementList = SessionDb.DB.GetAllAchievements();
        for (int count = 0; count < achievementList.Count; count++)
        {
            AchievementInfo info = achievementList[count];
            // Counts the "0" entries among the first starCollected items of the comma-separated
            // status. For example, 3 stars with "1,0,0,0" gives 2. The status must have at least
            // starCollected entries, or the index fails.
            int completedLevel = info.starCollected;
            string[] status = info.status.Split(',');
            for (int i = 0; i < completedLevel; i++)
            {
                string value = status[i];
                if (value == "0")
                    _achievementCount = _achievementCount + 1;
            }
        }
    }

    private void CalculateTreasureDiceCount()
    {
        _treasureDiceCount = 0;
        CharacterInfo[] allCharacters = SessionDb.DB.GetAllCharacters();
        if (allCharacters != null)
        {
            // Each character with a non-empty chest adds one, however many rewards it holds, and
            // then every stored treasure dice adds one. Chests of 3 and 1 rewards plus 4 dice give
            // 6.
            foreach (CharacterInfo info in allCharacters)
            {
                List<CombatReward> rewards = info.tresureChest;
                if (rewards != null)
                {
                    if (rewards.Count > 0)
                    {
                        _treasureDiceCount++;
                    }
                }
            }
        }

        List<TreasureDiceInfo> infoList = SessionDb.DB.GetAllTreasureDice();
        _treasureDiceCount += infoList.Count;
    }

    private void RefershTotalCount()
    {
        // Spins count only at or above the daily spin unlock level. For example, 2 treasure dice,
        // 3 spins, 1 quest, 1 daily reward and 0 achievements sum to 7.
        int unlockDicesDailylevel = 0;
        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            unlockDicesDailylevel = 0;
        }
        else
        {
            unlockDicesDailylevel = _freeSpinCount; 
        }

        _totalRewardsCount = _treasureDiceCount + unlockDicesDailylevel + _dailyQuestCount + _dailyRewardCount + _achievementCount;
    }

    #region Offer and banners section
    public int GetOffersCount()
    {
        return _totalOffersCount;
    }

    /// <summary>
    /// Scratch values shared by CalculateOfferCount and SetVallidOffer, which overwrites them.
    /// isStart is true when the offer's start still lies ahead.
    /// </summary>
    double startTime, endTime;
    bool isStart;
    private void CalculateOfferCount()
    {
        List<StoreInfo> storeInfoList = GameManager.Instance.gameDb.stores;
        List<StoreInfo> storeItems = new List<StoreInfo>();

        for (int i = 0; i < storeInfoList.Count; i++)
        {
            startTime = TimeCalculation.GetTotalRemainingSeconds(storeInfoList[i].offerStartTime);
            endTime = TimeCalculation.GetTotalRemainingSeconds(storeInfoList[i].offerStartTime);

            //Check for parent business
            if (Utility.IsParentShowing(storeInfoList[i]))
            {
                continue;
            }

            if (!Utility.IsValid(storeInfoList[i]))
            {
                continue;
            }

            // Install-based offers count when timeForOffer is set to something other than "0", or
            // when they are offer-only and have no timeForOffer. The two cases cannot both hold,
            // so no offer is added twice.
            if (storeInfoList[i].offerBasedOnInstall)
            {
                if (!string.IsNullOrEmpty(storeInfoList[i].timeForOffer) && storeInfoList[i].timeForOffer != "0")
                {
                    storeItems.Add(storeInfoList[i]);
                }

                if (storeInfoList[i].showOnlyInOffer == 1)
                {
                    if (string.IsNullOrEmpty(storeInfoList[i].timeForOffer))
                    {
                        storeItems.Add(storeInfoList[i]);
                    }
                }
            }
            else if (string.IsNullOrEmpty(storeInfoList[i].offerStartTime) && string.IsNullOrEmpty(storeInfoList[i].offerEndTime) && storeInfoList[i].purchaseCounter > 0)
            {
                if (SetVallidOffer(storeInfoList[i]))
                {
                    storeItems.Add(storeInfoList[i]);
                }
            }
            else if (!string.IsNullOrEmpty(storeInfoList[i].offerStartTime) && !string.IsNullOrEmpty(storeInfoList[i].offerEndTime) && storeInfoList[i].purchaseCounter > 0)
            {
                if (SetVallidOffer(storeInfoList[i]))
                {
                    storeItems.Add(storeInfoList[i]);
                }
            }
        }
        _totalOffersCount = storeItems.Count;
    }

    private bool SetVallidOffer(StoreInfo info)
    {
        startTime = TimeCalculation.GetTotalRemainingSeconds(info.offerStartTime);
        // Returns false while the start is still ahead. Otherwise the time left to the end is
        // split into days, hours, minutes and seconds, and being a second or more past the end
        // makes a part negative and returns false. For example, -90 s becomes -1 min -30 s.
        if (startTime > 0)
        {
            isStart = true;
            return false;
        }
        else
        {
            isStart = false;
            endTime = TimeCalculation.GetTotalRemainingSeconds(info.offerEndTime);
            TimeSpan i = TimeSpan.FromSeconds(endTime);
            string days = i.Days.ToString();
            string hours = i.Hours.ToString();
            string mm = i.Minutes.ToString();
            string ss = i.Seconds.ToString();
            if (int.Parse(days) < 0 || int.Parse(hours) < 0 || int.Parse(mm) < 0 || int.Parse(ss) < 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public void ChangeOfferCount()
    {
        // Recounts offers and asks the main screen to redraw its offer badge, leaving reward
        // counts untouched.
        CalculateOfferCount();
        if (_mainScreenPanel != null)
        {
            _mainScreenPanel.RefreshOffersCount();
        }
    }
    #endregion
}
