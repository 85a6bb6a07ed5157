/*
 * Drives one expandable live-event card in a horizontal list. SetData fills its text, icon, reward
 * cells and button state from the event definition and the player's saved session copy, then
 * starts a countdown that ticks once a second. The countdown first shows the time until the event
 * starts, with the card locked, then the time until it ends, and it destroys the card once time
 * runs out. Toggling the card plays an expand or close animation, remembers the card's code and
 * slides the parent row to bring the card into view. Button handlers pass the event id to
 * RewardsHandler before opening character selection, the battle screen or the reward popup.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventItemNew : MonoBehaviour
{
    public Text Title;
    public Text timerText;
    public Text battleText;
    public Text descriptionText;
    public Text reqDescriptionText;
    public Text requirementText;
    public GameObject RewardCellCache;
    public GameObject characterCellCache;
    public GameObject withRequirment;
    public RectTransform rewardParent;
    public Image icon;
    public Image eventIcon;
    public Toggle isToggle;
    public Animator animator;

    /// <summary>
    /// Set by SetData. While it is true, SelectView returns before any sound or animation plays,
    /// because isLoaded stays false in this class.
    /// </summary>
    private bool _isLocked;
    private bool isLoaded = false;
    /// <summary>
    /// True while counting down to the event's start rather than its end. updateTimerText switches
    /// it to false once leftTime1 reaches zero.
    /// </summary>
    private bool isStart = false;
    /// <summary>
    /// Local x position the parent row is moved to on expand. SetData sets it, and ExpandEnd
    /// recalculates it from the card's sibling index.
    /// </summary>
    private int _expandPosX;
    public GameObject locked;
    public Transform eventMain;
    private string _eventCode;
    /// <summary>
    /// Seconds until the event ends. Each updateTimerText tick subtracts one, including ticks
    /// during the start countdown.
    /// </summary>
    private double leftTime;
    /// <summary>
    /// Seconds until the event starts. Only setTimerNew assigns it, so it stays 0 in duration mode.
    /// </summary>
    private double leftTime1;
    private LiveEventsInfo eventInfo;
    /// <summary>
    /// The player's saved copy of this event from SessionDb. It is null until the player has
    /// entered the event, and most buttons depend on it.
    /// </summary>
    private LiveEventsInfo sessionInfo;
    public GameObject claimObject,changeSquadObject,nextObject;
    public GameObject resetInfo;
    public Image characterIcon;
    public GameObject BattleScreen;
    private EventStatus eventStatus;
    public GameObject chapterItems;
    /// <summary>
    /// Running totals that SetBattles builds across chapters, in order. These fields are not reset
    /// between calls.
    /// </summary>
    private int totalStars = 0;
    private int gettingStars = 0;
    private int battleCount = 0;

    enum EventStatus
    {
        Running,
        NotCompletedExpired,
        CompletedExpired,
        RewardClaimed
    }

    /// <summary>
    /// Uses the localized font when Utility provides one, and raises the maximum auto-size for the
    /// listed languages. If no font is provided, nothing changes.
    /// </summary>
    private void Start()
    {
        if (Utility.GetFont() != null)
        {
            Title.font = Utility.GetFont();
            reqDescriptionText.font = Utility.GetFont();
            if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
            {
                Title.resizeTextMaxSize = 160;
            }
            if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja" || LocalizationManager.Instance.GetCurrentLanguage() == "ru")
            {
                reqDescriptionText.resizeTextMaxSize = 150;
            }
        }
    }

    /// <summary>
    /// Hooks the eventMain toggle so each change of state expands or collapses the card through
    /// SelectView. The handler reads isOn from the toggle instead of using the callback argument.
    /// </summary>
    private void OnEnable()
    {
        Toggle toggle = eventMain.GetComponent<Toggle>();
        if (toggle != null)
        {
            eventMain.GetComponent<Toggle>().onValueChanged.AddListener(
                delegate (bool arg0)
                {
                    bool isOn = eventMain.GetComponent<Toggle>().isOn;
                    SelectView(isOn);
                }
            );
        }

    }

    /// <summary>
    /// Coroutine that does all of its work before its single yield, so it finishes on its first
    /// step. The xPos argument only seeds _expandPosX, which ExpandEnd recalculates.
    /// </summary>
    public IEnumerator SetData(LiveEventsInfo eventLevels,string eventCode,int episodeCount, bool isLocked, int xPos)
    {
        _isLocked = isLocked;
        _expandPosX = xPos;
        _eventCode = eventCode;
        eventInfo = eventLevels;
        descriptionText.text = eventLevels.description;
        reqDescriptionText.text = eventLevels.description;
        Title.text = eventLevels.name;
        // Shows the raw start-date string until the first timer tick overwrites it.
        timerText.text = eventLevels.eventStartDate;
        var path = "UI/LiveEventIcons/";
        // Looks up the icon by event id and falls back to the Generic sprite when that id has no
        // sprite.
        icon.sprite = Utility.GetImageFromPath(path + eventInfo.id);
        if (icon.sprite == null)
        {
            icon.sprite = Utility.GetImageFromPath(path + "Generic");
        }
        BattleScreen.SetActive(false);

        // This must be assigned before SetButtonStatus, because the SetBattles path reads the
        // sessionInfo field rather than the parameter.
        sessionInfo = SessionDb.DB.GetLiveEventById(eventInfo.id);
        SetButtonStatus(sessionInfo);

        eventIcon.transform.gameObject.SetActive(false);
        // Only string.Empty counts as "no restriction", so a null restriction still shows the
        // requirement panel. Without a restriction, the squad button and reward row shift into the
        // freed space.
        if (eventLevels.eventRestrictionDetails != string.Empty)
        {
            withRequirment.SetActive(true);
            requirementText.text = eventLevels.eventRestrictionDetails;
        }
        else
        {
            withRequirment.SetActive(false);
            changeSquadObject.GetComponent<RectTransform>().anchoredPosition = new Vector3(492.2f, -106.6f);
            rewardParent.anchoredPosition = new Vector3(-33,0,0);
        }

        // One hard-coded event id gets an extra badge sprite, named by its id plus "_1" and shown
        // at native size.
        if (eventLevels.id == "o1110")
        {
            eventIcon.sprite = Utility.GetIconsImage(eventLevels.id + "_1");
            eventIcon.transform.gameObject.SetActive(true);
            eventIcon.SetNativeSize();
        }

        if (sessionInfo != null)
        {
            // Progress reads as won battles over total battles. It comes from the session copy
            // when there is one, and otherwise from the GameDb definition.
            battleText.text = sessionInfo.totalWonCount.ToString() + "/" + sessionInfo.BattleStat.Count;
        }
        else
        {
            LiveEventsInfo tempEvent = GameDb.DB.GetLiveEventById(eventLevels.id);
            battleText.text = tempEvent.totalWonCount.ToString() + "/" + tempEvent.BattleStat.Count;
        }
        SetRewards(eventLevels.arenaRewards.ToArray());

        var currentTime = eventLevels.eventStartDate;
        var eventTime = eventLevels.timeForEvent;
        var gameDurationTime = eventLevels.liveEventDuration;
        int gameStartTime = SessionDb.DB.gameStartTime;
        // A non-zero liveEventDuration measures from the session's gameStartTime against server
        // time. For example, a duration of 3600 with 1000 seconds elapsed gives leftTime 2600. If
        // the duration has already passed, leftTime stays 0, and the first tick drops it to -1 and
        // destroys the card.
        if (!string.IsNullOrEmpty(gameDurationTime) && gameDurationTime != "0")
        {
            int serverTime = ServerTimer.Instance.ServerTimeStamp;
            int diff = serverTime - gameStartTime;
            int gameTotaltime = int.Parse(gameDurationTime);
            if (diff < gameTotaltime)
            {
                leftTime = gameTotaltime - diff;
            }
            isStart = false;
            updateTimerText();
            // InvokeRepeating and CancelInvoke find the method by its string name, so renaming
            // updateTimerText would silently stop the timer.
            InvokeRepeating("updateTimerText", 1, 1);
        } else if (!string.IsNullOrEmpty(currentTime) && !string.IsNullOrEmpty(eventTime))
        {
            // Uses the start date as the start time and timeForEvent as the end time.
            setTimerNew(currentTime, eventTime);
        }

        // After 0.9 seconds, re-expands this card if it was the last event opened.
        Invoke("OpenCurrentEpisode", 0.9f);
        yield return null;
    }

    /// <summary>
    /// Clones one cell per reward beside its template. A reward with category oc24 and UnlockStyle
    /// 0 goes to the character template and also sets characterIcon from its id, so the last such
    /// reward's icon wins. All other rewards use the generic template. The templates are hidden
    /// afterwards so only the clones remain visible.
    /// </summary>
    private void SetRewards(CombatReward[] rewardArray)
    {
        string characterCode = string.Empty;
        for (int i = 0; i < rewardArray.Length; i++)
        {
            if (rewardArray[i].categoryCode == "oc24" &&
                rewardArray[i].UnlockStyle == 0)
            {
                characterCode = rewardArray[i].id;
                GameObject go = Instantiate(characterCellCache) as GameObject;
                TSRewardCell cellSc = go.GetComponent<TSRewardCell>();
                cellSc.transform.SetParent(characterCellCache.transform.parent, false);
                cellSc.Init(rewardArray[i], false, false, false);
                characterIcon.sprite = Utility.GetIconsImage(characterCode + "_1");
            }
            else
            {
                GameObject go = Instantiate(RewardCellCache) as GameObject;
                TSRewardCell cellSc = go.GetComponent<TSRewardCell>();
                cellSc.transform.SetParent(RewardCellCache.transform.parent, false);
                cellSc.Init(rewardArray[i], false, false, false);
            }
        }
        RewardCellCache.SetActive(false);
        characterCellCache.SetActive(false);
    }

    /// <summary>
    /// All three buttons start hidden. Claim shows disabled once the reward is collected, and
    /// enabled when every battle is won but the reward is still uncollected. Unless that enabled
    /// Claim appears, Next is shown. Change Squad, the battle screen and chapter cells are added
    /// when battles remain and a hero team is saved. With no session copy, only Next appears.
    /// </summary>
    private void SetButtonStatus(LiveEventsInfo sessionInfo)
    {
        claimObject.SetActive(false);
        nextObject.SetActive(false);
        changeSquadObject.SetActive(false);
        bool battleComplete = false;
        if (sessionInfo != null)
        {
            if (sessionInfo.isRewardCollected)
            {
                claimObject.SetActive(true);
                claimObject.transform.GetComponent<Button>().interactable = false;
                BattleScreen.SetActive(false);
            }
            else
            {
                if (sessionInfo.totalWonCount == sessionInfo.BattleStat.Count)
                {
                    claimObject.SetActive(true);
                    BattleScreen.SetActive(false);
                    battleComplete = true;
                }
            }

            if(!battleComplete)
            {
                if (sessionInfo.totalWonCount != sessionInfo.BattleStat.Count &&
                    sessionInfo.heroTeam != null && sessionInfo.heroTeam.Count > 0)
                {
                    changeSquadObject.SetActive(true);
                    nextObject.SetActive(true);
                    BattleScreen.SetActive(true);
                    SetBattles();
                }
                else
                {
                    nextObject.SetActive(true);
                }
            }

        }
        else
        {
            nextObject.SetActive(true);
        }
    }

    /// <summary>
    /// TimeCalculation converts both strings into seconds remaining, and a positive start count
    /// selects start-countdown mode. For example, start in 90 seconds and end in 3690 seconds shows
    /// "1m 30s" until start, then switches to the end count, which by then is about 3600 seconds.
    /// </summary>
    private void setTimerNew(string timeForEvent,string timeForEndEvent)
    {
        leftTime1 = TimeCalculation.GetTotalRemainingSeconds(timeForEvent);

        if (leftTime1 > 0)
        {
            isStart = true;
        }
        else
        {
            isStart = false;
        }
        leftTime = TimeCalculation.GetTotalRemainingSeconds(timeForEndEvent);
        updateTimerText();
        InvokeRepeating("updateTimerText", 1, 1);
    }

    /// <summary>
    /// Runs once a second. It formats the active count as days, hours, minutes and seconds,
    /// dropping zero hours or minutes but always keeping seconds. For example, 90061 seconds gives
    /// "1d 1h 1m 1s" and 86405 seconds gives "1d 5s".
    /// </summary>
    void updateTimerText()
    {
        TimeSpan timeSpan;

        // When the start count has run out, unlocks the card and shows battle progress again
        // before switching to the end count.
        if (isStart && leftTime1 <= 0)
        {
            isStart = false;
            battleText.gameObject.SetActive(true);
            locked.SetActive(false);
        }

        if (isStart)
        {
            timeSpan = TimeSpan.FromSeconds(leftTime1);
        }
        else
        {
            timeSpan = TimeSpan.FromSeconds(leftTime);
        }

        int days = timeSpan.Days;
        int hours = timeSpan.Hours;
        int minutes = timeSpan.Minutes;
        int seconds = timeSpan.Seconds;

        string result = string.Empty;
        bool isExpired = false;
        if (days > 0)
        {
            if (hours > 0)
            {
                if (minutes > 0)
                {
                    result = days + "d " + hours + "h " + minutes + "m " + seconds + "s";
                }
                else
                {
                    result = days + "d " + hours + "h " + seconds + "s";
                }
            }
            else if (minutes > 0)
            {
                result = days + "d " + minutes + "m " + seconds + "s";
            }
            else
            {
                result = days + "d " + seconds + "s";
            }
        }
        else if (hours > 0)
        {
            if (minutes > 0)
            {
                result = hours + "h " + minutes + "m " + seconds + "s";
            }
            else
            {
                result = hours + "h " + seconds + "s";
            }
        }
        else if (minutes > 0)
        {
            result = minutes + "m " + seconds + "s";
        }
        else
        {
            result = seconds + "s";
        }
        // A negative span makes TimeSpan's parts negative, so any negative part means the
        // displayed count had already passed zero.
        if (days < 0 || hours < 0 || minutes < 0 || seconds < 0)
        {
            isExpired = true;
        }
        // Both counts are decremented each tick, so the end time keeps running during the start
        // countdown.
        leftTime-- ;
        leftTime1--;
        // Destroy takes effect at the end of the frame, so the text update and CancelInvoke after
        // it still run.
        if (isExpired)
        {
            timerText.text = LocalizationManager.Instance.GetText("expired");
            Destroy(gameObject);
            CancelInvoke("updateTimerText");
        }
        else if(leftTime < 0)
        {
            CancelInvoke("updateTimerText");
            Destroy(gameObject);
            timerText.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(false);
            return ;
        }
        else
        {
            eventStatus = EventStatus.Running;
            // During the start countdown, the card stays locked with progress hidden and its
            // toggle disabled.
            if (isStart)
            {
                timerText.text = LocalizationManager.Instance.GetText("startTime")+ ": " +result;
                battleText.gameObject.SetActive(false);
                locked.SetActive(true);
                isToggle.interactable = false;
            }
            else
            {
                timerText.text = LocalizationManager.Instance.GetText("endTime")+ ": " + result;
                isToggle.interactable = true;
            }
        }
    }

    /// <summary>
    /// Schedules Animate after the given number of seconds. Animate activates the card and plays
    /// its scale-up clip.
    /// </summary>
    public void PopAnimation(float time)
    {
        Invoke("Animate", time);
    }

    private void Animate()
    {
        gameObject.SetActive(true);
        animator.Play("Episode_ScaleUp");
    }

    /// <summary>
    /// Re-expands this card when the stored arena code matches its event code, so returning to the
    /// list reopens the last expanded event. An empty stored code matches no card.
    /// </summary>
    private void OpenCurrentEpisode()
    {
        var episodeCode = UILocalStatus.GetCurrentArenaCode();
        if (episodeCode != string.Empty && episodeCode == _eventCode)
        {
            eventMain.GetComponent<Toggle>().isOn = true;
            SelectView(true);
        }
    }
    
    /// <summary>
    /// The sound and back button fire for both expand and collapse. Expanding plays the expand
    /// clip, stores the code for OpenCurrentEpisode, and scrolls the row through ExpandEnd after
    /// 0.85 seconds. Collapsing only plays the close clip.
    /// </summary>
    private void SelectView(bool toExpand)
    {
        if (_isLocked && !isLoaded)
            return;

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);
        UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);

        if (animator != null)
        {
            if (toExpand)
            {
                animator.Play("Episode_Expand_Tap");
                UILocalStatus.SetCurrentArenaCode(_eventCode);
                Invoke("ExpandEnd", 0.85f);
            }
            else
            {                                              
                animator.Play("Episode_Close_Tap");
            }
        }
    }

    /// <summary>
    /// Counts this card's index among its siblings and moves the parent row by 702 units per card,
    /// starting at -1024, or -1180 for iPad aspect. For example, index 2 on a non-iPad screen gives
    /// -1024 - 1404 = -2428, reached over 0.25 seconds with linear easing.
    /// </summary>
    public void ExpandEnd()
    {
        var xPos = -1024;
        if (Utility.AspectRatio == EAspectRatio.IPad)
            xPos = -1180;
        var childPos = 0;
        foreach (Transform child in transform.parent)
        {
            if (child == transform)
                break;
            childPos++;
        }
        _expandPosX = xPos - (childPos) * 702;
        if (transform.parent.childCount == childPos)
        {
            _expandPosX += 351;        
        }
        
        iTween.MoveTo(transform.parent.gameObject, iTween.Hash("time", 0.25f, "islocal", true, "x", _expandPosX,
            "easetype", global::iTween.EaseType.linear));
    }

    /// <summary>
    /// Points RewardsHandler at this event with no battle chosen. With a saved hero team, the
    /// in-card battle screen opens and battle selection is turned back off. Otherwise the character
    /// selection screen is created.
    /// </summary>
    public void OnCLickNext()
    {
        RewardsHandler.Instance.battleCode = string.Empty;
        RewardsHandler.Instance.episodeCode = eventInfo.id;
        RewardsHandler.Instance.isBattleSelection = true;
        if (sessionInfo != null && sessionInfo.heroTeam != null && sessionInfo.heroTeam.Count > 0)
        {
            BattleScreen.SetActive(true);
            RewardsHandler.Instance.isBattleSelection = false;
        }
        else
        {
            UIManager.Instance.CreateScreen("LiveEvents/NewLiveEvent/LiveEventCharacterSelection", true, true);
        }    
    }

    /// <summary>
    /// Marks every reward as instant, flags the session copy as collected and disables Claim, then
    /// opens the victory reward popup with the list passed through RewardsHandler. It needs
    /// sessionInfo, and SetButtonStatus only shows Claim when a session copy exists.
    /// </summary>
    public void ClaimReward()
    {
        CombatReward[] rewardsArr = eventInfo.arenaRewards.ToArray();
        for (int i = 0; i < rewardsArr.Length; i++)
        {
            rewardsArr[i].instantReward = 1;
        }
        sessionInfo.isRewardCollected = true;
        claimObject.transform.GetComponent<Button>().interactable = false;
        RewardsHandler.Instance.BattleReward = rewardsArr.ToList<CombatReward>();
        RewardsHandler.Instance.liveEventId = eventInfo.id;

        GameObject go = Instantiate(Resources.Load("Prefabs/UI/BattleOver/BattleVictoryRewards")) as GameObject;
        var canvas = UIManager.Instance.CanvasInstance.transform;
        // The popup goes under the canvas's "Level" child when the canvas has any children, and
        // directly under the canvas otherwise. Level is moved last so it draws on top.
        if (canvas.transform.childCount > 0)
        {
            GameObject parentObj = canvas.transform.Find("Level").gameObject;
            go.transform.SetParent(parentObj.transform, false);
            parentObj.transform.SetAsLastSibling();
        }
        else
        {
            go.transform.SetParent(canvas.transform, false);
        }
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.GetComponent<BattleRewards>().SetData(false);
        UIManager.Instance.HudControllerInstance.transform.gameObject.SetActive(false);
        SessionDb.DB.isLiveRewardClaimed = true;

        LiveEventClaimAnalytics();
    }

    /// <summary>
    /// Reports a snapshot of the player's level, XP, coins, gems, dice count and bucket along with
    /// the event id and name. The episode code is added only when one is stored.
    /// </summary>
    void LiveEventClaimAnalytics()
    {
        Dictionary<string, object> parameters = new Dictionary<string, object>();

        int diceCount = SessionDb.DB.GetAllTreasureDice().Count();

        var selectedEpisodeCode = UILocalStatus.GetCurrentEpisodeCode();
        if (!string.IsNullOrEmpty(selectedEpisodeCode))
        {
            parameters.Add("episodeCode", selectedEpisodeCode);
        }

        int playerLevel = Utility.GetCharacterLevel("o615", true);
        parameters.Add("currentPlayerLevel", playerLevel.ToString());
        parameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
        parameters.Add("liveEventId", eventInfo.id);
        parameters.Add("liveEventName", eventInfo.name);
        parameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
        parameters.Add("diceCount", diceCount.ToString());
        parameters.Add("currentXP", Utility.GetCharacterXp("o615", true).ToString());
        parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        AnalyticsManager.FireAnalyticsEvent("PvP_Live_Rewards_Claim", parameters);
    }

    /// <summary>
    /// Opens the ResetInfo prompt on the HUD in its non-reset mode, so its Yes leads to character
    /// selection instead of clearing the saved session.
    /// </summary>
    public void ChangeSquad()
    {
        GameObject go = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/NewLiveEvent/ResetInfo")) as GameObject;
        go.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        go.transform.GetComponent<ResetLiveEvent>().SetData(sessionInfo, false);
    }

    public void OnNoClick()
    {
        resetInfo.SetActive(false);
    }
    /// <summary>
    /// Reads the id from sessionInfo, so this needs a session copy.
    /// </summary>
    public void OnYesButtonClick()
    {
        RewardsHandler.Instance.battleCode = string.Empty;
        RewardsHandler.Instance.episodeCode = sessionInfo.id;
        RewardsHandler.Instance.isBattleSelection = true;
        UIManager.Instance.CreateScreen("LiveEvents/NewLiveEvent/LiveEventCharacterSelection", true, true);
    }

    public void OnClickInfo()
    {
        BattleScreen.SetActive(false);
    }
    public void OnExpandAnimationCompleted()
    {
        
    }

    /// <summary>
    /// Builds chapter cells in list order. The order matters because InitializeLevels passes
    /// running star totals, and the template is hidden afterwards.
    /// </summary>
    private void SetBattles()
    {
        for(int i = 0; i < sessionInfo.chapterStatsList.Count; i++)
        {
            InitializeLevels(sessionInfo.chapterStatsList[i].chapterBattlesList, sessionInfo.id, sessionInfo.chapterStatsList[i].chapterName.ToString());
        }
        chapterItems.SetActive(false);
    }

    /// <summary>
    /// totalStars is passed before this chapter's battles are added, so it counts the battles in
    /// earlier chapters only, while gettingStars already includes this chapter. For example,
    /// chapters of 3 and 4 battles with 2 and 1 starred give the first cell 0 and 2 and the second
    /// cell 3 and 3.
    /// </summary>
    void InitializeLevels(List<string> chaptersList,string id, string name)
    {
        bool isLocked = false;
        gettingStars += ChapterStars(chaptersList);
        if(gettingStars > 0)
        {
            battleCount++;
        }


        GameObject chapter = Instantiate(chapterItems) as GameObject;
        ChapterCell cc = chapter.GetComponent<ChapterCell>();
        cc.transform.SetParent(chapterItems.transform.parent, false);
        cc.InIt(chaptersList,id,name, isLocked,totalStars,gettingStars);
        totalStars += chaptersList.Count;
        
    }


    /// <summary>
    /// Counts the battles in the list whose matching session stat has at least one star. Each
    /// battle counts once, however many stars it has.
    /// </summary>
    int ChapterStars(List<string> battleIds)
    {
        int currentCount = 0;
        for (int i = 0; i < battleIds.Count; i++)
        {
            CombatStat battleStat = sessionInfo.BattleStat.Find(a => a.id == battleIds[i]);
            int localStar = 0;
            if (battleStat.stars > 0)
            {
                localStar = 1;
            }
            else if (localStar == -1)
            {
                localStar = 0;
            }
            currentCount += localStar;
        }
        return currentCount;
    }
}
