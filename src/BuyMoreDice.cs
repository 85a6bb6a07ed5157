/*
 * Drives the dice panel's buy area, which shows either a generic buy panel or one timed store
 * offer picked at random, with its icon, price, tag text and countdown. SetUI picks the offer and
 * subscribes to the shared InappController purchase event. GotoStore either buys that offer
 * through AddProduct or goes to the store. onInappResult grants the bought dice, ends the offer's
 * countdown, unsubscribes and calls SetUI again so another offer or the generic panel takes its
 * place. setTimer and the once-per-second updateTimerText share leftTime, offerInfo and storeInfo,
 * and disable the buy button when time runs out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class BuyMoreDice : MonoBehaviour
{
    public GameObject dicePanel;
    public GameObject buyMorePanel;
    public GameObject diceOfferPanel;
    public Text costText;
    public Text titleText;
    public Image offerIcon;
    public GameObject offerPanel;
    public Text offerText;
    public Text timerText;
    public Text subTitleText;
    public Button buyOfferButton;
    /// <summary>
    /// The offer on display, set in SetUI; the purchase, result and timer code all read it.
    /// </summary>
    private StoreInfo storeInfo;
    private InappController inappController;
    /// <summary>
    /// Set only while an offer is displayed; GotoStore uses it to choose between buying and opening
    /// the store.
    /// </summary>
    private bool _isOfferShowing;
    /// <summary>
    /// Session record holding a local-time offer's end timestamp; null for offers whose time comes
    /// from the timeForOffer string.
    /// </summary>
    private OfferInfo offerInfo;
    /// <summary>
    /// Seconds remaining as last computed; updateTimerText formats this value before refreshing it.
    /// </summary>
    private int leftTime;

    void Start()
    {
        SetUI();
        if (Utility.GetFont() != null)
        {
            subTitleText.font = Utility.GetFont();
            titleText.font = Utility.GetFont();
        }
        // Korean text gets its own line spacing for the title and subtitle.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
        {
            subTitleText.lineSpacing = 1.1f;
            titleText.lineSpacing = 1f;
        }
    }


    void SetUI()
    {
        _isOfferShowing = false;
        // Candidates are stores with a timed offer (timeForOffer neither empty nor "0") whose
        // productType, up to the first '-', equals a fixed code; entries Utility.IsParentShowing
        // accepts or Utility.IsValid rejects are then dropped.
        List<StoreInfo> tempList =
            GameManager.Instance.gameDb.stores.FindAll(
                obj => (!string.IsNullOrEmpty(obj.timeForOffer)&& obj.timeForOffer != "0") &&
                       (obj.productType.Split('-')[0] == ("oc78")));
        tempList.RemoveAll(Utility.IsParentShowing);
        tempList.RemoveAll(info => !Utility.IsValid(info));
        tempList.Sort((x, y) => x.offerDisplayOrder.CompareTo(y.offerDisplayOrder));
        if (tempList != null && tempList.Count > 0)
        {
            buyMorePanel.SetActive(false);
            diceOfferPanel.SetActive(true);
            // The int overload of Random.Range excludes the upper bound, so the index falls in
            // 0..Count-1 and each remaining offer is equally likely.
            int randomIndex = UnityEngine.Random.Range(0, tempList.Count);
            if (randomIndex < 0)
            {
                randomIndex = 0;
            }

            storeInfo = tempList[randomIndex];
            _isOfferShowing = true;
            titleText.text = storeInfo.title;
            // Icons are looked up by the store id plus "_1"; if none is found, a fixed default
            // icon is used.
            offerIcon.sprite = Utility.GetIconsImage(storeInfo.id + "_1");
            if (offerIcon.sprite == null)
            {
                offerIcon.sprite = Utility.GetIconsImage("o1398_1");
            }
            offerIcon.SetNativeSize();
            inappController = GameManager.Instance.GetComponent<InappController>();
            // Only paid offers listen for purchase results; OnDestroy and onInappResult remove
            // this handler again.
            if (storeInfo.costUsd > 0)
            {
                inappController.InAppPurchaseAction += onInappResult;
            }

            if (storeInfo.costUsd > 0)
            {
                // The store's localized price string is preferred; if it is empty, the USD cost is
                // shown instead, so 4.99 appears as "$4.99".
                string costString = inappController.getLocalisedPrice(storeInfo.productIdentifier);
                if (!string.IsNullOrEmpty(costString))
                {
                    costText.text = costString;
                }
                else
                {
                    costText.text = "$" + storeInfo.costUsd.ToString();
                }
            }

            if (!string.IsNullOrEmpty(storeInfo.offerString))
            {
                offerPanel.SetActive(true);
                offerText.text = storeInfo.offerString;
            }
            else if (offerPanel != null)
            {
                offerPanel.SetActive(false);
            }

            // Always true for a chosen offer because of the filter above, so every displayed offer
            // starts a countdown.
            if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
            {
                setTimer(storeInfo.timeForOffer);
            }

            if (!string.IsNullOrEmpty(storeInfo.subTitle) && subTitleText != null)
            {
                subTitleText.text = storeInfo.subTitle;
            }
            else if (subTitleText != null)
            {
                subTitleText.text = string.Empty;
            }
        }
        else
        {
            // With no qualifying offer, the generic buy panel replaces the offer panel.
            buyMorePanel.SetActive(true);
            diceOfferPanel.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing stops the long-lived controller from calling back into this destroyed
        // component.
        if (inappController != null)
        {
            inappController.InAppPurchaseAction -= onInappResult;
        }
    }

    public void GotoStore()
    {
        // Taps are ignored while an object named StoreDiceAlert exists or a dynamic tutorial is
        // running.
        if (GameObject.Find("StoreDiceAlert") != null || TutorialController.Instance.IsDynamicTutorialRunning)
            return;
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (_isOfferShowing)
        {
            AddProduct();
            GameManager.Instance.OfferTapAnalytics("My_Dice", storeInfo);
        }
        else
        {
            // From combat, the game switches to the map and stores the Gems tab and the store
            // screen path in UILocalStatus.
            if (GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
            {
                UIManager.Instance.SwitchToMap();
                UILocalStatus.SetStoreScreenType("Gems");
                UILocalStatus.SetScreenPath("Store/StoreScreen");
            }
            else
            {
                // Outside combat, the dice panel plays its slide-back animation now and OpenStore
                // runs half a second later.
                Invoke("OpenStore", 0.5f);
                dicePanel.GetComponent<Animator>().SetTrigger("SlideBack");
            }
        }
    }

    void OpenStore()
    {
        // The store screen is created and sent to its dice section through HudButtonClick. The
        // main menu is hidden if an object with that tag is found.
        StoreScreen screen = UIManager.Instance.CreateScreen("Store/StoreScreen", false, true).GetComponent<StoreScreen>();
        screen.HudButtonClick("Dice", "claim_Dice");
        if (GameObject.FindGameObjectWithTag("MainMenu") != null)
        {
            GameObject.FindGameObjectWithTag("MainMenu").SetActive(false);
        }

        // The dice panel is destroyed only after the store screen exists.
        Destroy(dicePanel);
    }

    void AddProduct()
    {
        // When offline, a tap only shows the no-connection alert and no purchase starts.
        if (Utility.IsInternetAvailable())
        {
            // When IAP conversion is on and the credits cover the cost, the cost rounded up is
            // deducted and PurchaseProduct gets true instead of false. For example, costUsd 4.99
            // with 5 credits leaves 0, which also turns conversion off.
            if (SessionDb.DB != null && SessionDb.DB.isIAPConversion &&
                SessionDb.DB.IapCredits > 0 && storeInfo.costUsd <= SessionDb.DB.IapCredits)
            {
                SessionDb.DB.IapCredits -= Mathf.CeilToInt(storeInfo.costUsd);
                if (SessionDb.DB.IapCredits <= 0)
                {
                    SessionDb.DB.isIAPConversion = false;
                }
                inappController.PurchaseProduct(storeInfo, true, 1);
            }
            else
            {
                inappController.PurchaseProduct(storeInfo, false, 1);
            }
        }
        else
        {
            GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
        }
    }

    void onInappResult(StoreInfo purchased, bool status)
    {
        // The controller reports results for every product, so only results for the displayed
        // offer are handled, and a failed purchase changes nothing.
        if (purchased.id == storeInfo.id)
        {
            if (status)
            {
                // inAppRewardsAdded lives on the shared controller. This handler sets it and
                // returns early if it is already set, so the same success cannot grant rewards
                // twice.
                if (inappController.inAppRewardsAdded)
                {
                    return;
                }

                inappController.inAppRewardsAdded = true;
                // Rewards repeat productAmount times. productType is split on ',' and '-', and
                // every odd index is a treasure code. A hypothetical "p-A,p-B" gives [p, A, p, B],
                // adding one dice each for A and B per repetition, each stamped with the current
                // timer time.
                for (int i = 0; i < storeInfo.productAmount; i++)
                {
                    string[] itemList = storeInfo.productType.Split(',', '-');
                    for (int j = 1; j < itemList.Length; j += 2)
                    {
                        string treasureCode = itemList[j];
                        TreasureDiceInfo newTempInfo = new TreasureDiceInfo();
                        newTempInfo.endTime = ServerTimer.Instance.TimeStamp;
                        newTempInfo.tresureCode = treasureCode;
                        newTempInfo.name = storeInfo.name;
                        SessionDb.DB.AddTreasureDice(newTempInfo);
                        RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
                    }

                    // Analytics are sent once per repetition, not once per purchase.
                    GameManager.Instance.InAppAnalytics("My_Dice", storeInfo);
                }

                // The stored offer window ends now and the per-second countdown stops.
                if (offerInfo != null)
                {
                    offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                }
                CancelInvoke("updateTimerText");



                if (storeInfo.offerBasedOnInstall)
                {
                    if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
                    {
                        if (offerInfo != null)
                        {
                            offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
                        }

                        // Unity's overloaded equality makes a destroyed component compare equal to
                        // null, so the timer text is only touched while this component is still
                        // alive.
                        if (this != null)
                        {
                            CancelInvoke("updateTimerText");
                            timerText.text = LocalizationManager.Instance.GetText("expired");
                        }
                    }
                }
                else if (storeInfo.purchaseCounter > 0)
                {
                    // Offers with a purchase counter record the purchase. An existing session
                    // record gets its purchased count raised by one and its dates refreshed from
                    // the store, then AddOffer is called with a count of 1 and the same window.
                    offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(
                        obj => obj.code == storeInfo.id);
                    if (offerInfo != null)
                    {
                        offerInfo.offerPurchasedCount += 1;
                        offerInfo.offerStartDate = storeInfo.offerStartTime;
                        offerInfo.offerEndDate = storeInfo.offerEndTime;
                    }

                    SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, 0, false, 1, storeInfo.offerStartTime,
                        storeInfo.offerEndTime);
                }

                // The timer shows the Expired text whichever branch ran.
                timerText.text = LocalizationManager.Instance.GetText("Expired");
                // The handler is removed and the reference cleared before SetUI, which subscribes
                // again only if it picks another paid offer, so no second subscription is left
                // beside this one.
                if (inappController != null)
                {
                    inappController.InAppPurchaseAction -= onInappResult;
                    inappController = null;
                }

                SetUI();
                // The dice list is refreshed so the new dice appear, followed by the offer count.
                dicePanel.GetComponent<DicePanel>().SetTreasureDiceContent();
                RewardsSession.Instance.ChangeOfferCount();
            }
        }
    }

    private void setTimer(string timeForEvent)
    {
        // Local-time offers keep a fixed end timestamp in the offer session. The first view stores
        // now plus timeForOffer seconds (now + 3600 for "3600"), and later views take leftTime
        // from that stored end, so they continue the same countdown.
        if (storeInfo.isLocalTime)
        {
            offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(
                obj => obj.code == storeInfo.id);
            if (offerInfo == null)
            {
                // timeForOffer must be a whole number of seconds here, because int.Parse throws
                // otherwise.
                leftTime = int.Parse(storeInfo.timeForOffer);
                SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id,
                    ServerTimer.Instance.ServerTimeStamp + leftTime, false, 0, null, null);
                offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(
                    obj => obj.code == storeInfo.id);
            }
            else
            {
                leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
            }
        }
        else
        {
            // Other offers have no session record. leftTime comes from TimeCalculation on the
            // timeForOffer string, and a null offerInfo makes updateTimerText use the same source.
            offerInfo = null;
            leftTime = (int) TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
        }

        // The first value is shown at once, then refreshed every second.
        updateTimerText();
        InvokeRepeating("updateTimerText", 1.0f, 1.0f);
    }

    void updateTimerText()
    {
        // The string is built from the previous leftTime; the value computed further down is shown
        // on the next call.
        TimeSpan time = TimeSpan.FromSeconds(leftTime);
        int days = time.Days;
        int hours = time.Hours;
        int minutes = time.Minutes;
        int seconds = time.Seconds;
        string timeString = string.Empty;
        bool timeOut = false;
        // Zero components other than seconds are left out. For example, 90061 seconds gives "1d 1h
        // 1m 1s" and 86405 gives "1d 5s".
        if (days > 0)
        {
            if (hours > 0)
            {
                if (minutes > 0)
                {
                    timeString = days + "d " + hours + "h " + minutes + "m " + seconds + "s";
                }
                else
                {
                    timeString = days + "d " + hours + "h " + seconds + "s";
                }
            }
            else if (minutes > 0)
            {
                timeString = days + "d " + minutes + "m " + seconds + "s";
            }
            else
            {
                timeString = days + "d " + seconds + "s";
            }
        }
        else if (hours > 0)
        {
            if (minutes > 0)
            {
                timeString = hours + "h " + minutes + "m " + seconds + "s";
            }
            else
            {
                timeString = hours + "h " + seconds + "s";
            }
        }
        else if (minutes > 0)
        {
            timeString = minutes + "m " + seconds + "s";
        }
        else
        {
            timeString = seconds + "s";
        }

        // TimeSpan components carry the sign of the whole value, so any negative leftTime makes at
        // least one of them negative; -5 gives seconds of -5.
        if (days < 0 || hours < 0 || minutes < 0 || seconds < 0)
        {
            timeOut = true;
        }

        if (offerInfo != null)
        {
            leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
        }
        else
        {
            leftTime = (int) TimeCalculation.GetTotalRemainingSeconds(storeInfo.timeForOffer);
        }

        // If the previous value was already negative, the text shows Expired and the button is
        // disabled, but the repeating call keeps running. If the value only just went negative,
        // the timer stops and the timer text and its parent are hidden.
        if (timeOut)
        {
            timerText.text = LocalizationManager.Instance.GetText("Expired");
            buyOfferButton.interactable = false;
        }
        else if (leftTime < 0)
        {
            CancelInvoke("updateTimerText");
            timerText.gameObject.SetActive(false);
            timerText.transform.parent.gameObject.SetActive(false);
            buyOfferButton.interactable = false;
        }
        else
        {
            timerText.text = timeString;
        }


    }
}
