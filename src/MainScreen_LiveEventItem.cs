/*
 * Drives a main-screen live-event button. It gates the button by player level and works out a
 * countdown from the game database and server time. A once-per-second label then ticks until the
 * event ends, when the item hides itself. SetUI, run from Start, fills the shared fields
 * (leftTime, leftTime1, isStart, liveEvents) that updateTimerText reads and decrements on each
 * InvokeRepeating tick. Init runs a separate countdown from an event's timeForEvent string. Taps
 * either open the live-events panel and send analytics, or show a locked popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainScreen_LiveEventItem : MonoBehaviour
{
    public Image icon;
    public Image lockIcon;
    public Text timerText;

    /// <summary>
    /// True while the event has not begun; the label then counts leftTime1 toward the start instead
    /// of leftTime toward the end.
    /// </summary>
    private bool isStart;
    private double timeForEvent;
    private double minimumTime;
    /// <summary>
    /// Seconds until the event starts, set by setTimerNew and decremented each tick while isStart
    /// holds.
    /// </summary>
    private double leftTime1;
    private string strTimeForEvent;

    public MainScreenScroll mainPanel;
    private string id;

    private List<LiveEventsInfo> liveEvent = new List<LiveEventsInfo>();

    public Transform statusTrans;
    LiveEventsInfo liveEvents;
    /// <summary>
    /// Seconds until the event ends, decremented once per tick in both phases.
    /// </summary>
    private double leftTime;
    /// <summary>
    /// timeDeff (elapsed seconds since gameStartTime) and installTime (event duration) let
    /// updateTimerText tell whether the duration-based path set the timer; both stay 0 otherwise.
    /// </summary>
    private int timeDeff;
    private int installTime;
    private double endTime;
    private EventStatus eventStatus;

    /// <summary>
    /// How the event ended, chosen in updateTimerText from completion and reward flags.
    /// </summary>
    enum EventStatus
    {
        Running,
        NotCompletedExpired,
        CompletedExpired,
        RewardClaimed
    }

    private void Start()
    {
        SetUI();
        if (Utility.GetFont() != null)
        {
            timerText.font = Utility.GetFont();
        }
        
    }
    void SetUI()
    {
        // Below the unlock level the lock icon is shown; the timer label is shown either way.
        int levelNumber = Utility.GetCharacterLevel("o615", true);
        if (levelNumber < GameDb.DB.masterValues.liveEventsUnlockLevel)
        {
            timerText.transform.gameObject.SetActive(true);
            lockIcon.transform.gameObject.SetActive(true);
        }
        else
        {
            timerText.transform.gameObject.SetActive(true);
            lockIcon.transform.gameObject.SetActive(false);
        }

        liveEvent = GameDb.DB.GetAllLiveEvents();

        int currentTimeStamp = SessionDb.DB.gameStartTime;

        // Each qualifying event overwrites the shared fields and restarts the repeating timer, so
        // the last qualifying event in the list is the one displayed; liveEvents ends on the last
        // list entry either way.
        for (int i = 0; i < liveEvent.Count; i++)
        {
            liveEvents = liveEvent[i];
            if (!string.IsNullOrEmpty(liveEvents.liveEventDuration) && liveEvents.liveEventDuration != "0")
            {
                // Duration events count from session start: a duration of 3600 with 600 seconds
                // elapsed gives leftTime 3000, shown as 00:50:00. No timer starts once the elapsed
                // time reaches the duration.
                timeDeff = ServerTimer.Instance.ServerTimeStamp - currentTimeStamp;
                installTime = int.Parse(liveEvents.liveEventDuration);
                if (timeDeff < installTime)
                {
                    leftTime = installTime - timeDeff;
                    endTime = leftTime;
                    isStart = false;
                    // The direct call fills the label at once; CancelInvoke keeps a timer from an
                    // earlier event from running alongside the new one.
                    updateTimerText();
                    CancelInvoke("updateTimerText");
                    InvokeRepeating("updateTimerText", 1.0f, 1.0f);
                }
            }
            else if (!string.IsNullOrEmpty(liveEvents.eventStartDate) && !string.IsNullOrEmpty(liveEvents.timeForEvent))
            {

                // Date-based events pass the start date and end time strings to setTimerNew.
                setTimerNew(liveEvent[i].eventStartDate, liveEvent[i].timeForEvent);
            }

        }

    }
    void setTimerNew(string timeForEvent, string timeForEndEvent)
    {
        // A start already past gives zero or less, so isStart is false and the label shows the end
        // countdown at once.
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
        CancelInvoke("updateTimerText");
        InvokeRepeating("updateTimerText", 1.0f, 1.0f);

    }

    void updateTimerText()
    {
        if (timeDeff < installTime)
        {
            endTime = leftTime;
        }
        TimeSpan t;
        // Once leftTime1 reaches zero isStart stays false, switching the label from start to end
        // countdown.
        isStart = isStart && leftTime1 > 0;
        if (isStart)
        {
            // Post-decrement shows the current value, then moves one second closer to the start.
            t = TimeSpan.FromSeconds(leftTime1--);
        }
        else
        {
            t = TimeSpan.FromSeconds(leftTime);
        }

        int days = (int)t.Days;
        string hou = t.Hours.ToString();
        string min = t.Minutes.ToString();
        string sec = t.Seconds.ToString();

        string actage = string.Empty;
        bool destroyMe = false;

        if (hou.Length == 1)
            hou = string.Concat("0", hou);

        if (min.Length == 1)
            min = string.Concat("0", min);

        if (sec.Length == 1)
            sec = string.Concat("0", sec);

        // 90061 seconds gives Days 1 and the text "1 Day"; 3725 seconds gives "01:02:05".
        if (days > 0)
        {
            if (days == 1)
                actage = "1 Day";
            else
                actage = days + " Days";
        }
        else
        {
            actage = hou + ":" + min + ":" + sec;
        }

        // A negative leftTime makes the TimeSpan parts negative, e.g. -5 seconds gives Seconds -5,
        // which parses back as -5 and marks the event expired.
        if (days < 0 ||  int.Parse(hou) < 0 || int.Parse(min) < 0 || int.Parse(sec) < 0)
        {
            destroyMe = true;
        }
        // leftTime also falls during the pre-start phase, because it measures time to the end.
        leftTime--;
        transform.gameObject.SetActive(true);
        if (destroyMe == true)
        {
            // Uses the event last stored in liveEvents by SetUI.
            if (!Utility.IsLiveEventCompleted(liveEvents.id))
            {
                eventStatus = EventStatus.NotCompletedExpired;
            }
            else if (Utility.IsLiveEventRewardCollected(liveEvents.id))
            {
                eventStatus = EventStatus.RewardClaimed;
            }
            else
            {
                eventStatus = EventStatus.CompletedExpired;
            }
            this.transform.gameObject.SetActive(false);
            CancelInvoke("updateTimerText");
        }
        else if (leftTime < 0)
        {
            // Reached when leftTime was 0 at this tick: 00:00:00 was computed, the decrement made
            // it -1, and the item, label and label's parent are hidden without setting a status.
            CancelInvoke("updateTimerText");
            this.transform.gameObject.SetActive(false);
            timerText.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(false);

        }
        else
        {
            eventStatus = EventStatus.Running;
            if(isStart)
            {
                timerText.text = LocalizationManager.Instance.GetText("startTime")+": " + actage.ToString();
            }
            else
            {
                timerText.text = LocalizationManager.Instance.GetText("endTime") + ": " + actage.ToString();
            }
            
        }
    }

    public void Init(LiveEventsInfo info)
    {
        id = info.id;
        strTimeForEvent = info.timeForEvent;
        // This countdown is separate from SetUI's; it runs on timeForEvent, not leftTime.
        timeForEvent = TimeCalculation.GetTotalRemainingSeconds(strTimeForEvent);

        updateLiveEventTimerText();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Recomputes from the stored string so the countdown matches the real remaining time after
        // focus changes.
        timeForEvent = TimeCalculation.GetTotalRemainingSeconds(strTimeForEvent);
    }

    public void OnClickLiveEvent()
    {
        // Stores the id set by Init as the current arena before mainPanel handles the tap.
        UILocalStatus.SetCurrentArenaCode(id);
        UILocalStatus.SetStoryArenaStatus(true);
        mainPanel.OnClickArena();
    }

    public void TestArenaTap()
    {
        int levelNumber = Utility.GetCharacterLevel("o615", true);
        if (levelNumber >= GameDb.DB.masterValues.liveEventsUnlockLevel)
        {

            ScreenTraceClass traceClass = new ScreenTraceClass();
            traceClass.Path = "LiveEvents/NewLiveEvent/LiveEventsPanelNew";
            traceClass.IsLoadFromResources = true;
            UIManager.Instance.NavigationControllerInstance.LoadScreen(traceClass, true, true);
            // liveEvents is set only if SetUI found at least one live event.
            if (liveEvents != null)
                LiveEventAnalytics();
        }
        else
        {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
            // Builds the popup under the HUD and fills its text from localization and the unlock
            // level; SetAsLastSibling draws it above the other HUD children.
            GameObject popUp = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem"));
            popUp.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            popUp.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.liveEventsUnlockLevel.ToString();
            popUp.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("liveEvent");
            popUp.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/liveLocked");
            popUp.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            popUp.transform.SetAsLastSibling();
            return;
        }
    }

    void LiveEventAnalytics()
    {
        Dictionary<string, object> analyticsData = new Dictionary<string, object>();
        int diceCount = SessionDb.DB.GetAllTreasureDice().Count();
        int currentEpisode = SessionDb.DB.GetCurrentEpisodeIndex();
        // Finished levels in the episode at index currentEpisode - 1, plus one: 4 finished levels
        // gives node 5.
        int currentNode = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisode - 1) + 1;
        int playerLevel = Utility.GetCharacterLevel("o615", true);
        // Every value is sent as a string under a fixed key.
        analyticsData.Add("currentPlayerLevel", playerLevel.ToString());
        analyticsData.Add("liveEventId", liveEvents.id);
        analyticsData.Add("liveEventName", liveEvents.name);
        analyticsData.Add("diceCount", diceCount.ToString());
        analyticsData.Add("currentXP", Utility.GetCharacterXp("o615", true).ToString());
        analyticsData.Add("currentEpisodeName", currentEpisode.ToString());
        analyticsData.Add("currentNode", currentNode.ToString());
        analyticsData.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        analyticsData.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
        AnalyticsManager.FireAnalyticsEvent("Live_Episode_Battle_Tap", analyticsData);
    }

    void updateLiveEventTimerText()
    {
        timerText.text = TimeCalculation.GetTimerString(timeForEvent);
        timeForEvent--;
        // Reschedules only while one day (86400 seconds) or less remains; with more, this method
        // writes the label once and does not update it again.
        if (timeForEvent <= 86400)
        {
            Invoke("updateLiveEventTimerText", 1.0f);
        }
    }
}
