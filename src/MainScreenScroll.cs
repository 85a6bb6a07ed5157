/*
 * Drives a five-page, horizontally scrolled home screen: it snaps the panel and a parallax layer
 * to the current page, plays per-page animations and sounds, keeps notification badges up to date,
 * and opens the story, arena, heroes, inventory, store and live-event screens after a short
 * bounce-and-loading delay. Drag callbacks, bottom-HUD page selection and tap handlers share
 * `currentPage`, `dragging`, the story/arena front flags and the story/arena status kept in
 * `UILocalStatus`. Awake subscribes to the door-open event, Start registers this panel with the
 * reward and tutorial singletons, and tutorial flows are chosen in InitTutorial or after the dice
 * panel is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using System.Collections;
using System.Linq;

public class MainScreenScroll : MonoBehaviour

{
    public BottomHUD bottomHUD;
    public RectTransform parallaxTrans;
    public RectTransform arenaLocked;
    public RectTransform panel;

    public Animator bgPopUpAnimator;
    public Animator storyBounceAnimator;
    public Animator heroesBounceAnimator;
    public Animator inventoryBounceAnimator;
    public Animator storeBounceAnimator;
    public Animator arenaBounceAnimator;
    public Animator flipAnimator;

    public GameObject treasureDiceCountObject;
    public GameObject dailyRewardsCountObject;
    public GameObject totalRewardsCountObject;
    public GameObject freeSpinCountObject;
    public GameObject achievementCountObject;
    public GameObject dailyQuestCountObject;

    public GameObject totalNewCharacterCountObject;
    public GameObject totalNewInventoryCountObject;

    public GameObject homeScreenDailyRewardsObject;
    public GameObject homeScreenDailyQuestObject;

    public GameObject supplementaryQuest;

    public Animator arenaAnimator;
    public Animator storyAnimator;
    public Animator heroesAnimator;
    public Animator inventoryAnimator;
    public Animator storeAnimator;
    public Animator rewardAnimator;

    public GameObject TouchImage;

   public List<MainScreen_LiveEventItem> liveEventsItems;

    public MainScreen_SpinWheel spinWheelItems;
    public MainScreen_Dice diceItems;

    /// <summary>
    /// `count` is the number of pages (valid indices 0 to 4). `changeValue` is how far, in panel
    /// units, a drag must pass a page's resting position before EndDrag changes page.
    /// </summary>
    private int count = 5, changeValue = 200;
    /// <summary>
    /// A page rests at x = -currentPage * pageDistance; page 2 rests at -4720. The parallax layer
    /// moves 22 units per page, the opposite way. Start snaps to page 2, the middle page.
    /// </summary>
    private int pageDistance = 2360, parallaxDistance = 22, currentPage = 2;
    /// <summary>
    /// True between StartDrag and EndDrag. Every tap handler returns early while it is set, so a
    /// drag that ends over a button does not also open a screen.
    /// </summary>
    private bool dragging = false;
    public GameObject _StoryView;
    public GameObject _ArenaView;
    /// <summary>
    /// Record which of the story and arena views has its sprites on the "Default" sorting layer.
    /// When a flag is false, tapping that view plays the flip animation and uses the longer
    /// 4-second delay.
    /// </summary>
    private bool isStoryFront = false, isArenaFront = false;

    public GameObject storeOfferCountObject;
    public GameObject arenaTrophies;

    public GameObject[] liveEventObjects;
    /// <summary>
    /// Panel x, refreshed every frame in Update and read by EndDrag to decide whether the drag
    /// crossed into a neighbouring page.
    /// </summary>
    private float positionX = 0;
    public GameObject rightHandPanel;

    private AudioSource audioSource;

    [SerializeField]
    private AudioClip ac_Teleport, ac_Story, ac_Store, ac_Inventory, ac_Heroes;

    public MainPanelRewards _mainPanelRewards;

    public GameObject liveEvent;

    public GameObject achievementPanel;
    public GameObject myDicePanel;

    /// <summary>
    /// Hand pointer saved by ShowCharacterGalleryTutorial so that OnPageSelect can move it when the
    /// heroes page is selected during that tutorial.
    /// </summary>
    private RectTransform handRectTransform;

    public GameObject sQuestCountCircle;

    /// <summary>
    /// Unsubscribes first, so the handler runs only once for the subscription made in Awake. It
    /// then starts the dice tutorial if one is due, places the right-hand panel, checks
    /// notifications, and shows the full-screen announcement once the level threshold is reached,
    /// unless the character gallery tutorial would be shown instead.
    /// </summary>
    private void OnFullDoorOpened(Scenes sceneId)
    {
        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= OnFullDoorOpened;

        if (CanShowDiceDynamicTutorial())
        {
            ShowDiceDynamicTutorial();
        }

        // The right-hand panel's x offset depends on screen shape: -270 on the narrower iPhone 5
        // ratio, -321 on iPad, and -420 on every other ratio.
        if (Utility.AspectRatio == EAspectRatio.IPhone5)
        {
            rightHandPanel.GetComponent<RectTransform>().anchoredPosition = new Vector3(-270, 60, 0);
        }
        else if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            rightHandPanel.GetComponent<RectTransform>().anchoredPosition = new Vector3(-321, 60, 0);
        }
        else
        {
            rightHandPanel.GetComponent<RectTransform>().anchoredPosition = new Vector3(-420, 60, 0);
        }

        NotificationManager.Instance.CheckAndShowNotificationAlert();

        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel >= GameDb.DB.masterValues.startingLevelForAnnoucement)
        {
            if (!CanShowCharacterGalleryTutorial())
            {
                AnnoucementsController.Instance.ShowFullScreenOffer();
            }
        }
    }

    /// <summary>
    /// Undoes the scroll lock and the hidden right-hand panel that the tutorial flows in this class
    /// apply.
    /// </summary>
    public void OnTutorialCompletion(bool isTutorialCompleted)
    {
        GetComponent<ScrollRect>().horizontal = true;
        rightHandPanel.SetActive(true);
    }

    private TutorialController tutorialController;

    /// <summary>
    /// The door-open subscription is made in Awake, before Start, so the event cannot fire before
    /// this panel is listening.
    /// </summary>
    private void Awake()
    {
        tutorialController = TutorialController.Instance;

        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += OnFullDoorOpened;
    }

    private GameObject mainMenu;
    private string _drivenType;

    private void Start()
    {
        mainMenu = GameObject.FindGameObjectWithTag("MainMenu");
        audioSource = GetComponent<AudioSource>();

        // Seeds positionX before the first Update, so an EndDrag that arrives early still compares
        // against the real panel position.
        positionX = panel.GetComponent<RectTransform>().anchoredPosition.x;

        TutorialSession tutorialSession = tutorialController.sessionInfo;
        // Hands this instance to the reward, unseen-reward and tutorial singletons. Destroy passes
        // null to the same three calls.
        RewardsSession.Instance.SetMainPanel(this);

        UnseenRewardSession.Instance.SetMainPanel(this);
        tutorialController.SetMainPanel(this);

        // Invoke looks up these methods by name, so renaming SetAnimationForBattle or
        // SetTrophiesCount silently stops them from running. The trophy text is filled 4 seconds
        // after Start.
        Invoke("SetAnimationForBattle", 0.5f);
        Invoke("SetTrophiesCount", 4f);

        RefreshRewardsCount();
        RefreshHeroesCount();
        RefreshInventoryCount();
        RefreshOffersCount();

        SetStoryModeData();

        // Moves the panel to page 2 at speed 15. The same coroutine is restarted after every drag
        // and page selection.
        StartCoroutine(LerpWithSpeed(15.0f));

        // The trigger set here starts the idle loops. SetAnimationForBattle replaces them half a
        // second later, depending on which of the story and arena views is in front.
        bottomHUD.Animate(currentPage);
        storyAnimator.SetTrigger("storyloop");
        arenaAnimator.SetTrigger("arenaloop");

        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel >= GameDb.DB.masterValues.pvpUnlockLevel)
        {
            arenaTrophies.gameObject.SetActive(true);
        }

        if (SessionDb.DB != null)
        {
            // Quest activity updates refresh the supplementary quest badge. OnDestroy removes this
            // subscription.
            SessionDb.DB.updateActivities += RefreshSuplementaryQuest;
        }

        // Top padding of 300 leaves room for the live-event entry in the grid. It is reset to 0
        // only when no live event of another arena type exists. If events exist but the player is
        // below the unlock level, the entry keeps its scene state and the padding stays at 300.
        liveEvent.transform.parent.GetComponent<GridLayoutGroup>().padding.top = 300;

        var liveEvents = GameDb.DB.GetAllLiveEvents().FindAll(obj => obj.arenaType != "o1038");
        if (liveEvents != null && liveEvents.Count > 0)
        {
            if (characterLevel >= GameDb.DB.masterValues.liveEventsUnlockLevel)
            {
                liveEvent.transform.parent.GetComponent<GridLayoutGroup>().padding.top = 300;
                liveEvent.gameObject.SetActive(true);
            }
        }
        else
        {
            liveEvent.gameObject.SetActive(false);
            liveEvent.transform.parent.GetComponent<GridLayoutGroup>().padding.top = 0;
        }

        // When the dice tutorial is due, InitTutorial is deferred. OnFullDoorOpened shows the dice
        // panel, and dismissing that panel runs InitTutorial through OnDicePanelDismiss.
        if (CanShowDiceDynamicTutorial() == false)
        {
            InitTutorial();
        }
        if (SessionDb.DB != null)
            SessionDb.DB.UpdateTotalTokensCount();

        // The two branches use different layouts: with the social object shown, the achievement
        // and dice panels move to (1837, 128) and (-438, 392); without it, they move to (1696,
        // -100) and (-366.7, 269).
        if (!SessionDb.DB.underAge && Utility.IsFBEnable())
        {
            socialObject.SetActive(true);

            achievementPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(1837f, 128f);
            myDicePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-438f, 392f);


        }
        else
        {
            socialObject.SetActive(false);

            achievementPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(1696f, -100f);
            myDicePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(-366.7f, 269f);
        }
    }

    /// <summary>
    /// Reads the saved story/arena status. The view in front plays its intro animation, and the
    /// other view's sprites are pushed to the "Background" sorting layer so they draw behind it.
    /// Only the story branch sets isStoryFront and plays a sound. Only the arena branch triggers
    /// the flip animator.
    /// </summary>
    private void SetAnimationForBattle()
    {
        ATSoundManager.Instance.Stop(audioSource);

        if (UILocalStatus.GetStoryArenaStatus() == true)
        {
            isStoryFront = true;
            storyAnimator.SetTrigger("storyintro");
            arenaAnimator.SetTrigger("arenaloop");
            ATSoundManager.Instance.PlaySound(audioSource, ac_Story, false);

            SpriteRenderer[] _spriteRenderer = _ArenaView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer _renderer in _spriteRenderer)
            {
                _renderer.sortingLayerName = "Background";
            }
        }
        else
        {
            storyAnimator.SetTrigger("storyloop");
            arenaAnimator.SetTrigger("arenareanimatedslowdownv3");
            flipAnimator.SetTrigger("ArenaDefault");
            isArenaFront = true;

            SpriteRenderer[] _spriteRenderer = _StoryView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer _renderer in _spriteRenderer)
            {
                _renderer.sortingLayerName = "Background";
            }
        }
    }

    public Text storymodeTotalBattles;
    /// <summary>
    /// Shows progress as "completed/total", where completed adds won and hard battles. For example,
    /// 7 won plus 2 hard out of 30 displays "9/30".
    /// </summary>
    private void SetStoryModeData()
    {
        int total = GameDb.DB.GetTotalBattles();
        int completed = SessionDb.DB.GetEpisodeWonBattlesCount() + SessionDb.DB.GetEpisodeHardBattlesCount();
        storymodeTotalBattles.text = completed + "/" + total;
    }

    public Text playerTrophies;
    /// <summary>
    /// Uses the PvP event score once GameManager and its user details exist.
    /// </summary>
    private void SetTrophiesCount()
    {
        GameManager gameManager = GameManager.Instance;
        if (gameManager != null && gameManager.pvpUserDetails != null)
        {
            playerTrophies.text = gameManager.pvpUserDetails.eventScore.ToString();
        }
        else
        {
            playerTrophies.text = string.Empty;     //it would default to 0, so it is left blank to not confuse the user
        }
    }

    /// <summary>
    /// Hides the live-event entry and removes its padding, then shows it again at character level 3
    /// or above. This method uses the fixed number 3, not the unlock level from master values that
    /// Start uses.
    /// </summary>
    private void showLiveEventTimer()
    {
        int characterLevel = Utility.GetCharacterLevel("o615", true);
        liveEvent.transform.parent.GetComponent<GridLayoutGroup>().padding.top = 0;
        liveEvent.gameObject.SetActive(false);

        if (characterLevel >= 3)
        {
            liveEvent.gameObject.SetActive(true);
            liveEvent.transform.parent.GetComponent<GridLayoutGroup>().padding.top = 300;
        }

        List<LiveEventsInfo> eventEntityList = GameDb.DB.GetAllLiveEvents();
        eventEntityList = eventEntityList.OrderBy(entity => entity.arenaType).ToList();
        foreach (LiveEventsInfo entity in eventEntityList)
        {
        }
    }

    /// <summary>
    /// Reopens a screen path saved in UILocalStatus, then clears the path so it is acted on only
    /// once. "MoreReward" selects bottom-HUD view 1, "Store/StoreScreen" opens the store on its
    /// saved tab when one exists, and any other non-empty path is created directly. Opening the
    /// episode panel also completes the current tutorial step and hides the main menu.
    /// </summary>
    private void ShowScreen()
    {
        string screeenPath = UILocalStatus.GetScreenPath();
        if (screeenPath != string.Empty)
        {
            if (screeenPath != "MoreReward" && screeenPath != "Store/StoreScreen")
            {
                UIManager.Instance.CreateScreen(UILocalStatus.GetScreenPath(), true);
                if (screeenPath == "StoryModes/EpisodePanel")
                {
                    tutorialController.SetTutorialStepCompleted(null);
                    if (mainMenu != null) mainMenu.SetActive(false);
                }
            }
            else
            {
                if (screeenPath == "Store/StoreScreen")
                {
                    if (UILocalStatus.GetStoreScreenType() != string.Empty)
                    {
                        UIManager.Instance.OpenStore(UILocalStatus.GetStoreScreenType(), "Out_of_resource");
                    }
                    else
                    {
                        UIManager.Instance.CreateScreen(UILocalStatus.GetScreenPath(), true);
                        if (screeenPath == "StoryModes/EpisodePanel")
                        {
                            if (mainMenu != null) mainMenu.SetActive(false);
                        }
                    }
                }
                else
                {
                    // Looks up the scroll component by tag instead of using this instance.
                    MainScreenScroll obj = GameObject.FindGameObjectWithTag("MainScreenScroll").GetComponent<MainScreenScroll>();
                    obj.bottomHUD.SelectView(1);
                }
            }
            UILocalStatus.SetScreenPath(string.Empty);
        }
    }

    /// <summary>
    /// Sets each badge through UpdateRewardsCount. The local isVisible ends up holding only the
    /// result of the dice branch, because that branch always overwrites it. That value decides
    /// whether the spin-wheel timers are shown. For example, if today's dice reward has already
    /// been given, the dice item is hidden and the spin wheel receives false.
    /// </summary>
    public void RefreshRewardsCount()
    {
        RewardsSession rewardSession = RewardsSession.Instance;
        bool isVisible = false;

        UpdateRewardsCount(treasureDiceCountObject, rewardSession.GetTreasureDiceCount());

        int dailyRewardsCount = rewardSession.GetDailyRewardsCount();
        if (UpdateRewardsCount(dailyRewardsCountObject, dailyRewardsCount))
        {
            // The home-screen daily reward entry sits two levels above this object. The whole
            // group is shown or hidden, and its text copies the same count as the badge.
            homeScreenDailyRewardsObject.transform.parent.parent.gameObject.SetActive(true);
            homeScreenDailyRewardsObject.transform.Find("Text").GetComponent<Text>().text = string.Empty + dailyRewardsCount;
            isVisible = true;
        }
        else
        {
            isVisible = false;
            homeScreenDailyRewardsObject.transform.parent.parent.gameObject.SetActive(false);
        }

        int dailyQuestCount = rewardSession.GetDailyQuestCount();
        if (UpdateRewardsCount(dailyQuestCountObject, dailyQuestCount))
        {
            homeScreenDailyQuestObject.transform.parent.parent.gameObject.SetActive(true);
            homeScreenDailyQuestObject.transform.Find("Text").GetComponent<Text>().text = string.Empty + dailyQuestCount;
        }
        else
        {
            homeScreenDailyQuestObject.transform.parent.parent.gameObject.SetActive(false);
        }

        // Three states for the dice item: the reward was already given today (hidden), free dice
        // are waiting (timer stopped and count shown), or none yet (countdown timer running).
        int diceRwd = rewardSession.GetFreeDiceCount();
        if (SessionDb.DB.GetDailySpinInfo().diceRewardGiven)
        {
            diceItems.gameObject.SetActive(false);
            isVisible = false;
        }
        else if (diceRwd > 0)
        {
            diceItems.StopTimer(diceRwd);
            isVisible = true;
        }
        else
        {
            diceItems.StartTimer();
            isVisible = true;
        }

        // The spin wheel uses UpdateRewardsCount's result. When the spin badge is hidden, for
        // example during the early-episode suppression, the wheel shows its timer even if spins
        // exist.
        int spn = rewardSession.GetFreeSpinCount();
        if (UpdateRewardsCount(freeSpinCountObject, spn))
        {
            spinWheelItems.StopTimer(spn, isVisible);
        }
        else
        {
            spinWheelItems.StartTimer(isVisible);
        }

        UpdateRewardsCount(achievementCountObject, rewardSession.GetAchievementCount());
        UpdateRewardsCount(totalRewardsCountObject, rewardSession.GetTotalRewardsCount());
    }

    public void RefreshHeroesCount()
    {
        UpdateRewardsCount(totalNewCharacterCountObject, UnseenRewardSession.Instance.GetTotalCharacterRewardsCount());
    }

    public void RefreshInventoryCount()
    {
        UpdateRewardsCount(totalNewInventoryCountObject, UnseenRewardSession.Instance.GetTotalInventoryRewardsCount());
    }

    public void RefreshOffersCount()
    {
        UpdateRewardsCount(storeOfferCountObject, RewardsSession.Instance.GetOffersCount());
    }

    /// <summary>
    /// Returns true only when the badge is shown. With no session the object is left untouched and
    /// false is returned. In episode 1, badges stay hidden while finished levels + 1 is below 3:
    /// with 1 finished level, 1 + 1 = 2, so the badge is hidden; with 2 finished levels it can
    /// show. A count of zero or less hides the badge.
    /// </summary>
    private bool UpdateRewardsCount(GameObject rewardObject, int rewardCount)
    {
        bool isVisible = false;
        SessionDb currentSessionDb = SessionDb.DB;
        if (currentSessionDb != null)
        {
            int currentEpisodeIndex = currentSessionDb.GetCurrentEpisodeIndex();
            //show notification counts only after player completed 3 battles.
            int finishedLevelsInEpisode = currentSessionDb.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
            if (currentEpisodeIndex == 1 && finishedLevelsInEpisode < 3)
            {
                rewardObject.SetActive(false);
                return isVisible;
            }
            if (rewardCount > 0)
            {
                rewardObject.SetActive(true);
                rewardObject.transform.Find("Text").GetComponent<Text>().text = string.Empty + rewardCount;
                isVisible = true;
            }
            else
            {
                rewardObject.SetActive(false);
            }
            return isVisible;
        }
        return isVisible;
    }

    /// <summary>
    /// Decides whether the supplementary quest entry is visible each time this object is enabled.
    /// If every daily quest reward has been collected, it sets the persistent session flag and
    /// shows the entry. Otherwise, or when the quest list is empty, it shows the entry only if that
    /// flag was already set. The final call clears the touch blocker. Any exception is caught and
    /// discarded.
    /// </summary>
    void OnEnable()
    {
        try
        {
            if (SessionDb.DB != null)
            {
                List<DailyQuestActivity> finalActivityList = SessionDb.DB.GetDailyQuestInfo().questActivityList;
                if (finalActivityList != null && finalActivityList.Count > 0)
                {
                    if (finalActivityList.Count == finalActivityList.FindAll(c => c.isRewardCollected == true).Count)
                    {
                        SessionDb.DB.isActivityQuestShow = true;
                        supplementaryQuest.SetActive(true);
                        RefreshSuplementaryQuest();
                    }
                    else
                    {
                        if (SessionDb.DB.isActivityQuestShow)
                        {
                            supplementaryQuest.SetActive(true);
                            RefreshSuplementaryQuest();
                        }
                        else
                        {
                            supplementaryQuest.SetActive(false);
                        }
                    }
                }
                else
                {
                    if (SessionDb.DB.isActivityQuestShow)
                    {
                        supplementaryQuest.SetActive(true);
                        RefreshSuplementaryQuest();
                    }
                    else
                    {
                        supplementaryQuest.SetActive(false);
                    }
                }
            }
            else
            {
                supplementaryQuest.SetActive(false);
            }


            DisableTouch(false);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// The badge counts completed quests in the list that GetFinalQuesList rebuilds. A null list,
    /// which is what that method returns on an exception, hides the badge.
    /// </summary>
    public void RefreshSuplementaryQuest()
    {
        try
        {
            List<DailyQuestActivity> questList = GetFinalQuesList();
            if (questList != null)
            {
                int count = questList.FindAll(a => a.isCompleted == true).Count;
                if (count > 0)
                {
                    sQuestCountCircle.SetActive(true);
                    sQuestCountCircle.transform.Find("Text").GetComponent<Text>().text = string.Empty + count.ToString();
                }
                else
                {
                    sQuestCountCircle.SetActive(false);
                }
            }
            else
            {
                sQuestCountCircle.SetActive(false);
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Keeps positionX current for EndDrag and moves the locked-arena overlay with the panel at a
    /// fixed 3505 offset. With the panel resting on page 2 (-4720), the overlay sits at x = -1215.
    /// </summary>
    void Update()
    {
        positionX = panel.GetComponent<RectTransform>().anchoredPosition.x;

        arenaLocked.anchoredPosition = new Vector2(positionX + 3505.0f, -64.0f);
    }

    /// <summary>
    /// Passes null back to the three singletons that Start registered this panel with.
    /// </summary>
    void Destroy()
    {
        RewardsSession.Instance.SetMainPanel(null);
        tutorialController.SetMainPanel(null);
        UnseenRewardSession.Instance.SetMainPanel(null);
    }

    /// <summary>
    /// Removes the activity subscription made in Start. It is skipped when the session or the
    /// delegate is null.
    /// </summary>
    void OnDestroy()
    {
        if (SessionDb.DB != null && SessionDb.DB.updateActivities != null)
        {
            SessionDb.DB.updateActivities -= RefreshSuplementaryQuest;
        }
    }

    /// <summary>
    /// Eases the panel toward -currentPage * pageDistance, moving a Time.deltaTime * speed fraction
    /// of the remaining distance each frame; at 60 fps and speed 15 that is 0.25 per frame.
    /// Mathf.Lerp clamps its fraction to 1, so a long frame lands on the target in one step. The
    /// parallax layer eases toward currentPage * 22 at the unscaled deltaTime rate and is not
    /// snapped, so it can stop short when the loop ends.
    /// </summary>
    IEnumerator LerpWithSpeed(float speed)
    {
        int destination = (-1) * currentPage * pageDistance;
        int parallax = currentPage * parallaxDistance;
        while (panel.anchoredPosition.x != destination)
        {
            float value = Mathf.Lerp(panel.anchoredPosition.x, destination, Time.deltaTime * speed);
            Vector2 vec = new Vector2(value, panel.anchoredPosition.y);
            panel.anchoredPosition = vec;

            float paraValue = Mathf.Lerp(parallaxTrans.anchoredPosition.x, parallax, Time.deltaTime);
            Vector2 paraVec = new Vector2(paraValue, parallaxTrans.anchoredPosition.y);
            parallaxTrans.anchoredPosition = paraVec;

            yield return null;
        }

        // After the loop exits, the x value is set exactly to the destination.
        panel.anchoredPosition = new Vector2(destination, panel.anchoredPosition.y);
    }

    /// <summary>
    /// Drags are ignored until the tutorial is completed or has reached group 6. Stopping all
    /// coroutines halts any running snap, so the finger alone moves the panel.
    /// </summary>
    public void StartDrag()
    {
        if (!tutorialController.sessionInfo.IsTutorialCompleted && tutorialController.GetTutorialCurrentGroup() < 6)
        {
            return;
        }

        dragging = true;
        StopAllCoroutines();
    }

    /// <summary>
    /// Uses the same tutorial gate as StartDrag. The panel moves at most one page per drag. For
    /// example, on page 2 (rest at -4720) with changeValue 200, a release below -4920 goes to page
    /// 3 and one above -4520 goes to page 1. The result is clamped to 0–4. The snap coroutine
    /// always restarts, so a short drag springs back to the same page.
    /// </summary>
    public void EndDrag()
    {
        if (!tutorialController.sessionInfo.IsTutorialCompleted && tutorialController.GetTutorialCurrentGroup() < 6)
        {
            return;
        }

        ATSoundManager.Instance.Stop(audioSource);
        dragging = false;

        int initPage = currentPage;

        if (positionX < (-1) * pageDistance * currentPage - changeValue)
        {
            currentPage++;
        }
        else if (positionX > (-1) * pageDistance * currentPage + changeValue)
        {
            currentPage--;
        }

        if (currentPage < 0)
        {
            currentPage = 0;
        }

        if (currentPage >= count)
        {
            currentPage = count - 1;
        }

        int val = Mathf.Abs(initPage - currentPage);

        if (val > 0)
        {
            bottomHUD.Animate(currentPage);

            // Page 0 is the store, 1 rewards, 2 story and arena, 3 heroes, and 4 inventory. This
            // mapping matches OnPageSelect and the bottom HUD index.
            switch (currentPage)
            {
                case 0:
                    storeAnimator.SetTrigger("Store_intro");
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Store, false);
                    break;
                case 1:
                    rewardAnimator.SetTrigger("RewardStart");
                    _mainPanelRewards.CheckRewardStatus();
                    break;
                case 2:
                    if (UILocalStatus.GetStoryArenaStatus() == true)
                    {
                        storyAnimator.SetTrigger("storyintro");
                        arenaAnimator.SetTrigger("arenaloop");
                        ATSoundManager.Instance.PlaySound(audioSource, ac_Story, false);
                    }
                    else
                    {
                        storyAnimator.SetTrigger("storyloop");
                        arenaAnimator.SetTrigger("arenareanimatedslowdownv3");
                    }

                    int characterLevel = Utility.GetCharacterLevel("o615", true);

                    // Reaching page 2 once the main tutorial is done, the PvP tutorial is not, and
                    // the PvP unlock level is reached locks scrolling, hides live events and the
                    // right-hand panel, and starts the PvP tutorial.
                    if (tutorialController.sessionInfo.IsTutorialCompleted && tutorialController.sessionInfo.isPvpTutorialCompleted == false && characterLevel >= GameDb.DB.masterValues.pvpUnlockLevel)
                    {
                        GetComponent<ScrollRect>().horizontal = false;
                        Array.ForEach(liveEventObjects, obj => obj.SetActive(false));

                        rightHandPanel.SetActive(false);

                        ShowPvpTutorial();
                    }
                    break;
                case 3:
                    heroesAnimator.SetTrigger("characters_intro");
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Heroes, false);
                    break;
                case 4:
                    inventoryAnimator.SetTrigger("InventoryStart");
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Inventory, false);
                    break;
            }
        }

        StartCoroutine(LerpWithSpeed(15.0f));
    }

    /// <summary>
    /// The bounce plays at once, loading begins at 0.7 seconds, and the gallery opens at 2 seconds.
    /// Touch is blocked in the meantime. The CharacterUpgrade tutorial's hand and dialogue are
    /// removed here, because the tap completes that prompt.
    /// </summary>
    public void OnClickCharacters()
    {
        if (dragging == true)
            return;
        DisableTouch(true);
        heroesBounceAnimator.SetTrigger("Bounce");

        bgPopUpAnimator.SetTrigger("PopUp");
        Invoke("CharactersTap", 2.0f);
        Invoke("LoadingStart", 0.7f);

        if (TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName.Equals("CharacterUpgrade"))
        {
            TutorialController.Instance.RemoveUIHand();
            Utility.RemoveTutorialDialogue();
        }
    }

    private void CharactersTap()
    {
        UIManager.Instance.CreateScreen("CharacterGallery/CharacterGalleryNewPanel", true);
        if (mainMenu != null) mainMenu.SetActive(false);
        // Records "Heroes" as the reason the character info screens were opened.
        UIManager.Instance.NavigationControllerInstance.CharacterInfoDrivenType = "Heroes";
    }

    /// <summary>
    /// Does nothing until the main tutorial is completed, while any dynamic tutorial other than PVP
    /// is running, or while dragging. Below the PvP unlock level it shows a locked-item alert with
    /// the required level. Otherwise it toggles the saved story/arena status and opens the matching
    /// screen.
    /// </summary>
    public void OnClickArena()
    {
        if (SessionDb.DB.GetTutorialSession().IsTutorialCompleted == false)
        {
            return;
        }

        if (tutorialController.IsDynamicTutorialRunning && tutorialController.DynamicTutorialName != "PVP")
        {
            return;
        }

        if (dragging)
        {
            return;
        }

        int characterLevel = Utility.GetCharacterLevel("o615", true);
        if (characterLevel < GameDb.DB.masterValues.pvpUnlockLevel)
        {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
            GameObject lockedItem = Instantiate(Resources.Load("Prefabs/UI/Alerts/LockedItem")) as GameObject;
            lockedItem.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            lockedItem.transform.GetComponent<LockedItemUI>().description.text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + GameDb.DB.masterValues.pvpUnlockLevel.ToString();
            lockedItem.transform.GetComponent<LockedItemUI>().title.text = LocalizationManager.Instance.GetText("mainArena");
            lockedItem.transform.GetComponent<LockedItemUI>().Icon.sprite = Utility.GetIconsImage("Locked/arena_locked");
            lockedItem.transform.GetComponent<LockedItemUI>().Icon.SetNativeSize();
            lockedItem.transform.SetAsLastSibling();
        }
        else
        {
            // When the PVP dynamic tutorial is running, this tap completes its step, removes the
            // hand, and logs the tap.
            if (tutorialController.IsDynamicTutorialRunning)
            {
                tutorialController.SetTutorialStepCompleted(null);
                tutorialController.RemoveUIHand();

                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

                AnalyticsManager.FireAnalyticsEvent("Tutorial_Step_PVPTap", properties);
            }

            // When the saved status is false, this branch sets it true and opens the story screen.
            // A flip animation and the longer 4-second delay are used only when the story view is
            // not already in front.
            if (UILocalStatus.GetStoryArenaStatus() == false)
            {
                UILocalStatus.SetStoryArenaStatus(true);
                if (!isStoryFront)
                {
                    flipAnimator.SetTrigger("StoryFlip");
                    if (UIManager.Instance.HudControllerInstance != null)
                    {
                        UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
                    }

                    ATSoundManager.Instance.PlaySound(audioSource, ac_Teleport, false);
                    Invoke("StoryTap", 4f);
                    Invoke("LoadingStart", 3f);
                }
                else
                {
                    Invoke("StoryTap", 2f);
                    Invoke("LoadingStart", 0.7f);
                }

                bgPopUpAnimator.SetTrigger("PopUp");
                storyBounceAnimator.SetTrigger("Bounce");
                DisableTouch(true);

                // The story sprites move to "Default" so they draw in front. isStoryFront is set
                // inside the loop, so it stays unchanged if the view has no sprite renderers.
                SpriteRenderer[] _spriteRenderer = _StoryView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer _renderer in _spriteRenderer)
                {
                    isStoryFront = true;
                    _renderer.sortingLayerName = "Default";
                }
            }
            else
            {
                // When the saved status is true, this branch sets it false and opens the arena,
                // which needs a connection.
                UILocalStatus.SetStoryArenaStatus(false);
                if (!isArenaFront)
                {
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Teleport, false);

                    if (Utility.IsInternetAvailable())
                    {
                        flipAnimator.SetTrigger("ArenaFlip");
                        if (UIManager.Instance.HudControllerInstance != null)
                        {
                            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
                        }
                        Invoke("ArenaTap", 4f);
                        Invoke("LoadingStart", 3f);
                    }
                    else
                    {
                        // With no connection, the status is set back to true, an alert and a
                        // "PvP_No_Internet" event are sent, and the method returns before the
                        // bounce and the touch block. "MainMenu" stands in for an empty arena
                        // code.
                        GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
                        UILocalStatus.SetStoryArenaStatus(true);
                        Dictionary<string, object> properties = new Dictionary<string, object>();

                        string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
                        if (!string.IsNullOrEmpty(episodeCode))
                        {
                            properties.Add("episodeCode", episodeCode);
                        }

                        properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

                        string arenaCode = UILocalStatus.GetCurrentArenaCode();
                        if (string.IsNullOrEmpty(arenaCode))
                        {
                            arenaCode = "MainMenu";
                        }

                        properties.Add("pvpID", arenaCode);

                        if (SessionDb.DB != null)
                        {
                            properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                            properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                        }

                        AnalyticsManager.FireAnalyticsEvent("PvP_No_Internet", properties);
                        return;
                    }
                }
                else
                {
                    // The arena is already in front, so there is no flip and the shorter 2-second
                    // delay is used. Without a connection the status stays false here, unlike the
                    // flip branch above.
                    if (Utility.IsInternetAvailable())
                    {
                        Invoke("ArenaTap", 2f);
                        Invoke("LoadingStart", 0.7f);
                    }
                    else
                    {
                        GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
                        Dictionary<string, object> properties = new Dictionary<string, object>();

                        string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
                        if (!string.IsNullOrEmpty(episodeCode))
                        {
                            properties.Add("episodeCode", episodeCode);
                        }

                        properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

                        string arenaCode = UILocalStatus.GetCurrentArenaCode();
                        if (string.IsNullOrEmpty(arenaCode))
                        {
                            arenaCode = "MainMenu";
                        }

                        properties.Add("pvpID", arenaCode);

                        if (SessionDb.DB != null)
                        {
                            properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                            properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                        }

                        AnalyticsManager.FireAnalyticsEvent("PvP_No_Internet", properties);
                        return;
                    }
                }

                bgPopUpAnimator.SetTrigger("PopUp");
                arenaBounceAnimator.SetTrigger("Bounce");
                DisableTouch(true);

                SpriteRenderer[] _spriteRenderer = _ArenaView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
                foreach (SpriteRenderer _renderer in _spriteRenderer)
                {
                    isArenaFront = true;
                    _renderer.sortingLayerName = "Default";
                }
            }
        }
    }

    /// <summary>
    /// Ignored during the DiceReward, PVP, CharacterUpgrade and CharacterRankUp dynamic tutorials
    /// and while dragging. The saved status decides the path: false opens the arena with the same
    /// connection checks as OnClickArena, and true opens the story screen and removes any tutorial
    /// dialogue.
    /// </summary>
    public void OnClickStory()
    {
        if (tutorialController.DynamicTutorialName == "DiceReward" ||
            tutorialController.DynamicTutorialName == "PVP" ||
            tutorialController.DynamicTutorialName == "CharacterUpgrade" ||
            tutorialController.DynamicTutorialName == "CharacterRankUp")
        {
            return;
        }

        if (dragging == true)
            return;

        if (UILocalStatus.GetStoryArenaStatus() == false)
        {
            UILocalStatus.SetStoryArenaStatus(false);
            if (!isArenaFront)
            {
                ATSoundManager.Instance.PlaySound(audioSource, ac_Teleport, false);

                if (Utility.IsInternetAvailable())
                {
                    flipAnimator.SetTrigger("ArenaFlip");
                    if (UIManager.Instance.HudControllerInstance != null)
                    {
                        UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
                    }
                    Invoke("ArenaTap", 4f);
                    Invoke("LoadingStart", 3f);
                }
                else
                {
                    GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
                    UILocalStatus.SetStoryArenaStatus(true);
                    Dictionary<string, object> properties = new Dictionary<string, object>();

                    string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
                    if (!string.IsNullOrEmpty(episodeCode))
                    {
                        properties.Add("episodeCode", episodeCode);
                    }

                    properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

                    string arenaCode = UILocalStatus.GetCurrentArenaCode();
                    if (string.IsNullOrEmpty(arenaCode))
                    {
                        arenaCode = "MainMenu";
                    }

                    properties.Add("pvpID", arenaCode);

                    if (SessionDb.DB != null)
                    {
                        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                    }

                    AnalyticsManager.FireAnalyticsEvent("PvP_No_Internet", properties);
                    return;
                }
            }
            else
            {
                if (Utility.IsInternetAvailable())
                {
                    Invoke("ArenaTap", 2f);
                    Invoke("LoadingStart", 0.7f);
                }
                else
                {
                    GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
                    Dictionary<string, object> properties = new Dictionary<string, object>();

                    string episodeCode = UILocalStatus.GetCurrentEpisodeCode();
                    if (!string.IsNullOrEmpty(episodeCode))
                    {
                        properties.Add("episodeCode", episodeCode);
                    }

                    properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

                    string arenaCode = UILocalStatus.GetCurrentArenaCode();
                    if (string.IsNullOrEmpty(arenaCode))
                    {
                        arenaCode = "MainMenu";
                    }

                    properties.Add("pvpID", arenaCode);

                    if (SessionDb.DB != null)
                    {
                        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                    }

                    AnalyticsManager.FireAnalyticsEvent("PvP_No_Internet", properties);
                    return;
                }
            }

            bgPopUpAnimator.SetTrigger("PopUp");
            arenaBounceAnimator.SetTrigger("Bounce");
            DisableTouch(true);

            SpriteRenderer[] _spriteRenderer = _ArenaView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer _renderer in _spriteRenderer)
            {
                isArenaFront = true;
                _renderer.sortingLayerName = "Default";
            }
        }
        else
        {
            UILocalStatus.SetStoryArenaStatus(true);
            if (!isStoryFront)
            {
                flipAnimator.SetTrigger("StoryFlip");
                if (UIManager.Instance.HudControllerInstance != null)
                {
                    UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
                }
                ATSoundManager.Instance.PlaySound(audioSource, ac_Teleport, false);
                Invoke("StoryTap", 4f);
                Invoke("LoadingStart", 3f);
            }
            else
            {
                Invoke("StoryTap", 2f);
                Invoke("LoadingStart", 0.7f);
            }

            Utility.RemoveTutorialDialogue();

            bgPopUpAnimator.SetTrigger("PopUp");
            storyBounceAnimator.SetTrigger("Bounce");
            DisableTouch(true);

            SpriteRenderer[] _spriteRenderer = _StoryView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
            foreach (SpriteRenderer _renderer in _spriteRenderer)
            {
                isStoryFront = true;
                _renderer.sortingLayerName = "Default";
            }

        }
    }

    /// <summary>
    /// Runs through Invoke after the story tap delay. It logs the tap, pushes the arena sprites
    /// behind, and clears isArenaFront. It completes the pending tutorial step for main tutorial
    /// groups 3 to 5 or the SecondBattle dynamic tutorial, then opens the episode panel in normal
    /// combat mode and hides the main menu.
    /// </summary>
    private void StoryTap()
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
        properties.Add("episodeCode", RewardsHandler.Instance.episodeCode);

        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

        AnalyticsManager.FireAnalyticsEvent("Tap_Story", properties);

        SpriteRenderer[] _spriteRenderer = _ArenaView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer _renderer in _spriteRenderer)
        {
            isArenaFront = false;
            _renderer.sortingLayerName = "Background";
        }

        int tutorialCurrentGroup = tutorialController.GetTutorialCurrentGroup();
        if (!tutorialController.sessionInfo.IsTutorialCompleted)
        {
            if (tutorialCurrentGroup == 3 || tutorialCurrentGroup == 4 || tutorialCurrentGroup == 5)
            {
                tutorialController.SetTutorialStepCompleted(null);
                tutorialController.RemoveUIHand();
                Utility.RemoveTutorialDialogue();
            }
        }

        if (tutorialController.DynamicTutorialName == "SecondBattle")
        {
            tutorialController.RemoveUIHand();
            tutorialController.SetTutorialStepCompleted(null);
        }

        if (UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
        }

        GameManager.Instance.CombatType = CombatGamePlayType.NormalCombat;

        UIManager.Instance.CreateScreen("StoryModes/EpisodePanel", true);
        if (mainMenu != null) mainMenu.SetActive(false);

    }

    /// <summary>
    /// Runs through Invoke after the arena tap delay. If the player's PvP name has not been shown
    /// yet, an alert appears and its dismissal opens the player info panel. The story sprites are
    /// pushed behind, and the live events panel is loaded from resources through the navigation
    /// controller.
    /// </summary>
    private void ArenaTap()
    {
        Dictionary<string, object> properties = new Dictionary<string, object>();

        properties.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

        AnalyticsManager.FireAnalyticsEvent("Tap_Arena", properties);

        if (!SessionDb.DB.isPvPNameShow)
        {
            GameManager.Instance.alertController.ShowCommonAlert(string.Empty, LocalizationManager.Instance.GetText("profileNameDescription"), AlertType.NormalOkAlert);
            AlertView alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
            alertView.AlertDismissAction += ShowPvPName;
        }
        SpriteRenderer[] _spriteRenderer = _StoryView.transform.GetChild(0).transform.GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer _renderer in _spriteRenderer)
        {
            isStoryFront = false;
            _renderer.sortingLayerName = "Background";
        }

        ScreenTraceClass screenTrace = new ScreenTraceClass();
        screenTrace.Path = "LiveEvents/LiveEventsPanel";
        screenTrace.IsLoadFromResources = true;
        UIManager.Instance.NavigationControllerInstance.LoadScreen(screenTrace, true);
    }

    /// <summary>
    /// Places the player info panel under the HUD's parent, not under the HUD itself.
    /// </summary>
    private void ShowPvPName(bool isShown)
    {
        GameObject playerInfovar = Instantiate(Resources.Load("Prefabs/UI/Statisctics/PlayerInfoNew")) as GameObject;
        playerInfovar.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
    }

    /// <summary>
    /// Logs the tap first, with bucket data only when a session exists. The level is sent as a
    /// string here, while other events send it as an int. The inventory screen opens 2 seconds
    /// later.
    /// </summary>
    public void OnClickInventory()
    {
        if (dragging == true)
            return;
        if (SessionDb.DB != null)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

            properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true).ToString());
            AnalyticsManager.FireAnalyticsEvent("Tap_Inventory", properties);
        }
        else
        {
            AnalyticsManager.FireAnalyticsEvent("Tap_Inventory", new Dictionary<string, object> { { "currentPlayerLevel", Utility.GetCharacterLevel("o615", true).ToString() } });
        }

        bgPopUpAnimator.SetTrigger("PopUp");
        inventoryBounceAnimator.SetTrigger("Bounce");
        Invoke("InventoryTap", 2f);
        Invoke("LoadingStart", 0.7f);
        DisableTouch(true);
    }

    private void InventoryTap()
    {
        // Clears the session's selected inventory name when the screen opens.
        UIManager.Instance.CreateScreen("Inventory/InventoryNew", false);
        SessionDb.DB.sInventoryName = string.Empty;

        if (mainMenu != null) mainMenu.SetActive(false);
    }

    public void OnClickStore()
    {
        if (dragging == true)
            return;
        bgPopUpAnimator.SetTrigger("PopUp");
        storeBounceAnimator.SetTrigger("Bounce");
        Invoke("StoreTap", 2f);
        Invoke("LoadingStart", 0.7f);
        DisableTouch(true);
    }

    /// <summary>
    /// _drivenType is null until OnPageSelect sets it to "Bottom_Hud". Because OnPageSelect sets it
    /// right after OnClickStore schedules this method, the 2-second delay lets this call see the
    /// new value. The value then stays for later direct store taps.
    /// </summary>
    private void StoreTap()
    {
        StoreScreen storeObj = UIManager.Instance.CreateScreen("Store/StoreScreen", false).GetComponent<StoreScreen>();
        if (mainMenu != null) mainMenu.SetActive(false);

        storeObj.HudButtonClick("Offers", _drivenType);
    }

    /// <summary>
    /// Opens immediately, with no bounce, loading delay or touch block.
    /// </summary>
    public void OnClickLiveEvent()
    {
        if (dragging == true)
            return;
        UIManager.Instance.CreateScreen("LiveEvents/LiveEventsPanel", true);
        if (mainMenu != null) mainMenu.SetActive(false);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
    }

    /// <summary>
    /// Called with a bottom-HUD index. Selecting the page already shown only stops the current
    /// sound. Pages 0, 3 and 4 both scroll and call their tap handlers, so those screens open.
    /// Those handlers return early while dragging, but the scroll still happens. Pages 1 and 2 only
    /// scroll and animate.
    /// </summary>
    public void OnPageSelect(int index)
    {
        int val = Mathf.Abs(index - currentPage);
        ATSoundManager.Instance.Stop(audioSource);
        if (val > 0)
        {
            currentPage = index;

            switch (currentPage)
            {
                case 0:
                    storeAnimator.SetTrigger("Store_intro");
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Store, false);
                    OnClickStore();
                    _drivenType = "Bottom_Hud";
                    break;
                case 1:
                    rewardAnimator.SetTrigger("RewardStart");
                    _mainPanelRewards.CheckRewardStatus();
                    break;
                case 2:
                    if (UILocalStatus.GetStoryArenaStatus() == true)
                    {
                        storyAnimator.SetTrigger("storyintro");
                        arenaAnimator.SetTrigger("arenaloop");
                        ATSoundManager.Instance.PlaySound(audioSource, ac_Story, false);
                    }
                    else
                    {
                        storyAnimator.SetTrigger("storyloop");
                        arenaAnimator.SetTrigger("arenareanimatedslowdownv3");
                    }

                    int characterLevel = Utility.GetCharacterLevel("o615", true);
                    if (tutorialController.sessionInfo.IsTutorialCompleted && tutorialController.sessionInfo.isPvpTutorialCompleted == false && characterLevel >= GameDb.DB.masterValues.pvpUnlockLevel)
                    {
                        GetComponent<ScrollRect>().horizontal = false;
                        Array.ForEach(liveEventObjects, obj => obj.SetActive(false));

                        rightHandPanel.SetActive(false);
                        ShowPvpTutorial();
                    }
                    break;
                case 3:
                    heroesAnimator.SetTrigger("characters_intro");
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Heroes, false);
                    OnClickCharacters();

                    // During the CharacterUpgrade tutorial, the saved hand is re-anchored to the
                    // screen centre at (125, -100), and the heroes tap is logged.
                    if (TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName.Equals("CharacterUpgrade"))
                    {
                        RectTransform currentHandRect = handRectTransform;

                        if (currentHandRect != null)
                        {
                            currentHandRect.anchorMin = currentHandRect.anchorMax = new Vector2(0.5f, 0.5f);
                            currentHandRect.anchoredPosition = new Vector2(125, -100);
                        }
                        Dictionary<string, object> properties = new Dictionary<string, object>();

                        // Episode and battle are logged as episode 1 and the finished level count
                        // of the first episode + 1.
                        int currentEpisode = 1;

                        properties.Add("Battle_Code", (!string.IsNullOrEmpty(RewardsHandler.Instance.episodeCode)) ? RewardsHandler.Instance.episodeCode : string.Empty);   //S001B001N
                        properties.Add("Current_Episode", currentEpisode);
                        properties.Add("Current_Battle", SessionDb.DB.GetFinishedLevelsInEpisode(0) + 1);
                        properties.Add("Current_Coins", SessionDb.DB.currency.Get(CurrencyType.Coins));
                        properties.Add("Panel_Name", "MainScreen");

                        AnalyticsManager.FireAnalyticsEvent("Tap_On_Heroes", properties);
                    }
                    break;
                case 4:
                    inventoryAnimator.SetTrigger("InventoryStart");
                    OnClickInventory();
                    ATSoundManager.Instance.PlaySound(audioSource, ac_Inventory, false);
                    break;
            }

            StopAllCoroutines();
            StartCoroutine(LerpWithSpeed(15.0f));
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        }
    }

    /// <summary>
    /// Target of the delayed Invoke in DisableTouch.
    /// </summary>
    void EnableTouch()
    {
        DisableTouch(false);
    }

    /// <summary>
    /// TouchImage blocks input while it is active. Each block plays the tap sound and schedules the
    /// blocker to lift 4 seconds later, so touch returns even if the next screen never opens. Each
    /// call schedules its own Invoke.
    /// </summary>
    void DisableTouch(bool disable)
    {
        TouchImage.SetActive(disable);
        if (disable)
        {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
            Invoke("EnableTouch", 4f);
        }
    }

    /// <summary>
    /// Called 0.7 seconds, or 3 seconds after a flip, into a tap sequence. It hides the HUD blocker
    /// raised by the flip and turns on the scene loading indicator before the screen is created.
    /// </summary>
    void LoadingStart()
    {
        if (UIManager.Instance.HudControllerInstance != null)
        {
            UIManager.Instance.HudControllerInstance._hudBloker.SetActive(false);
        }
        UIManager.Instance.SceneLoading(true);
    }

    public GameObject tutorialBackLayer;

    public GameObject socialObject;

    /// <summary>
    /// Picks at most one startup flow, in priority order: the early main tutorial (groups 3 and 4),
    /// the character level-up popup, the PvP tutorial, and the character gallery tutorial. If none
    /// applies, scrolling is unlocked and any saved screen path is reopened after 1 second. In
    /// group 4, while dice tutorial work remains, it returns without doing anything.
    /// </summary>
    private void InitTutorial()
    {
        TutorialSession tutorialSession = tutorialController.sessionInfo;

        int characterLevel = Utility.GetCharacterLevel("o615", true);
        int tutorialCurrentGroup = tutorialController.GetTutorialCurrentGroup();
        int finishedLevelsInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(0);

        bool isTutorialGroupAllowedForBattle = (tutorialCurrentGroup == 3 || tutorialCurrentGroup == 4);

        if (tutorialSession.IsTutorialCompleted == false && isTutorialGroupAllowedForBattle)
        {
            if (tutorialCurrentGroup == 4)
            {
                if (!CheckIsDiceTutorialOver())
                {
                    return;
                }
            }

            // When dice are ready and no screen is pending, the challenge tutorial runs. A pending
            // screen path unlocks scrolling and reopens that screen after half a second instead.
            // With nothing pending and no dice, the challenge tutorial also runs.
            if (IsDiceReadyToClaim() && UILocalStatus.GetScreenPath() == string.Empty)
            {
                CheckChallengesTutorial();
            }
            else if (UILocalStatus.GetScreenPath() != string.Empty)
            {
                GetComponent<ScrollRect>().horizontal = true;
                rightHandPanel.SetActive(true);
                GameManager.Instance.GetDelayed(0.5f, () =>
                {
                    ShowScreen();
                });
            }
            else
            {
                CheckChallengesTutorial();
            }

        }
        else if (SessionDb.DB.isCCleveledUp)
        {
            // The level-up popup is parented to the HUD's parent.
            GameObject CCLevelUp = Resources.Load("Prefabs/UI/StoryModes/CCLevelUp") as GameObject;

            CCLevelUp = Instantiate(CCLevelUp);
            CCLevelUp.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
        }
        else if (tutorialSession.IsTutorialCompleted && tutorialSession.isPvpTutorialCompleted == false && characterLevel >= GameDb.DB.masterValues.pvpUnlockLevel)
        {
            UILocalStatus.SetScreenPath(string.Empty);

            GetComponent<ScrollRect>().horizontal = false;
            Array.ForEach(liveEventObjects, obj => obj.SetActive(false));

            rightHandPanel.SetActive(false);

            ShowPvpTutorial();
        }
        else if (CanShowCharacterGalleryTutorial())
        {
            ShowCharacterGalleryTutorial();
        }
        else
        {
            GetComponent<ScrollRect>().horizontal = true;
            rightHandPanel.SetActive(true);

            Invoke("ShowScreen", 1f);
        }
    }

    /// <summary>
    /// All four conditions must hold: the main tutorial is done, at least 3 levels of the first
    /// episode are finished, the gallery tutorial is not yet done, and some character can be
    /// upgraded.
    /// </summary>
    public bool CanShowCharacterGalleryTutorial()
    {
        int finishedLevelsInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(0);

        bool isTutorialCompleted = tutorialController.sessionInfo.IsTutorialCompleted;
        bool areBattlesCompleted = finishedLevelsInEpisode >= 3;
        bool isCharacterGalleryTutorialNotCompleted = tutorialController.sessionInfo.isCharacterGalleryTutorialCompleted == false;

        // Checking if a character is available to upgrade
        bool isAnyCharacterAvailableToUpgrade = IsAnyCharacterAvailableToUpgrade();

        return isTutorialCompleted && areBattlesCompleted && isCharacterGalleryTutorialNotCompleted && isAnyCharacterAvailableToUpgrade;
    }

    /// <summary>
    /// True on the first non-custom character whose token count has reached a positive maximum
    /// while its level is below the story level. For example, maximum 20, 25 tokens, level 4 and
    /// story level 6 gives true. Characters that cannot be found by id are skipped.
    /// </summary>
    private bool IsAnyCharacterAvailableToUpgrade()
    {
        List<CharacterInfo> characters = SessionDb.DB.GetAllCharacters().ToList();
        int storyLeveL = Utility.GetCharacterLevel("o615", true);

        for (int i = 0; i < characters.Count; i++)
        {
            // Setting a new character because the character from above loop is serialized character and the ranks value are incorrect
            CharacterInfo character = SessionDb.DB.GetCharacterById(characters[i].id);
            if (character == null)
            {
                continue;
            }

            if (character.IsCustomCharacter)
            {
                continue;
            }

            int tokenCount = SessionDb.DB.GetTokenCount(character.GetTokenID());

            if (character.LevelTokenMaxCount > 0 && tokenCount >= character.LevelTokenMaxCount && character.Level < storyLeveL)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes a leftover dice rewards panel, clears any pending screen path, locks scrolling, and
    /// marks the CharacterUpgrade dynamic tutorial as running. The hand is anchored bottom-centre
    /// at (425, 90) and saved in handRectTransform, so OnPageSelect can move it later.
    /// </summary>
    public void ShowCharacterGalleryTutorial()
    {
        if (GameObject.Find("DiceRewardsPanel(Clone)") != null)
            Destroy(GameObject.Find("DiceRewardsPanel(Clone)").gameObject);
        UILocalStatus.SetScreenPath(string.Empty);

        GetComponent<ScrollRect>().horizontal = false;
        Array.ForEach(liveEventObjects, obj => obj.SetActive(false));

        rightHandPanel.SetActive(false);

        TutorialController.Instance.sessionInfo.isCharacterUpgradeTutorialCompleted = false;
        TutorialController.Instance.IsDynamicTutorialRunning = true;
        TutorialController.Instance.DynamicTutorialName = "CharacterUpgrade";
        TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("heroTrainReady"), false, false, true);

        GameObject uiHand = TutorialController.Instance.ShowUIHand(Vector2.zero, HandAnimatorTrigger.Tap);
        handRectTransform = uiHand.GetComponent<RectTransform>();
        handRectTransform.anchorMin = handRectTransform.anchorMax = new Vector2(0.5f, 0f);
        handRectTransform.anchoredPosition = new Vector2(425, 90);
    }

    /// <summary>
    /// Reuses the global dice panel when one exists and otherwise creates it from resources, then
    /// parents it to the object named "Canvas". Setting the flag after subscribing lets the dismiss
    /// handler continue the startup tutorial flow once.
    /// </summary>
    public void ShowDiceDynamicTutorial()
    {
        tutorialController.IsDynamicTutorialRunning = true;
        tutorialController.DynamicTutorialName = "DiceReward";

        GameObject dicePanel = Globals.Instance.dicePanelObject;
        if (dicePanel == null)
        {
            dicePanel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
        }

        dicePanel.SetActive(true);
        dicePanel.transform.SetParent(GameObject.Find("Canvas").transform, false);
        dicePanel.GetComponent<DicePanel>().SetData("Select_Squad");

        dicePanel.GetComponent<DicePanel>().CloseButtonActionEvent += OnDicePanelDismiss;
        canInitializeTutorialOnDicePanelDismiss = true;
    }

    bool canInitializeTutorialOnDicePanelDismiss = false;
    /// <summary>
    /// The flag limits this handler to one InitTutorial per ShowDiceDynamicTutorial call, even if
    /// the reused panel raises the event again.
    /// </summary>
    public void OnDicePanelDismiss()
    {
        if (canInitializeTutorialOnDicePanelDismiss)
        {
            canInitializeTutorialOnDicePanelDismiss = false;
            UILocalStatus.SetScreenPath(string.Empty);
            InitTutorial();
        }
    }

    /// <summary>
    /// Runs only for main tutorial group 3, or group 4 while the main tutorial is incomplete. It
    /// locks scrolling, hides live events and the right-hand panel, and puts the hand at the step's
    /// position as the first sibling. The hint popup appears only in group 3. Returns whether the
    /// tutorial was shown.
    /// </summary>
    public bool CheckChallengesTutorial()
    {
        int tutorialCurrentGroup = tutorialController.GetTutorialCurrentGroup();
        if ((tutorialCurrentGroup == 3 || (tutorialCurrentGroup == 4 && !TutorialController.Instance.sessionInfo.IsTutorialCompleted)))
        {
            GetComponent<ScrollRect>().horizontal = false;
            Array.ForEach(liveEventObjects, obj => obj.SetActive(false));
            rightHandPanel.SetActive(false);

            TutorialStep step = tutorialController.GetStep();
            GameObject UIHand = tutorialController.ShowUIHand(step.Position, HandAnimatorTrigger.Tap, false, true);
            UIHand.transform.SetAsFirstSibling();

            if (tutorialCurrentGroup == 3)
            {
                TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("firstChallenge"), false, false, true, false, false, 0f, 0.5f);
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Two ways to return true, each requiring the dice tutorial flag to be unset. The first:
    /// episode 1 with exactly 3 on the finished + 1 count (2 levels finished) and dice ready to
    /// claim. The second: main tutorial group 4 with dice tutorial work remaining.
    /// </summary>
    private bool CanShowDiceDynamicTutorial()
    {
        SessionDb sessionDB = SessionDb.DB;
        int currentEpisodeIndex = sessionDB.GetCurrentEpisodeIndex();
        int finishedLevelsInEpisode = sessionDB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
        int tutorialCurrentGroup = tutorialController.GetTutorialCurrentGroup();
        bool isDiceTutorialNotOver = !CheckIsDiceTutorialOver();
        bool isDiceReadyToClaim = IsDiceReadyToClaim();
        bool isDiceTutorialNotCompleted = !(TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted);

        if (currentEpisodeIndex == 1 && finishedLevelsInEpisode == 3 && isDiceReadyToClaim)
        {
            if (isDiceTutorialNotCompleted)
            {
                return true;
            }
        }

        if (tutorialCurrentGroup == 4 && isDiceTutorialNotOver)
        {
            if (isDiceTutorialNotCompleted)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Counts as over when the session flag is set. Otherwise it is over only when no character has
    /// a treasure chest entry and no treasure dice exist.
    /// </summary>
    private bool CheckIsDiceTutorialOver()
    {
        bool isDiceTutorialOver = true;

        if (!tutorialController.sessionInfo.isDiceTutorialCompleted)
        {
            CharacterInfo[] charactersWithTreasureChestArray = SessionDb.DB.GetAllCharacters();
            charactersWithTreasureChestArray = Array.FindAll(charactersWithTreasureChestArray, a => a.tresureChest != null && a.tresureChest.Count > 0);
            if (charactersWithTreasureChestArray != null && charactersWithTreasureChestArray.Length > 0)
            {
                isDiceTutorialOver = false;
            }

            List<TreasureDiceInfo> TreasureDicesInfoArray = SessionDb.DB.GetAllTreasureDice();
            if (TreasureDicesInfoArray.Count > 0)
            {
                isDiceTutorialOver = false;
            }
        }

        return isDiceTutorialOver;
    }

    /// <summary>
    /// Turns off scene loading before the dialogue so it is not hidden behind the loading
    /// indicator, then marks the PVP dynamic tutorial as running and logs the popup.
    /// </summary>
    public void ShowPvpTutorial()
    {
        UIManager.Instance.SceneLoading(false);
        tutorialController.DynamicTutorialName = "PVP";
        tutorialController.IsDynamicTutorialRunning = true;
        TutorialStep tutoObject = tutorialController.GetDynamicStepForName("PVP");
        tutorialController.ShowTutorialDialogue(tutoObject);

        Dictionary<string, object> properties = new Dictionary<string, object>();

        properties.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
        properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

        AnalyticsManager.FireAnalyticsEvent("Tutorial_Step_PVPPop", properties);
    }

    /// <summary>
    /// Puts the tap hand at the PVP dynamic step's position.
    /// </summary>
    public void ShowPVPHand()
    {
        TutorialStep step = tutorialController.GetDynamicStepForName("PVP");
        tutorialController.ShowUIHand(step.Position, HandAnimatorTrigger.Tap);
    }

    /// <summary>
    /// True when any treasure dice exist or the claimable dice count is non-zero.
    /// </summary>
    private bool IsDiceReadyToClaim()
    {
        bool isDiceReady = false;
        if (SessionDb.DB.GetAllTreasureDice().Count != 0)
        {
            isDiceReady = true;
        }

        if (!isDiceReady)
        {
            if (SessionDb.DB.GetClaimableDiceCount() != 0)
            {
                isDiceReady = true;
            }
        }
        return isDiceReady;
    }

    /// <summary>
    /// Rebuilds the supplementary quest list and stores it in the session. It starts from server
    /// quests of supplementary type 1 and keeps a full copy in tempList. It removes quests the
    /// session marks as collected, then picks one quest per category. It copies session progress
    /// onto the picked objects and sorts them by progress ratio, highest first. Any exception
    /// returns null.
    /// </summary>
    public List<DailyQuestActivity> GetFinalQuesList()
    {
        try
        {
            List<DailyQuestActivity> serverList = GameDb.DB.GetAllDailyQuestActivities();
            List<DailyQuestActivity> supplementaryQuestList = serverList.FindAll(sq => sq.supplementaryType == 1);

            List<DailyQuestActivity> sessionList = SessionDb.DB.GetAllQuestActivity();
            List<DailyQuestActivity> tempList = new List<DailyQuestActivity>();
            tempList.AddRange(supplementaryQuestList);

            for (int i = 0; i < sessionList.Count; i++)
            {
                DailyQuestActivity info = sessionList[i];
                // Matches only when this session entry has its reward collected, so collected
                // quests drop out of the candidates while the full copy keeps them.
                DailyQuestActivity activity = supplementaryQuestList.Find(obj => obj.id == info.id && info.isRewardCollected == true);
                if (activity != null)
                {
                    supplementaryQuestList.RemoveAll(obj => obj.id == info.id);
                }
            }

            List<DailyQuestActivity> availableList = new List<DailyQuestActivity>();
            availableList = GetAvailableActivityList(supplementaryQuestList, tempList);

            List<DailyQuestActivity> finalAvailableList = new List<DailyQuestActivity>();
            finalAvailableList.AddRange(availableList);

            for (int i = 0; i < sessionList.Count; i++)
            {
                DailyQuestActivity info = sessionList[i];
                DailyQuestActivity activity = finalAvailableList.Find(obj => obj.id == info.id);
                if (activity != null)
                {
                    activity.itemCount = info.itemCount;
                    activity.isCompleted = info.isCompleted;
                    activity.rewards = info.rewards;
                    activity.isRewardCollected = info.isRewardCollected;
                }
            }

            // Descending by itemCount / activityCount: 3/5 = 0.6 sorts before 1/4 = 0.25. The
            // float division turns a zero activityCount into Infinity or NaN rather than throwing.
            finalAvailableList.Sort(delegate (DailyQuestActivity x, DailyQuestActivity y)
            {
                return (((float)y.itemCount / (float)y.activityCount).CompareTo(((float)x.itemCount / (float)x.activityCount)));
            });

            SessionDb.DB.questsActivities = finalAvailableList;
            return SessionDb.DB.questsActivities;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Works through four categories in a fixed order: oc50, oc52, oc43, oc24. Each takes its first
    /// uncollected candidate. If a category has none, the session quest list for that category is
    /// refreshed and the first entry of the full list is used instead. The result holds at most
    /// four quests, one per category, in that order.
    /// </summary>
    private List<DailyQuestActivity> GetAvailableActivityList(List<DailyQuestActivity> supplementaryQuestList, List<DailyQuestActivity> tempList)
    {
        List<DailyQuestActivity> dataList = new List<DailyQuestActivity>();
        List<DailyQuestActivity> ct = tempList;
        List<DailyQuestActivity> socClass = supplementaryQuestList.FindAll(tl => tl.questObjectCategory == "oc50" && tl.isRewardCollected == false);
        if (socClass.Count == 0)
        {
            SessionDb.DB.RefershQuestList("oc50");
            socClass = ct.FindAll(tl => tl.questObjectCategory == "oc50");
        }
        if (socClass.Count > 0)
        {
            dataList.Add(socClass[0]);
        }

        List<DailyQuestActivity> spinClass = supplementaryQuestList.FindAll(al => al.questObjectCategory == "oc52" && al.isRewardCollected == false);
        if (spinClass.Count == 0)
        {
            SessionDb.DB.RefershQuestList("oc52");
            spinClass = ct.FindAll(al => al.questObjectCategory == "oc52");
        }
        if (spinClass.Count > 0)
        {
            dataList.Add(spinClass[0]);
        }

        List<DailyQuestActivity> monsterClass = supplementaryQuestList.FindAll(bl => bl.questObjectCategory == "oc43" && bl.isRewardCollected == false);
        if (monsterClass.Count == 0)
        {
            SessionDb.DB.RefershQuestList("oc43");
            monsterClass = ct.FindAll(bl => bl.questObjectCategory == "oc43");
        }
        if (monsterClass.Count > 0)
        {
            dataList.Add(monsterClass[0]);
        }

        List<DailyQuestActivity> difficultStoryClass = supplementaryQuestList.FindAll(abl => abl.questObjectCategory == "oc24" && abl.isRewardCollected == false);
        if (difficultStoryClass.Count == 0)
        {
            SessionDb.DB.RefershQuestList("oc24");
            difficultStoryClass = ct.FindAll(abl => abl.questObjectCategory == "oc24");
        }
        if (difficultStoryClass.Count > 0)
        {
            dataList.Add(difficultStoryClass[0]);
        }
        return dataList;
    }

    /// <summary>
    /// Creates the activity panel. If the canvas has any children, the panel goes under the child
    /// named "Level", which is brought to the front; otherwise it goes directly under the canvas.
    /// Scale and position are reset so the panel sits centred at full size.
    /// </summary>
    public void OnClickSupplementaryQuest()
    {
        GameObject activityPanelPrefab = Instantiate(Resources.Load("Prefabs/UI/Quest/ActivityPanel")) as GameObject;
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject levelUp = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            activityPanelPrefab.transform.SetParent(levelUp.transform, false);
            levelUp.transform.SetAsLastSibling();
        }
        else
        {
            activityPanelPrefab.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }


        activityPanelPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
        activityPanelPrefab.transform.localPosition = new Vector3(0f, 0f, 0f);
        activityPanelPrefab.transform.SetAsLastSibling();
    }
}
