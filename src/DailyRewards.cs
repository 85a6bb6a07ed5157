/*
 * Builds the daily reward calendar panel, lets the player claim today's reward, grants it, and
 * then tears the panel down. OnEnable loads the two cell prefabs and calls SetData. SetData fills
 * one cell per day from the month's reward table and the session's per-day status, and remembers
 * today's cell along with its reward code and category. ClaimButtonAction marks today as claimed,
 * credits the reward through AddRewardToSession (which starts a timed fly-to-HUD animation through
 * Invoke chains) and fires an analytics event. CloseButtonAction slides the panel out, and half a
 * second later Remove destroys it and may open a dice, level-up, dice-tutorial or offer panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;

public class DailyRewards : MonoBehaviour
{
    public Transform contentTransform;
    public Text dayText;
    public Text rewardNameText;
    public Text rewardCountText;
    public Text claimText;
    public Text rewardsNotAvailableText;
    public Image itemImage;
    public Button claimButton;

    public Animator iconAnimator;
    public AudioSource audioSource;
    public AudioClip ac_ClaimButton;
    public AudioClip ac_RewardCollect;
    /// <summary>
    /// Today's regular cell, stored by SetData only when its status is ReadyToClaim.
    /// ClaimButtonAction reads it when rewardCategory is not oc78.
    /// </summary>
    private DailyRewardItem currentItem = null;
    /// <summary>
    /// Today's dice cell for oc78 rewards, stored under the same ReadyToClaim rule as currentItem.
    /// </summary>
    private DailyRewardDiceOffer offerItem = null;
    private GameObject item;
    private GameObject DailyRewardsAnimationObject;
    private GameObject SpecialDiceObject;
    /// <summary>
    /// Id and category of the highlighted day's reward. They choose which cell ClaimButtonAction
    /// uses, which sprites the claim animation loads, and whether Remove opens the dice panel.
    /// </summary>
    private string rewardCode;
    private string rewardCategory;
    public GameObject CloseButtonObj;
    /// <summary>
    /// Copy of session.today kept as a field; SetData also declares a local variable of the same
    /// name.
    /// </summary>
    private int rewardDay;
    // Use this for initialization
    void OnEnable()
    {
        // Both prefabs are needed before SetData, because each day's cell type depends on its
        // category code.
        item = Resources.Load("Prefabs/UI/DailyReward/DailyRewardItems") as GameObject;
        SpecialDiceObject = Resources.Load("Prefabs/UI/DailyReward/DailyRewardIDiceItem") as GameObject;
        SetData();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
    }

    public void SetData()
    {
        GetComponent<Animator>().SetTrigger("Slide");
        // Used here only for the claim button state; the same variable is then reused for each day
        // inside the loop.
        DailyRewardItem.DailyRewardStatus status = DailyRewardCalculation.GetTodayStatus();

        //Setting claim Button and Text here 
        if (status == DailyRewardItem.DailyRewardStatus.Claimed)
        {
            claimButton.interactable = false;
            // Dims the label to partial opacity to mark today as already claimed.
            claimText.color = new Color(1, 1, 1, 0.7058824f);
            claimText.text = LocalizationManager.Instance.GetText("claimed");
        }
        else
            claimText.text = LocalizationManager.Instance.GetText("claim");

        if (Utility.GetFont() != null)
        {
            dayText.font = Utility.GetFont();
            rewardNameText.font = Utility.GetFont();
            claimText.font = Utility.GetFont();
        }
        DailyRewardSession session = SessionDb.DB.GetDailyRewardInfo();
        // Sets how many cells are built. A 31-day month reads 31 entries from both the reward list
        // and the session status list, so both must be at least that long.
        int totalDaysInMonth = DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
        int rewardDay = session.today;
        this.rewardDay = session.today;
        dayText.text = LocalizationManager.Instance.GetText("day") + " " + rewardDay; ;

        Month month;
        // First-time players get the Test table with a fixed 30 days. Reaching day 30 clears the
        // flag, so later calls use the calendar month's table.
        if (SessionDb.DB != null && SessionDb.DB.isFirstDailyRewards)
        { 
            totalDaysInMonth = 30;
            month = Month.Test;
            if(rewardDay == 30)
                SessionDb.DB.isFirstDailyRewards = false;
        }
        else
            month = (Month)DateTime.Now.Month;
        
        // A null table means nothing is configured for this month; the else branch then hides the
        // reward UI and shows a message.
        DailyRewardsInfo DailyRewards = GameDb.DB.GetDailyRewardsByMonth(month);

        if (DailyRewards != null)
        {
            try
            {
                if (rewardsNotAvailableText != null)
                    rewardsNotAvailableText.text = string.Empty;

                if (itemImage != null && itemImage.gameObject != null)
                { 
                    if (!itemImage.gameObject.activeSelf)
                        itemImage.gameObject.SetActive(true);
                }
                if (claimButton != null && claimButton.gameObject != null)
                {
                    if (!claimButton.gameObject.activeSelf)
                        claimButton.gameObject.SetActive(true);
                }

                // Index i is zero-based, so day n of the calendar sits at index n-1 in both lists.
                for (int i = 0; i < totalDaysInMonth; i++)
                {
                    DayReward dayReward = DailyRewards.dailyRewardsList[i];
                    status = (DailyRewardItem.DailyRewardStatus)session.dayStatusList[i].status;

                    bool imageShowing = false;
                    // rewardDay is 1-based. For example, today = 5 highlights index 4 and fills
                    // the header name and count from that entry.
                    if (i == rewardDay - 1)
                    {
                        imageShowing = true;
                        
                        rewardNameText.text = GetRewardNameFromCode(dayReward.categoryCode, dayReward.id);
                        rewardCountText.text = dayReward.count.ToString();
                    }

                    GameObject dailyRewardObj;
                    // Dice rewards (oc78) use the dice offer prefab and its setData; every other
                    // category uses the regular item prefab.
                    if (dayReward.categoryCode == "oc78")
                    {
                        dailyRewardObj = Instantiate(SpecialDiceObject);
                        // SetParent keeps world position by default, so scale and local position
                        // are reset right after.
                        dailyRewardObj.transform.SetParent(contentTransform);
                        dailyRewardObj.transform.localScale = Vector3.one;
                        dailyRewardObj.transform.localPosition = Vector3.zero;
                        dailyRewardObj.GetComponent<DailyRewardDiceOffer>().setData(dayReward.id, dayReward.count, status, dayReward, imageShowing, dayReward.day);
                    }
                    else
                    {
                        dailyRewardObj = Instantiate(item);
                        dailyRewardObj.transform.SetParent(contentTransform);
                        dailyRewardObj.transform.localScale = Vector3.one;
                        dailyRewardObj.transform.localPosition = Vector3.zero;
                        dailyRewardObj.GetComponent<DailyRewardItem>().SetUIElements(dayReward.id, dayReward.count, status, dayReward, imageShowing, dayReward.day);
                    }

                    // If several days are ReadyToClaim, the last one in the loop is the one
                    // stored.
                    if (status == DailyRewardItem.DailyRewardStatus.ReadyToClaim){
                        if (dayReward.categoryCode == "oc78")
                        {
                            offerItem = dailyRewardObj.GetComponent<DailyRewardDiceOffer>();

                        }else
                        currentItem = dailyRewardObj.GetComponent<DailyRewardItem>();

                    }
                    //Setting up the main reward for the current day
                    if (imageShowing)
                    {
                        string codeImg = dayReward.id;
                        // For o1069 the header icon is looked up under the o436 sprite name
                        // instead.
                        if (codeImg == "o1069")
                            codeImg = "o436";
                        if (dayReward.categoryCode == "oc78")
                        {
                            // Dice rewards show a shared dice icon instead of an id-based sprite.
                            itemImage.sprite = Utility.GetIconsImage("dice_icon");

                        }
                        else
                            itemImage.sprite = Utility.GetIconsImage(codeImg + "_1");
                        // Saved for ClaimButtonAction, ShowAnimation and Remove.
                        rewardCode = dayReward.id;
                        rewardCategory = dayReward.categoryCode;
                        itemImage.SetNativeSize();
                    }
                }

            }
            catch (Exception) {
            }

        }
        else
        {
            if (DailyRewards == null)
            {
                if (rewardsNotAvailableText != null)
                {
                    // No table: show the message and clear or hide the day, name, count, claim
                    // button and image.
                    rewardsNotAvailableText.text = LocalizationManager.Instance.GetText("rewardsNotAvailable");
                }
                if (dayText != null)
                    dayText.text = string.Empty;

                if (rewardNameText != null)
                    rewardNameText.text = string.Empty;

                if (rewardCountText != null)
                    rewardCountText.text = string.Empty;

                if (claimButton != null && claimButton.gameObject != null)
                {
                    claimButton.gameObject.SetActive(false);
                }
                if (itemImage != null && itemImage.gameObject != null)
                {
                    itemImage.gameObject.SetActive(false);
                }
            }
        }
        // Runs whether or not a table was found.
        iconAnimator.SetTrigger("Launch");

        // During the DailyBonus tutorial this hides the close button; RemoveDailyRewardAnimation
        // shows it again.
        CheckTutorial();
    }

    /// <summary>
    /// Requires SetData to have stored a ReadyToClaim cell of the kind matching rewardCategory. The
    /// claim button and close button are disabled first, so the claim cannot repeat and the panel
    /// cannot close mid-animation.
    /// </summary>
    public void ClaimButtonAction()
    {
        OnFinishTutorial();
        claimButton.interactable = false;
        CloseButtonObj.SetActive(false);
        //Saving today reward status as claimed, so that the player can no longer claim the reward.
        DailyRewardCalculation.SetTodayStatusClaimed();

        DayReward _currentReward;

        // The category of the highlighted day decides whether the dice cell or the regular cell is
        // claimed.
        if (rewardCategory == "oc78")
        {
            offerItem.ChangeStatus(DailyRewardItem.DailyRewardStatus.Claimed, true);
            _currentReward=offerItem.currentReward;
        }
        else { 
            currentItem.ChangeStatus(DailyRewardItem.DailyRewardStatus.Claimed, true);
            _currentReward=currentItem.currentReward;
        }

        // Always grants at level 1; the count comes from the claimed cell's reward.
        AddRewardToSession(_currentReward.categoryCode, _currentReward.id, 1, _currentReward.count);
        claimText.text = LocalizationManager.Instance.GetText("claimed");

        iconAnimator.SetTrigger("IconTick");
        // Lowers the pending daily reward count by one after a claim.
        RewardsSession.Instance.AddDailyRewardCount(-1);
        ATSoundManager.Instance.PlaySound(audioSource, ac_ClaimButton, false, 0.0f);
        ATSoundManager.Instance.PlaySound(audioSource, ac_RewardCollect, false, 0.0f);

        /* Analytics(Daily_Rewards_Claim) */

        Dictionary<string, object> parameters = new Dictionary<string, object>();
        parameters.Add("rewardType", _currentReward.id);
        parameters.Add("rewardCount", _currentReward.count);
        parameters.Add("dayNumber", _currentReward.day);
        // Player level is read from character o615.
        parameters.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
        parameters.Add("calenderNumber", DateTime.Now.Month);
        parameters.Add("drivenType", "Main Screen");
        parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
        parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

        AnalyticsManager.FireAnalyticsEvent("Daily_Rewards_Claim", parameters);
        // Dice rewards close the panel at once, and Remove then opens the dice panel. Other
        // rewards keep the panel open until the close button returns after the animation.
        if (rewardCategory == "oc78")
        {
            CloseButtonAction();

        }
    }

    /// <summary>
    /// Opens the dice rewards panel for rewardCode with a single entry holding the session's
    /// treasure dice info and the dice's reward list. Nothing opens if the session has no treasure
    /// dice info for that code.
    /// </summary>
    private void ShowMyDice()
    {
        List<object> DiceRewards = new List<object>();
        Dictionary<string, object> last = new Dictionary<string, object>();
        DiceInfo diceInfo = GameDb.DB.GetDiceById(rewardCode);
        List<CombatReward> list = diceInfo.diceRewards.ToList<CombatReward>();
        TreasureDiceInfo tInfo = SessionDb.DB.GetTreasureDiceInfo(rewardCode);
        if (tInfo != null)
        {
            // Clears the battle code and sets the localized dice name before handing the info to
            // the panel.
            tInfo.battleCode = string.Empty;
            tInfo.name = LocalizationManager.Instance.GetText("hero_dice");
            last.Add("TreasureDiceInfo", tInfo);
            last.Add("Rewards", list);
            DiceRewards.Add(last);
            // Reuses the cached panel object from Globals when one exists; otherwise it loads a
            // new one.
            GameObject gameObject = Globals.Instance.diceRewardPanelObject;
            if (gameObject == null)
                gameObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DiceRewardsPanel")) as GameObject;
            gameObject.SetActive(true);
            // When the canvas has children, the panel goes under its "Level" child, and Level
            // moves to last sibling so it draws above its siblings.
            if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject obj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                gameObject.transform.SetParent(obj.transform, false);
                obj.transform.SetAsLastSibling();
            }
            else
                gameObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.GetComponent<DiceRewardsPanel>().SetData(DiceRewards, "DailyRewards", string.Empty);
        }
    }
    public void CloseButtonAction()
    {
        // Remove is delayed 0.5s so the SlideBack animation can play first; the top HUD is hidden
        // immediately.
        this.GetComponent<Animator>().SetTrigger("SlideBack");
        this.Invoke("Remove", 0.5f);
        this.RemoveHUD();
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    private void Remove()
    {
        // Clears the bottom reward HUD objects by tag before the panel goes.
        GameObject[] gameObjectArray = GameObject.FindGameObjectsWithTag("RewardsBottom");
        if (gameObjectArray != null && gameObjectArray.Length > 0)
        {
            for (int index = 0; index < gameObjectArray.Length; ++index)
                Destroy(gameObjectArray[index]);
        }
        if (rewardCategory == "oc78")
            ShowMyDice();
        // Destroy takes effect at the end of the frame, so the rest of this method still runs.
        Destroy(this.gameObject);
        if (SessionDb.DB.isCCleveledUp)
        {
            // The level-up popup goes under the HUD's parent, or under the main canvas when no HUD
            // exists.
            Transform transform = null;
            if (UIManager.Instance.HudControllerInstance == null)
                transform = MainCanvas.MainCanvasInstance.transform;
            else
                transform = UIManager.Instance.HudControllerInstance.transform.parent;
            GameObject gameObject = Instantiate(Resources.Load("Prefabs/UI/StoryModes/CCLevelUp")) as GameObject;
            gameObject.transform.SetParent(transform, false);
        }
        SessionDb db = SessionDb.DB;
        int currentEpisodeIndex = db.GetCurrentEpisodeIndex();
        // Next level number: finished levels in the episode at index currentEpisodeIndex - 1, plus
        // one. For example, 4 finished gives 5.
        int num = db.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
        // At episode index 1, level 5, with the loot dice tutorial not done, open the DicePanel
        // unless one tagged DicePanel already exists; otherwise try the offer pack.
        if (!db.isLootDiceTutorial && currentEpisodeIndex == 1 && num == 5)
        {
            if (GameObject.FindWithTag("DicePanel") == null)
            {
                GameObject gameObject = Globals.Instance.dicePanelObject;
                if (gameObject == null)
                    gameObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
                gameObject.SetActive(true);
                gameObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
                gameObject.transform.localScale = Vector3.one;
                gameObject.GetComponent<DicePanel>().SetData("EpisodeContent");
            }
        }
        else
            this.ShowOfferPack(true);
        // Runs the drag-enable callback only when one is set.
        if (SessionDb.DB.EnableDrag == null)
            return;
        SessionDb.DB.EnableDrag();
    }

    private void ShowOfferPack(bool isShown)
    {
        // Skips the offer when either database is missing, a dynamic tutorial is running, or an
        // offer pack is already in the scene.
        if (GameDb.DB == null || SessionDb.DB == null || TutorialController.Instance.IsDynamicTutorialRunning)
            return;
        if (GameObject.Find("OfferPack(Clone)") != null || GameObject.Find("PrincessBubbleGumOfferPack(Clone)") != null)
            return;
        if (isShown)
        {
            SessionDb db = SessionDb.DB;
            int currentEpisodeIndex = db.GetCurrentEpisodeIndex();
            int num = db.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
            List<StoreInfo> stores = GameManager.Instance.gameDb.stores;
            // Candidate offers are the o1920 and o1924 stores.
            List<StoreInfo> storeInfoList = stores.FindAll(obj => obj.id == "o1920" || obj.id == "o1924");
            for (int index = 0; index < storeInfoList.Count; ++index)
            {
                // Entries whose parent is not showing and that are valid stay in the list; others
                // are removed.
                if (!Utility.IsParentShowing(storeInfoList[index]) && Utility.IsValid(storeInfoList[index]))
                    continue;
                storeInfoList.RemoveAt(index);
            }
            int showOfferLevel = (int)db.showOfferLevel;
            int showEpisodeIndex = (int)db.showEpisodeIndex;
            // If the list is empty, Range returns 0 and no offer is picked from storeInfoList.
            int index1 = UnityEngine.Random.Range(0, storeInfoList.Count);
            StoreInfo storeInfo = storeInfoList.Count > 0 ? storeInfoList[index1] : null;
            // The first time through, o1920 is used regardless of the random pick, and the flag is
            // set so this happens once.
            if (!db.isPackOfferShown)
            {
                storeInfo = stores.Find(obj => obj.id == "o1920");
                db.isPackOfferShown = true;
            }
            // When the episode has advanced past the stored one, the stored level and episode move
            // to the current ones.
            if (showEpisodeIndex < currentEpisodeIndex)
            {
                db.showOfferLevel = num;
                db.showEpisodeIndex = currentEpisodeIndex;
            }
            // Uses showOfferLevel as read before the update above. Example: stored level 7,
            // episode 1, level 2 gives 2 >= 7 false, 1 > 1 false, 2 > 4 false, so no pack. With
            // level 5 the last test alone passes. isQuitPackOfferShown then blocks further packs.
            if (storeInfo != null && !Utility.IsParentShowing(storeInfo) && Utility.IsValid(storeInfo) && !db.isQuitPackOfferShown && (currentEpisodeIndex >= 1 && num >= showOfferLevel || currentEpisodeIndex > 1 || num > 4))
            {
                GameObject starterPack = null;
                Dictionary<string, UnityEngine.Texture2D[]> offerBannerAssets = LoadOfferPackAssetFromBundle.Instance.GetOfferBannerAssets();
                starterPack = Instantiate(Resources.Load("Prefabs/UI/Store/OfferPack")) as GameObject;
                starterPack.GetComponent<StarterPack>().SetData(storeInfo, offerBannerAssets);
                starterPack.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
                db.isQuitPackOfferShown = true;
            }
        }
    }

    /// <summary>
    /// Dice (oc78) rewards add one treasure dice with endTime set to the server's current
    /// timestamp. Every other reward is routed by objectCode to currency, XP, tokens or
    /// collectibles, and then animated.
    /// </summary>
    private void AddRewardToSession(string categoryCode, string objectCode, int level, int count)
    {
        if (categoryCode == "oc78")
        {
            TreasureDiceInfo tDiceInfo = new TreasureDiceInfo();
            tDiceInfo.endTime = ServerTimer.Instance.TimeStamp;
            tDiceInfo.tresureCode = objectCode;
            tDiceInfo.name = LocalizationManager.Instance.GetText("hero_dice");
            SessionDb.DB.AddTreasureDice(tDiceInfo);
            RewardsSession.Instance.AddTreasureDiceCount(1, "DailyRewards");
              // Dice rewards create no fly animation; this delayed call is what brings the close
              // button back.
              this.Invoke("RemoveDailyRewardAnimation", 1f);
        }
        else
        {
            // o1070 adds coins, o1069 adds gems, o1068 adds XP to character o615, the five token
            // ids add tokens, and anything else goes to the collectible manager.
            switch (objectCode)
            {
                case "o1070":
                    SessionDb.DB.currency.Add(CurrencyType.Coins, count);
                    ShowAnimation(Destination.Coins, count);
                    break;
                case "o1069":
                    SessionDb.DB.currency.Add(CurrencyType.Gems, count);
                    ShowAnimation(Destination.Gems, count);
                    break;
                case "o1068":
                    Utility.UpdateCharacterXp("o615", count, true, false);
                    ShowAnimation(Destination.Xp, count);
                    break;
                case "o1445":
                case "o1444":
                case "o1442":
                case "o1441":
                case "o1443":
                    SessionDb.DB.AddToken(objectCode, count);
                    ShowAnimation(Destination.Inventory, count);
                    // Tokens and collectibles are also recorded as unseen rewards.
                    UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode, string.Empty);
                    break;
                default:
                    CollectibleManager.Instance.UpdateReward(categoryCode, objectCode, level, count);
                    UnseenRewardSession.Instance.AddUnseenReward(categoryCode, count, objectCode, string.Empty);
                    ShowAnimation(Destination.Rewards, count);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns an empty string for any category not listed and for any oc58 code other than the
    /// three listed. Tricks (oc50) and artifacts (oc52) take their names from the game database.
    /// </summary>
    private string GetRewardNameFromCode(string categoryCode, string code)
    {
        string name = string.Empty;
        switch (categoryCode)
        {
            case "oc58":
                switch (code)
                {
                    case "o1070":
                        name = LocalizationManager.Instance.GetText("storeCoinsTab");
                        break;
                    case "o1069":
                        name = LocalizationManager.Instance.GetText("storeGemsTab");
                        break;
                    case "o1068":
                        name = LocalizationManager.Instance.GetText("xp");
                        break;
                }
                break;
            case "oc50":
                name = GameDb.DB.GetTrickById(code).name;
                break;
            case "oc52":
                name = GameDb.DB.GetArtifactById(code).name;
                break;
            case "oc78":
                name = LocalizationManager.Instance.GetText("hero_dice");
                break;
        }
        return name;
    }

    private void ShowAnimation(Destination destination, int count)
    {
        // The animation sits under the HUD's TopHUD child as its first sibling, so other TopHUD
        // children draw over it; it starts at offset (75, -700).
        DailyRewardsAnimationObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DailyRewardsClaim")) as GameObject;
        DailyRewardsAnimationObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
        DailyRewardsAnimationObject.transform.localScale = Vector3.one;
        DailyRewardsAnimationObject.transform.localPosition = new Vector3(75, -700f, 0);
        DailyRewardsAnimationObject.transform.SetAsFirstSibling();

        DailyRewardsAnimationObject.GetComponent<DailyRewardsAnimation>().SetAnimation(destination,rewardCategory, rewardCode, count);
        // Timeline: the start animation plays at 0.1s, the move at 0.4s (see Animate), and the HUD
        // and animation are removed at 2.5s.
        Invoke("Animate", 0.1f);

        Invoke("RemoveHUD", 2.5f);
        Invoke("RemoveDailyRewardAnimation", 2.5f);
    }
    private void Animate()
    {
        DailyRewardsAnimationObject.GetComponent<DailyRewardsAnimation>().PlayStartAnimation();
        // 0.3s after the start animation, switches to the move animation.
        Invoke("PlayMoveAnimation", 0.3f);
    }
    private void PlayMoveAnimation()
    {
        DailyRewardsAnimationObject.GetComponent<DailyRewardsAnimation>().PlayMoveAnimation();
    }

    private void RemoveDailyRewardAnimation()
    {
        // Restores the close button hidden by ClaimButtonAction or CheckTutorial.
        CloseButtonObj.SetActive(true);
        Destroy(DailyRewardsAnimationObject);
    }

    private void RemoveHUD()
    {
        // Each HUD is found by tag and hidden only when present.
        if (GameObject.FindWithTag("RewardTopXp") != null)
            GameObject.FindWithTag("RewardTopXp").GetComponent<RewardTopXp>().HideRewardTopXpHUD();
        if (GameObject.FindWithTag("RewardTop") != null)
            GameObject.FindWithTag("RewardTop").GetComponent<RewardTop>().HideRewardTopHUD();
    }

    private void CheckTutorial()
    {
        var tc = TutorialController.Instance;
        if (tc.IsDynamicTutorialRunning)
        {
            // Only the DailyBonus tutorial hides the close button.
            if (tc.DynamicTutorialName == "DailyBonus")
            {
                CloseButtonObj.SetActive(false);
            }
        }
    }

    private void OnFinishTutorial()
    {
        var tc = TutorialController.Instance;
        // Marks the daily rewards tutorial as done on every claim, even when no tutorial is
        // running.
        tc.sessionInfo.isDailyRewardsTutorialCompleted = true;

        if (tc.IsDynamicTutorialRunning)
        {
            if (tc.DynamicTutorialName == "DailyBonus")
            {
                // Only during the DailyBonus tutorial: finishes the step and removes the hand and
                // the dialogue.
                tc.SetTutorialStepCompleted(null);
                tc.RemoveUIHand();
                Utility.RemoveTutorialDialogue();
            }
        }
    }
}
