/*
 * Fills a store pop-up for one dice product, runs its purchase and hands back to the dice panel
 * when it closes. SetData must run first: it stores the StoreInfo, reads the cost type from
 * productCostType, builds the reward list from the dice's rewards through AddFinalDiceReward, then
 * fills the texts and images in SetUI. BuyButtonClick takes one of three routes: IAP credits or a
 * store purchase for real-money items, or an AlertView confirmation for coins and gems, whose
 * callbacks deduct currency and call AddProduct. The alertView and fromIapCredits fields carry
 * state between a click and those callbacks. Remove rebuilds or reuses the dice panel, then
 * destroys this pop-up.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Linq;

public class StoreDiceInfoAlert : MonoBehaviour
{

    /// <summary>
    /// Set by SetData; every later method reads cost, product type and names from it, so none of
    /// them may run before SetData.
    /// </summary>
    private StoreInfo storeInfo;
    public Image mainDiceImage;
    public Image panelDiceImage;
    public Text diceName;
    public Text costText;
    public Text chanceText;
    public GameObject rewardCell;
    public GameObject possibleCard;
    public Sprite coinSprite;
    public GameObject diamondImage;
    private InappController inappController;
    /// <summary>
    /// Stays at its default value when productCostType matches none of the cost codes handled in
    /// SetData.
    /// </summary>
    Constants.Store_Type costType;

    /// <summary>
    /// Kept from BuyButtonClick until the confirm or update callback runs, so that the handlers can
    /// unsubscribe from the same AlertView they were added to.
    /// </summary>
    AlertView alertView;
    DicePanel _dicePanel;

	/// <summary>
	/// Not raised here; Remove hands its current handlers on to the DicePanel it opens.
	/// </summary>
	public event Action CloseButtonActionEvent;

	public Button costButton;
    // Use this for initialization
    void Start()
    {
        // Swaps in the font from Utility only when one is returned; otherwise the fonts set in the
        // prefab stay.
        if (Utility.GetFont() != null)
        {
            Font font = Utility.GetFont();
            chanceText.font = font;
            diceName.font = font;
            costText.font = font;
        }
    }

    public void SetData(StoreInfo info,DicePanel panel)
    {
        storeInfo = info;
        _dicePanel = panel;

        // productCostType is read as "<type>-<currency>". Only the cost-type code with a coins or
        // gems currency code sets costType, and coins also swap the diamond icon for coinSprite at
        // half scale.
        string[] splittedArray = info.productCostType.Split('-');
        string type = splittedArray[0];

        switch (type)
        {
            case Constants.Store_Category_ID.Categories.COST_TYPE_CODE:
                {
                    switch (splittedArray[1])
                    {
                        case Constants.Store_Category_ID.Categories.COINS_CODE:
                            {
                                costType = Constants.Store_Type.Coins;
                                if (diamondImage != null)
                                {
                                    diamondImage.transform.GetComponent<Image>().sprite = coinSprite;
                                    diamondImage.transform.localScale = new Vector2(0.5f, 0.5f);
                                }

                            }
                            break;

                        case Constants.Store_Category_ID.Categories.GEMS_CODE:
                            {
                                costType = Constants.Store_Type.Gems;
                            }
                            break;
                    }

                }
                break;
        }

        // The dice id is the part after the first '-' in productType. If GameDb finds no dice for
        // it, no reward cells are built.
        DiceInfo diceInfo = GameDb.DB.GetDiceById(storeInfo.productType.Split('-')[1]);
        if (diceInfo != null)
        {
            AddFinalDiceReward(diceInfo.diceRewards);
        }

        SetUI();

		// Loads the HUD only when none exists, because ShowDiceAnimation looks up its TopHUD
		// child.
		if(UIManager.Instance.HudControllerInstance == null)
		{
			LoadHud();
		}

        // Putting the "StoreDiceAlert" object last among its siblings makes UGUI draw it above
        // this panel. SetHandPosition is called by name after 0.2 s, so renaming that method
        // breaks the Invoke without any compile error.
        if (GameObject.Find("StoreDiceAlert") !=null)
		{
            GameObject.Find("StoreDiceAlert").transform.SetAsLastSibling();
            Invoke("SetHandPosition",0.2f);
        }

        SessionDb s = SessionDb.DB;
        int currentEpisode = s.GetCurrentEpisodeIndex();
        // The node is the finished-level count of the episode before the current index, plus one.
        // For example, index 1 with 3 finished levels gives node 4, which is below 5, so the buy
        // button is switched off.
        int currentNode = s.GetFinishedLevelsInEpisode(currentEpisode - 1) + 1;

        if(currentEpisode==1 && currentNode < 5)
        {
            costButton.interactable = false;
        }

    }

    void SetHandPosition()
    {
        // Moves the "StoreDiceAlert" object to a fixed anchored position of (-245, -393) after the
        // delay set in SetData.
        GameObject.Find("StoreDiceAlert").transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-245, -393);
    }

	public void LoadHud()
	{
		// Unity adds a clone suffix to instantiated objects, so the name is set back to the plain
		// prefab name.
		GameObject hudloader =  Instantiate(Resources.Load("Prefabs/HudCanvas")) as GameObject;
		hudloader.name = "HudCanvas";
	}

    private void SetUI()
    {
        diceName.text = storeInfo.name;

        // The title's line spacing depends on the language code: 0.7 for ru and tr, 1 with
        // geometry alignment for ko and ja, and 0.6 for every other language.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            diceName.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            diceName.lineSpacing = 1f;
            diceName.alignByGeometry = true;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            diceName.lineSpacing = 0.7f;
        }
        else
        {
            diceName.lineSpacing = 0.6f;
        }

        if (Utility.GetFont() != null)
        {
            diceName.font = Utility.GetFont();
        }

        Sprite diceImage = null;
        // A productType with a comma holds several dice, so the icon is looked up by the store
        // item id. A single dice uses its own code, and the id is the fallback when that lookup
        // fails. Both keys get the "_1" suffix.
        if (storeInfo.productType.Contains(","))
        {
            diceImage = Utility.GetIconsImage(storeInfo.id + "_1");
        }
        else
        {
            string code = storeInfo.productType.Split('-')[1];
            diceImage = Utility.GetIconsImage(code + "_1");
        }

        if (diceImage == null)
        {
            diceImage = Utility.GetIconsImage(storeInfo.id + "_1");
        }

        if (diceImage != null)
        {
            mainDiceImage.sprite = diceImage;
            panelDiceImage.sprite = diceImage;
        }

        // SetNativeSize runs even when no icon was found, so the images take the size of whatever
        // sprite the prefab already had.
        mainDiceImage.SetNativeSize();
        panelDiceImage.SetNativeSize();

        if (storeInfo.productCostAmount > 0 && costText != null)
        {
            costText.text = storeInfo.productCostAmount.ToString();
        }

        // Usd cost
        if (storeInfo.costUsd > 0)
        {
            // A real-money price uses the store's localised price text when there is one.
            // Otherwise it falls back to a dollar sign plus costUsd, so 4.99 shows as "$4.99".
            string localized_pricestr = inappController.getLocalisedPrice(storeInfo.productIdentifier);
            if (!string.IsNullOrEmpty(localized_pricestr))
            {
                costText.text = localized_pricestr;
            }
            else
            {
                costText.text = "$" + storeInfo.costUsd.ToString();
            }
        }
        else
        {
            if (!string.IsNullOrEmpty(storeInfo.productCostType))
            {
                diamondImage.SetActive(true);
            }
            costText.text = storeInfo.productCostAmount.ToString();
        }

        if (!string.IsNullOrEmpty(storeInfo.productCostType))
        {
            diamondImage.SetActive(true);
        }

        // This sets the icon's final state: hidden for a real-money price and shown for a coin or
        // gem price, whatever the lines above did.
        if (storeInfo.costUsd > 0)
        {
            diamondImage.SetActive(false);
        }
        else
        {
            diamondImage.SetActive(true);
        }

    }

    /// <summary>
    /// Set just before AddProduct when IAP credits pay for the item, passed on to PurchaseProduct,
    /// and cleared right after that call.
    /// </summary>
    bool fromIapCredits=false;
    public void BuyButtonClick()
    {

        bool ispurchase = false;
        // Real money goes to IAP credits or to a store purchase, and coins or gems go to the
        // confirmation alert. The button sound plays on every route.
        if (storeInfo.costUsd > 0)
        {
            ///IAP Credits
            if(SessionDb.DB!=null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits>0 && (Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits))
            {
                SessionDb.DB.IapCredits = SessionDb.DB.IapCredits - Mathf.CeilToInt(storeInfo.costUsd);
                if(SessionDb.DB.IapCredits <= 0)
                {
                    SessionDb.DB.isIAPConversion = false;
                }
                fromIapCredits = true;
                AddProduct();
            }
            else
            {
                // Without enough credits, the purchase runs through AddProduct after the switch.
                ispurchase = true;
            }
        }
        else
        {
            switch (costType)
            {
                case Constants.Store_Type.Gems:
                    {
                        // When the gem balance check passes, the purchase waits on the current
                        // AlertView. UpdatePurchase(true) deducts gems and grants the dice, and
                        // AlertDismissAction(true) unsubscribes and plays the fly-in animation.
                        if (SessionDb.DB.currency.Contains(CurrencyType.Gems, storeInfo.productCostAmount))
                        {
                            alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
                            alertView.StoreType(storeInfo);
                            alertView.AlertDismissAction += GemsUsedToPurchaseConfirmed;
                            alertView.UpdatePurchase += GemsUsedToPurchaseUpdate;
                        }
                        else
                        {
                            // With too few gems, nothing is deducted. The shortfall is logged with
                            // the expected and current gem counts, and the current alert's right
                            // button is shown.
                            SessionDb s = SessionDb.DB;
                            int currentEpisode = s.GetCurrentEpisodeIndex();
                            int currentNode = s.GetFinishedLevelsInEpisode(currentEpisode - 1) + 1;
                            Dictionary<string, object> analyticsParams = new Dictionary<string, object>();

                            analyticsParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                            analyticsParams.Add("currentNode", currentNode);
                            analyticsParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                            analyticsParams.Add("expectedGems", storeInfo.productCostAmount);
                            analyticsParams.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
                            analyticsParams.Add("drivenType", "Store");

                            if (SessionDb.DB != null)
                            {
                                analyticsParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                                analyticsParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                            }

                            AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", analyticsParams);
                            GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
                        }
                    }
                    break;

                case Constants.Store_Type.Coins:
                    {
                        // The coin route adds the same two handlers, then calls the alert's
                        // right-button handler twice itself instead of waiting for the player. The
                        // fly-in animation starts here, not from the dismiss handler.
                        if (SessionDb.DB.currency.Contains(CurrencyType.Coins, storeInfo.productCostAmount))
                        {
                            alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
                            alertView.StoreType(storeInfo);
                            alertView.AlertDismissAction += CoinsUsedToPurchaseConfirmed;
                            alertView.UpdatePurchase += CoinsUsedToPurchaseUpdate;

                            alertView.OnRightButtonClick();
                            alertView.OnRightButtonClick();
                            ShowDiceAnimation();

                            // Tutorial counting. Any buy costing more than 101 coins sets the
                            // count straight to 2; cheaper buys add 1. Only a count above 2 ends
                            // the tutorial, which turns off the button and removes
                            // "StoreDiceAlert". For example, counts of 0, then 1, then 2 bring
                            // cheap buys through the first, second and third events, and the third
                            // buy ends the tutorial.
                            if(SessionDb.DB.isLootDiceTutorial == false)
                            {
                                if (storeInfo.productCostAmount > 101)
                                {
                                    SessionDb.DB.LootDiceCount = 2;
                                }
                                else
                                {
                                    SessionDb.DB.LootDiceCount++;
                                }

                                if(SessionDb.DB.LootDiceCount > 2)
                                {
                                    SessionDb.DB.isLootDiceTutorial = true;
                                    costButton.interactable = false;
                                    if(GameObject.Find("StoreDiceAlert")!=null)
                                    {
                                        Destroy(GameObject.Find("StoreDiceAlert").gameObject);
                                    }
                                }

                                Dictionary<string, object> analyticsParams = new Dictionary<string, object>();
                                // The tutorial events always report episode 1 and the battle from
                                // the first episode's finished-level count.
                                analyticsParams.Add("Battle_Code", !string.IsNullOrEmpty(RewardsHandler.Instance.episodeCode) ? RewardsHandler.Instance.episodeCode : string.Empty);
                                analyticsParams.Add("Current_Episode", 1);
                                analyticsParams.Add("Current_Battle", SessionDb.DB.GetFinishedLevelsInEpisode(0) + 1);
                                analyticsParams.Add("Coins_Used", storeInfo.productCostAmount);
                                analyticsParams.Add("Current_Coins", SessionDb.DB.currency.Get(CurrencyType.Coins));
                                analyticsParams.Add("Panel_Name", "StoreDiceInfo");

                                if(SessionDb.DB.LootDiceCount==1)
                                {                                   
                                    AnalyticsManager.FireAnalyticsEvent("Tap_On_First_Dice_Buy", analyticsParams);
                                }
                                else if (SessionDb.DB.LootDiceCount == 2)
                                {
                                    AnalyticsManager.FireAnalyticsEvent("Tap_On_Second_Dice_Buy", analyticsParams);
                                }
                                else if (SessionDb.DB.LootDiceCount == 3)
                                {
                                    AnalyticsManager.FireAnalyticsEvent("Tap_On_Third_Dice_Buy", analyticsParams);
                                }

                            }
                            else if(SessionDb.DB.isSimpleLootDiceTutorial == false)
                            {
                                if (storeInfo.productCostAmount > 101)
                                {
                                    SessionDb.DB.simpleLootDiceCount = 2;
                                }
                                else
                                {
                                    SessionDb.DB.simpleLootDiceCount++;
                                }

                                if (SessionDb.DB.simpleLootDiceCount > 1)
                                {
                                    SessionDb.DB.isSimpleLootDiceTutorial = true;
                                    costButton.interactable = false;
                                    if (GameObject.Find("StoreDiceAlert") != null)
                                    {
                                        Destroy(GameObject.Find("StoreDiceAlert").gameObject);
                                    }
                                }

                                Dictionary<string, object> analyticsParams = new Dictionary<string, object>();
                                analyticsParams.Add("Battle_Code", !string.IsNullOrEmpty(RewardsHandler.Instance.episodeCode) ? RewardsHandler.Instance.episodeCode : string.Empty);
                                analyticsParams.Add("Current_Episode", 1);
                                analyticsParams.Add("Current_Battle", SessionDb.DB.GetFinishedLevelsInEpisode(0) + 1);
                                analyticsParams.Add("Coins_Used", storeInfo.productCostAmount);
                                analyticsParams.Add("Current_Coins", SessionDb.DB.currency.Get(CurrencyType.Coins));
                                analyticsParams.Add("Panel_Name", "StoreDiceInfo");

                                // Any count other than 1 reports the second-buy event.
                                if (SessionDb.DB.simpleLootDiceCount == 1)
                                {
                                    AnalyticsManager.FireAnalyticsEvent("Tap_On_First_Dice_Buy", analyticsParams);
                                }
                                else
                                {
                                    AnalyticsManager.FireAnalyticsEvent("Tap_On_Second_Dice_Buy", analyticsParams);
                                }
                            }
                        }
                        else
                        {
                            // With too few coins, nothing is bought and only the alert's right
                            // button is shown.
                            GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
                        }
                    }
                    break;
            }
        }

        if (ispurchase)
        {
            AddProduct();
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
    }

    /// <summary>
    /// The coins are deducted here, and only on confirmation; the handler then unsubscribes so that
    /// a later update from the same alert cannot charge twice.
    /// </summary>
    private void CoinsUsedToPurchaseUpdate(bool isConfirmed)
    {
        if (isConfirmed)
        {
            SessionDb.DB.currency.Deduct(CurrencyType.Coins, storeInfo.productCostAmount, "Store");

            AddProduct();
            alertView.UpdatePurchase -= CoinsUsedToPurchaseUpdate;
        }
    }

    private void GemsUsedToPurchaseUpdate(bool isConfirmed)
    {
        if (isConfirmed)
        {
            // Gems are deducted before the dice are granted. The purchase then counts toward any
            // active Purchase quest, keyed by the two parts of productType.
            SessionDb.DB.currency.Deduct(CurrencyType.Gems, storeInfo.productCostAmount, "Store");

            AddProduct();
            alertView.UpdatePurchase -= GemsUsedToPurchaseUpdate;

            bool isQuest = QuestController.Instance.CheckQuestActivity(QuestActivity.Purchase, storeInfo.productType.Split('-')[0], storeInfo.productType.Split('-')[1]);
            if (isQuest)
            {
                QuestController.Instance.AddCountForType(QuestActivity.Purchase, 1, storeInfo.productType.Split('-')[0], storeInfo.productType.Split('-')[1]);
            }
        }

    }

    /// <summary>
    /// Dropping alertView here means a new BuyButtonClick must fetch the current alert again.
    /// </summary>
    private void GemsUsedToPurchaseConfirmed(bool isConfirmed)
    {
        if (isConfirmed)
        {
            alertView.AlertDismissAction -= GemsUsedToPurchaseConfirmed;
            alertView = null;
            ShowDiceAnimation();
        }
    }

    /// <summary>
    /// No animation here, because the coin route already started it in BuyButtonClick.
    /// </summary>
    private void CoinsUsedToPurchaseConfirmed(bool isConfirmed)
    {
        if (isConfirmed)
        {
            alertView.AlertDismissAction -= CoinsUsedToPurchaseConfirmed;
            alertView = null;
        }
    }

    private void AddProduct()
    {
        // Real-money items are passed to the in-app controller only when the internet is
        // reachable; otherwise only the no-connection alert is shown. Offer analytics fire only
        // for items whose timeForOffer is set and not "0".
        if (storeInfo.costUsd > 0)
        {
            if (Utility.IsInternetAvailable())
            {
                inappController.PurchaseProduct(storeInfo, fromIapCredits);
                fromIapCredits = false;

                if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
                {
                    GameManager.Instance.OfferTapAnalytics("Store", storeInfo);
                }
            }
            else
            {
                GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
            }

        }
        else
        {

            string eventName = string.Empty;
            Dictionary<string, object> analyticsParams = new Dictionary<string, object>();

            analyticsParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));

            analyticsParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());


            // Only the currency that matches costType is added to the analytics; a cost type that
            // matched nothing adds neither.
            switch (costType)
            {
                case Constants.Store_Type.Gems:
                    analyticsParams.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
                    analyticsParams.Add("gemsUsed", storeInfo.productCostAmount);
                    break;

                case Constants.Store_Type.Coins:
                    analyticsParams.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins));
                    analyticsParams.Add("coinsUsed", storeInfo.productCostAmount);
                    break;
            }

            // Splitting on both ',' and '-' gives type and code in turns, so the odd indexes hold
            // the dice codes. For example, "a-X,b-Y" becomes [a, X, b, Y] and grants X and Y, and
            // productAmount 2 grants four dice in all. Each dice is stamped with the current
            // server time.
            for (int i = 0; i < storeInfo.productAmount; i++)
            {
                string[] dice = storeInfo.productType.Split(new char[] { ',', '-' });

                for (int j = 1; j < dice.Length; j = j + 2)
                {
                    string diceCode = dice[j];

                    TreasureDiceInfo treasure = new TreasureDiceInfo();
                    treasure.endTime = ServerTimer.Instance.TimeStamp;
                    treasure.tresureCode = diceCode;
                    treasure.name = storeInfo.title;

                    SessionDb.DB.AddTreasureDice(treasure);

                    RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
                }
            }

            analyticsParams.Add("diceName", storeInfo.name);
            analyticsParams.Add("panelName", "Dice Panel");

			if (SessionDb.DB != null)
			{
				analyticsParams.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
				analyticsParams.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}

            eventName = "Purchase_Dice_Buy";

            // Firing analytic event
            if (!string.IsNullOrEmpty(eventName))
            {
                AnalyticsManager.FireAnalyticsEvent (eventName, analyticsParams);
            }

            // The game is saved after the dice and analytics, so the new dice are stored.
            GameManager.Instance.SaveGame(GameSavingStates.CurrencyConversion);

        }
    }

	private void AddFinalDiceReward(CombatReward[] diceRewards)
	{
		float possibleChance = 0f;

		// The oc71 entries only feed the chance text and the separate card; their
		// distributionPercentage values are summed. For example, 2.5 and 1.5 give "4% chance".
		CombatReward[] filteredArray = Array.FindAll (diceRewards, pr => pr.categoryCode == "oc71");
		for (int i = 0; i < filteredArray.Length; i++) {
			possibleChance += filteredArray [i].distributionPercentage;
		}

		// Entries with an empty category code are left out of the reward cells.
		CombatReward[] mainArray = Array.FindAll (diceRewards, pr => pr.categoryCode != "oc71" && pr.categoryCode != string.Empty);


		List<CombatReward> list = new List<CombatReward> ();

		CombatReward reward1 = new CombatReward ();
		float totalMinAmount1 = 0f;
		float totalMaxAmount1 = 0f;
		float totalMinAmount1_Copy = 0f;
		float totalMaxAmount1_Copy = 0f;

		// For oc52, oc50 and oc88, only the first entry is shown, with its min and max replaced by
		// the sums over all entries with that code. For example, oc52 entries of 10–20 and 5–15
		// show as one cell of 15–35. The original values are saved in the _Copy variables.
		reward1 = Array.Find (mainArray, r => r.categoryCode == "oc52");
		if (reward1 != null)
		{
			totalMinAmount1_Copy = reward1.minAmount;
			totalMaxAmount1_Copy = reward1.maxAmount;
			for (int i = 0; i < mainArray.Length; i++) 
			{
				if (mainArray [i].categoryCode == "oc52") 
				{
					totalMinAmount1 += mainArray [i].minAmount;
					totalMaxAmount1 += mainArray [i].maxAmount;
				}
			}
			reward1.minAmount = totalMinAmount1;
			reward1.maxAmount = totalMaxAmount1;
			list.Add (reward1);
		}

		CombatReward reward2 = new CombatReward ();
		float totalMinAmount2 = 0f;
		float totalMaxAmount2 = 0f;

		float totalMinAmount2_Copy = 0f;
		float totalMaxAmount2_Copy = 0f;

		reward2 = Array.Find (mainArray, r => r.categoryCode == "oc50");
		if (reward2 != null)
		{
			totalMinAmount2_Copy = reward2.minAmount;
			totalMaxAmount2_Copy = reward2.maxAmount;
			for (int i = 0; i < mainArray.Length; i++) 
			{
				if (mainArray [i].categoryCode == "oc50") 
				{
					totalMinAmount2 += mainArray [i].minAmount;
					totalMaxAmount2 += mainArray [i].maxAmount;
				}
			}
			reward2.minAmount = totalMinAmount2;
			reward2.maxAmount = totalMaxAmount2;
			list.Add (reward2);
		}

		CombatReward reward3 = new CombatReward ();
		float totalMinAmount3 = 0f;
		float totalMaxAmount3 = 0f;

		float totalMinAmount3_Copy = 0f;
		float totalMaxAmount3_Copy = 0f;

		reward3 = Array.Find (mainArray, r => r.categoryCode == "oc88");
		if (reward3 != null)
		{
			totalMinAmount3_Copy = reward3.minAmount;
			totalMaxAmount3_Copy = reward3.maxAmount;
			for (int i = 0; i < mainArray.Length; i++) 
			{
				if (mainArray [i].categoryCode == "oc88") 
				{
					totalMinAmount3 += mainArray [i].minAmount;
					totalMaxAmount3 += mainArray [i].maxAmount;
				}
			}
			reward3.minAmount = totalMinAmount3;
			reward3.maxAmount = totalMaxAmount3;
			list.Add (reward3);
		}

		// All other categories are added one by one, after the three merged ones.
		for (int i = 0; i < mainArray.Length; i++) 
		{
			if (mainArray [i].categoryCode == "oc50") 
			{
				continue;
			}

			if(mainArray [i].categoryCode == "oc52")
			{
				continue;
			}

			if(mainArray [i].categoryCode == "oc88")
			{
				continue;
			}

			list.Add (mainArray [i]);
		}

		// Each clone is added as the template's last sibling, and the list is walked backwards, so
		// the cells appear in reverse list order.
		for (int i = list.Count - 1; i >= 0; i--) 
		{
			DiceRewardInfo cell = Instantiate (rewardCell).GetComponent<DiceRewardInfo> ();
			cell.transform.SetParent (rewardCell.transform.parent, false);
			cell.SetData (list [i]);
		}

		// The merged entries are the same objects as in the dice's reward array, so their original
		// min and max are written back once the cells have been filled.
		if (reward1 != null)
		{
			reward1.minAmount = totalMinAmount1_Copy;
			reward1.maxAmount = totalMaxAmount1_Copy;
		}
		if (reward2 != null)
		{
			reward2.minAmount = totalMinAmount2_Copy;
			reward2.maxAmount = totalMaxAmount2_Copy;
		}
		if (reward3 != null)
		{
			reward3.minAmount = totalMinAmount3_Copy;
			reward3.maxAmount = totalMaxAmount3_Copy;
		}

		// The separate card shows only the first oc71 entry, and only when the summed chance is
		// above zero.
		if (possibleChance <= 0) 
		{
			possibleCard.SetActive (false);
		} 
		else 
		{
			DiceRewardInfo dRewardInfo = possibleCard.GetComponent<DiceRewardInfo> ();
			dRewardInfo.SetData (filteredArray [0]);
		}

		// The template is hidden only after cloning, so the clones keep the active state they had
		// when copied.
		rewardCell.SetActive (false);


		if (chanceText != null) 
		{
			chanceText.text = possibleChance.ToString () + "% " + LocalizationManager.Instance.GetText ("chance");
		}
	}

	public void CloseAction()
	{
        // The panel cannot close while a "StoreDiceAlert" object exists; otherwise the Animator
        // gets the "SlideBack" trigger.
        if(GameObject.Find("StoreDiceAlert")!=null)
        {
            return;
        }

		GetComponent<Animator> ().SetTrigger ("SlideBack");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

	public void Remove() {

		// A new dice panel is set up only when none tagged "DicePanel" exists. It reuses the panel
		// from Globals or loads the prefab, and is placed under the HUD, the canvas's "Level"
		// child, or the canvas itself.
		if(GameObject.FindWithTag("DicePanel") == null)
		{
			GameObject panelObject = Globals.Instance.dicePanelObject;

			if(panelObject==null)
			{
				panelObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
			}
			panelObject.SetActive(true);

			if(UIManager.Instance.HudControllerInstance!=null)
			{
				panelObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
			}
			else
			{
                if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
                {
                    GameObject currentLevelObject = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                    panelObject.transform.SetParent(currentLevelObject.transform, false);
                    currentLevelObject.transform.SetAsLastSibling();
                }
                else
                {
                    panelObject.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
                }
            }
			panelObject.transform.localScale = Vector3.one;
            panelObject.GetComponent<DicePanel>().SetData("StoreDiceInfo");
            // Inside its own class, the event name gives the delegates subscribed right now, so
            // later subscribers to this alert are not passed on. If none are subscribed, nothing
            // is added.
            panelObject.GetComponent<DicePanel>().CloseButtonActionEvent += CloseButtonActionEvent;
		}
		Destroy(this.gameObject);
	}

    private void ShowDiceAnimation()
    {
        GameObject diceObj = Resources.Load("Prefabs/UI/Other/Dice") as GameObject;

        // The sprite is set on the loaded prefab itself, so each clone made from it starts with
        // the shown dice icon.
        diceObj.transform.GetComponent<Image>().sprite = mainDiceImage.sprite;

        Transform firstSource = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform;
        Transform destination = mainDiceImage.transform;
        Transform destinationDice = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD/DicePanel/Panel/DiceCircle/IconParent/Icon").transform;
        int numOfCoins = 1;

        // The animation runs only when the prefab and all three transforms were found. numOfCoins
        // is 1, so one dice flies.
        if (diceObj != null && firstSource != null  && destination != null && destinationDice != null)
        {
            Sequence coinSequence = DOTween.Sequence ();

            for (int i = 0; i < numOfCoins; i++)
            {
                var dice = GameObject.Instantiate(diceObj);
                if (dice != null)
                {
                    dice.transform.SetParent(firstSource, false);
                    dice.transform.SetAsLastSibling();
                    // The clone starts at the main dice image's world position, rotation and
                    // scale. It stays hidden until its sequence starts, so it does not show during
                    // the delay.
                    dice.transform.position = destination.position;
                    dice.transform.rotation = destination.rotation;
                    dice.transform.localScale = destination.localScale;
                    dice.SetActive(false);
                    Sequence singleCoinSequence = DOTween.Sequence();
                    // Over 0.75 s the clone makes one jump with power -25 to the HUD dice icon,
                    // while its rotation and scale blend to match that icon. It is destroyed at
                    // the end.
                    singleCoinSequence.Join(dice.transform.DOJump(destinationDice.position, -25, 1, 0.75f, false));
                    singleCoinSequence.Join(dice.transform.DORotateQuaternion(destinationDice.rotation, 0.75f));
                    singleCoinSequence.Join(dice.transform.DOScale(destinationDice.localScale, 0.75f));
                    singleCoinSequence.OnStart(() =>
                    {
                        dice.SetActive(true);
                    });
                    singleCoinSequence.OnComplete(() =>
                    {
                        if (dice != null)
                        {
                            Destroy(dice);
                        }
                    });
                    // The outer sequence plays its parts together, with linear easing and a 0.125
                    // s start delay.
                    coinSequence.Join(singleCoinSequence).SetEase(Ease.Linear).SetDelay(0.125f);
                }
            }

			coinSequence.OnStart(delegate{});
			// When the fly-in ends, the collect sound plays and the HUD dice animator gets
			// "DiceBounce".
			coinSequence.OnComplete(() =>
				{
					GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Collect_Rewards);
					UIManager.Instance.HudControllerInstance.diceAnim.SetTrigger("DiceBounce");
				});
			coinSequence.Play ();
		}
	}
}
