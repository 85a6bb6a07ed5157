/*
 * Drives the top HUD. It shows coins, gems, lives, the level and XP bar read under "o615", token
 * counts, the dice counter and the profile icon, and it sends HUD taps to screens. Start sets the
 * canvas scaler, then Init reads session data, subscribes to currency and profile-picture events
 * and paints each counter; OnDestroy removes those subscriptions. The lives and dice timers are
 * started by string name, so StopCoroutine with the same name can cancel them before a restart.
 * Most tap handlers first return during combat, unfinished tutorials or a dice reward in progress.
 */
using System.Collections;
using Facebook.Unity;

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class HudController : MonoBehaviour
{
    public GameObject BackButton;
    public GameObject SettingButton;
    public Text CoinText;
    public Text GemsText;
    public Text LivesText;
    public Text DiceText;
    public Text CCLevelText;
    public Text LivesTimerText;
    public Text CoinsTimerText;
    public Text XpTimerText;
    public Transform XPBarTransform;
    public Animator xpAnimator;
    public Animator coinsAnimator;
    public Animator gemsAnimator;
    public Animator livesAnimator;

    public Animator topHudAnim;
    public Animator tokenHudAnim;
    public Animator diceAnim;
    public GameObject _hudBloker;
    public GameObject topHud;
    public GameObject tokenTopHud;

    /// <summary>
    /// Level and XP read in setDataForCC. ccLevel also selects the lives row that OnUpdateCurrency
    /// uses for the maximum and the reset time.
    /// </summary>
    int ccLevel;
    int ccCurrentLevelXp;
    int ccNextLevelXp;

    public Image _icon;
    public Mask _mask;
    /// <summary>
    /// Cached in Start because FindGameObjectWithTag returns only active objects. OpenStore
    /// deactivates the main menu, and SetHomeScreenHudButtons brings it back through this
    /// reference.
    /// </summary>
    [HideInInspector]
    public GameObject mainMenuObject;
    /// <summary>
    /// Dice ready to open, set by showCharacterSpecificDiceTimer: every unopened die plus each
    /// character whose dice time has passed.
    /// </summary>
    public int alldiceCount;
    public Text tokenXpText;
    public Text scienceText;
    public Text fireText;
    public Text darkText;
    public Text mightText;
    public Text magicText;
    public Transform tokenXPBarTransform;
    public Image tokenIcon;
    AlertView alert = null;
    WaitForSeconds wait;
    /// <summary>
    /// Baseline values that UpdateCurrency counts up from.
    /// </summary>
    int currentCoins = 0;
    int currentGems = 0;
    int currentLives = 0;
    bool isInit = false;
    public bool isCharacterGallery;
    /// <summary>
    /// Animator bool parameter that ChangeHud flips on the two HUD animators.
    /// </summary>
    string showStr = "Show";

    void OnDestroy()
    {
        // Undoes Init's subscriptions so session events don't reach a destroyed HUD. This is
        // skipped when the session database is already gone.
        if (SessionDb.DB != null)
        {
            SessionDb.DB.currency.OnUpdateCurrency -= OnUpdateCurrency;
            SessionDb.DB.ChangeCharacterPic -= ChangeCharacterPic;
        }
    }

    public void Init()
    {
        // Must run first: it sets ccLevel, which the lives painting below reads for the maximum.
        setDataForCC();
        SessionDb.DB.currency.OnUpdateCurrency += OnUpdateCurrency;
        SessionDb.DB.ChangeCharacterPic += ChangeCharacterPic;
        // Credits lives earned while away before the counters are painted.
        checkLivesOnLoad();
        isInit = true;
        OnUpdateCurrency(CurrencyType.Coins);
        OnUpdateCurrency(CurrencyType.Gems);
        OnUpdateCurrency(CurrencyType.Lives);
        isInit = false;
        UpdateDiceText();
        // An empty picture id is replaced by the default "o554_1", which is stored back into the
        // session. In both branches the main icon and the token icon get the same sprite.
        if (SessionDb.DB.profilePic != string.Empty)
        {
            _icon.gameObject.SetActive(true);
            _icon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
            _mask.showMaskGraphic = false;

            tokenIcon.gameObject.SetActive(true);
            tokenIcon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);

        }
        else
        {
            SessionDb.DB.profilePic = "o554_1"; // default profile pic
            _icon.gameObject.SetActive(true);
            _icon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
            _mask.showMaskGraphic = false;

            tokenIcon.gameObject.SetActive(true);
            tokenIcon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
        }
    }

    /// <summary>
    /// Unlike Init, this refreshes only the main icon, not tokenIcon.
    /// </summary>
    void ChangeCharacterPic()
    {
        if (SessionDb.DB.profilePic != string.Empty)
        {
            _icon.gameObject.SetActive(true);
            _icon.sprite = Utility.GetIconsImage(SessionDb.DB.profilePic);
            _mask.showMaskGraphic = false;
        }
    }
    /// <summary>
    /// Counts the label up from the stored baseline to the current amount in steps of a fifth of
    /// the gain, one step every 0.1 s. remaingCoins starts equal to currentCoins. Example: baseline
    /// 100, amount 600, so addCoins is 500 and the label shows 200, 300, 400, 500, 600, then the
    /// exact amount. A baseline of zero or less shows the amount at once.
    /// </summary>
    IEnumerator UpdateCurrency(CurrencyType type)
    {
        if (type == CurrencyType.Coins)
        {
            int currentAmount = SessionDb.DB.currency.Get(type);
            int addCoins = currentAmount - currentCoins;
            int remaingCoins = currentAmount - addCoins;
            CoinText.text = remaingCoins.ToString();
            if (remaingCoins <= 0)
            {
                CoinText.text = currentAmount.ToString();
            } else
            {
                while (currentAmount > remaingCoins)
                {
                    remaingCoins += (addCoins/5);
                    CoinText.text = remaingCoins.ToString();
                    yield return new WaitForSeconds(0.1f);
                }
                CoinText.text = currentAmount.ToString();
            }
        }
        else if (type == CurrencyType.Gems)
        {
            int currentGemsAmount = SessionDb.DB.currency.Get(type);
            int addGems = currentGemsAmount - currentGems;
            int remaingGems = currentGemsAmount - addGems;
            GemsText.text = remaingGems.ToString();
            if (remaingGems <= 0)
            {
                GemsText.text = currentGemsAmount.ToString();
            }
            else
            {
                while (currentGemsAmount >= remaingGems)
                {
                    remaingGems += (addGems / 5);
                    GemsText.text = remaingGems.ToString();
                    yield return new WaitForSeconds(0.1f);
                }
                GemsText.text = currentGemsAmount.ToString();
            }
        }
        yield return null;
    }


    /// <summary>
    /// Subscribed to currency updates and also called directly by Init for the first paint.
    /// </summary>
    void OnUpdateCurrency(CurrencyType type)
    {
        int amount = SessionDb.DB.currency.Get(type);
        switch (type)
        {
            case CurrencyType.Coins:

                // Large values are shown in whole millions using integer division. Example:
                // 2,500,000 shows "2" followed by the localized "m" text.
                if (amount >= 1000000)
                {
                    CoinText.text = amount / 1000000 + LocalizationManager.Instance.GetText("m");
                }
                else
                {
                    CoinText.text = amount.ToString();
                }
                break;
            case CurrencyType.Gems:
                if (amount >= 1000000)
                {
                    GemsText.text = amount / 1000000 + LocalizationManager.Instance.GetText("m");
                }
                else
                {
                    GemsText.text = amount.ToString();
                }
                break;
            case CurrencyType.Lives:
                // The lives label reads "amount/max", with the max taken for the current ccLevel.
                LivesText.text = amount + "/" + GameDb.DB.livesValues.GetLevelLivesData(ccLevel).maxLives.ToString();
                // Stops a running countdown so the restart below doesn't run a second one. When
                // the lives offer is purchased, the running timer is not stopped.
                if (gameObject.activeSelf && !SessionDb.DB.isLivesOfferPurchased)
                {
                    StopCoroutine("RunTimerForLives");
                }

                // Below the maximum a refill period must be running. A deadline at or before now,
                // including the 0 written when lives were full, starts a new one. Example: reset
                // time 600 and server time 1000 give a deadline of 1600.
                if (amount < GameDb.DB.livesValues.GetLevelLivesData(ccLevel).maxLives)
                {
                    int diff = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
                    if (diff <= 0)
                    {
                        SessionDb.DB.currency.LivesEndTime = ServerTimer.Instance.ServerTimeStamp + GameDb.DB.livesValues.GetLevelLivesData(ccLevel).resetTime;
                    }
                    // StartCoroutine needs an active object, so an inactive HUD only stores the
                    // deadline.
                    if (gameObject.activeSelf)
                    {
                        StartCoroutine("RunTimerForLives");
                    }
                }
                else
                {
                    // At or above the maximum, the timer label is hidden unless the offer is
                    // purchased. LivesEndTime 0 marks that no refill period runs, which makes
                    // checkLivesOnLoad do nothing.
                    if (!SessionDb.DB.isLivesOfferPurchased)
                    {
                        LivesTimerText.gameObject.SetActive(false);
                    }
                    SessionDb.DB.currency.LivesEndTime = 0;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Counts down to the lives deadline and, when it passes, credits the lives due since (one, or
    /// more after time in the background) as checkLivesOnLoad does. Adding lives fires the currency
    /// update again, which starts the next period.
    /// </summary>
    IEnumerator RunTimerForLives(){
        // diff is recomputed each pass from server time, so changes to the deadline or clock are
        // picked up.
        int diff = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
        while (diff > 0)
        {
            diff = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
            if (!SessionDb.DB.isLivesOfferPurchased)
            {
                LivesTimerText.text = TimeCalculation.ConvertSecToString(diff);
            }
            yield return wait;
        }
        checkLivesOnLoad();
    }

    /// <summary>
    /// Credits lives earned while the game was closed. Example: reset time 600, deadline passed
    /// 1300 seconds ago gives 1 + 1300/600 = 3 lives, and the new deadline is now plus 600 - 1300 % 600 =
    /// 500.
    /// </summary>
    public void checkLivesOnLoad()
    {
        // A zero deadline means no refill period is running, so nothing is credited.
        if(SessionDb.DB.currency.LivesEndTime > 0)
        {
            int diff = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
            int addLives = 0;
            // If the deadline is still ahead, addLives stays 0 and the Add calls below add
            // nothing.
            if (diff <= 0)
            {
                addLives++;
                diff = System.Math.Abs(diff);
                // Uses the level-0 row, whatever ccLevel is.
                LevelData max_Lives_value = GameDb.DB.livesValues.GetLevelLivesData(0);
                addLives += diff/max_Lives_value.resetTime;
                SessionDb.DB.currency.LivesEndTime = ServerTimer.Instance.ServerTimeStamp + max_Lives_value.resetTime - (diff % max_Lives_value.resetTime);
            }
            int currentLives = SessionDb.DB.currency.Get(CurrencyType.Lives);
            int maxLives = GameDb.DB.livesValues.GetLevelLivesData(0).maxLives;
            // The total is capped so lives earned never go above the level-0 maximum; lives
            // already above it are kept.
            if(addLives + currentLives > maxLives)
            {
                // Example: max 5, current 4, three lives due adds 1. With current 7, three lives
                // due adds 0.
                SessionDb.DB.currency.Add(CurrencyType.Lives, System.Math.Max(0, maxLives - currentLives));
            }
            else
            {
                SessionDb.DB.currency.Add(CurrencyType.Lives, addLives);
            }
        }
    }

    void Start()
    {
        mainMenuObject = GameObject.FindGameObjectWithTag("MainMenu");
        // The CanvasScaler sits two levels up. iPad ratios use 2048x1536; wide screens and the
        // listed ratios use 2560x1536; any other screen keeps the prefab's value.
        if (Utility.AspectRatio == EAspectRatio.IPad) {
            transform.parent.parent.gameObject.GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (2048, 1536);
        } else if (Screen.width > 2000 || Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 ||
            Utility.AspectRatio == EAspectRatio.MiNote5Pro) {
            transform.parent.parent.gameObject.GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (2560, 1536);
        }

        // Init runs before the blocker is hidden, so the HUD is painted before it takes taps.
        Init();
        _hudBloker.SetActive(false);

        SetTokenCount();

        // One-time grant of the default lives, guarded by a flag stored in the session. It comes
        // after Init, so the subscribed handler shows the new total.
        if (SessionDb.DB != null && !SessionDb.DB.isFirstTimeLiveAdded)
        {
            SessionDb.DB.currency.Add(CurrencyType.Lives, GameDb.DB.masterValues.defaultLives);

            SessionDb.DB.isFirstTimeLiveAdded = true;
        }
    }
    public void setDataForCC()
    {
        // ccNextLevelXp is the XP figure for level ccLevel + 1. The bar shows current XP as a
        // fraction of it.
        ccLevel = Utility.GetCharacterLevel("o615", true);
        ccCurrentLevelXp = Utility.GetCharacterXp("o615", true);
        ccNextLevelXp = Utility.GetCharacterLevelXp(ccLevel + 1);
        setUIForCC();
    }

    private void setUIForCC ()
    {
        CCLevelText.text = ccLevel.ToString ();
        tokenXpText.text = ccLevel.ToString();
        // A next-level XP of 0 yields a scale of 0, which gives an empty bar and avoids dividing
        // by zero.
        float scale = (ccNextLevelXp != 0) ? (float) ccCurrentLevelXp / (float) ccNextLevelXp : ccNextLevelXp;
        if (scale >= 1.0f) {
            XPBarTransform.localPosition = new Vector3 (-13, 0, 0);
            tokenXPBarTransform.localPosition = new Vector3(-13, 0, 0);
        } else {
            // The bar slides from x = -127 (empty) to -13 (full). Example: scale 0.5 gives -127 +
            // 57 = -70. Any scale from 1 up is pinned at -13, and both bars always share the same
            // position.
            XPBarTransform.localPosition = new Vector3 (-127 + (scale * 114), 0, 0);
            tokenXPBarTransform.localPosition = new Vector3 (-127 + (scale * 114), 0, 0);
        }
    }

    public void UpdateDiceText(){
        showCharacterSpecificDiceTimer();
    }

    public void BackClick()
    {
        // During the battle-defeat tutorial, the tutorial hand is removed and the flag cleared,
        // but only when no StoreDiceAlert is open.
        if (SessionDb.DB.isBattleDefeatTutorial)
        {
            if (GameObject.Find("StoreDiceAlert") == null)
            {
                TutorialController.Instance.RemoveUIHand();
                SessionDb.DB.isBattleDefeatTutorial = false;
            }
        }
        if (SessionDb.DB != null)
        {
            // Set before the guards below, so even a blocked tap sets it.
            SessionDb.DB.isAdwatch = true;
        }
        // Back is blocked while a StoreDiceAlert is open. It is also blocked during any tutorial,
        // except on the store screen.
        if (GameObject.Find("StoreDiceAlert") != null || ((!TutorialController.Instance.sessionInfo.IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning) && UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName() != "Store/StoreScreen"))
        {
            return;
        }
        if (UIManager.Instance.isDiceRewardInProcess)
        {
            return;
        }
        if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // do not need hud in combat
            return;
        }
        UIManager.Instance.NavigationControllerInstance.GoToPreviousScreen(1);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        // The gallery tutorial check runs 0.125 s after the navigation call and finds the gallery
        // by tag.
        GameManager.Instance.GetDelayed(0.125f, () => CheckForTutorialHand());
    }

    private void CheckForTutorialHand()
    {
        var character_gallery = GameObject.FindWithTag("MainScreenScroll");
        if (character_gallery != null)
        {
            MainScreenScroll ss = character_gallery.GetComponent<MainScreenScroll>();
            // The gallery tutorial is shown only when the challenges check returns false and the
            // gallery says it can be shown.
            if (!ss.CheckChallengesTutorial() && ss.CanShowCharacterGalleryTutorial())
            {
                ss.ShowCharacterGalleryTutorial();
            }
        }
    }

    public void HomeClick()
    {
        UIManager.Instance.NavigationControllerInstance.GoToHomeScreen ();
    }

    /// <summary>
    /// Hud values other than the back and settings buttons are ignored.
    /// </summary>
    public void ActivateButton(HudButtons buttons, bool allowActivate)
    {
        switch (buttons)
        {
            case HudButtons.BtnBack:
                BackButton.SetActive(allowActivate);
                break;
            case HudButtons.BtnSetting:
                SettingButton.SetActive(allowActivate);
                break;
            default:
                break;
        }
    }

    public void SetHomeScreenHudButtons(bool isHomeScreen)
    {
        // The settings and back buttons are mutually exclusive: settings on the home screen, back
        // elsewhere.
        SettingButton.SetActive(isHomeScreen);
        BackButton.SetActive(!isHomeScreen);
        if (isHomeScreen && mainMenuObject != null)
        {
            mainMenuObject.SetActive (true);
        }
    }

    public void OpenStore(string storeTab)
    {
        // Besides the shared guards, the store stays closed during the battle-defeat tutorial.
        if (GameObject.Find("StoreDiceAlert") != null || !SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning || SessionDb.DB.isBattleDefeatTutorial)
        {
            return;
        }
        if (UIManager.Instance.isDiceRewardInProcess)
        {
            return;
        }
        if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // do not need hud in combat
            return;
        }

        // The store opens on the requested tab, with "Top_hud" passed as where the tap came from.
        StoreScreen storeScreen = UIManager.Instance.CreateScreen("Store/StoreScreen", false, true).GetComponent<StoreScreen>();
        storeScreen.HudButtonClick(storeTab, "Top_hud");
        if (GameObject.FindGameObjectWithTag("MainMenu") != null) {
            // Once hidden here, the menu can no longer be found by tag; SetHomeScreenHudButtons
            // restores it through the cached mainMenuObject.
            GameObject.FindGameObjectWithTag("MainMenu").SetActive(false);
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    public void DiceButtonClick()
    {
        if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // do not need hud in combat
            return;
        }
        if (!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        if (UIManager.Instance.isDiceRewardInProcess)
        {
            return;
        }

        if (GameObject.Find("StoreDiceAlert") != null)
        {
            // Any open StoreDiceAlert is closed before the dice flow continues.
            Destroy(GameObject.Find("StoreDiceAlert").gameObject);
        }
        // With no dice and no characters, the tap goes to the store's "Dice" tab instead.
        if (SessionDb.DB.GetAllTreasureDice().Count == 0 && SessionDb.DB.GetAllTreasureCharacters().Count == 0)
        {
            OpenStore("Dice");
        }
        else
        {
            // Only one dice panel is opened at a time. An existing rewards panel is removed, and a
            // panel kept in Globals is reused before a new one is loaded from Resources.
            if (GameObject.FindWithTag("DicePanel") == null)
            {
                // delete existing object
                if (GameObject.FindWithTag("DiceRewardsPanel") != null)
                {
                    Destroy(GameObject.FindWithTag("DiceRewardsPanel").gameObject);
                }
                var dicePanelObj = Globals.Instance.dicePanelObject;
                if (dicePanelObj == null)
                {
                    dicePanelObj =
                        Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
                }
                dicePanelObj.SetActive(true);
                // Passing false keeps the panel's local layout when it is put under the HUD.
                dicePanelObj.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
                dicePanelObj.transform.localScale = Vector3.one;
                dicePanelObj.GetComponent<DicePanel>().SetData("Hud");
            }
            // The sound plays even when a dice panel was already open.
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        }
    }

    // here player info
    public void OpenPlayerInfo()
    {
        if (!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        if (UIManager.Instance.isDiceRewardInProcess)
        {
            return;
        }
        if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // do not need hud in combat
            return;
        }
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);
        GameObject playerInfoScreen = Instantiate (Resources.Load ("Prefabs/UI/Statisctics/PlayerInfoNew")) as GameObject;
        // Parented to the HUD's parent, so the screen sits beside the HUD rather than inside it.
        playerInfoScreen.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
    }

    public void SettingsTap()
    {
        // The analytics event is logged before the guards, so blocked taps are counted too.
        SKAnalytics.Instance.onLogEvent("Setting_tab", null);
        if (!SessionDb.DB.GetTutorialSession().IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        if (UIManager.Instance.isDiceRewardInProcess)
        {
            return;
        }

        if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // do not need hud in combat
            return;
        }
        GameObject mSettings = Instantiate (Resources.Load ("Prefabs/UI/Settings/MainMenuSettings")) as GameObject;
        mSettings.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Play_Settings);
    }

    public void DeleteSession(bool needToDelete)
    {
        // Detaches itself from the alert first, so a later dismissal can't call it again. The user
        // is deleted only when true is passed.
        if (alert != null)
        {
            alert.AlertDismissAction -= DeleteSession;
            alert = null;
        }
        if (needToDelete)
        {
            SKApiHandler.Instance.DeleteUser();
        }
    }


    public void BouceLivesPanel()
    {
        livesAnimator.SetTrigger("Bounce");
    }

    public void BouceXpPanel()
    {
        xpAnimator.SetTrigger("Bounce");
    }

    public void BouceCoinsPanel()
    {
        coinsAnimator.SetTrigger("Bounce");
    }

    public void BouceGemsPanel()
    {
        gemsAnimator.SetTrigger("Bounce");
    }

    void showCharacterSpecificDiceTimer()
    {
        var characters = SessionDb.DB.GetAllTreasureCharacters();
        // diceEndTime is a string parsed as a server timestamp. A character counts as ready once
        // its end time is now or past.
        int readyCharactersCount = characters.Where(entity => ServerTimer.Instance.ServerTimeStamp - int.Parse(entity.diceEndTime) >= 0).ToList().Count;
        // Both dice timers are stopped first, so only the one chosen below runs.
        StopCoroutine("updateDiceTimer");
        StopCoroutine("runDimeTimer");
        if (Utility.GetFont() != null)
        {
            DiceText.font = Utility.GetFont();
        }
        // With characters but none ready, the dice icon animation stops and the label counts down
        // to the first character by ascending diceEndTime.
        if (readyCharactersCount == 0 && characters.Count > 0)
        {
            var character = characters.OrderBy(entity => entity.diceEndTime).FirstOrDefault();
            if (character != null)
            {
                DiceText.transform.parent.Find("IconParent/Icon").GetComponent<Animator>().SetTrigger("Stop");
                StartCoroutine("updateDiceTimer", character);
            }
        }
        else if(characters.Count == 0 && SessionDb.DB.GetAllTreasureDice().Count == 0)
        {
            DiceText.text = LocalizationManager.Instance.GetText("buyMoreButton");
            DiceText.transform.parent.Find("IconParent/Icon").GetComponent<Animator>().SetTrigger("Stop");
        }
        else
        {
            DiceText.transform.parent.Find("IconParent/Icon").GetComponent<Animator>().SetTrigger("Start");
            // Dice are always ready, so they are added to the ready count. Example: 2 dice and 3
            // characters with 1 ready give ready 3 and a shown total of 5.
            readyCharactersCount = readyCharactersCount + SessionDb.DB.GetAllTreasureDice().Count();
            int count = SessionDb.DB.GetAllTreasureDice().Count() + characters.Count();
            DiceText.font = Resources.Load<Font>("Fonts/Default/Robert Petrick - Blowfish Regular");
            DiceText.text = count.ToString();
            alldiceCount = readyCharactersCount;
            if (readyCharactersCount < count)
            {
                // While some characters wait, a silent timer follows the last one by descending
                // diceEndTime and rebuilds the display when it ends.
                var character = characters.OrderByDescending(entity => entity.diceEndTime).FirstOrDefault();
                if (character != null)
                {
                    StartCoroutine("runDimeTimer", character);
                }
            }
        }
    }

    /// <summary>
    /// Shows the countdown, refreshed every 0.5 s. Once it reaches zero, the display is chosen
    /// again, and that restarts the right timer.
    /// </summary>
    IEnumerator updateDiceTimer(CharacterInfo info)
    {
        DiceText.font = Resources.Load<Font>("Fonts/Default/Robert Petrick - Blowfish Regular");
        int diff = int.Parse(info.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
        while(diff > 0)
        {
            diff = int.Parse(info.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
            DiceText.text = TimeCalculation.ConvertSecToString(diff);
            yield return new WaitForSeconds(0.5f);
        }
        showCharacterSpecificDiceTimer();
    }

    /// <summary>
    /// Polls every second without touching the label, then chooses the display again.
    /// </summary>
    IEnumerator runDimeTimer(CharacterInfo info)
    {
        int diff = int.Parse(info.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
        while (diff > 0)
        {
            diff = int.Parse(info.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
            yield return new WaitForSeconds(1f);
        }
        showCharacterSpecificDiceTimer();
    }

    /// <summary>
    /// Each token id's count is written to its own label. Start calls this once.
    /// </summary>
    public void SetTokenCount()
    {
        int mightCount = SessionDb.DB.GetTokenCount("o1441");
        mightText.text = mightCount.ToString();
        int scienceCount = SessionDb.DB.GetTokenCount("o1443");
        scienceText.text = scienceCount.ToString();
        int fireCount = SessionDb.DB.GetTokenCount("o1444");
        fireText.text = fireCount.ToString();
        int darkCount = SessionDb.DB.GetTokenCount("o1445");
        darkText.text = darkCount.ToString();
        int magicCount = SessionDb.DB.GetTokenCount("o1442");
        magicText.text = magicCount.ToString();
    }
    /// <summary>
    /// Switches between the normal and token HUD through the "Show" bool, and only when the target
    /// isn't already shown. Returning to the normal HUD also resets the buttons to their home
    /// state.
    /// </summary>
    public void ChangeHud(HudType type = HudType.normalHud)
    {
        switch (type)
        {
            case HudType.tokenHud:
                if (!tokenHudAnim.GetBool(showStr))
                {
                    tokenHudAnim.SetBool(showStr, true);
                    topHudAnim.SetBool(showStr, false);
                }

                break;
            case HudType.normalHud:
                if (!topHudAnim.GetBool(showStr))
                {
                    tokenHudAnim.SetBool(showStr, false);
                    topHudAnim.SetBool(showStr, true);
                    BackButton.SetActive(false);
                    SettingButton.SetActive(true);
                }
                break;
        }

    }

}
