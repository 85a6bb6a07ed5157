/*
 * Drives one promotional store offer card. SetData looks up the StoreInfo named by the
 * announcement's first offer entry, works out which currency pays for it, subscribes to in-app
 * purchase results for real-money offers, fills the UI and randomly swaps the sides of the buy and
 * not-now buttons. BuyButtonAction routes real-money offers through IAP credits or a store
 * purchase. Currency offers go through a confirmation alert whose callback deducts the cost and
 * calls AddProduct. Store results come back through onInappResult, which grants the reward and
 * destroys the card, while a repeating invoke keeps the countdown of timed offers current.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using System;

public class AnnoucementCell: MonoBehaviour
{
	public Image icon;
	public Transform costButtonTransform;
	public Transform notNowButtonTransform;
	public Text tileText;
	public Text costText;
	public Text timerText;
	public Text subTitleText;
	public Text rewardCountText;
	public Button buyButton;
	public GameObject timerPanel;
	public GameObject offerPanel;
	public Text offerText;
	public GameObject diamondImage;
	/// <summary>
	/// Set in the Inspector; decides which reward AddProduct and onInappResult grant, separately
	/// from the paying currency held in costType.
	/// </summary>
	public Constants.Store_Type storeType;
	StoreInfo storeInfo;
	/// <summary>
	/// Currency that pays for the offer, parsed from productCostType in SetData; it stays at the
	/// enum default when the code pair matches neither case.
	/// </summary>
	Constants.Store_Type costType;

	AlertView alertView;
	InappController inappController;
	/// <summary>
	/// Seconds remaining on a timed offer; updateTimerText recomputes it on every tick.
	/// </summary>
	int leftTime;
	/// <summary>
	/// Stored start record for local-time offers; it stays null for server-timed offers, which
	/// makes updateTimerText use the other time source.
	/// </summary>
	OfferInfo offerInfo;
	bool fromIapCredits = false;
	public void SetData(AnnoucementInfo info)
	{
		// Offer entries are hyphen-separated and the second part is the store id. Only the first
		// entry of offersList is read, so an empty list or an entry without a hyphen throws.
		storeInfo = GameDb.DB.GetStoreById(info.offersList[0].Split('-')[1]);

		// productCostType is a two-part code: the first part must match the outer case and the
		// second part picks Gems or Coins for costType.
		string[] productCostType = storeInfo.productCostType.Split('-');
		switch (productCostType[0])
		{
			case "oc58":
				switch (productCostType[1])
				{
					case "o1069":
						costType = Constants.Store_Type.Gems;
						break;
					case "o1070":
						costType = Constants.Store_Type.Coins;
						break;
				}
				break;
		}

		// Only real-money offers listen for purchase results; OnDestroy removes the handler so a
		// destroyed card is not called back.
		if (storeInfo.costUsd > 0)
		{
			inappController = GameManager.Instance.GetComponent<InappController>();
			inappController.InAppPurchaseAction += onInappResult;
		}
		// SetUI reads inappController to get the localised price, so the lookup above has to come
		// first.
		SetUI();

		// Random.Range with int bounds excludes the maximum, so direction is 0 or 1. With 1, the
		// buy button goes to x = -216 and not-now goes to +216; with 0 it is the reverse.
		int direction = UnityEngine.Random.Range(0, 2);
		int direction1 = 1;
		if (direction == 1)
		{
			direction1 = -1;
		}
		costButtonTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(216 * direction1, -325);
		notNowButtonTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-216 * direction1, -325);

	}

	/// <summary>
	/// Copies StoreInfo fields into the card's widgets. Optional widgets such as rewardCountText,
	/// offerPanel and subTitleText are null-checked, so prefabs without them still work.
	/// </summary>
	void SetUI()
	{
		Sprite icon1 = null;
		if (storeType == Constants.Store_Type.Dice)
		{
			// A comma in productType marks a multi-dice bundle, whose icon uses the offer id. A
			// single die uses the code after the hyphen and falls back to the offer id when that
			// sprite is missing.
			if (storeInfo.productType.Contains(","))
			{
				icon1 = Utility.GetIconsImage(storeInfo.id + "_1");
			}
			else
			{
				string dicecode = storeInfo.productType.Split('-')[1];
				icon1 = Utility.GetIconsImage(dicecode + "_1");
			}
			if(icon1==null)
			icon1 = Utility.GetIconsImage(storeInfo.id + "_1");
        }
		else
		{
		icon1 = Utility.GetIconsImage(storeInfo.id + "_1");
			if (storeInfo.id == "o437" || storeInfo.id == "o1297")
			{
				icon.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
			}
		}
		if (icon1 != null)
			icon.sprite = icon1;
		// SetNativeSize runs even when no sprite was found, in which case it resizes whatever
		// sprite the Image already had.
		icon.SetNativeSize();

		tileText.text = storeInfo.title;
		if (storeInfo.productAmount > 0)
		{
			if (rewardCountText != null)
				rewardCountText.text = "x" + storeInfo.productAmount;
		}
		else if (rewardCountText != null)
		{
			// With no amount, the whole badge (the text's parent) is hidden, not just the text.
			rewardCountText.transform.parent.gameObject.SetActive(false);
		}
		if (storeInfo.costUsd > 0)
		{
			// A localised price from the store is preferred. When it is empty, the USD cost is
			// shown with a dollar sign; for example, costUsd 4.99 shows "$4.99".
			string localcost = inappController.getLocalisedPrice(storeInfo.productIdentifier);
			if (!string.IsNullOrEmpty(localcost))
			{
				costText.text = localcost;
			}
			else
			{
				costText.text = "$" + storeInfo.costUsd;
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

		// This block settles diamondImage visibility last: hidden for real-money offers and shown
		// for all others, whatever the productCostType check above did.
		if (storeInfo.costUsd > 0)
		{

			diamondImage.SetActive(false);
		}
		else
		{

			diamondImage.SetActive(true);
		}

		if (!string.IsNullOrEmpty(storeInfo.offerString))
		{
			if (offerPanel != null)
				offerPanel.SetActive(true);
			if (offerText != null)
				offerText.text = storeInfo.offerString;
		}
		else
		{
			if (offerPanel != null)
				offerPanel.SetActive(false);
		}

		if (!string.IsNullOrEmpty(storeInfo.subTitle) && subTitleText!=null)
			subTitleText.text = storeInfo.subTitle;
		else if(subTitleText!=null)
			subTitleText.text = string.Empty;
		// A missing or "0" timeForOffer means the offer is untimed, so the timer panel is hidden.
		if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
		{
			setTimer(storeInfo.timeForOffer);
		}
		else
		{
			if (timerPanel != null)
				timerPanel.SetActive(false);
		}
	}

	public void BuyButtonAction()
	{
		bool addCa = false;
		if (storeInfo.costUsd > 0)
		{

			// Credits cover a real-money offer when its rounded-up USD cost fits; for example,
			// costUsd 4.99 needs 5 credits. The credits are deducted before AddProduct is called,
			// and conversion mode ends once they reach zero. Otherwise addCa defers AddProduct to
			// the end of the method.
			if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0 && Mathf.CeilToInt(storeInfo.costUsd) <= SessionDb.DB.IapCredits)
			{
				SessionDb.DB.IapCredits = SessionDb.DB.IapCredits - Mathf.CeilToInt(storeInfo.costUsd);
				if (SessionDb.DB.IapCredits <= 0)
				{
					SessionDb.DB.isIAPConversion = false;
				}
				fromIapCredits = true;
				AddProduct();
			}
			else
			{
				addCa = true;
			}
		}
		else
		{
			// Currency offers check the balance first. With enough, the current alert is set up
			// for this offer and its dismiss callback completes the purchase.
			switch (costType)
			{
				case Constants.Store_Type.Gems:
					if (SessionDb.DB.currency.Contains(CurrencyType.Gems, storeInfo.productCostAmount))
					{
						// alertView is kept so the confirmation handler can unsubscribe itself
						// afterwards.
						alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
						alertView.StoreType(storeInfo);
						alertView.AlertDismissAction += GemsUsedToPurchaseConfirmed;
					}
					else
					{
						// On a gem shortfall, an analytics event records the context and the
						// alert's right button is shown. NodeIndex is one more than the
						// finished-level count for episode index EpisodeNumber - 1.
						int EpisodeNumber = SessionDb.DB.GetCurrentEpisodeIndex();
						int NodeIndex = SessionDb.DB.GetFinishedLevelsInEpisode(EpisodeNumber - 1) + 1;
						Dictionary<string, object> DataDictionary = new Dictionary<string, object>();
						DataDictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
						DataDictionary.Add("currentNode", NodeIndex);
						DataDictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
						DataDictionary.Add("expectedGems", storeInfo.productCostAmount);
						DataDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
						DataDictionary.Add("drivenType", "Store");
						if (SessionDb.DB != null)
						{
							DataDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
							DataDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
						}
						AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", DataDictionary);
						GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
					}
					break;
				case Constants.Store_Type.Coins:
					if (SessionDb.DB.currency.Contains(CurrencyType.Coins, storeInfo.productCostAmount))
					{
						alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
						alertView.StoreType(storeInfo);
						alertView.AlertDismissAction += CoinsUsedToPurchaseConfirmed;
					}
					else
					{
						// On a coin shortfall, the alert's right button is hidden instead.
						GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(false);
					}
					break;
			}
		}
		if (addCa)
		{
			AddProduct();
		}

	}
	/// <summary>
	/// Real-money offers only start a store purchase here and finish later in onInappResult. All
	/// other offers get their reward at once, followed by analytics, a save, a notice to the
	/// controller and destruction of the card.
	/// </summary>
	void AddProduct()
	{
		if (storeInfo.costUsd > 0)
		{

			if (Utility.IsInternetAvailable())
			{
				inappController.PurchaseProduct(storeInfo, false, 1);
				// Timed offers also report the tap to analytics.
				if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
					GameManager.Instance.OfferTapAnalytics("Store", storeInfo);
			}
			else
			{
				GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
			}
		}
		else
		{
			string currencySpentAnalyticsEventName = string.Empty;
			Dictionary<string, object> DataDictionary = new Dictionary<string, object>();
			DataDictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
			DataDictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
			// The reward follows storeType, not costType. Only the Coins and Dice cases set an
			// event name, so Gems and Lives grants send no analytics event.
			switch (storeType)
			{
				case Constants.Store_Type.Gems:
					SessionDb.DB.currency.Add(CurrencyType.Gems, storeInfo.productAmount);
					break;
				case Constants.Store_Type.Coins:
					SessionDb.DB.currency.Add(CurrencyType.Coins, storeInfo.productAmount);
					DataDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
					DataDictionary.Add("gemsUsed", storeInfo.productCostAmount);
					DataDictionary.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins));
					DataDictionary.Add("purchasedCoins", storeInfo.productAmount);
					if (SessionDb.DB != null)
					{
						DataDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
						DataDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
					}
					currencySpentAnalyticsEventName = "Purchase_Coins_Buy";
					break;
				case Constants.Store_Type.Lives:
					SessionDb.DB.currency.Add(CurrencyType.Lives, storeInfo.productAmount);
					break;
				case Constants.Store_Type.Dice:
					// Splitting on both commas and hyphens puts each dice code at an odd index.
					// For a two-dice product the parts are prefix, code, prefix, code, so j visits
					// 1 and 3. Each code is added productAmount times, as a separate dice stamped
					// with the current time.
					for (int i = 0; i < storeInfo.productAmount; i++)
					{
						string[] dices = storeInfo.productType.Split(',', '-');
						for (int j = 1; j < dices.Length; j += 2)
						{
							string dicecode1 = dices[j];
							TreasureDiceInfo info = new TreasureDiceInfo();
							info.endTime = ServerTimer.Instance.TimeStamp;
							info.tresureCode = dicecode1;
							info.name = storeInfo.name;
							SessionDb.DB.AddTreasureDice(info);

							RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
						}
					}
					switch (costType)
					{
						case Constants.Store_Type.Gems:
							DataDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
							DataDictionary.Add("gemsUsed", storeInfo.productCostAmount);
							break;
						case Constants.Store_Type.Coins:
							DataDictionary.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins));
							DataDictionary.Add("coinsUsed", storeInfo.productCostAmount);
							break;
					}
					DataDictionary.Add("diceName", storeInfo.name);
					if (SessionDb.DB != null)
					{
						DataDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
						DataDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
					}
					currencySpentAnalyticsEventName = "Purchase_Dice_Buy";
					break;
			}
			if (!string.IsNullOrEmpty(currencySpentAnalyticsEventName))
			{
				AnalyticsManager.FireAnalyticsEvent(currencySpentAnalyticsEventName, DataDictionary);
			}
			// After the grant the game is saved, then the controller is told and the card is
			// destroyed.
			GameManager.Instance.SaveGame(GameSavingStates.CurrencyConversion);
			AnnoucementsController.Instance.OfferPurchased();
			Destroy(this.gameObject);
		}

	}
	/// <summary>
	/// Runs when the alert closes. Only a confirmed dismissal deducts the gems, grants the product
	/// and unsubscribes; a declined one leaves the handler attached.
	/// </summary>
	void GemsUsedToPurchaseConfirmed(bool isConfirmed)
	{
		if (isConfirmed)
		{
			SessionDb.DB.currency.Deduct(CurrencyType.Gems, storeInfo.productCostAmount, "Store");
			AddProduct();
			alertView.AlertDismissAction -= GemsUsedToPurchaseConfirmed;
			alertView = null;
		}
	}
	/// <summary>
	/// Coin counterpart of GemsUsedToPurchaseConfirmed, with the same confirm-only behaviour.
	/// </summary>
	void CoinsUsedToPurchaseConfirmed(bool isConfirmed)
	{
		if (isConfirmed)
		{
			SessionDb.DB.currency.Deduct(CurrencyType.Coins, storeInfo.productCostAmount, "Store");
			AddProduct();
			alertView.AlertDismissAction -= CoinsUsedToPurchaseConfirmed;
			alertView = null;
		}
	}

	/// <summary>
	/// Every subscribed card receives each result, so the id check limits rewards to this card's
	/// offer. The shared inAppRewardsAdded flag is checked and then set before granting, so a
	/// second delivery while it is set returns early.
	/// </summary>
	void onInappResult(StoreInfo purchased, bool status)
	{
		if (purchased.id == storeInfo.id && status != false)
		{
			if (inappController.inAppRewardsAdded)
				return;
			inappController.inAppRewardsAdded = true;
			switch (storeType)
			{
				case Constants.Store_Type.Gems:
					{
					SessionDb.DB.currency.Add(CurrencyType.Gems, storeInfo.productAmount);
					int isProduction = 1;
						
						Dictionary<string, object> DataDictionary = new Dictionary<string, object>();
						DataDictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
						DataDictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
						DataDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
						DataDictionary.Add("IAPAmount", storeInfo.costUsd);
						DataDictionary.Add("isProduction", isProduction);
						DataDictionary.Add("purchasedGems", storeInfo.productAmount);
						DataDictionary.Add("bundleId", storeInfo.productIdentifier);
						if (SessionDb.DB != null)
						{
							DataDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
							DataDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
						}
						AnalyticsManager.FireAnalyticsEvent("Purchase_Gems_Buy", DataDictionary);
						GameManager.Instance.InAppAnalytics("Store", storeInfo);
						// Buying a timed offer moves its stored end time to now, stops the
						// countdown and shows it as expired.
						if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
						{
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText("expired");
							buyButton.interactable = false;
						}
					}
					break;
				case Constants.Store_Type.Coins:
					SessionDb.DB.currency.Add(CurrencyType.Coins, storeInfo.productAmount);
					break;
				case Constants.Store_Type.Dice:
					for (int i = 0; i < storeInfo.productAmount; i++)
					{
						string[] dices = storeInfo.productType.Split(',', '-');
						for (int j = 1; j < dices.Length; j += 2)
						{
							string dicecode1 = dices[j];
							TreasureDiceInfo info = new TreasureDiceInfo();
							info.endTime = ServerTimer.Instance.TimeStamp;
							info.tresureCode = dicecode1;
							info.name = storeInfo.name;
							SessionDb.DB.AddTreasureDice(info);
							RewardsSession.Instance.AddTreasureDiceCount(1, "IAP");
						}
						if (!string.IsNullOrEmpty(storeInfo.timeForOffer) && storeInfo.timeForOffer != "0")
						{
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText("expired");
						}
						GameManager.Instance.InAppAnalytics("Store", storeInfo);
					}
					break;
			}
		}
		else if(purchased.id==storeInfo.id)
		{
			switch (storeType)
			{

				case Constants.Store_Type.Gems:
					{
						
						int isProduction = 1;
						Dictionary<string, object> DataDictionary = new Dictionary<string, object>();
						DataDictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615"));
						DataDictionary.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
						DataDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
						DataDictionary.Add("IAPAmount", storeInfo.costUsd);
						DataDictionary.Add("isProduction", isProduction);
						DataDictionary.Add("purchasedGems", storeInfo.productAmount);
						DataDictionary.Add("bundleId", storeInfo.productIdentifier);
						if (SessionDb.DB != null)
						{
							DataDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
							DataDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
						}
						AnalyticsManager.FireAnalyticsEvent("Purchase_Gems_Cancel", DataDictionary);
					}
					break;
			}
		}
		// Reached for results of any offer, except after the early return above, so each such
		// result notifies the controller and destroys this card.
		AnnoucementsController.Instance.OfferPurchased();
		Destroy(this.gameObject);
	}
	void OnDestroy()
	{
		if (inappController != null)
		{
			inappController.InAppPurchaseAction -= onInappResult;
		}

	}
	/// <summary>
	/// A local-time offer records its end time in the offer session the first time it is seen, so
	/// reopening the card resumes the same countdown. For example, timeForOffer 3600 shown at
	/// server time T ends at T + 3600; reopened at T + 600, it shows 3000 seconds. Server-timed
	/// offers take their remaining seconds from timeForEvent.
	/// </summary>
	void setTimer(string timeForEvent)
	{
		if (storeInfo.isLocalTime)
		{
			offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);
			if (offerInfo == null)
			{
				leftTime = int.Parse(storeInfo.timeForOffer);
				SessionDb.DB.GetOfferSessionInfo().AddOffer(storeInfo.id, ServerTimer.Instance.ServerTimeStamp + leftTime, false);
				offerInfo = SessionDb.DB.GetOfferSessionInfo().offerStratedList.Find(obj => obj.code == storeInfo.id);

			}
			else
			{
				leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
			}

		}
		else
		{
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(timeForEvent);
		}
		// The first draw happens immediately, then once a second; the string given to
		// InvokeRepeating must match the method name.
		updateTimerText();
		InvokeRepeating("updateTimerText", 1, 1);
	}
	/// <summary>
	/// Formats the current leftTime, then recomputes leftTime from the same source setTimer used,
	/// so each tick displays the value computed on the tick before.
	/// </summary>
	void updateTimerText()
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(leftTime);

		int days = timeSpan.Days;
		int hours = timeSpan.Hours;
		string minutesString, secondsString;
		minutesString = timeSpan.Minutes.ToString();
		secondsString = timeSpan.Seconds.ToString();
		string timeString = string.Empty;
		bool isOfferExpired = false;
		if (minutesString.Length == 1)
		{
			minutesString = "0" + minutesString;
		}
		if (secondsString.Length == 1)
		{
			secondsString = "0" + secondsString;
		}
		// One or more days shows only the day count. Otherwise it shows hours with two-digit
		// minutes and seconds, dropping the hours when under one: 3725 seconds gives "1:02:05" and
		// 125 gives "02:05".
		if (days > 0)
		{
			if (days == 1)
			{
				timeString = "1 Day";
			}
			else
			{
				timeString = days + " Days";
			}
		}
		else if (hours > 0 && hours < 10)
		{
			timeString = hours + ":" + minutesString + ":" + secondsString;
		}
		else if (hours >= 10)
		{
			timeString = hours + ":" + minutesString + ":" + secondsString;
		}
		else
		{
			timeString = minutesString + ":" + secondsString;
		}

		if (days < 0 || hours < 0 || int.Parse(minutesString) < 0)
		{
			isOfferExpired = true;
		}
		if (offerInfo != null)
		{
			leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
		}
		else
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds(storeInfo.timeForOffer);
		if (isOfferExpired)
		{
			timerText.text = LocalizationManager.Instance.GetText("expired");
			buyButton.interactable = false;
		}
		else if (leftTime < 0)
		{
			// Once the recomputed time goes negative, ticking stops, the timer and its parent
			// panel are hidden, and buying is disabled.
			CancelInvoke("updateTimerText");
			timerText.gameObject.SetActive(false);
			timerText.transform.parent.gameObject.SetActive(false);
			buyButton.interactable = false;
		}
		else
		{
			timerText.text = timeString.ToString();
		}
	}
	/// <summary>
	/// Not-now only asks the controller to show the next announcement.
	/// </summary>
	public void LaterButtonAction()
	{
		AnnoucementsController.Instance.ShowNext();
	}
}
