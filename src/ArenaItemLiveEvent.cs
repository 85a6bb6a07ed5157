/*
 * Drives one live-event card in a horizontally scrolling list of PvP arenas. It shows the card's
 * icon, lock state and a per-second countdown, and expands the card into a detail panel when its
 * toggle is switched on. SetData is the entry point: it stores the ArenaInfo and then takes one of
 * two timing paths. Weekly events, which have no eventRepeatationDate, are gated by unlock day and
 * a session record. Repeating events go through CheackTimeForEvent and SetUI into setTimerNew,
 * which arms updateTimerText to run every second. Dates throughout are comma-separated
 * "year,month,day,hour,minute,second" strings parsed with int.Parse, so all six parts must be
 * present and numeric.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Card component; it needs an Animator on the same GameObject and a Toggle on episodeMain for
/// expand and collapse to work.
/// </summary>
public class ArenaItemLiveEvent : MonoBehaviour {

    public Transform episodeMain;
    /// <summary>
    /// Detail panel created on first expand; it stays null until then and is reset to null by
    /// DestroyBattleInfo, so at most one panel exists per card.
    /// </summary>
    GameObject battleInfoPanel;
    public GameObject smoke;
    public GameObject Locked;
    public GameObject lockedPanel;
    public GameObject timerPanel;
    public Transform rotationalPanel;

    public Text ArenaName;
    public Text frameTopTitleText;
    public Text LockedArenaName;
    public Text eventDescription;
    public Text lockedEventDescription;
    public Text lockedText;
    public Text locktext;
    public Text timerText;

    public Image arenaIcon;
    public Toggle toggleInteractable;

    Animator animator;
    bool isStart;
    /// <summary>
    /// Set by SetData; while true and isLoaded is false, SelectView ignores toggle changes.
    /// </summary>
    bool _isLocked;
    string arenaCode;
    /// <summary>
    /// Overwritten by ExpandEnd with the parent's target local x before it is tweened.
    /// </summary>
    int _expandPosX;
    /// <summary>
    /// Seconds until the current window ends; updateTimerText reduces it by one on each tick.
    /// </summary>
    private double leftTime;
    ArenaInfo arenaInfo;
    bool isLoaded;
    PVPUser ownPVPData;
    public GameObject showCharacter;
    public Image firstCard;
    public Image secondCard;
    public Image firstCrown;
    public Image secondCrown;
    public Image firstTierIcon;
    public Image secondTierIcon;
    private double timeForEvent;
    double minimumTime;
    /// <summary>
    /// The ArenaInfo that updateTimerText checks for completion and reward collection when a window
    /// expires.
    /// </summary>
    private ArenaInfo arenaLiveEvents;
    public GameObject tapToStart;

    /// <summary>
    /// Starts as Running, the enum's first value; once it is RewardClaimed, every later tick
    /// returns at once.
    /// </summary>
    EventStatus eventStatus;
    /// <summary>
    /// Seconds until the current window starts; while it is positive, the timer shows a start
    /// countdown instead of an end countdown.
    /// </summary>
    private double leftTime1;

    void Awake()
    {
        // Cached once; SelectView skips animation and detail work when it is missing.
        animator = GetComponent<Animator>();
    }

    void OnEnable()
    {
        smoke.SetActive (false);

        // Every toggle value change is forwarded to SelectView with the toggle's new isOn state,
        // so expanding and collapsing both go through one path.
        if (episodeMain.GetComponent<Toggle> () != null) {
			episodeMain.GetComponent<Toggle> ().onValueChanged.AddListener (delegate {
                bool isOn = episodeMain.GetComponent<Toggle>().isOn;

                SelectView(isOn);
            });
		}
    }

    /// <summary>
    /// Repeating-event path. If the base startDate has passed but no window is open yet
    /// (nextEndDate empty or nextStartDate still ahead), it disables the toggle and shows
    /// tapToStart. If a window is already open, it builds the timers through SetUI. If startDate is
    /// still ahead, it counts down to startDate.
    /// </summary>
    private void CheackTimeForEvent()
    {
        if (isLiveEventStarted())
        {//start 

            if (string.IsNullOrEmpty(arenaInfo.nextEndDate))
            {
                if (toggleInteractable.interactable)
                {
                    toggleInteractable.interactable = false;
                }
                tapToStart.SetActive(true);
            }
            else
            {
                string[] startDate = arenaInfo.nextStartDate.Split(',');
                DateTime fullDateTime = new DateTime(int.Parse(startDate[0]), int.Parse(startDate[1]), int.Parse(startDate[2]), int.Parse(startDate[3]), int.Parse(startDate[4]), int.Parse(startDate[5]));
                DateTime presentDateTime = DateTime.Now;
                // A negative difference means the stored next window has not begun yet.
                double milliSec = presentDateTime.Subtract(fullDateTime).TotalMilliseconds;
                if (milliSec < 0)
                {
                    if (toggleInteractable.interactable)
                    {
                        toggleInteractable.interactable = false;
                    }
                    tapToStart.SetActive(true);
                }
                else
                {
                    SetUI();
                }
            }
        }
        else
        {
            tapToStart.SetActive(false);
            // Start and end are the same date, so both counters hold the time until startDate and
            // the start countdown is shown.
            setTimerNew(arenaInfo.startDate, arenaInfo.startDate);
        }
    }

    /// <summary>
    /// True once now is at or after startDate; a difference of exactly zero counts as started.
    /// </summary>
    bool isLiveEventStarted()
    {
        bool forStoryEp = false;
        string[] startDate = arenaInfo.startDate.Split(',');
        DateTime fullDateTime = new DateTime(int.Parse(startDate[0]), int.Parse(startDate[1]), int.Parse(startDate[2]), int.Parse(startDate[3]), int.Parse(startDate[4]), int.Parse(startDate[5]));
        DateTime presentDateTime = DateTime.Now;
        double milliSec = presentDateTime.Subtract(fullDateTime).TotalMilliseconds;
        if (milliSec < 0)
        {
            forStoryEp = false;
        }
        else
        {
            forStoryEp = true;
        }
        return forStoryEp;
    }

    /// <summary>
    /// Opens or resumes the current window of a repeating event and starts its timers. With isTap
    /// true it also expands the card.
    /// </summary>
    public void SetUI(bool isTap = false)
    {
        tapToStart.SetActive(false);
        arenaLiveEvents = arenaInfo;
        if (isLiveEventStarted())
        {
            // isFallBack marks a stored next window that starts in the future; such a window is
            // replaced by one that starts now.
            bool isFallBack = false;
            if (!string.IsNullOrEmpty(arenaInfo.nextEndDate))
            {
                string[] nextStartTime = arenaInfo.nextStartDate.Split(',');
                DateTime fullDateTimeNext = new DateTime(int.Parse(nextStartTime[0]), int.Parse(nextStartTime[1]), int.Parse(nextStartTime[2]), int.Parse(nextStartTime[3]), int.Parse(nextStartTime[4]), int.Parse(nextStartTime[5]));
                DateTime presentDateTimeNext = DateTime.Now;
                double milliSecNext = presentDateTimeNext.Subtract(fullDateTimeNext).TotalMilliseconds;
                if (milliSecNext < 0)
                {
                    isFallBack = true;
                }
            }

            if (string.IsNullOrEmpty(arenaInfo.nextEndDate) || isFallBack)
            {
                string[] startDateEvent = arenaInfo.startDate.Split(',');
                string[] timeForEvent = arenaInfo.timeForEvent.Split(',');
                DateTime timeLeftForEvent = DateTime.Now;

                // timeForEvent is read as "hours,minutes"; with fewer than two parts no new window
                // is written, and the next/end dates keep their old values.
                if (timeForEvent.Length >= 2)
                {
                    // For example, "2,30" gives a run time of 2 h 30 min.
                    TimeSpan eventRunTime = new TimeSpan(int.Parse(timeForEvent[0]), int.Parse(timeForEvent[1]), 0);
                    DateTime fullDateTime = new DateTime(int.Parse(startDateEvent[0]), int.Parse(startDateEvent[1]), int.Parse(startDateEvent[2]), int.Parse(startDateEvent[3]), int.Parse(startDateEvent[4]), int.Parse(startDateEvent[5]));
                    DateTime presentDateTime = DateTime.Now;
                    TimeSpan ts = presentDateTime.Subtract(fullDateTime);
                    // ts is now minus startDate, so adding it back yields the present moment. For
                    // example, a start at 10:00 with now at 10:07 gives ts = 7 min and a new start
                    // of 10:07.
                    DateTime newStartFullDateTime = fullDateTime.Add(ts);
                    DateTime endFullDateTime = newStartFullDateTime.Add(eventRunTime);

                    // Written back in the same unpadded comma format that the parsers in this
                    // class read.
                    arenaInfo.nextStartDate = newStartFullDateTime.Year.ToString() + "," + newStartFullDateTime.Month.ToString() + "," + newStartFullDateTime.Day.ToString() + "," +
                        newStartFullDateTime.Hour.ToString() + "," + newStartFullDateTime.Minute.ToString() + "," + newStartFullDateTime.Second.ToString();


                    arenaInfo.nextEndDate = endFullDateTime.Year.ToString() + "," + endFullDateTime.Month.ToString() + "," + endFullDateTime.Day.ToString() + "," +
                        endFullDateTime.Hour.ToString() + "," + endFullDateTime.Minute.ToString() + "," + endFullDateTime.Second.ToString();
                }

                // The analytics event is only fired when a window is opened by this call, not when
                // an already-open window is resumed.
                Dictionary<string, object> newArenaParameters = new Dictionary<string, object>();
                int diceCount = SessionDb.DB.GetAllTreasureDice().Count();
                string currentEpisode = UILocalStatus.GetCurrentEpisodeCode();
                if (!string.IsNullOrEmpty(currentEpisode))
                {
                    newArenaParameters.Add("currentEpisode", currentEpisode);
                }
                newArenaParameters.Add("liveEventId", arenaInfo.id);
                newArenaParameters.Add("liveEventName", arenaInfo.name);
                int characterLevel = Utility.GetCharacterLevel("o615", true);
                newArenaParameters.Add("currentPlayerLevel", characterLevel.ToString());
                newArenaParameters.Add("pvpCost", arenaInfo.entryCost.ToString());
                newArenaParameters.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems).ToString());
                newArenaParameters.Add("diceCount", diceCount.ToString());
                newArenaParameters.Add("currentXP", Utility.GetCharacterXp("o615", true).ToString());
                newArenaParameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                newArenaParameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                AnalyticsManager.FireAnalyticsEvent("PvP_Live_Battle_Tap", newArenaParameters);
            }

            // The start counter is already zero or negative here, so the tick shows the end
            // countdown for the window.
            setTimerNew(arenaInfo.nextStartDate, arenaInfo.nextEndDate);
        }
        else
        {
            setTimerNew(arenaInfo.startDate, arenaInfo.startDate);
        }

        // Only a true isTap expands the card; SetUI never collapses it.
        if (isTap)
        {
            SelectView(isTap);
        }


	}



	/// <summary> 
    /// Function to calculate the timer and display in ui text
	/// <para> startDate and endDate are date of the LiveEvent / LiveEventWeekly </para>
	/// </summary> 
    void setTimerNew(string timeForEvent, string timeForEndEvent)
    {
        // Remaining seconds until the given start; a positive value means the window is still
        // ahead and the start countdown is shown.
        leftTime1 = TimeCalculation.GetTotalRemainingWithTimeSeconds(timeForEvent);
        if (leftTime1 > 0)
        {
            isStart = true;
        }
        else
        {
            isStart = false;
        }
        leftTime = TimeCalculation.GetTotalRemainingWithTimeSeconds(timeForEndEvent);
        // Runs one update at once so the text is filled before the first repeat, which comes one
        // second later.
        updateTimerText();
        //invoke the timer repeatedly
        InvokeRepeating("updateTimerText", 1.0f, 1.0f);
    }

	void updateTimerText(){
        if (eventStatus == EventStatus.RewardClaimed)
            return;

        TimeSpan timestpan;
        // When the start counter reaches zero, the display switches to the end countdown on this
        // same tick.
        if (isStart && leftTime1 <= 0)
        {
            isStart = false;
        }
        if (isStart)
        {
            timestpan = TimeSpan.FromSeconds(leftTime1);
        }
        else
        {
            timestpan = TimeSpan.FromSeconds(leftTime);
        }
		// timeMinutes holds the hours component, times_min the minutes and itime the seconds.
		int timeDays = timestpan.Days;
		int timeMinutes = timestpan.Hours;
		int times_min = timestpan.Minutes;
		int itime = timestpan.Seconds;
		string timeText = string.Empty;
		bool isTimeElapsed = false;

        // Zero-valued day, hour and minute parts are left out, but seconds are always shown. For
        // example, 90061 s shows "1d 1h 1m 1s" and 86405 s shows "1d 5s".
        if (timeDays > 0)
        {
            if (timeMinutes > 0)
            {
                if (times_min > 0)
                {
                    timeText = timeDays + "d " + timeMinutes + "h " + times_min + "m " + itime + "s";

                }
                else
                {
                    timeText = timeDays + "d " + timeMinutes + "h " + itime + "s";
                }
            }
            else if (times_min > 0)
            {
                timeText = timeDays + "d " + times_min + "m " + itime + "s";
            }
            else
            {
                timeText = timeDays + "d " + itime + "s";
            }
        }
        else if (timeMinutes > 0)
        {          
            if (times_min > 0)
            {
                timeText = timeMinutes + "h " + times_min + "m " + itime + "s";
            }
            else
            {
                timeText = timeMinutes + "h " + itime + "s";
            }
        }
        else if (times_min > 0)
        {
            timeText = times_min + "m " + itime + "s";
        }
        else
        {
            timeText = itime + "s";
        }

        // A counter at or below -1 s gives negative components, which marks the window as elapsed.
        // A fraction above -1 s still has zero whole seconds and falls through to the checks
        // below.
        if (timeDays < 0 || timeMinutes < 0 || times_min < 0 || itime < 0)
        {
            isTimeElapsed = true;
        }

        // Both counters drop after formatting, so each tick shows the value from before that
        // second.
        leftTime--;
        leftTime1--;

        if (isTimeElapsed)
        {
            // The status set here is overwritten by the block below, which also checks whether the
            // reward was collected; RewardClaimed stops all later ticks.
            if (Utility.IsLiveEventCompleted(arenaLiveEvents.id))
            {
                eventStatus = EventStatus.CompletedExpired;
            }
            else
            {
                eventStatus = EventStatus.NotCompletedExpired;
            }

            timerText.text = LocalizationManager.Instance.GetText("expired");

            if (!Utility.IsLiveEventCompleted(arenaLiveEvents.id))
            {
                eventStatus = EventStatus.NotCompletedExpired;
            }
            else if (Utility.IsLiveEventRewardCollected(arenaLiveEvents.id))
            {
                eventStatus = EventStatus.RewardClaimed;
                timerText.text = LocalizationManager.Instance.GetText("expired");
            }
            else
            {
                eventStatus = EventStatus.CompletedExpired;
                timerText.text = LocalizationManager.Instance.GetText("expired");
            }

            // A repeating event rolls forward to its next window; a one-off event has its record
            // removed from the session event list.
            if (!string.IsNullOrEmpty(arenaInfo.eventRepeatationDate))
            {
                UpDateTimeForEvent();
            }
            else
            {
                SessionDb.DB.GetEventSessionInfo().RemoveEvent(arenaInfo.id);
            }

            CancelInvoke("updateTimerText");

            if (toggleInteractable.interactable)
            {
                toggleInteractable.interactable = false;
            }
        }
        else if (leftTime < 0)
        {

            CancelInvoke("updateTimerText");
            timerText.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(false);
            if (toggleInteractable.interactable)
            {
                toggleInteractable.interactable = false;
            }
            if (!string.IsNullOrEmpty(arenaInfo.eventRepeatationDate))
            {
                UpDateTimeForEvent();
            }
            else
            {
                SessionDb.DB.GetEventSessionInfo().RemoveEvent(arenaInfo.id);
            }
        }
        else {

            eventStatus = EventStatus.Running;

            // Before the window opens, the start countdown is shown and the toggle is kept
            // disabled so the card cannot be expanded.
            if (isStart)
            {//start

                timerText.transform.parent.gameObject.SetActive(true);

                timerText.gameObject.SetActive(true);

                timerText.text = LocalizationManager.Instance.GetText("startTime") + ": " + timeText;

                if (toggleInteractable.interactable)
                {
                    toggleInteractable.interactable = false;
                }

            }
            else
            {//end
                timerText.text = LocalizationManager.Instance.GetText("endTime") + ": " + timeText;
                // On the first tick of an open window the toggle is enabled. OpenCurrentEpisode
                // then re-expands this card after 1.9 s if it was the last arena opened.
                if (!toggleInteractable.interactable)
                {
                    toggleInteractable.interactable = true;
                    Invoke("OpenCurrentEpisode", 1.9f);
                }


            }


        }
	}

    /// <summary>
    /// Schedules the next window of a repeating event: start = previous next end + repeat gap, end
    /// = start + run time. For example, with a previous end of 12:00, eventRepeatationDate "1,0"
    /// and timeForEvent "0,30", the next window runs from 13:00 to 13:30.
    /// </summary>
    void UpDateTimeForEvent()
    {

        double timeForEndDate = TimeCalculation.GetTotalRemainingWithTimeSeconds(arenaInfo.endDate);
        double timeForEndNextDate = TimeCalculation.GetTotalRemainingWithTimeSeconds(arenaInfo.nextEndDate);

        // No further window is scheduled once the current window ends no earlier than the overall
        // endDate.
        if (timeForEndNextDate >= timeForEndDate)
        {
            return;
        }


        // The new dates are written to the ArenaInfo that SessionDb returns for arenaCode, and
        // setTimerNew reads them from there.
        ArenaInfo arenaLevel = (SessionDb.DB.GetArenaById(arenaCode));
        DateTime presentDateTime = DateTime.Now;
        string[] nextStartDate = arenaInfo.nextStartDate.Split(',');
        string[] nextEndDate = arenaInfo.nextEndDate.Split(',');
        string[] lImeForEvent = arenaInfo.eventRepeatationDate.Split(',');
        string[] timeForEvent = arenaInfo.timeForEvent.Split(',');
        TimeSpan eventRunTime = new TimeSpan(int.Parse(timeForEvent[0]), int.Parse(timeForEvent[1]), 0);
        TimeSpan eventRepeatTime = new TimeSpan(int.Parse(lImeForEvent[0]), int.Parse(lImeForEvent[1]), 0);
        DateTime fullDateTimeStart = new DateTime(int.Parse(nextStartDate[0]), int.Parse(nextStartDate[1]), int.Parse(nextStartDate[2]), int.Parse(nextStartDate[3]), int.Parse(nextStartDate[4]), int.Parse(nextStartDate[5]));
        DateTime fullDateTimeEnd = new DateTime(int.Parse(nextEndDate[0]), int.Parse(nextEndDate[1]), int.Parse(nextEndDate[2]), int.Parse(nextEndDate[3]), int.Parse(nextEndDate[4]), int.Parse(nextEndDate[5]));
        TimeSpan currentTime = presentDateTime.TimeOfDay;

        DateTime startTimeRepeatableEvent = fullDateTimeEnd.Add(eventRepeatTime);
        DateTime endTimeRepeatableEvent = startTimeRepeatableEvent.Add(eventRunTime);

        arenaLevel.nextStartDate = startTimeRepeatableEvent.Year.ToString() + "," + startTimeRepeatableEvent.Month.ToString() + "," + startTimeRepeatableEvent.Day.ToString() + "," +
            startTimeRepeatableEvent.Hour.ToString() + "," + startTimeRepeatableEvent.Minute.ToString() + "," + startTimeRepeatableEvent.Second.ToString();
        arenaLevel.nextEndDate = endTimeRepeatableEvent.Year.ToString() + "," + endTimeRepeatableEvent.Month.ToString() + "," + endTimeRepeatableEvent.Day.ToString() + "," +
            endTimeRepeatableEvent.Hour.ToString() + "," + endTimeRepeatableEvent.Minute.ToString() + "," + endTimeRepeatableEvent.Second.ToString();
        setTimerNew(arenaLevel.nextStartDate, arenaLevel.nextEndDate);
    }

    /// <summary>
    /// Shows up to two reward character cards from rewards that have both specialReward and
    /// iconDisplay equal to 1. The first match fills the first slot, and every later match writes
    /// the second slot, so the last match wins there.
    /// </summary>
    void SetGuaranteedCard(CombatReward[] rewards)
    {

        // No matches hides showCharacter, and the loop below then does nothing.
        CombatReward[] combatRewards = System.Array.FindAll(rewards, (r) => r.specialReward == 1 && r.iconDisplay == 1);
        if (combatRewards.Length > 0)
        {
            showCharacter.SetActive(true);
        }
        else
        {
            showCharacter.SetActive(false);
        }
        for (int i = 0; i < combatRewards.Length; i++)
        {
            CharacterInfo _character = GameDb.DB.GetCharacterById(combatRewards[i].id);

            string _image = _character.id;
            if (i == 0)
            {
                firstCard.sprite = Utility.GetImageFromPath("UI/Icons/" + _image + "_1");
                firstTierIcon.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)_character.characterType);
                // tier must contain a hyphen, because its second hyphen-separated part names the
                // crown sprite; a tier without a hyphen throws here. Crowns are only switched on,
                // never off, in this method.
                string currentCrown = _character.tier.Split('-')[1];
                if (!string.IsNullOrEmpty(currentCrown))
                {
                    firstCrown.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_" + currentCrown + "_1");
                    firstCrown.gameObject.SetActive(true);
                }
                _character = null;
            }
            else
            {
                secondCard.sprite = Utility.GetImageFromPath("UI/Icons/" + _image + "_1");
                secondTierIcon.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)_character.characterType);
                string currentCrown = _character.tier.Split('-')[1];
                if (!string.IsNullOrEmpty(currentCrown))
                {
                    secondCrown.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_" + currentCrown + "_1");
                    secondCrown.gameObject.SetActive(true);
                }
                _character = null;
            }
        }
    }

    /// <summary>
    /// Entry point for a card. It runs to completion on its first step and yields once at the end,
    /// so callers see the whole setup before the coroutine finishes.
    /// </summary>
    public IEnumerator SetData(ArenaInfo arenaLevels, int trophiesCount, int xPos, int count, bool isLocked)
    {

        ownPVPData = GameManager.Instance.pvpUserDetails;
        string code = arenaLevels.id;

        arenaCode = code;
        isLoaded = false;
        _isLocked = isLocked;
        _expandPosX = xPos;
        arenaInfo = arenaLevels;
        tapToStart.SetActive(false);
        // Both lock visuals are reset first; the branches below turn them on again as needed.
        lockedPanel.SetActive(false);

        if (_isLocked)
        {
            if (toggleInteractable.interactable)
            {
                toggleInteractable.interactable = false;
            }

            Locked.SetActive(true);

            // Locked cards show the trophy count needed to unlock them instead of a name and
            // description.
            lockedText.text = LocalizationManager.Instance.GetText("unlocksAt") + " " + trophiesCount.ToString() + " " + LocalizationManager.Instance.GetText("trophies");

            LockedArenaName.text = arenaLevels.name;
            showCharacter.SetActive(false);
        }

        // The icon is only loaded when its bundle is already cached. A loaded bundle sets the
        // sprite right away; otherwise the sprite is set later, from LoadBundle's callback.
        if (!string.IsNullOrEmpty(arenaCode) && Assets.Instance.IsBundleCached(arenaCode))
        {
            string[] assetNames = new string[1] { arenaCode + "_1" };
            if (Assets.Instance.IsBundleLoaded(arenaCode))
            {
                GetAssets(assetNames, arenaCode);
            }
            else
            {
                StartCoroutine(Assets.Instance.LoadBundle(arenaCode, delegate {
                    GetAssets(assetNames, arenaCode);
                }));

            }
        }

        arenaIcon.SetNativeSize();

        frameTopTitleText.text = string.Empty;
        if (_isLocked)
        {
            eventDescription.text = string.Empty;
            ArenaName.text = string.Empty;
        }
        else
        {
            ArenaName.text = arenaLevels.name;
        }

        // Line spacing is tuned per language code: 0.7 for ru and tr, 1.0 for ko and ja, and 0.6
        // for all others.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            eventDescription.lineSpacing = 0.7f;
            lockedEventDescription.lineSpacing = 0.7f;
            lockedText.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || (LocalizationManager.Instance.GetCurrentLanguage() == "ja"))
        {
            eventDescription.lineSpacing = 1.0f;
            lockedEventDescription.lineSpacing = 1.0f;
            lockedText.lineSpacing = 1.0f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            eventDescription.lineSpacing = 0.7f;
            lockedEventDescription.lineSpacing = 0.7f;
            lockedText.lineSpacing = 0.7f;
        }
        else
        {
            eventDescription.lineSpacing = 0.6f;
            lockedEventDescription.lineSpacing = 0.6f;
            lockedText.lineSpacing = 0.6f;
        }

        if (Utility.GetFont() != null)
        {
            Font font = Utility.GetFont();
            ArenaName.font = font;
            eventDescription.font = font;
            lockedText.font = font;
            lockedEventDescription.font = font;
            LockedArenaName.font = font;
            timerText.font = font;
        }
        // Weekly path. The event unlocks on the day in unlockday, which is compared as a DayOfWeek
        // number (Sunday = 0 … Saturday = 6). Any other value leaves dayForLock null.
        if (string.IsNullOrEmpty(arenaInfo.eventRepeatationDate))
        {
            arenaLiveEvents = arenaInfo;

            string dayForLock = null;

            switch (arenaInfo.unlockday)
            {
                case (int)DayOfWeek.Monday:
                    dayForLock = "Monday";
                    break;
                case (int)DayOfWeek.Tuesday:
                    dayForLock = "Tuesday";
                    break;
                case (int)DayOfWeek.Wednesday:
                    dayForLock = "Wednesday";
                    break;
                case (int)DayOfWeek.Thursday:
                    dayForLock = "Thursday";
                    break;
                case (int)DayOfWeek.Friday:
                    dayForLock = "Friday";
                    break;
                case (int)DayOfWeek.Saturday:
                    dayForLock = "Saturday";
                    break;
                case (int)DayOfWeek.Sunday:
                    dayForLock = "Sunday";
                    break;
            }

            string currentDayOfWeek;

            DateTime currentTimer = DateTime.Now;
            // DayOfWeek.ToString gives the English enum name, which matches the strings set in the
            // switch above.
            currentDayOfWeek = currentTimer.DayOfWeek.ToString();

            // The event opens when today is the unlock day or when Utility.IsEventstart reports it
            // started.
            if (currentDayOfWeek.CompareTo(dayForLock) == 0 || Utility.IsEventstart(arenaInfo))
            {
                lockedPanel.SetActive(false);
                toggleInteractable.interactable = true;
                string year;
                string month;
                string day;


                PvpLiveEventInfo arenaEventInfo = SessionDb.DB.GetEventSessionInfo().eventStratedList.Find(delegate (PvpLiveEventInfo eventInfo) { return eventInfo.id == arenaInfo.id; });
                year = DateTime.Today.Year.ToString();
                month = DateTime.Today.Month.ToString();
                day = DateTime.Today.Day.ToString();
                string startedTime = year + "," + month + "," + day;
                // The first time the event is seen, a session record stamped with today's
                // "year,month,day" is added and then read back.
                if (arenaEventInfo == null)
                {
                    SessionDb.DB.GetEventSessionInfo().AddEvent(arenaInfo.id, true, startedTime);
                    arenaEventInfo = SessionDb.DB.GetEventSessionInfo().eventStratedList.Find(delegate (PvpLiveEventInfo eventInfo) { return eventInfo.id == arenaInfo.id; });
                }

                // wastedTime is the difference between the remaining seconds for today's date and
                // the remaining seconds for the record's endTime, each truncated to whole seconds.
                long wastedTime = (long)TimeCalculation.GetTotalRemainingSeconds(startedTime) - (long)TimeCalculation.GetTotalRemainingSeconds(arenaEventInfo.endTime);
                TimeSpan timeNow = DateTime.Now.TimeOfDay;
                long ticks = timeNow.Ticks;
                long timeInSec = ticks / TimeSpan.TicksPerSecond;

                // In this path timeForEvent is parsed as one number of seconds, not
                // "hours,minutes". For example, 36000 at 09:00 (32400 s since midnight) with
                // wastedTime 0 leaves 3600 s.
                leftTime = double.Parse(arenaInfo.timeForEvent) - (timeInSec + wastedTime);
                // An expired window locks the card to its unlock day and drops the session record.
                // Otherwise only leftTime is set and isStart is not touched here, so the ticks
                // count down to the end.
                if (leftTime <= 0)
                {
                    LockLiveEvent(dayForLock);
                    SessionDb.DB.GetEventSessionInfo().RemoveEvent(arenaInfo.id);
                }
                else
                {
                    InvokeRepeating("updateTimerText", 1.0f, 1.0f);
                }
            }
            else
            {


                LockLiveEvent(dayForLock);

            }

        }
        else
        {
            CheackTimeForEvent();
        }

        // One second after setup, the card re-expands itself if it was the last arena the player
        // opened.
        Invoke("OpenCurrentEpisode", 1);
        yield return null;
    }

    /// <summary>
    /// Fetches each named asset from the bundle; anything that is not a Texture2D becomes null
    /// through the as cast.
    /// </summary>
    void GetAssets(string[] assetNames, string code)
    {

        if (assetNames != null && assetNames.Length > 0)
        {
            Texture2D[] textures = new Texture2D[assetNames.Length];
            for (int i = 0; i < assetNames.Length; ++i)
            {
                textures[i] = Assets.Instance.GetAssetFromBundle(code, assetNames[i]) as Texture2D;
            }

            setImages(textures, code);
        }
    }

    /// <summary>
    /// Each non-null texture replaces the icon in turn, so the last one wins. Sprites are centred
    /// and use 100 pixels per unit.
    /// </summary>
    void setImages(Texture2D[] tex, string code)
    {
        if (tex != null && tex.Length > 0)
        {
            for (int j = 0; j < tex.Length; ++j)
            {
                if (tex[j] != null)
                {
                    arenaIcon.sprite = Sprite.Create(tex[j], new Rect(0.0f, 0.0f, tex[j].width, tex[j].height), Vector2.one * 0.5f, 100);
                }
            }
        }
    }

    /// <summary> 
    /// Function to lock the chapter
    /// </summary> 
    /// <param name="today">weekName of the event if the live event weekly else date of the live Event</param>
    void LockLiveEvent(string today)
    {
        lockedPanel.SetActive(true);
        locktext.text = LocalizationManager.Instance.GetText("unlocks_on") + " " + today;
        toggleInteractable.interactable = false;
        timerPanel.SetActive(false);
    }

    /// <summary>
    /// Creates the detail panel under rotationalPanel and hands it this card and the stored PvP
    /// user data. Further calls do nothing until DestroyBattleInfo clears the field.
    /// </summary>
    public void ShowBattleDetailWithoutAnimation(string eventCode)
    {

        if (battleInfoPanel == null)
        {
            // The detail data comes from GameDb by event code, not from the ArenaInfo passed to
            // SetData.
            ArenaInfo arenaData = (GameDb.DB.GetArenaById(eventCode));
            battleInfoPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/ArenaLiveEventDetail")) as GameObject;
            battleInfoPanel.transform.SetParent(rotationalPanel);
            battleInfoPanel.transform.localScale = Vector3.one;
            battleInfoPanel.transform.localPosition = Vector3.zero;
            battleInfoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4f, -1f);
            battleInfoPanel.SetActive(true);
            battleInfoPanel.GetComponent<ArenaLiveEventDetail>().SetData(arenaData, arenaData.level, this, ownPVPData);
        }


    }

    /// <summary>
    /// Re-expands this card when its code matches the arena code stored by the last expand; an
    /// empty stored code never matches.
    /// </summary>
    private void OpenCurrentEpisode()
    {
        string currentEpisodeCode = UILocalStatus.GetCurrentArenaCode();
        if (currentEpisodeCode != string.Empty && currentEpisodeCode == arenaCode)
        {
            episodeMain.GetComponent<Toggle>().isOn = true;
            SelectView(true);
        }
    }

    /// <summary>
    /// Expanding plays the tap animation, stores this arena as current, opens the detail panel and
    /// scrolls the list after 0.85 s. Collapsing only plays the close animation and leaves the
    /// detail panel in place.
    /// </summary>
    void SelectView(bool toExpand)
    {

        if (_isLocked && !isLoaded)
        {

            return;
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);

        UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);

        if (animator != null)
        {
            if (toExpand)
            {
                animator.Play("Episode_Expand_Tap");

                UILocalStatus.SetCurrentArenaCode(arenaCode);
                ShowBattleDetailWithoutAnimation(arenaCode);
                Invoke("ExpandEnd", 0.85f);
            }
            else
            {
                animator.Play("Episode_Close_Tap");
            }
        }

    }

    /// <summary>
    /// Scrolls the parent list so this card lines up, based on the card's position among its
    /// siblings.
    /// </summary>
    public void ExpandEnd()
    {
        // The base offset is -1024, or -1180 when Utility.AspectRatio casts to 0. Each earlier
        // card adds 702 to the offset; for example, index 2 with base -1024 gives -2428.
        int aNum = -1024;
        if ((int)Utility.AspectRatio == 0)
        {
            aNum = -1180;
        }
        int childIndex = 0;
        foreach (Transform child in transform.parent)
        {
            if (child == transform)
            {
                break;
            }

            childIndex++;
        }
        _expandPosX = aNum - (childIndex * 702);
        if (transform.parent.childCount == childIndex)
        {
            _expandPosX += 351;
        }

        // Moves the parent's local x to the computed offset over 0.25 s with linear easing.
        iTween.MoveTo(transform.parent.gameObject, iTween.Hash("time", 0.25f, "islocal", true, "x", _expandPosX, "easetype", iTween.EaseType.linear));


    }

    /// <summary>
    /// Delays the card's appearance by the given number of seconds, then activates it and plays its
    /// scale-up animation.
    /// </summary>
    public void PopAnimation(float time)
    {        
        Invoke("Animate", time);        
    }

    /// <summary>
    /// Destroys the detail panel and clears the field so the next expand builds a fresh one.
    /// </summary>
    public void DestroyBattleInfo()
    {

        Destroy(battleInfoPanel);
        battleInfoPanel = null;
    }

    void Animate()
    {
        gameObject.SetActive(true);
        animator.Play("Episode_ScaleUp");
    }

    /// <summary>
    /// Outcome of the current window. Only RewardClaimed changes control flow, by stopping
    /// updateTimerText early.
    /// </summary>
    enum EventStatus
    {
        Running,
        NotCompletedExpired,
        CompletedExpired,
        RewardClaimed,
    }

    public void OnExpandAnimationCompleted()
    {
    }
}
