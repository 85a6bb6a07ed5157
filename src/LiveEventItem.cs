/*
 * Drives one live-event card among sibling cards under a shared parent. SetData fills the card
 * from a LiveEventsInfo, builds a battle-info panel and a character-selection panel under
 * rotationalPanel, and starts a countdown. It then shows one of three things: a reward-claim
 * panel, a map of level pins, or the battle detail directly. The countdown ticks once a second and
 * sets eventStatus, which SetData reads right after the first tick. Tapping the card's Toggle runs
 * SelectView, which plays the expand or close animation, records the arena code and sets the
 * game's combat type; ExpandEnd then slides the parent so the card is in view. currentPanel
 * records which face is showing, and SwitchPanel and BackToMapButtonAction move between level
 * selection, battle info and character selection.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LiveEventItem : MonoBehaviour
{
    #region Public Fields
    /// <summary>
    /// Parent for the instantiated level pins; it is hidden whenever the battle-info face is shown.
    /// </summary>
    public Transform levelPanelTrans;

    /// <summary>
    /// Hidden by SetData while the card is being built.
    /// </summary>
    public Transform partPanelTrans;

    /// <summary>
    /// Its Toggle component is what the OnEnable listener watches to expand or close the card.
    /// </summary>
    public Transform episodeMain;

    /// <summary>
    /// Whatever the scene assigns is replaced in SetData by an instantiated prefab, either the
    /// leaderboard variant or the trophies variant. ShowLeaderboardRewardClaim replaces it again
    /// with the claim panel.
    /// </summary>
    public GameObject battleInfoPanel;

    /// <summary>
    /// Switched off each time the card is enabled.
    /// </summary>
    public GameObject smoke;

    /// <summary>
    /// The card's own back button. Its "Text" and "backImage" children are toggled to show either a
    /// label or an icon.
    /// </summary>
    public GameObject backButton;

    /// <summary>
    /// Parent of every panel this card instantiates; each is placed at anchored position (-4, -1).
    /// </summary>
    public Transform rotationalPanel;

    public Text episodeNameText;

    public Text frameTopTitleText;

    /// <summary>
    /// Shows the countdown or the localized "expired" text; it is cleared for leaderboard events.
    /// </summary>
    public Text timerText;

    /// <summary>
    /// Set to the localized "pvp" text for arena type "o1038"; its parent is hidden for "o1040".
    /// </summary>
    public Text eventTypeText;

    public Text eventDescription;

    public Image mapImage;

    public Image episodeImage;

    public Image episodeMainFrameImage;

    /// <summary>
    /// Hidden as soon as SetData runs.
    /// </summary>
    public Image loadingImage;
    #endregion

    #region Private Fields
    /// <summary>
    /// Cached in Awake because both the tap handlers and the panel flips play states on it.
    /// </summary>
    private Animator animator;

    /// <summary>
    /// levelItem holds the pin prefab loaded in InitializeLevels, which is cloned once per battle;
    /// _characterSelectionPanel is created in SetData.
    /// </summary>
    private GameObject levelItem, _characterSelectionPanel;

    /// <summary>
    /// Set from SetData's isLocked argument; it picks the frame and episode sprites and hides the
    /// episode name and description.
    /// </summary>
    private bool _isLocked;

    private string _episodeCode;

    /// <summary>
    /// Seeded with SetData's xPos and overwritten by ExpandEnd with the parent's target x.
    /// </summary>
    private int _expandPosX;

    /// <summary>
    /// Seconds left in the event, lowered by one on every tick after the text is drawn.
    /// </summary>
    private double leftTime = 0;

    private LiveEventsInfo episodeInfo;

    /// <summary>
    /// True when the event has a non-empty leaderboard reward distribution. It selects the
    /// leaderboard panel prefab and changes how expiry is resolved.
    /// </summary>
    private bool isContainsLeaderboard = false;

    /// <summary>
    /// Set at the start of SetData.
    /// </summary>
    private bool isLoaded = false;

    /// <summary>
    /// Snapshot of GameManager.pvpUserDetails taken in SetData, passed to the battle detail and
    /// reward-claim panels.
    /// </summary>
    private PVPUser ownPVPData;

    /// <summary>
    /// Starts as Running, the first enum member, until updateTimerText resolves it.
    /// </summary>
    private EventStatus eventStatus;
    #endregion

    #region Internal Enums
    /// <summary>
    /// Result of the countdown. NotCompletedExpired destroys the card, while CompletedExpired and
    /// RewardClaimed make SetData open the reward-claim panel.
    /// </summary>
    private enum EventStatus
    {
        Running,

        NotCompletedExpired,

        CompletedExpired,

        RewardClaimed
    }

    /// <summary>
    /// Faces the card can show. SwitchPanel takes no action for PartSelection.
    /// </summary>
    private enum Panel
    {
        LevelSelection,

        PartSelection,

        BattleInfo,

        CharacterSelection
    }

    #endregion

    #region Internal Fields
    /// <summary>
    /// Defaults to LevelSelection, the first member.
    /// </summary>
    Panel currentPanel;
    #endregion

    #region Unity Functions
    // Use this for initialization
    void Awake()
    {
        // Must run before OnEnable's taps or SetData's panel flips use the animator.
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// The Toggle handler ignores its bool argument and rereads isOn, so a check expands the card
    /// and an uncheck closes it.
    /// </summary>
    private void OnEnable()
    {
        smoke.SetActive(false);
        if (episodeMain.GetComponent<Toggle>() != null)
        {
            episodeMain.GetComponent<Toggle>().onValueChanged.AddListener(
                (e) =>
                {
                    var _isToggleOn = episodeMain.GetComponent<Toggle>().isOn;
                    SelectView(_isToggleOn);
                }
            );
        }
    }
    #endregion

    #region Private Functions
    /// <summary>
    /// The first tick is drawn synchronously so that eventStatus is already decided when SetData
    /// checks it; after that, ticks repeat every second starting one second later.
    /// </summary>
    private void setTimer(string timeForEvent)
    {
        leftTime = TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
        updateTimerText();
        //Start Updating Timer
        InvokeRepeating("updateTimerText", 1, 1);
    }

    /// <summary>
    /// Formats leftTime, then resolves eventStatus once fewer than one second remains.
    /// </summary>
    private void updateTimerText()
    {
        // Example: 93784 s is 1 day 2 h 3 min 4 s and shows "1 Day"; 3725 s shows "01:02:05".
        System.TimeSpan timeSpanObj = System.TimeSpan.FromSeconds(leftTime);
        int tempDays = timeSpanObj.Days;
        string time = string.Empty, hour = timeSpanObj.Hours.ToString(), min = timeSpanObj.Minutes.ToString(), sec = timeSpanObj.Seconds.ToString();
        var _isCompleted = false;
        // Pads hours, minutes and seconds to two digits, so 5 becomes "05".
        if (hour.Length == 1)
        {
            hour = "0" + hour;
        }
        if (min.Length == 1)
        {
            min = "0" + min;
        }
        if (sec.Length == 1)
        {
            sec = "0" + sec;
        }

        // Once a full day remains, only the day count is shown and the hours are dropped.
        if (tempDays > 0)
        {
            if (tempDays == 1)
            {
                time = "1 Day";
            }
            else
            {
                time = tempDays + " Days";
            }
        }
        else
        {
            time = hour + ":" + min + ":" + sec;
        }

        // Marks the countdown as finished once less than one second remains, which also covers
        // an event that ran out shortly before this card was loaded.
        if (leftTime < 1)
        {
            _isCompleted = true;
        }

        // The decrement comes after formatting, so each tick shows the value one second lower than
        // the previous tick.
        leftTime = leftTime - 1;

        //Switch Off When Completed
        if (_isCompleted)
        {
            //Leaderboard contains
            //if uncompleted and expired, then destroy them when its expired.
            //if completed but not collected, then mark it checkup to expire.
            //if completed and collected, then make it as usual.
            if (!isContainsLeaderboard)
            {
                // Without a leaderboard, the status depends only on whether the event was
                // completed, and the timer reads "expired" in both cases.
                if (Utility.IsLiveEventCompleted(episodeInfo.id))
                {
                    eventStatus = EventStatus.CompletedExpired;
                }
                else
                {
                    eventStatus = EventStatus.NotCompletedExpired;
                }

                timerText.text = LocalizationManager.Instance.GetText("expired");
            }
            else
            {
                // With a leaderboard, an unfinished event becomes NotCompletedExpired and the
                // timer text is left as it was. A finished event splits on whether its reward has
                // been collected.
                if (!Utility.IsLiveEventCompleted(episodeInfo.id))
                {
                    eventStatus = EventStatus.NotCompletedExpired;
                }
                else
                {
                    if (Utility.IsLiveEventRewardCollected(episodeInfo.id))
                    {
                        eventStatus = EventStatus.RewardClaimed;
                        timerText.text = LocalizationManager.Instance.GetText("expired");
                    }
                    else
                    {
                        eventStatus = EventStatus.CompletedExpired;
                        timerText.text = LocalizationManager.Instance.GetText("expired");
                    }
                }
            }

            if (eventStatus == EventStatus.NotCompletedExpired)
            {
                // Unity defers Destroy to the end of the frame, so the CancelInvoke below still
                // runs.
                Destroy(this.gameObject);
            }

            // Stops the repeating tick once the status is final.
            this.CancelInvoke("updateTimerText");
        }
        else if (leftTime < 0)
        {
            //Turns off the hour clock
            this.CancelInvoke("updateTimerText");
            timerText.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            // Any tick with a second or more left keeps the card Running and shows the formatted
            // time.
            eventStatus = EventStatus.Running;
            timerText.text = time.ToString();
        }
    }

    /// <summary>
    /// Runs 0.9 s after SetData. It expands this card only if its episode code matches the arena
    /// code that SelectView last stored.
    /// </summary>
    void OpenCurrentEpisode()
    {
        string _currentArenaCode = UILocalStatus.GetCurrentArenaCode();
        if (_currentArenaCode != string.Empty)
        {
            if (_currentArenaCode == _episodeCode)
            {
                episodeMain.GetComponent<Toggle>().isOn = true;
                SelectView(true);
            }
        }
    }

    /// <summary>
    /// Animate activates the card before playing the scale-up, so a hidden card appears after the
    /// given delay.
    /// </summary>
    public void PopAnimation(float time)
    {
        Invoke("Animate", time);
    }

    void Animate()
    {
        gameObject.SetActive(true);
        animator.Play("Episode_ScaleUp");
    }

    /// <summary>
    /// Guard: returns only when the card is locked and SetData has not yet run.
    /// </summary>
    void SelectView(bool toExpand)
    {
        //For Loading
        if (_isLocked && !isLoaded)
        {
            return;
        }

        // The sound and the HUD back button are applied on both expand and close.
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);
        UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);

        if (animator != null)
        {
            if (toExpand)
            {
                animator.Play("Episode_Expand_Tap");
                // Remembering the code lets OpenCurrentEpisode reopen this card the next time the
                // list is built.
                UILocalStatus.SetCurrentArenaCode(_episodeCode);
                setCombatType();
                // ExpandEnd runs 0.85 s later, after the expand animation has started playing.
                Invoke("ExpandEnd", 0.85f);
            }
            else
            {
                animator.Play("Episode_Close_Tap");
            }
        }
    }

    /// <summary>
    /// Slides the parent so this card is in view. Example: the third sibling (i = 2) on a non-iPad
    /// aspect gets -1024 - 2 * 702 = -2428; the first sibling on iPad gets -1180.
    /// </summary>
    public void ExpandEnd()
    {
        int _xpos = -1024;
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            _xpos = -1180;
        }

        int i = 0;

        // Counts the siblings ahead of this card; the loop stops at this card, so i is its sibling
        // index.
        foreach (Transform child in this.transform.parent)
        {
            if (child == this.transform)
                break;
            i++;
        }
        _expandPosX = _xpos - i * 702;

        if (this.transform.parent.childCount == i)
        {
            _expandPosX += 351;
        }

        // iTween moves the parent's local x to the computed value over 0.25 s with linear easing.
        iTween.MoveTo(this.transform.parent.gameObject, iTween.Hash("time", 0.25f, "islocal", true, "x", _expandPosX, "easetype", iTween.EaseType.linear));
    }

    /// <summary>
    /// Initializes the levels.
    /// </summary>
    /// <param name="levels">Levels.</param>
    public void InitializeLevels(string[] levels, string episodeCode)
    {
        // Only the first uncompleted battle can be played. Example: with levels A done, B not done
        // and C not done, A is unlocked, B is locked but playable, and C is locked and not
        // playable.
        bool initialBattleActive = true;

        // Loaded on every call and cloned once per battle in InitializeNewItem.
        levelItem = Resources.Load("Prefabs/UI/LiveEvents/LiveEventLevelItem") as GameObject;

        if (levels != null)
        {
            // The card's back button stays hidden while the level map is showing.
            backButton.SetActive(false);

            int l = 0;
            foreach (string comb in levels)
            {
                bool isLocked = true;

                if (Utility.IsliveEventBattleCompleted(episodeCode, comb))
                {
                    isLocked = false;
                }

                InitializeNewItem(episodeCode, comb, l, isLocked, initialBattleActive);
                l++;

                if (isLocked)
                {
                    initialBattleActive = false;
                }
            }
        }
    }

    /// <summary>
    /// Pin positions indexed by battle order. SetLevelPointsList must fill it with the same count
    /// before InitializeLevels indexes into it.
    /// </summary>
    private List<Vector2> levelPointsList;

    /// <summary>
    /// Initializes the new item for Arena Button
    /// </summary>
    /// <param name="objCode">Battle code.</param>
    void InitializeNewItem(string episodeCode, string objCode, int index, bool isLocked = true, bool canPlay = true)
    {

        // SetParent keeps the world transform by default, so the scale is reset to one after the
        // item is parented.
        GameObject item = Instantiate(levelItem);
        item.transform.SetParent(levelPanelTrans);
        item.transform.localScale = Vector3.one;

        RectTransform rt = item.GetComponent<RectTransform>();
        Vector2 currentPoint = levelPointsList[index];
        // Places the pin at the map point that matches its index in the battle list.
        rt.anchoredPosition = new Vector2(currentPoint.x, currentPoint.y);

        int _storyModeBattleStar = Utility.GetStoryModeBattleStar(episodeCode, objCode);

        // The pin receives its lock and play flags, its star count and this card, so it can call
        // back into ShowBattleDetail.
        item.GetComponent<LiveEventLevelItem>().SetData(isLocked, canPlay, _storyModeBattleStar, this, objCode, episodeCode);
    }

    public void ShowLeaderboardRewardClaim()
    {
        bool isRewardCollected = false;
        // Treats a RewardClaimed status as already collected, so the claim panel opens in its
        // collected state.
        if (eventStatus == EventStatus.RewardClaimed)
        {
            //reward is already collected
            isRewardCollected = true;
        }

        frameTopTitleText.text = LocalizationManager.Instance.GetText("rewards");

        battleInfoPanel.SetActive(true);
        levelPanelTrans.gameObject.SetActive(false);
        // Both existing panels are destroyed; the battleInfoPanel reference is then reused for the
        // new claim panel.
        Destroy(battleInfoPanel);
        Destroy(_characterSelectionPanel);
        Destroy(battleInfoPanel);
        // The card's back button is hidden on the reward screen.
        backButton.SetActive(false);

        battleInfoPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/LiveEventRewardClaim")) as GameObject;
        battleInfoPanel.transform.SetParent(rotationalPanel);
        battleInfoPanel.transform.localScale = Vector3.one;
        battleInfoPanel.transform.localPosition = Vector3.zero;
        battleInfoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4, -1);
        // The claim panel gets the event, the collected flag and the PVP snapshot.
        battleInfoPanel.GetComponent<LeaderboardRewardClaim>().Init(episodeInfo, isRewardCollected, ownPVPData);
    }

    /// <summary>
    /// Fills the detail panel, then relies on the flip animation for the visual change. The variant
    /// without animation calls SwitchPanel itself.
    /// </summary>
    public void ShowBattleDetail(string levelCode, string eventCode)
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Select_Squad_Effect);
        LiveEventsInfo _liveEvent = GameDb.DB.GetLiveEventById(eventCode);

        bool isBattleCompleted = false;

        // Completion is checked for the given level code within this event.
        if (Utility.IsliveEventBattleCompleted(eventCode, levelCode))
        {
            isBattleCompleted = true;
        }

        // The detail panel receives the event's own level field, whichever levelCode was tapped.
        battleInfoPanel.GetComponent<LiveEventTrophiesDetail>().SetData(_liveEvent, _liveEvent.level, this, isBattleCompleted, levelCode, ownPVPData);

        animator.Play("BattleInfo Flip");
    }

    public void ShowBattleDetailWithoutAnimation(string levelCode, string eventCode)
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Select_Squad_Effect);
        LiveEventsInfo _liveEvent = GameDb.DB.GetLiveEventById(eventCode);

        bool isBattleCompleted = false;

        if (Utility.IsliveEventBattleCompleted(eventCode, levelCode))
        {
            isBattleCompleted = true;
        }

        // Moves to the battle-info face before filling it.
        SwitchPanel();
        battleInfoPanel.GetComponent<LiveEventTrophiesDetail>().SetData(_liveEvent, _liveEvent.level, this, isBattleCompleted, levelCode, ownPVPData);
    }

    /// <summary>
    /// Arena type "o1038" selects AsynchronousPVP; any other value selects LiveEventCombat.
    /// </summary>
    void setCombatType()
    {
        if (episodeInfo.arenaType == "o1038")
        {
            GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;
        }
        else
        {
            GameManager.Instance.CombatType = CombatGamePlayType.LiveEventCombat;
        }
    }

    /// <summary>
    /// BackButton Action for sliding the panel
    /// </summary>
    public void BackToMapButtonAction()
    {
        // From battle info it plays the reverse flip; from character selection it returns to
        // battle info. Any other face only plays the close sound.
        if(currentPanel == Panel.BattleInfo)
        {
            animator.Play("BattleInfo Flip Reverse");
        }else if (currentPanel == Panel.CharacterSelection)
        {
            SwitchPanel();
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    /// <summary>
    /// Shows the squad picker in place of the battle info. It hides the HUD back button and shows
    /// the card's back button as an icon.
    /// </summary>
    public void EnableCharacterSelection(List<CombatCharacterInfo> enemiesDict)
    {
        UIManager.Instance.HudControllerInstance.BackButton.SetActive(false);

        battleInfoPanel.SetActive(false);
        _characterSelectionPanel.SetActive(true);
        // The picker is initialised with this card and the value 5.
        _characterSelectionPanel.GetComponent<CharacterSelectionLiveEvent>().Init(this, 5);

        currentPanel = Panel.CharacterSelection;
        frameTopTitleText.text = LocalizationManager.Instance.GetText("select_squad");
        backButton.SetActive(true);
        backButton.transform.Find("Text").gameObject.SetActive(false);
        backButton.transform.Find("backImage").gameObject.SetActive(true);
    }

    /// <summary>
    /// LevelSelection and CharacterSelection both move to BattleInfo. BattleInfo stays where it is
    /// and asks the detail panel to show its "info" view.
    /// </summary>
    public void SwitchPanel()
    {
        switch (currentPanel)
        {
            case Panel.LevelSelection:
                currentPanel = Panel.BattleInfo;
                battleInfoPanel.SetActive(true);
                levelPanelTrans.gameObject.SetActive(false);

                // The card's back button is offered only when the event has battles, which is when
                // the level map exists; otherwise the HUD back button is shown.
                if (episodeInfo.BattleStat != null && episodeInfo.BattleStat.Count > 0)
                {
                    backButton.SetActive(true);
                    UIManager.Instance.HudControllerInstance.BackButton.SetActive(false);
                }
                else
                {
                    backButton.SetActive(false);
                    UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
                }

                backButton.transform.Find("Text").gameObject.SetActive(true);
                backButton.transform.Find("backImage").gameObject.SetActive(false);
                frameTopTitleText.text = LocalizationManager.Instance.GetText("battleInfo");
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                break;
            case Panel.PartSelection:

                break;
            case Panel.BattleInfo:
                battleInfoPanel.GetComponent<LiveEventTrophiesDetail>().SetPanel("info");
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                break;
            case Panel.CharacterSelection:
                currentPanel = Panel.BattleInfo;
                levelPanelTrans.gameObject.SetActive(false);
                _characterSelectionPanel.SetActive(false);
                battleInfoPanel.SetActive(true);

                // The label-versus-icon reset happens only in the branch where the card's back
                // button is shown.
                if (episodeInfo.BattleStat != null && episodeInfo.BattleStat.Count > 0)
                {
                    backButton.SetActive(true);
                    UIManager.Instance.HudControllerInstance.BackButton.SetActive(false);
                    backButton.transform.Find("Text").gameObject.SetActive(true);
                    backButton.transform.Find("backImage").gameObject.SetActive(false);
                }
                else
                {
                    backButton.SetActive(false);
                    UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
                }

                frameTopTitleText.text = string.Empty;
                // Asks the picker to tear down its selection when leaving the squad screen.
                _characterSelectionPanel.GetComponent<CharacterSelectionLiveEvent>().DestroyCharacterSelection();
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Counts 1 and 2 share the two-point layout, and counts outside 1–10 leave the list empty. The
    /// 9- and 10-battle layouts share their first five points.
    /// </summary>
    private void SetLevelPointsList(int count)
    {
        // The first and last pins are always at the same map points, and only the battles in
        // between move with the count. A lone battle takes the first pin.
        levelPointsList = new List<Vector2>();
        switch (count)
        {
            case 1:
            case 2:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 3:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-103, 79));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 4:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-199, -121));
                    levelPointsList.Add(new Vector2(141, 39));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 5:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-250, -199));
                    levelPointsList.Add(new Vector2(95, 246));
                    levelPointsList.Add(new Vector2(159, -295));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 6:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-430, -230));
                    levelPointsList.Add(new Vector2(-123, 37));
                    levelPointsList.Add(new Vector2(153, 75));
                    levelPointsList.Add(new Vector2(299, -255));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 7:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-459, -97));
                    levelPointsList.Add(new Vector2(-185, -72));
                    levelPointsList.Add(new Vector2(37, 237));
                    levelPointsList.Add(new Vector2(63, -119));
                    levelPointsList.Add(new Vector2(308, -175));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 8:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-237, 221));
                    levelPointsList.Add(new Vector2(-447, -165));
                    levelPointsList.Add(new Vector2(-150, 8));
                    levelPointsList.Add(new Vector2(154, 97));
                    levelPointsList.Add(new Vector2(28, -240));
                    levelPointsList.Add(new Vector2(326, -159));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }

            case 9:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-270, 192));
                    levelPointsList.Add(new Vector2(-437, -83));
                    levelPointsList.Add(new Vector2(-208, -154));
                    levelPointsList.Add(new Vector2(-72, 127));
                    levelPointsList.Add(new Vector2(187, 157));
                    levelPointsList.Add(new Vector2(66, -106));
                    levelPointsList.Add(new Vector2(321, -184));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }
            case 10:
                {
                    levelPointsList.Add(new Vector2(-499, 157));
                    levelPointsList.Add(new Vector2(-270, 192));
                    levelPointsList.Add(new Vector2(-437, -83));
                    levelPointsList.Add(new Vector2(-208, -154));
                    levelPointsList.Add(new Vector2(-72, 127));
                    levelPointsList.Add(new Vector2(151, 235));
                    levelPointsList.Add(new Vector2(135, 5));
                    levelPointsList.Add(new Vector2(50, -291));
                    levelPointsList.Add(new Vector2(342, -183));
                    levelPointsList.Add(new Vector2(466, 132));
                    break;
                }
        }
    }

    public void onDetailsClickAction()
    {
        // Logs the current face, then advances it through SwitchPanel.
        Debug.Log("Current Panel : " + currentPanel);
        SwitchPanel();
    }

    #endregion

    #region Coroutine

    /// <summary>
    /// Runs synchronously up to its single yield at the end. The caller supplies the event data,
    /// its code, the lock flag and the starting x.
    /// </summary>
    public IEnumerator SetData(LiveEventsInfo episodeLevels, string episodeCode, int episodeCount, bool isLocked, int xPos)
    {
        if (episodeLevels.leaderBoardRewardsDistribution != null && episodeLevels.leaderBoardRewardsDistribution.Count > 0)
        {
            isContainsLeaderboard = true;
        }

        // Taken once here; later panels reuse this snapshot.
        ownPVPData = GameManager.Instance.pvpUserDetails;

        if (isContainsLeaderboard)
        {
            // Cleared for leaderboard events; setTimer below writes the real value.
            timerText.text = string.Empty;
        }

        isLoaded = true;

        _isLocked = isLocked;
        _episodeCode = episodeCode;
        _expandPosX = xPos;
        episodeInfo = episodeLevels;
        loadingImage.gameObject.SetActive(false);

        // The map sprite is replaced only if the resource exists.
        Sprite _mapImage = Resources.Load<Sprite>("Images/Episode/" + this._episodeCode + "_2");

        if (_mapImage != null)
        {
            mapImage.sprite = _mapImage;
        }

        // Locked cards use frame 2 and the "_4" event image; unlocked cards use frame 1 and "_1".
        if (_isLocked)
        {
            episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_2");
            episodeImage.sprite = Resources.Load<Sprite>("Images/LiveEvent/" + this._episodeCode + "_4");
        }
        else
        {
            episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_1");
            episodeImage.sprite = Resources.Load<Sprite>("Images/LiveEvent/" + this._episodeCode + "_1");
        }

        //Loading the episode Panel
        if (isContainsLeaderboard)
        {
            battleInfoPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/LiveEventLeaderBoardBattleInfoPanel")) as GameObject;
            isContainsLeaderboard = true;
        }
        else
        {
            battleInfoPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/LiveEventTrophiesPanel")) as GameObject;
        }

        battleInfoPanel.transform.SetParent(rotationalPanel);
        battleInfoPanel.transform.localScale = Vector3.one;
        battleInfoPanel.transform.localPosition = Vector3.zero;
        battleInfoPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4, -1);

        // A matching revenge id selects the revenge squad prefab; the same check later opens
        // character selection straight away.
        if (UILocalStatus.GetRevengeId() == episodeCode)
        {
            _characterSelectionPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/CharacterSelection-PVPRevenge")) as GameObject;
        }
        else
        {
            _characterSelectionPanel = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/CharacterSelection-LiveEvent")) as GameObject;
        }

        _characterSelectionPanel.transform.SetParent(rotationalPanel);
        _characterSelectionPanel.transform.localScale = Vector3.one;
        _characterSelectionPanel.transform.localPosition = Vector3.zero;
        _characterSelectionPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-4, -1);

        // Battle info starts active and character selection starts hidden; the level map's
        // visibility is left unchanged.
        battleInfoPanel.SetActive(true);
        partPanelTrans.gameObject.SetActive(false);
        _characterSelectionPanel.SetActive(false);

        frameTopTitleText.text = string.Empty;

        // Locked cards hide the event's name and description.
        if (isLocked)
        {
            episodeNameText.text = LocalizationManager.Instance.GetText("locked");
            eventDescription.text = string.Empty;
        }
        else
        {
            episodeNameText.text = episodeLevels.name;
            eventDescription.text = episodeLevels.description;
        }

        //Event Type Changes
        if (episodeInfo.arenaType == "o1038")
        {
            eventTypeText.text = LocalizationManager.Instance.GetText("pvp");
        }
        else if (episodeInfo.arenaType == "o1040")
        {
            eventTypeText.transform.parent.gameObject.SetActive(false);
        }

        string timeForEvent = episodeLevels.timeForEvent;

        // The first tick runs inside setTimer, so eventStatus below already reflects whether the
        // event has expired.
        setTimer(timeForEvent);

        // The destroy is deferred, so the rest of this method still runs for a card that is being
        // removed.
        if (eventStatus == EventStatus.NotCompletedExpired)
        {
            //Destroys the Item
            Destroy(this.gameObject);
        }

        // An expired but completed event shows rewards. Otherwise, an event with battles shows the
        // pin map, and one without battles opens the battle detail with an empty level code.
        if ((eventStatus == EventStatus.CompletedExpired || eventStatus == EventStatus.RewardClaimed))
        {
            ShowLeaderboardRewardClaim();
        }
        else if (episodeLevels.BattleStat != null && episodeLevels.BattleStat.Count > 0)
        {
            // Battle ids are taken in BattleStat order; that order sets each pin's position and
            // the lock chain.
            string[] battleCombinations = episodeLevels.BattleStat.Select(entity => entity.id).ToArray<string>();

            //Set the bond Points for Battle Item Position
            SetLevelPointsList(battleCombinations.Length);

            InitializeLevels(battleCombinations, episodeCode);
        }
        else
        {
            //Automatically Load the Battle Detail
            ShowBattleDetailWithoutAnimation(string.Empty, episodeCode);
        }

        //Opens the current Episode which was loaded 
        Invoke("OpenCurrentEpisode", 0.9f);

        // In the revenge case, the squad picker opens directly, skipping the battle-info face.
        if (UILocalStatus.GetRevengeId() == episodeCode)
        {
            EnableCharacterSelection(null);
        }

        // The single yield lets callers start this as a coroutine; all of the work above has
        // already finished.
        yield return null;
    }
    #endregion

}
