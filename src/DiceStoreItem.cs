/*
 * Shows one purchasable dice product in the dice store and handles its purchase. SetData reads the
 * product's cost type, sets the title's font and line spacing for the current language, and loads
 * the dice icon. If the product has a USD price, the item subscribes to the shared
 * InappController's purchase event. onInappResult then grants the dice and refreshes the store
 * screen four parents up. A tap passes the product to the DicePanel's info alert unless a tutorial
 * blocks it, and OnDestroy removes the purchase subscription.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DiceStoreItem : MonoBehaviour
{
	public Text DiceName;
	public Text countText;
	public Image diceImage;
	public Image productTypeIcon;
	public Text costText;
	public Sprite coinSprite;
	private DicePanel _dicePanel;
	public StoreInfo storeInfo;
	[HideInInspector]
	public bool isTapped;
	private string _drivenType;
	AlertView alertView;
	public GameObject diamondImage;
	InappController inappController;
	Constants.Store_Type costType;
	public Button diceButton;

	public DiceStoreItem ()
	{
	}

	public void SetData (StoreInfo dict, DicePanel dicePanel, string type)
	{

		storeInfo = dict;
		_dicePanel = dicePanel;
		DiceName.text = dict.title;
		_drivenType = type;

		// The part before the first dash picks the currency family. For the one family handled
		// here, the part after it picks Coins or Gems. Any other prefix or code leaves costType at
		// its default value.
		string[] currencySplit = storeInfo.productCostType.Split (new char[] { '-' });
		string castPrefix = currencySplit [0];


		switch (castPrefix) {
		case "oc58":
			// Index 1 exists only when the cost string has a dash; without one, this line throws
			// IndexOutOfRangeException.
			string currencyMasterCode = currencySplit [1];
			switch (currencyMasterCode) {
			case "o1070":
				costType = Constants.Store_Type.Coins;
				break;
			case "o1069":
				costType = Constants.Store_Type.Gems;
				break;
			}
			break;

		default:

			break;
		}




		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
			DiceName.lineSpacing = 0.7f;

		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			DiceName.lineSpacing = 1.0f;
			DiceName.alignByGeometry = true;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			DiceName.lineSpacing = 0.7f;
		} else {
			DiceName.lineSpacing = 0.6f;
		}
		if (Utility.GetFont () != null) {
			DiceName.font = Utility.GetFont ();
		}
		// Only products with a USD price listen for purchase results, and OnDestroy removes the
		// same handler.
		if (storeInfo.costUsd > 0) {
			inappController = GameManager.Instance.GetComponent<InappController> ();
			inappController.InAppPurchaseAction += onInappResult;
		}
		SetUI ();
	}

	void onInappResult (StoreInfo purchased, bool status)
	{
		// Every subscribed item receives every purchase result, so only the item whose id matches
		// the purchased product grants anything.
		if (purchased.id == storeInfo.id) {
			if (status) {
				// This flag lives on the shared controller and is set here, not cleared here. It
				// stops a second grant for the same purchase.
				if (inappController.inAppRewardsAdded) {
					return;
				}
				inappController.inAppRewardsAdded = true;
				// Splitting on both ',' and '-' makes the codes land at odd indexes. For example,
				// "a-X,b-Y" gives [a,X,b,Y], so j visits X and Y. With productAmount 2, that adds
				// four treasure dice.
				for (int i = 0; i < storeInfo.productAmount; i++) {
					string[] strType = storeInfo.productType.Split (new char[] { ',', '-' });

					for (int j = 1; j < strType.Length; j += 2) {
						string dieCode = strType [j];

						TreasureDiceInfo treasureDice = new TreasureDiceInfo ();
						treasureDice.endTime = ServerTimer.Instance.TimeStamp;
						treasureDice.tresureCode = dieCode;
						treasureDice.name = storeInfo.title;


						SessionDb.DB.AddTreasureDice (treasureDice);

						RewardsSession.Instance.AddTreasureDiceCount (1, "IAP");
					}

					// A timed offer refreshes the store. An offer-only product with no timer is
					// first recorded in the offer session as purchased, so it is not listed again,
					// then the store refreshes.
					if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
						
						// The store screen must sit exactly four parents up, as either a
						// StoreScreen or a StoreScreenWithHud.
						if (transform.parent.parent.parent.parent.GetComponent<StoreScreen> () != null) {
							transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshDiceStore ();
						} else {
							transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshDiceStore ();
						}
					
					} else if (storeInfo.showOnlyInOffer == 1 && string.IsNullOrEmpty (storeInfo.timeForOffer)) {
						SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id, 0, true, 0, null, null);
						if (transform.parent.parent.parent.parent.GetComponent<StoreScreen> () != null) {
							transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshDiceStore ();
						} else {
							transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshDiceStore ();
						}
					}

					// This is inside the productAmount loop, so the refresh and the analytics
					// event repeat once per unit.
					GameManager.Instance.InAppAnalytics ("Store", storeInfo);
				}
			}
		}
	}

	private void SetUI ()
	{

		Sprite resourceImage = null;


		// A product with a comma lists several dice, so its icon is keyed by the product id. A
		// single product uses the dice code after its dash. If no icon is found, it falls back to
		// the product id. If that also fails, the existing sprite stays, but SetNativeSize still
		// runs.
		if (storeInfo.productType.Contains (",")) {
			resourceImage = Utility.GetIconsImage (storeInfo.id + "_" + 1);
		} else {
			string masterCode = storeInfo.productType.Split ('-') [1];
			resourceImage = Utility.GetIconsImage (masterCode + "_" + 1);
		}
		if (resourceImage == null) {

			resourceImage = Utility.GetIconsImage (storeInfo.id + "_" + 1);
		}
		if (resourceImage != null) {
			diceImage.sprite = resourceImage;
		}
		diceImage.SetNativeSize ();


	}

	bool isDicePurchaseTutorialRunning ()
	{
		// Returns false only for the product that costs 100 Coins in the handled currency family.
		// Every other product counts as blocked by the tutorial.
		if (storeInfo.productCostAmount == 100 && storeInfo.productCostType.Split ('-') [0] == "oc58" && costType == Constants.Store_Type.Coins) {
			return false;
		}

		return true;
	}

	public void BuyButtonClick ()
	{

		// While an object named StoreDiceAlert exists, only the product matched by
		// isDicePurchaseTutorialRunning can be tapped. During a dynamic tutorial, no tap goes
		// through.
		if (TutorialController.Instance.IsDynamicTutorialRunning || (GameObject.Find ("StoreDiceAlert") != null && isDicePurchaseTutorialRunning ())) {
			return;
		}



		ShowRewards ();

		if (Utility.canShowGolderDiceTutorial ()) {
			Dictionary<string, object> props = new Dictionary<string, object> ();

			props.Add ("Battle_Code", !string.IsNullOrEmpty (RewardsHandler.Instance.episodeCode) ? RewardsHandler.Instance.episodeCode : string.Empty);
			props.Add ("Current_Episode", 1);
			// The episode is fixed at 1, and the battle number is the count of finished levels in
			// episode index 0, plus one.
			props.Add ("Current_Battle", SessionDb.DB.GetFinishedLevelsInEpisode (0) + 1);
			props.Add ("Current_Coins", SessionDb.DB.currency.Get (CurrencyType.Coins));
			props.Add ("Panel_Name", "MyDice");


			AnalyticsManager.FireAnalyticsEvent ("Tap_On_My_Dice_View", props);
		}
		GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Green_Button_Effect);

	}

	void ShowRewards ()
	{
		// The flag is set before the panel opens its alert, so the panel can tell which item was
		// tapped.
		isTapped = true;
		_dicePanel.ShowDiceInfoAlert (storeInfo);
	}

	void OnDestroy ()
	{
		if (inappController != null) {
			inappController.InAppPurchaseAction -= onInappResult;

		}
	}
}
