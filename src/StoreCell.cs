/*
 * A Unity store tile that shows one StoreInfo product and runs its purchase. Init keeps the
 * product and works out from productCostType whether it costs coins or gems. For dice tiles it
 * also builds the reward rows, and for real-money or free products it subscribes to the in-app
 * controller's result event; it then calls SetUI to fill icons, texts, price, offer panels and
 * countdowns. BuyButtonClick either spends IAP credits, hands the product to the in-app controller
 * through AddProduct, or hooks the shown alert so a confirmation deducts gems or coins before
 * AddProduct grants the items. Store results come back through onInappResult, and the timer
 * methods share offerInfo, leftTime and the start/end fields with their once-a-second
 * InvokeRepeating callbacks, destroying the tile when a countdown runs out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

/// <summary>
/// Init must run before anything else, since SetUI, the buy handlers and both timers read
/// storeInfo. storeType is set on the prefab, while costType is only derived inside Init.
/// </summary>
public class StoreCell : MonoBehaviour {
	/// <summary>
	/// Set on the prefab; it selects what AddProduct and onInappResult grant, and whether Init runs
	/// the dice setup.
	/// </summary>
	public Constants.Store_Type storeType;
	/// <summary>
	/// Currency the product is paid with, set by Init only for "oc58-o1070" (Coins) and
	/// "oc58-o1069" (Gems); any other cost type leaves the field at its default.
	/// </summary>
	private Constants.Store_Type costType;

	public Image icon;
	public Text nameText;
	public Text countText;
	public Text costText;
	public GameObject BuyButton;
	public GameObject BuyButtonDisabled;
	public Transform DiceMain;
	public Animator DiceAnimator;
	public Text descriptionText;
	public GameObject diamondImage;
	public GameObject subTitlePanel;
	public GameObject offerPanel;
	public GameObject bonusPanel;
	public GameObject leftBonusPanel;
	public Text offerText;
	public Text timerText;
	public Text subTitleText;
	public Text bonusText;
	public Text leftBonusText;
	public Button buyButton;
	public GameObject timerPanel;
	public GameObject purchasePanel;

	/// <summary>
	/// Template row: AddDiceReward clones it under the same parent once per merged reward and then
	/// hides the template.
	/// </summary>
	public GameObject DiceRewardInfoObject;

	/// <summary>
	/// Assigned by Init; every other method reads the product from here, and Init can raise its
	/// productAmount to 1 for dice.
	/// </summary>
	private StoreInfo storeInfo;
	/// <summary>
	/// Alert hooked for a gem or coin confirmation, kept so the confirmation handler can
	/// unsubscribe from it afterwards.
	/// </summary>
	private AlertView alertView;
	/// <summary>
	/// Assigned by Init only for real-money or free products; SetUI's price lookup and AddProduct's
	/// store path use it under the same price conditions.
	/// </summary>
	private InappController inappController;

	/// <summary>
	/// Target local x of the parent strip; Init seeds it from pos, and ExpandEnd recomputes it
	/// before tweening.
	/// </summary>
	private float _expandPosX;

	public Image rewardIcon;
	public Image productTypeIcon;
	public GameObject possibleCollection;

	/// <summary>
	/// Seconds left on an install-based offer, set by setTimer and recomputed on each
	/// updateTimerText tick.
	/// </summary>
	int leftTime;
	public Sprite coinSprite;
	public GameObject possibleReward;
	public Text chanceText;
	public Text purchaseCountText;

	/// <summary>
	/// Session record of this offer, found by matching its code to storeInfo.id. setTimer and the
	/// limited-purchase branches of onInappResult fill it, and the purchase handlers move its
	/// endTime to now to close a timed offer.
	/// </summary>
	OfferInfo offerInfo;
	public GameObject bannerButton;

	public GameObject ygCredits;

	/// <summary>
	/// Seconds until the offer window opens, read once by setTimerNew and shown while isStart is
	/// true.
	/// </summary>
	private double startTime;
	/// <summary>
	/// Seconds until the window closes; updateTimerTextNew decrements it once per tick and destroys
	/// the tile when it drops below zero.
	/// </summary>
	private double endTime;
	/// <summary>
	/// True while the window start is still ahead, so the countdown shows the time to start rather
	/// than to end.
	/// </summary>
	private bool isStart;
	/// <summary>
	/// Set by BuyButtonClick when IAP credits paid the price, passed to PurchaseProduct and cleared
	/// right after.
	/// </summary>
	private bool fromIapCredits;

	/// <summary>
	/// Only the chance label gets the shared font here; Init and SetUI set it on the other labels.
	/// </summary>
	void Start()
	{
		if (Utility.GetFont() != null) {
			var font = Utility.GetFont();
			if (chanceText != null) {
				chanceText.font = font;
			}
		}

	}

	/// <summary>
	/// pos is the strip's starting x for the expand tween. The order matters: cost type and dice
	/// rewards first, then the in-app subscription, and SetUI last, because SetUI reads
	/// inappController for the localized price.
	/// </summary>
	public void Init(StoreInfo info, float pos){
		storeInfo = info;

		_expandPosX = pos;


		// productCostType is read as a category-code pair split on '-', so index 1 is only read
		// after the first part matched "oc58". Example: "oc58-o1070" gives Coins.
		var tempArray = info.productCostType.Split ('-');
		switch(tempArray[0]){
		case "oc58":
			switch (tempArray [1]) {
			case "o1070":
				costType = Constants.Store_Type.Coins;
				// For coin prices the cost icon becomes the coin sprite scaled to 0.55, and both
				// pivots are moved so the number and icon are placed together.
				if (productTypeIcon != null) {
					productTypeIcon.sprite = coinSprite;
					productTypeIcon.transform.localScale =  new Vector2(0.55f, 0.55f);
					costText.GetComponent<RectTransform> ().pivot = new Vector2 (0.5f, 0.5f);
					productTypeIcon.GetComponent<RectTransform> ().pivot = new Vector2 (0.1f, 0.5f);
				}
				break;
			case "o1069":
				costType = Constants.Store_Type.Gems;
				break;
			}
			break;
		}

		if (storeType == Constants.Store_Type.Dice) {
			// AddProduct's dice loop runs productAmount times, so a value below 1 is lifted to 1
			// to grant at least one die.
			if (storeInfo.productAmount < 1) {
				storeInfo.productAmount = 1;
			}

			if (DiceMain != null) {
				var toggle = DiceMain.GetComponent<Toggle> ();
				if (toggle != null) {
					// The listener rereads the toggle's isOn instead of using the event argument,
					// then expands or collapses the tile.
					DiceMain.GetComponent<Toggle> ().onValueChanged.AddListener ((bool _) => {

						bool _isTriggered = DiceMain.GetComponent<Toggle> ().isOn;
						SelectView(_isTriggered);
					});
				}

				descriptionText.text = info.description;

				// productType uses the same pair format, so index 1 is the dice id; its rewards
				// fill the info rows only when the id is found in GameDb.
				DiceInfo _dice = GameDb.DB.GetDiceById (storeInfo.productType.Split ('-') [1]);
				if (_dice != null) {
					AddDiceReward (_dice.diceRewards);
				}

				if (Utility.GetFont() != null) {
					var font = Utility.GetFont();
				descriptionText.font = font;
					}


				// Line spacing is tuned per UI language: ru and tr use 0.7, ko and ja use 1, and
				// every other language uses 0.6.
				if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
					descriptionText.lineSpacing = 0.7f;
				} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
					descriptionText.lineSpacing = 1f;
				} else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
					descriptionText.lineSpacing = 0.7f;
				} else {
					descriptionText.lineSpacing = 0.6f;
				}

				// Japanese text auto-sizes between 120 and 170; all other languages between 1 and
				// 135.
				if (LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
					descriptionText.resizeTextMaxSize = 170;
					descriptionText.resizeTextMinSize = 120;
				} else {
					descriptionText.resizeTextMinSize = 1;
					descriptionText.resizeTextMaxSize = 135;
				}
			}
		}

		// Real-money products (costUsd above 0) and free ones (zero price with no cost type) go
		// through the in-app store, so only these subscribe to its result event. The subscription
		// is dropped in OnDestroy or after a dice purchase.
		if (storeInfo.costUsd > 0f || (storeInfo.costUsd == 0f && string.IsNullOrEmpty (storeInfo.productCostType))) {
			inappController = GameManager.Instance.GetComponent<InappController>();
			inappController.InAppPurchaseAction += onInappResult;
		}

		// SetUI needs inappController from the step above whenever costUsd is above 0.
		SetUI ();

		if (Utility.GetFont() != null) {
			var font = Utility.GetFont();
			nameText.font = font;
		}

		// The title gets the same per-language spacing as the description, for every store type.
		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
			nameText.lineSpacing = 0.7f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "ko" || LocalizationManager.Instance.GetCurrentLanguage () == "ja") {
			nameText.lineSpacing = 1f;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == "tr") {
			nameText.lineSpacing = 0.7f;
		} else {
			nameText.lineSpacing = 0.6f;
		}

	}

	private void CalculateEnegyAndCost(){
		int _productAmount = 0;
		int _maxLives = GameDb.DB.livesValues.GetLevelLivesData(0).maxLives;
		int _subRemain = _maxLives - SessionDb.DB.currency.Get(CurrencyType.Lives);
		if(storeInfo.productPercentage == 100){
			_productAmount = _subRemain;
		}else{
			_productAmount = Mathf.CeilToInt(_subRemain * storeInfo.productPercentage / 100f);
		}
		if(_productAmount == 0){
			_productAmount = 1;
		}
		storeInfo.productAmount = _productAmount;
		storeInfo.productCostAmount = (int)(_productAmount * GameManager.Instance.gameDb.masterValues.livesCost);

		if(SessionDb.DB.currency.Get(CurrencyType.Lives) >= _maxLives){
			BuyButton.SetActive(false);
			storeInfo.productAmount = -1;
		}
	}

	/// <summary>
	/// Builds the info rows for one die's rewards. Entries of category oc71 are kept apart: their
	/// distributionPercentage values are summed into the chance label, and the first one fills
	/// possibleReward. Among the other non-empty categories, all entries of oc52, oc50 and oc88 are
	/// each merged into one row whose min and max are sums. For example, two oc50 entries of 1-2
	/// and 3-4 show as one 4-6 row.
	/// </summary>
	private void AddDiceReward(CombatReward[] mainReward){

		float _chance = 0;
		// Summing all oc71 percentages gives the shown chance, e.g. 5 and 2.5 make "7.5% chance".
		CombatReward[] _powers = System.Array.FindAll(mainReward, pr => pr.categoryCode == "oc71");
		int loop;
		for (loop = 0; loop < _powers.Length; loop++){
			_chance = _chance + _powers[loop].distributionPercentage;
		}
		// Empty categories are dropped here, so they never get a row.
		CombatReward[] _rewards = System.Array.FindAll(mainReward, pr => (pr.categoryCode != "oc71" && pr.categoryCode != string.Empty));


		List<CombatReward> _finalReward = new List<CombatReward>();

		CombatReward _artifact = new CombatReward();
		float _aartifactMin = 0;
		float _aartifactMax = 0;

		float _initialArtifactMin = 0;
		float _initialArtifactMax = 0;


		// The summed range is written into the first matching entry itself, so its own min and max
		// are saved first and restored after the rows are built. The loop starts at that same
		// entry, which is why the sums include it.
		_artifact = System.Array.Find(_rewards, r => r.categoryCode == "oc52");
		if(_artifact != null){
			_initialArtifactMin = _artifact.minAmount;
			_initialArtifactMax = _artifact.maxAmount;
			for (loop = 0; loop < _rewards.Length; loop++){
				if (_rewards [loop].categoryCode == "oc52") {
					_aartifactMin += _rewards [loop].minAmount;
					_aartifactMax += _rewards [loop].maxAmount;
				}
			}
			_artifact.minAmount = _aartifactMin;
			_artifact.maxAmount = _aartifactMax;
			_finalReward.Add (_artifact);
		}




		CombatReward _trick = new CombatReward ();
		float _ttrickMin = 0;
		float _ttrickMax = 0;

		float _inityTrickMin = 0;
		float _inityTrickMax = 0;

		// Same merge for oc50, with its own saved values.
		_trick = System.Array.Find(_rewards, r => r.categoryCode == "oc50");
		if(_trick != null){
			_inityTrickMin = _trick.minAmount;
			_inityTrickMax = _trick.maxAmount;
			for (loop = 0; loop < _rewards.Length; loop++){
				if (_rewards [loop].categoryCode == "oc50") {
					_ttrickMin += _rewards [loop].minAmount;
					_ttrickMax += _rewards [loop].maxAmount;
				}
			}
			_trick.minAmount = _ttrickMin;
			_trick.maxAmount = _ttrickMax;
			_finalReward.Add (_trick);
		}



		CombatReward _diceBack = new CombatReward ();
		float _xpMin = 0;
		float _xpMax = 0;

		float _initxpMin = 0;
		float _initxpMax = 0;

		// Same merge for oc88, with its own saved values.
		_diceBack = System.Array.Find(_rewards, r => r.categoryCode == "oc88");
		if(_diceBack != null){
			_initxpMin = _diceBack.minAmount;
			_initxpMax = _diceBack.maxAmount;
			for (loop = 0; loop < _rewards.Length; loop++){
				if (_rewards [loop].categoryCode == "oc88") {
					_xpMin += _rewards [loop].minAmount;
					_xpMax += _rewards [loop].maxAmount;
				}
			}
			_diceBack.minAmount = _xpMin;
			_diceBack.maxAmount = _xpMax;
			_finalReward.Add (_diceBack);
		}



		// Every other category follows the merged rows one entry per row; the three merged codes
		// are skipped so they are not listed twice.
		for (loop = 0; loop < _rewards.Length; loop++){
			if(_rewards[loop].categoryCode == "oc50"){
				continue;
			}
			if(_rewards[loop].categoryCode == "oc52"){
				continue;
			}
			if(_rewards[loop].categoryCode == "oc88"){
				continue;
			}
			_finalReward.Add (_rewards [loop]);
		}
			
		// Rows are cloned in reverse list order. Each clone is parented next to the template with
		// worldPositionStays false, so it takes the layout's local placement.
		for (int i = _finalReward.Count - 1; i >= 0; i--) {
			var _newObj = Instantiate (DiceRewardInfoObject).GetComponent <DiceRewardInfo>();
			_newObj.transform.SetParent (DiceRewardInfoObject.transform.parent, false);
			_newObj.SetData(_finalReward[i]);
		}


		// Restoring the saved ranges leaves the dice data as it was before, so a later call sums
		// the original values again.
		if(_diceBack != null){
			_diceBack.minAmount = _initxpMin;
			_diceBack.maxAmount = _initxpMax;
		}
		if(_artifact != null){
			_artifact.minAmount = _initialArtifactMin;
			_artifact.maxAmount = _initialArtifactMax;
		}
		if(_trick != null){
			_trick.minAmount = _inityTrickMin;
			_trick.maxAmount = _inityTrickMax;
		}

		// With no oc71 chance both possible-reward panels are hidden; a positive sum means _powers
		// has at least one entry for _powers[0].
		if (_chance <= 0) {
			possibleReward.SetActive (false);
			possibleCollection.SetActive (false);
		} else {
			var _newObj = possibleReward.GetComponent <DiceRewardInfo>();
			_newObj.SetData(_powers[0]);
		}

		// The template is hidden only after cloning, so the clones start active.
		DiceRewardInfoObject.SetActive (false);

		if (chanceText != null) {
			chanceText.text = _chance.ToString () + "% " + LocalizationManager.Instance.GetText ("chance");
		}


	}

	/// <summary>
	/// Expanding plays Open and, 0.85 s later, calls ExpandEnd to slide the strip. Collapsing only
	/// plays Close and leaves the strip where it is.
	/// </summary>
	private void SelectView(bool isExpand){

		// During the battle-defeat tutorial the tile neither animates nor plays its sound.
		if (SessionDb.DB.isBattleDefeatTutorial) {
			return;
		}
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);

		// Without an animator nothing moves, since ExpandEnd is only scheduled inside this block.
		if(DiceAnimator != null){
			if (isExpand) {
				DiceAnimator.SetTrigger ("Open");
				Invoke ("ExpandEnd", 0.85f);
			} else {
				DiceAnimator.SetTrigger ("Close");
			}
		}
	}

	/// <summary>
	/// Called by name through Invoke from SelectView, so renaming it silently breaks the expand
	/// slide.
	/// </summary>
	public void ExpandEnd(){
		float _x = -520;

		int _diceToMove = 0;
		// Counts the active siblings that come before this tile; inactive ones take no slot in the
		// strip.
		foreach(Transform child in base.transform.parent){

			if (child.gameObject.activeInHierarchy) {
				if (child == base.transform) {
					break;
				}
				_diceToMove++;
			}

		}
		// Each earlier active tile shifts the strip 550 further left of -520; e.g. two before it
		// give -520 - 2 × 550 = -1620, tweened over 0.25 s with linear easing.
		_expandPosX = _x - _diceToMove * 550;
		iTween.MoveTo(base.transform.parent.gameObject, iTween.Hash("time", 0.25f,"islocal",true,"x",_expandPosX, "easetype", iTween.EaseType.linear));
	}

	/// <summary>
	/// Fills every visual from storeInfo in a fixed order: icon, name and count, price text,
	/// currency icon, offer ribbon, purchase counter, bonus, subtitle, timer, and finally the cost
	/// text layout. The layout step reads the active states of diamondImage and ygCredits set
	/// earlier, so it has to stay after the currency-icon step.
	/// </summary>
	private void SetUI(){

		Sprite _icon = null;


		// Product code from productType, used to pick a fixed icon for offer-style entries.
		string _str = storeInfo.productType.Split ('-') [1];

		// Offer-style entries are those shown only in offers, with a start and end time, an
		// install timer, or a purchase limit. They use a fixed icon per product code, else
		// storeInfo.id + "_1", else "o1491_1". _icon stays null on this path, so rewardIcon keeps
		// its current sprite and is only resized.
		if (storeInfo.showOnlyInOffer == 1 || (!string.IsNullOrEmpty(storeInfo.offerStartTime) && !string.IsNullOrEmpty(storeInfo.offerEndTime)) || !string.IsNullOrEmpty(storeInfo.timeForOffer) || storeInfo.purchaseCounter > 0) {
			switch (_str) {
			case "o1069":
				icon.sprite = Utility.GetIconsImage ("o1439_1");
				break;
			case "o1070":
				icon.sprite = Utility.GetIconsImage ("o440_1");
				break;
			case "o1071":
				icon.sprite = Utility.GetIconsImage ("o1071_2_1");
				break;
			case "o1068":
				icon.sprite = Utility.GetIconsImage ("o1068_1");
				break;
			default:
				string _id = storeInfo.id;
				icon.sprite = Utility.GetIconsImage (_id + "_1");
				if (icon.sprite == null) {
					icon.sprite = Utility.GetIconsImage ("o1491_1");
				}
				break;
			}
		} else if (storeInfo.showOnlyInOffer == 0) {
			if (storeType == Constants.Store_Type.Dice) {
				if (storeInfo.productType.Contains (",")) {
					_icon = Utility.GetIconsImage (storeInfo.id + "_1");
				} else {
					var _id = storeInfo.productType.Split ('-') [1];
					_icon = Utility.GetIconsImage (_id + "_1");
				}

				if (_icon == null) {
					_icon = Utility.GetIconsImage (storeInfo.id + "_1");
				}
			} else {
				_icon = Utility.GetIconsImage (storeInfo.id + "_1");
			}
			if (_icon == null) {
				_icon = Utility.GetIconsImage ("o1491_1");
			}
			icon.sprite = _icon;
		}
		// Native size is applied after the sprite is chosen, so icons of different sizes keep
		// their own proportions.
		icon.SetNativeSize ();
		if (rewardIcon != null) {
			if (_icon != null) {
				rewardIcon.sprite = _icon;
			}
			rewardIcon.SetNativeSize ();
		}

		nameText.text = storeInfo.title;
		// A productAmount of 0 or less marks an entry that cannot be bought: the count and price
		// block are hidden, and the disabled button replaces the active one.
		if (storeInfo.productAmount > 0){
			if(countText != null){
				if (storeInfo.bonusPercentage > 0 && !string.IsNullOrEmpty (storeInfo.offerRewardText)) {
					// The bonus is a whole-number share of actualProductAmount; e.g. 500 at 20%
					// shows "500 + 100" with a green plus sign.
					int _bonusAmount = (int)(storeInfo.actualProductAmount * storeInfo.bonusPercentage)/100;
					countText.text = storeInfo.actualProductAmount.ToString ()+ "<size=150> <color=#00ff00>+ </color></size>" + _bonusAmount.ToString ();
				} else {
					countText.text = storeInfo.productAmount.ToString ();
				}
			}
		}else{
			if(countText != null){
				countText.gameObject.SetActive (false);
			}
			
			costText.transform.parent.parent.gameObject.SetActive (false);
			if(BuyButton != null && BuyButtonDisabled != null){
				BuyButton.SetActive (false);
				BuyButtonDisabled.SetActive (true);

			}
		}
		// Dice tiles never show a count, whatever branch ran above.
		if (storeType == Constants.Store_Type.Dice) {
			if (countText != null) {
				countText.gameObject.SetActive (false);
			}
		}

		// Real-money price: when IapCredits cover the price rounded up, the credit cost is shown,
		// e.g. 4.99 shows "5". Otherwise the store's localized price is shown, or "$" plus costUsd
		// when the store returns none. Free entries show "Free", and currency-priced entries show
		// productCostAmount.
		if (storeInfo.costUsd > 0f) {
			string _costUsd = inappController.getLocalisedPrice(storeInfo.productIdentifier);
			if (!string.IsNullOrEmpty (_costUsd)) {
				// The credit display needs conversion to be on and a positive credit balance;
				// SessionDb.DB is checked for null before either is read.
				if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0) {
					if (Mathf.CeilToInt (storeInfo.costUsd) <= SessionDb.DB.IapCredits) {
						costText.text = Mathf.CeilToInt (storeInfo.costUsd).ToString ();
					} else {
						costText.text = _costUsd;
					}
				} else {
					costText.text = _costUsd;
				}
			} else {
				if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0) {
					if (Mathf.CeilToInt (storeInfo.costUsd) <= SessionDb.DB.IapCredits) {
						costText.text = Mathf.CeilToInt (storeInfo.costUsd).ToString ();
					} else {
						costText.text = "$" + storeInfo.costUsd.ToString ();
					}
				} else {
					costText.text = "$" + storeInfo.costUsd.ToString ();
				}
			}
		} else if (storeInfo.costUsd == 0f && string.IsNullOrEmpty (storeInfo.productCostType)) {
			costText.text = "Free";
		}else{
			costText.text = storeInfo.productCostAmount.ToString ();
		}


		// Real-money prices show the credits icon when credits cover them and hide the diamond
		// otherwise. Currency prices show the diamond at native size, and free entries leave both
		// as the prefab set them.
		if (storeInfo.costUsd > 0f) {
			if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0) {
				if (Mathf.CeilToInt (storeInfo.costUsd) <= SessionDb.DB.IapCredits) {
					ygCredits.SetActive (true);
				} else {
					diamondImage.SetActive (false);
				}
			} else {
				diamondImage.SetActive (false);
			}
		} else if (!string.IsNullOrEmpty (storeInfo.productCostType)) {
			diamondImage.SetActive (true);
			diamondImage.GetComponent <Image> ().SetNativeSize ();
		}


		// The offer ribbon appears only when offerString has text; the label also gets the font
		// and the ko, ja and ru spacing.
		if (!string.IsNullOrEmpty (storeInfo.offerString)) {
			if (offerPanel != null) {
				offerPanel.SetActive (true);
			}
			if (offerText != null) {
				offerText.text = storeInfo.offerString;

				if (Utility.GetFont() != null) {
					var font = Utility.GetFont();
				offerText.font = font;
					}

				if (LocalizationManager.Instance.GetCurrentLanguage () == "ko") {
					offerText.lineSpacing = 1f;
				}

				if (LocalizationManager.Instance.GetCurrentLanguage () == "ja" || LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
					offerText.lineSpacing = 0.8f;
				}
			}
		} else {
			if(offerPanel != null){
				offerPanel.SetActive (false);
			}
		}

		// For limited-purchase entries the counter shows purchases left out of the limit. For
		// example, a limit of 3 with 1 purchase in the session record shows "2/3", and a limit of
		// 1 hides the panel.
		if (storeInfo != null) {
			if (storeInfo.purchaseCounter > 0) {
				OfferSessionInfo _offerSessionInfo = SessionDb.DB.GetOfferSessionInfo ();
				OfferInfo _offerInfo = _offerSessionInfo.offerStratedList.Find (obj => obj.code == storeInfo.id);

				long _count = 0;
				if (_offerInfo != null) {
					// Without a session record no purchase has been counted, so the full limit is
					// shown as remaining.
					_count = storeInfo.purchaseCounter - _offerInfo.offerPurchasedCount;
				} else {
					_count = storeInfo.purchaseCounter;
				}

				if (purchaseCountText != null) {
					if (storeInfo.purchaseCounter > 1) {
						purchasePanel.SetActive (true);
						purchaseCountText.text = _count.ToString () +"/"+ storeInfo.purchaseCounter.ToString ();
					}else if(purchasePanel != null){
						purchasePanel.SetActive(false);
					}
				}
			} else if(purchasePanel != null){
				purchasePanel.SetActive (false);
			}
		}else if(purchasePanel != null){
			purchasePanel.SetActive (false);
		}

		// Bonus text goes to the main bonus panel when an offer string is also present, otherwise
		// to the left-side panel; with no bonus text both panels are hidden.
		if (!string.IsNullOrEmpty (storeInfo.offerRewardText) && !string.IsNullOrEmpty (storeInfo.offerString)) {
			if (bonusPanel != null) {
				bonusPanel.SetActive (true);
			}
			if (bonusText != null) {
				bonusText.text = storeInfo.offerRewardText;

				if (Utility.GetFont() != null) {
					var font = Utility.GetFont();
				bonusText.font = font;
					}

				if (LocalizationManager.Instance.GetCurrentLanguage () == "ko") {
					bonusText.lineSpacing = 1f;
				}

				if (LocalizationManager.Instance.GetCurrentLanguage () == "ja" || LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
					bonusText.lineSpacing = 0.8f;
				}
			}
		} else {
			if(bonusPanel != null){
				bonusPanel.SetActive (false);
			}
			if (!string.IsNullOrEmpty (storeInfo.offerRewardText)) {
				if (leftBonusPanel != null) {
					leftBonusPanel.SetActive (true);
				}
				if (leftBonusText != null) {
					leftBonusText.text = storeInfo.offerRewardText;

					if (Utility.GetFont() != null) {
						var font = Utility.GetFont();
					leftBonusText.font = font;
						}

					if (LocalizationManager.Instance.GetCurrentLanguage () == "ko") {
						leftBonusText.lineSpacing = 1f;
					}

					if (LocalizationManager.Instance.GetCurrentLanguage () == "ja" || LocalizationManager.Instance.GetCurrentLanguage () == "ru") {
						leftBonusText.lineSpacing = 0.8f;
					}
				}
			} else {
				if(leftBonusPanel != null){
					leftBonusPanel.SetActive (false);
				}
			}
		}

		// An empty subtitle clears the text and hides its panel, so no leftover prefab text shows.
		if (subTitleText != null) {
			if (Utility.GetFont ()) {
				subTitleText.font = Utility.GetFont ();
			}
			if (!string.IsNullOrEmpty (storeInfo.subTitle)) {
				subTitleText.text = storeInfo.subTitle;
			} else {
				subTitleText.text = string.Empty;
				if (subTitlePanel != null) {
					subTitlePanel.SetActive (false);
				}
			}
		}

		// Install-based offers count down timeForOffer through setTimer, where "0" means no timer.
		// Other entries count to a start/end window through setTimerNew, or hide the timer panel
		// when no window is set.
		if (storeInfo.offerBasedOnInstall) {

			if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
				setTimer (storeInfo.timeForOffer);
			}
		} else {
			if (!string.IsNullOrEmpty (storeInfo.offerStartTime) &&
				!string.IsNullOrEmpty (storeInfo.offerEndTime)) {
				setTimerNew (storeInfo.offerStartTime, storeInfo.offerEndTime);
			}else{
				if(timerPanel != null){
					timerPanel.SetActive (false);
				}
			}
		}

		// With a currency icon showing, the price is nudged right and narrowed to 250 to leave
		// room for it; otherwise it is centred and 300 wide.
		if (diamondImage.activeSelf || ygCredits.activeSelf) {
			costText.GetComponent <RectTransform> ().anchoredPosition3D = new Vector3 (30, -5, 0);
			costText.GetComponent <RectTransform> ().sizeDelta = new Vector2 (250, 200);
		} else {
			costText.GetComponent <RectTransform> ().anchoredPosition3D = new Vector3 (0, -10, 0);
			costText.GetComponent <RectTransform> ().sizeDelta = new Vector2 (300, 200);
		}


		// Free entries always end with the "Free" label, whatever the steps above wrote into
		// costText.
		if (storeInfo.costUsd == 0f && string.IsNullOrEmpty (storeInfo.productCostType)) {
			costText.text = "Free";
		}
	}

	private string GetRewardName(string categoryCode, string code){

		string _name = string.Empty;

		switch (categoryCode) {
		case "oc52":
			_name = "Artifact";
			break;
		case "oc50":
			_name = "Trick";
			break;
		case "oc58":
			switch (code) {
			case "o1070":
				_name = "Coins";
				break;
			case "o1069":
				_name = "Gems";
				break;
			case "o1068":
				_name = "Xp";
				break;
			}
			break;
		}

		return _name;
	}

	/// <summary>
	/// Entry point of the buy button. Real-money and free products either spend IAP credits or go
	/// to the store, while currency products wait for the alert's confirmation callback.
	/// </summary>
	public void BuyButtonClick(){
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);

		// During the battle-defeat tutorial, gem-priced items and coin items over 101 cannot be
		// bought.
		if (costType == Constants.Store_Type.Gems && SessionDb.DB.isBattleDefeatTutorial) {
			return;
		} else if(costType == Constants.Store_Type.Coins && storeInfo.productCostAmount > 101 && SessionDb.DB.isBattleDefeatTutorial){
			return;
		}



		bool _isPurchase = false;
		// When IapCredits cover the price rounded up, the credits are spent and conversion ends
		// once they reach 0; e.g. 10 credits and a 4.99 price leave 5. AddProduct then runs with
		// fromIapCredits set, and every other case is sent to AddProduct at the end.
		if (storeInfo.costUsd > 0f || (storeInfo.costUsd == 0f && string.IsNullOrEmpty (storeInfo.productCostType))) {
			if (SessionDb.DB != null && SessionDb.DB.isIAPConversion && SessionDb.DB.IapCredits > 0) {
				if (Mathf.CeilToInt (storeInfo.costUsd) <= SessionDb.DB.IapCredits) {
					Debug.Log ("StoreCell =====> BuyButtonClick ======> Mathf.CeilToInt(storeInfo.costUsd) " + Mathf.CeilToInt (storeInfo.costUsd));
					Debug.Log ("StoreCell =====> BuyButtonClick ======> SessionDb.DB.IapCredits " + SessionDb.DB.IapCredits);
					// Credits are deducted before the purchase call, so they are gone even if
					// PurchaseProduct later reports failure.
					SessionDb.DB.IapCredits = SessionDb.DB.IapCredits - Mathf.CeilToInt (storeInfo.costUsd);
					if (SessionDb.DB.IapCredits <= 0) {
						SessionDb.DB.isIAPConversion = false;
					}
					fromIapCredits = true;
					AddProduct ();
				} else {
					_isPurchase = true;
				}
			} else {
				_isPurchase = true;
			}
		} else {
			// Currency products reuse the alert currently shown by alertController: the handler
			// subscribed here deducts currency and grants the item once that alert is dismissed
			// with a confirmation.
			switch(costType){
			case Constants.Store_Type.Gems:
				if(SessionDb.DB.currency.Contains (CurrencyType.Gems, storeInfo.productCostAmount, true)){
					if(GameManager.Instance.alertController != null && GameManager.Instance.alertController.CurrentAlert != null){
						if(GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ()){
							alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
							if (alertView != null) {
								alertView.StoreType (storeInfo);
								alertView.AlertDismissAction += GemsUsedToPurchaseConfirmed;
								if(storeType == Constants.Store_Type.Dice){
									alertView.OnRightButtonClick ();
									alertView.OnRightButtonClick ();
								}
							}
						}
					}
				}else{
					
					// Not enough gems: an event logs the expected and current gems together with
					// episode and level position, and the current alert's right button is shown.
					// The node is the count of finished levels in the episode before the current
					// index, plus one.
					int _episodeId = SessionDb.DB.GetCurrentEpisodeIndex();
					int _nodeId = SessionDb.DB.GetFinishedLevelsInEpisode(_episodeId - 1) + 1;

					Dictionary<string , object> _parm = new Dictionary<string, object>();
					_parm.Add ("currentEpisode",SessionDb.DB.GetCurrentEpisodeCode ());
					_parm.Add ("currentNode",_nodeId);
					_parm.Add ("currentPlayerLevel",Utility.GetCharacterLevel ("o615", true));
					_parm.Add ("expectedGems",storeInfo.productCostAmount);
					_parm.Add ("currentGems",SessionDb.DB.currency.Get(CurrencyType.Gems));
					_parm.Add ("drivenType","Store");
					if(SessionDb.DB != null){
						_parm.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_parm.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Less_Gems_Alert", _parm);
	
					if(GameManager.Instance.alertController != null && GameManager.Instance.alertController.CurrentAlert != null){
						GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
					}
				}
				break;
			case Constants.Store_Type.Coins:
				if(SessionDb.DB.currency.Contains (CurrencyType.Coins, storeInfo.productCostAmount, true)){
					if(GameManager.Instance.alertController != null && GameManager.Instance.alertController.CurrentAlert != null){
						if(GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ()){
							alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
							alertView.StoreType (storeInfo);
							alertView.AlertDismissAction += CoinsUsedToPurchaseConfirmed;
							if(storeType == Constants.Store_Type.Dice){
								// Loot dice tutorial progress: a coin dice buy adds 2 to
								// LootDiceCount when it costs over 101, otherwise 1. Past 2 the
								// tutorial is marked done, and if a StoreDiceAlert object exists
								// the buy button is disabled, the HUD blocker hidden and the alert
								// placed for the screen's aspect ratio.
								if(!SessionDb.DB.isLootDiceTutorial){
									if (storeInfo.productCostAmount > 101) {
										SessionDb.DB.LootDiceCount = SessionDb.DB.LootDiceCount + 2;
									}else{
										SessionDb.DB.LootDiceCount++;
									}
									if (SessionDb.DB.LootDiceCount > 2) {
										SessionDb.DB.isLootDiceTutorial = true;
										GameObject _obj = GameObject.Find ("StoreDiceAlert");
										if (_obj != null) {
											buyButton.interactable = false;
											UIManager.Instance.HudControllerInstance._hudBloker.SetActive (false);
											if (Utility.AspectRatio == EAspectRatio.IPad) {
												GameObject.Find ("StoreDiceAlert").transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-248, 625);
											} else {
												GameObject.Find ("StoreDiceAlert").transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-248, 500);
											}
										}
										}
								}else if(!SessionDb.DB.isSimpleLootDiceTutorial){
									// Once the first dice tutorial is done, the simple one
									// finishes on the second purchase (count 2), with the same
									// alert placement.
									SessionDb.DB.simpleLootDiceCount++;
									if (SessionDb.DB.simpleLootDiceCount > 1) {
										SessionDb.DB.isSimpleLootDiceTutorial = true;
										GameObject _obj = GameObject.Find ("StoreDiceAlert");
										if (_obj != null) {
											buyButton.interactable = false;
											UIManager.Instance.HudControllerInstance._hudBloker.SetActive (false);
											
											if (Utility.AspectRatio == EAspectRatio.IPad) {
												GameObject.Find ("StoreDiceAlert").transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-248, 625);
											} else {
												GameObject.Find ("StoreDiceAlert").transform.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (-248, 500);
											}
										}

									}
								}
								alertView.OnRightButtonClick ();
								alertView.OnRightButtonClick ();
								ShowDiceAnimation();
							}
						}
					}
				}else{
					if(GameManager.Instance.alertController != null && GameManager.Instance.alertController.CurrentAlert != null){
						if(GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ()){
							GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>().rightButtonObject.SetActive(true);
						}
					}
				}
				break;
			}

		}

	// Reached for store purchases only; a credit payment has already called AddProduct above.
	if (_isPurchase) {
			AddProduct ();
		}
	}



	/// <summary>
	/// Shows the dice animation.
	/// </summary>
	private void ShowDiceAnimation(){
		// Flies one copy of the dice prefab from this tile's icon to the HUD dice icon over 0.75
		// s, jumping, rotating and scaling to match, then destroys the copy and triggers
		// DiceBounce on the HUD. The prefab asset's sprite is set to this tile's icon before
		// cloning, so the copy shows the same die.
		var _source = Resources.Load("Prefabs/UI/Other/Dice") as GameObject;
		_source.transform.GetComponent <Image> ().sprite = icon.sprite;

		var _diceParent = UIManager.Instance.HudControllerInstance.transform.Find ("TopHUD");
		var _rewardPanel = icon.transform;
		var _countPanel = UIManager.Instance.HudControllerInstance.transform.Find ("TopHUD/DicePanel/Panel/DiceCircle/IconParent/Icon");

		var _diceCount = 1;

		// Nothing is animated unless the prefab, the HUD parent, the icon and the HUD target are
		// all present.
		if (_source != null && _diceParent != null && _rewardPanel != null && _countPanel != null) {
			Sequence sequence = DOTween.Sequence ();
			for (var i = 0; i < _diceCount; i++) {
				GameObject dice = GameObject.Instantiate (_source);
				if (dice != null) {
					dice.transform.SetParent (_diceParent,false);
					dice.transform.SetAsLastSibling ();
					dice.transform.position = _rewardPanel.position;
					dice.transform.rotation = _rewardPanel.rotation;
					dice.transform.localScale = _rewardPanel.localScale;
					dice.SetActive (false);
					Sequence _sequence = DOTween.Sequence ();
					_sequence.Join (dice.transform.DOJump (_countPanel.position, -15, 1, 0.75f));
					_sequence.Join (dice.transform.DORotateQuaternion (_countPanel.rotation, 0.75f));
					_sequence.Join (dice.transform.DOScale (_countPanel.localScale, 0.75f));
					// The copy stays hidden until its sequence starts after the 0.125 s delay, so
					// it does not sit at the icon beforehand.
					_sequence.OnStart (() => {
						dice.SetActive (true);
					});
					_sequence.OnComplete (() => {

						if(dice != null){
							Destroy(dice);
						}
					});
					// All copies are joined into one outer sequence, so they start together and
					// DiceBounce fires once after the last one.
					sequence.Join (_sequence).SetEase (Ease.Linear).SetDelay (0.125f);
				}
			}

			sequence.OnStart (() => {
				
			});
			// The HUD bounce waits for every flight to finish, so the count reacts when the die
			// arrives.
			sequence.OnComplete (() => {
				UIManager.Instance.HudControllerInstance.diceAnim.SetTrigger("DiceBounce");
			});
			sequence.Play ();
		}


	}

	/// <summary>
	/// Adds the product.
	/// </summary>
	private void AddProduct(){

		// Real-money and free products go to the store when online; their items are granted later
		// in onInappResult, not here. Offline, only the no-connection alert is shown.
		if (storeInfo.costUsd > 0f || (storeInfo.costUsd == 0f && string.IsNullOrEmpty (storeInfo.productCostType))) {
			if(Utility.IsInternetAvailable()){
				inappController.PurchaseProduct(storeInfo,fromIapCredits,1);
				fromIapCredits = false;
				// Timed offers also log an offer tap once the purchase call is made.
				if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
					GameManager.Instance.OfferTapAnalytics ("Store", storeInfo);
				}
			} else {
				GameManager.Instance.alertController.ShowNoInternetConnectionAlert ();
			}
		}else{

			// Currency purchases grant the items at once; callers have already deducted the price.
			string _purchaseEventName = string.Empty;
			Dictionary<string,object> _parameters = new Dictionary<string, object> ();
			_parameters.Add ("currentPlayerLevel",Utility.GetCharacterLevel ("o615", true));
			_parameters.Add ("currentEpisode",SessionDb.DB.GetCurrentEpisodeCode ());
			// Lives and Gems add to the balance without logging an event, since their event name
			// stays empty.
			switch(storeType){
			case Constants.Store_Type.Gems:
				SessionDb.DB.currency.Add (CurrencyType.Gems, storeInfo.productAmount);
				break;

			case Constants.Store_Type.Coins:
				SessionDb.DB.currency.Add (CurrencyType.Coins, storeInfo.productAmount);
				_parameters.Add ("currentGems",SessionDb.DB.currency.Get (CurrencyType.Gems));
				_parameters.Add ("gemsUsed",storeInfo.productCostAmount);
				_parameters.Add ("currentCoins",SessionDb.DB.currency.Get (CurrencyType.Coins));
				_parameters.Add ("purchasedCoins",storeInfo.productAmount);
				if(SessionDb.DB != null){
					_parameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
					_parameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
				}
				_purchaseEventName = "Purchase_Coins_Buy";
				break;
			case Constants.Store_Type.Lives:
				SessionDb.DB.currency.Add (CurrencyType.Lives, storeInfo.productAmount);
				
				break;
			case Constants.Store_Type.Dice:
				// Each unit of productAmount adds one treasure die per code in productType.
				// Splitting on ',' and '-' gives category-code pairs, so the codes sit at odd
				// indexes; e.g. "a-d1,a-d2" yields d1 and d2.
				for(int _main= 0; _main < storeInfo.productAmount; _main++){
					string[] _tempMainArray = storeInfo.productType.Split (',', '-');
					for (int i = 1; i < _tempMainArray.Length; i += 2) {
						var _code = _tempMainArray [i];
						
						TreasureDiceInfo _tempTreasureDice = new TreasureDiceInfo ();
						
						_tempTreasureDice.endTime = ServerTimer.Instance.TimeStamp;
						_tempTreasureDice.tresureCode = _code;
						_tempTreasureDice.name = storeInfo.title;
						
						SessionDb.DB.AddTreasureDice (_tempTreasureDice);
						
						RewardsSession.Instance.AddTreasureDiceCount (1,"IAP");
					}
				}
				// A timed offer is ended by moving its endTime to now; a show-only-in-offer entry
				// without a timer is instead recorded in the offer session.
				if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
					offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
				} else if (storeInfo.showOnlyInOffer == 1 && string.IsNullOrEmpty(storeInfo.timeForOffer)) {
					SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id, 0, true,0,null,null);
				}
				// The event records the balance and amount of whichever currency paid for the
				// dice.
				switch (costType) {
				case Constants.Store_Type.Coins:
					_parameters.Add ("currentCoins", SessionDb.DB.currency.Get (CurrencyType.Coins));
					_parameters.Add ("coinsUsed", storeInfo.productCostAmount);
					break;
				case Constants.Store_Type.Gems:
					_parameters.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters.Add ("gemsUsed", storeInfo.productCostAmount);
					break;
				}
				_parameters.Add ("diceName",storeInfo.name);
				_parameters.Add ("panelName","Store");
				if(SessionDb.DB != null){
					_parameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
					_parameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
				}
				_purchaseEventName = "Purchase_Dice_Buy";
				break;
			}

			if(!string.IsNullOrEmpty(_purchaseEventName)){
				AnalyticsManager.FireAnalyticsEvent (_purchaseEventName, _parameters);
			}
			
			// Saved once after granting, with the currency-conversion state.
			GameManager.Instance.SaveGame(GameSavingStates.CurrencyConversion);
		}
	}

	/// <summary>
	/// Alert dismissal handler for gem purchases; only a confirmation deducts the gems and grants
	/// the product. Afterwards matching purchase quests are counted, and lives purchases refresh
	/// the lives UI and log an energy event.
	/// </summary>
	private void GemsUsedToPurchaseConfirmed(bool isConfirmed){
		if (isConfirmed) {
			// Gems are deducted before AddProduct, which grants the items without checking the
			// price itself.
			SessionDb.DB.currency.Deduct (CurrencyType.Gems, storeInfo.productCostAmount, "Store");
			AddProduct ();
			
			if (storeType == Constants.Store_Type.Dice) {
				ShowDiceAnimation ();
			}
			if (alertView != null) {
				alertView.AlertDismissAction -= GemsUsedToPurchaseConfirmed;
				alertView = null;
			}

			// Quests are matched on the category and code halves of productType.
			if (QuestController.Instance.CheckQuestActivity (QuestActivity.Purchase, storeInfo.productType.Split ('-') [0], storeInfo.productType.Split ('-') [1])) {
				QuestController.Instance.AddCountForType (QuestActivity.Purchase, 1, storeInfo.productType.Split ('-') [0], storeInfo.productType.Split ('-') [1]);
			}

			if (storeType == Constants.Store_Type.Lives) {
				// The store screen is four parents up and is either a StoreScreen or a
				// StoreScreenWithHud.
				if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
					base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshLivesUI ();
				}else{
					base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshLivesUI ();
				}

				// An exception while building or sending the event is caught here, so it does not
				// stop the handler.
				try {
					Dictionary<string, object> _parameters = new Dictionary<string, object> ();
					_parameters.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_parameters.Add ("episodeNode", RewardsHandler.Instance.battleCode);
					_parameters.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));


					_parameters.Add ("energyCost", storeInfo.productCostAmount);
					_parameters.Add ("energyValue", storeInfo.productAmount);
					_parameters.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters.Add ("drivenType", "Store");
					_parameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
					_parameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Energy_Buy", _parameters);
				} catch (System.Exception) {
				}
			}
		}
	}

	/// <summary>
	/// Coin version of the confirmation handler: deducts coins, grants the product and counts
	/// purchase quests. Dice already played their animation in BuyButtonClick.
	/// </summary>
	private void CoinsUsedToPurchaseConfirmed(bool isConfirmed){
		if (isConfirmed) {
			SessionDb.DB.currency.Deduct (CurrencyType.Coins, storeInfo.productCostAmount, "Store");
			AddProduct ();
			
			if (QuestController.Instance.CheckQuestActivity (QuestActivity.Purchase, storeInfo.productType.Split ('-') [0], storeInfo.productType.Split ('-') [1])) {
				QuestController.Instance.AddCountForType (QuestActivity.Purchase, 1, storeInfo.productType.Split ('-') [0], storeInfo.productType.Split ('-') [1]);
			}

			// Unsubscribed only after a confirmation.
			alertView.AlertDismissAction -= CoinsUsedToPurchaseConfirmed;
			alertView = null;
		}
	}

	/// <summary>
	/// Receives every purchase result broadcast by the in-app controller.
	/// </summary>
	private void onInappResult(StoreInfo purchased,bool status){
		// Results for other products are ignored, because every subscribed tile receives every
		// result.
		if (purchased.id == storeInfo.id) {
			if (status != false) {
				// The controller-wide inAppRewardsAdded flag lets only the first handler of a
				// success grant rewards; this handler never clears it.
				if(inappController.inAppRewardsAdded){
					return;
				}
				inappController.inAppRewardsAdded = true;

				// Grants by store type, logs analytics, then settles offer state: install-based
				// offers close at once, and limited-purchase offers count one more purchase.
				switch (storeType) {
				case Constants.Store_Type.Gems:
					SessionDb.DB.currency.Add (CurrencyType.Gems, storeInfo.productAmount);
					int _count = 1;
					Dictionary<string, object> _parameters = new Dictionary<string, object> ();
					_parameters.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					_parameters.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_parameters.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters.Add ("IAPAmount", storeInfo.costUsd);
					_parameters.Add ("isProduction", _count);
					_parameters.Add ("purchasedGems", storeInfo.productAmount);
					_parameters.Add ("bundleId", storeInfo.productIdentifier);
					if(SessionDb.DB != null){
						_parameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_parameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Gems_Buy", _parameters);
					GameManager.Instance.InAppAnalytics ("Store", storeInfo);
					// An install-based offer is closed by moving its endTime to now, stopping the
					// countdown with the "expired" label and refreshing the gems list.
					if (storeInfo.offerBasedOnInstall) {
						if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke ("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText ("expired");
							if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshGemsStore ();
							}else{
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshGemsStore ();
							}
						}
					}else if(storeInfo.purchaseCounter > 0){
						// The session record's purchase count rises by one and it stores the
						// window dates, before AddOffer records the purchase again in the session.
						offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
						if (offerInfo != null) {
							offerInfo.offerPurchasedCount += 1;
							offerInfo.offerStartDate = storeInfo.offerStartTime;
							offerInfo.offerEndDate = storeInfo.offerEndTime;
						}
						SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id,0,false,1,storeInfo.offerStartTime,storeInfo.offerEndTime);
						if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshGemsStore ();
						}else{
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshGemsStore ();
						}
					}
					break;
				case Constants.Store_Type.Xp: 
					// XP boost purchase. When a previous purchase time is stored, it is turned
					// into the time since that purchase, and that span is taken off
					// xpOfferEndTime. offerEffectDuration seconds are then added, so it must parse
					// as a whole number, and the purchase time and previous time are set to now.
					SessionDb _sessionDB = SessionDb.DB;
					if (_sessionDB != null) {
						
						if(_sessionDB.xpOfferPurchasedTime != 0){
							
							_sessionDB.xpOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
							_sessionDB.xpOfferPurchasedTime -= _sessionDB.xpOfferPurchasedTimePrevious;
						}
						_sessionDB.xpOfferEndTime -= _sessionDB.xpOfferPurchasedTime;
						_sessionDB.xpOfferEndTime = _sessionDB.xpOfferEndTime + long.Parse (storeInfo.offerEffectDuration);
						
						_sessionDB.isXpOfferPurchased = true;
						_sessionDB.xpOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
						_sessionDB.xpOfferPurchasedTimePrevious = _sessionDB.xpOfferPurchasedTime;
						// amountPercentage is truncated to an integer as the boost amount.
						_sessionDB.xpCount = (int)storeInfo.amountPercentage;
						GameManager.Instance.ShowXpOfferTimer ();
					}

					int _counting = 1;
					Dictionary<string, object> _xpParameters = new Dictionary<string, object> ();
					_xpParameters.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					_xpParameters.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_xpParameters.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_xpParameters.Add ("IAPAmount", storeInfo.costUsd);
					_xpParameters.Add ("isProduction", _counting);
					_xpParameters.Add ("purchasedGems", storeInfo.productAmount);
					_xpParameters.Add ("bundleId", storeInfo.productIdentifier);
					if(SessionDb.DB != null){
						_xpParameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_xpParameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Xp_Buy", _xpParameters);
					GameManager.Instance.InAppAnalytics ("Store", storeInfo);
					if (storeInfo.offerBasedOnInstall) {
						if (!string.IsNullOrEmpty (storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0") {
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke ("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText ("expired");
							if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshOfferStore ();
							}else{
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshOfferStore ();
							}
						}
					}else if(storeInfo.purchaseCounter > 0){
						offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
						if (offerInfo != null) {
							offerInfo.offerPurchasedCount += 1;
							offerInfo.offerStartDate = storeInfo.offerStartTime;
							offerInfo.offerEndDate = storeInfo.offerEndTime;
						}
						SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id,0,false,1,storeInfo.offerStartTime,storeInfo.offerEndTime);
						if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshOfferStore ();
						}else{
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshOfferStore ();
						}
					}
					break;
				case Constants.Store_Type.Coins:
					SessionDb _sessionDB1 = SessionDb.DB;
					// An amountPercentage of 0 means a plain coin pack added at once; otherwise
					// the same timed-boost update as XP runs on the coin fields.
					if (storeInfo.amountPercentage == 0) {
						_sessionDB1.currency.Add (CurrencyType.Coins, storeInfo.productAmount);
					} else {				
						if(_sessionDB1.coinOfferPurchaseTime != 0){

							_sessionDB1.coinOfferPurchaseTime = ServerTimer.Instance.ServerTimeStamp;
							_sessionDB1.coinOfferPurchaseTime -= _sessionDB1.coinOfferPurchasedTimePrevious;
						}
						_sessionDB1.coinOfferEndTime  -= _sessionDB1.coinOfferPurchaseTime;
						_sessionDB1.coinOfferEndTime  = _sessionDB1.coinOfferEndTime + long.Parse (storeInfo.offerEffectDuration);
						
						_sessionDB1.isCoinOfferPurchased = true;
						_sessionDB1.coinOfferPurchaseTime = ServerTimer.Instance.ServerTimeStamp;
						_sessionDB1.coinOfferPurchasedTimePrevious = _sessionDB1.coinOfferPurchaseTime;
						_sessionDB1.coinsCount = (int)storeInfo.amountPercentage;
						GameManager.Instance.ShowCoinsOfferTimer ();
						
					}
					
					int _count1 = 1;
					Dictionary<string, object> _parameters1 = new Dictionary<string, object> ();
					_parameters1.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					_parameters1.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_parameters1.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters1.Add ("IAPAmount", storeInfo.costUsd);
					_parameters1.Add ("isProduction", _count1);
					_parameters1.Add ("purchasedGems", storeInfo.productAmount);
					_parameters1.Add ("bundleId", storeInfo.productIdentifier);
					if(SessionDb.DB != null){
						_parameters1.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_parameters1.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Coins_Buy", _parameters1);
					GameManager.Instance.InAppAnalytics ("Store", storeInfo);
					if (storeInfo.offerBasedOnInstall) {
						if (!string.IsNullOrEmpty (storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0") {
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke ("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText ("expired");
							if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshCoinsStore ();
							}else{
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshCoinsStore ();
							}
						}
					}else if(storeInfo.purchaseCounter > 0){
						offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
						if (offerInfo != null) {
							offerInfo.offerPurchasedCount += 1;
							offerInfo.offerStartDate = storeInfo.offerStartTime;
							offerInfo.offerEndDate = storeInfo.offerEndTime;
						}
						SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id,0,false,1,storeInfo.offerStartTime,storeInfo.offerEndTime);
						if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshCoinsStore ();
						}else{
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshCoinsStore ();
						}
					}
					break;
				case Constants.Store_Type.Lives:
					SessionDb _sessionDB2 = SessionDb.DB;
					// Same split for lives: 0 adds lives at once, otherwise the timed lives boost
					// is extended.
					if (storeInfo.amountPercentage == 0) {
						SessionDb.DB.currency.Add (CurrencyType.Lives, storeInfo.productAmount);
					} else {
						if(_sessionDB2.livesOfferPurchasedTime != 0){

							_sessionDB2.livesOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
							_sessionDB2.livesOfferPurchasedTime -= _sessionDB2.livesOfferPurchasedTimePrevious;
						}
						_sessionDB2.livesOfferEndTime -= _sessionDB2.livesOfferPurchasedTime;
						_sessionDB2.livesOfferEndTime = _sessionDB2.livesOfferEndTime + long.Parse (storeInfo.offerEffectDuration);
						
						_sessionDB2.isLivesOfferPurchased = true;
						_sessionDB2.livesOfferPurchasedTime = ServerTimer.Instance.ServerTimeStamp;
						_sessionDB2.livesOfferPurchasedTimePrevious = _sessionDB2.livesOfferPurchasedTime;
						_sessionDB2.livesCount = (int)storeInfo.amountPercentage;
						GameManager.Instance.ShowLiveOfferTimer ();
					}
					
					int _count2 = 1;
					Dictionary<string, object> _parameters2 = new Dictionary<string, object> ();
					_parameters2.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					_parameters2.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_parameters2.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters2.Add ("IAPAmount", storeInfo.costUsd);
					_parameters2.Add ("isProduction", _count2);
					_parameters2.Add ("purchasedGems", storeInfo.productAmount);
					_parameters2.Add ("bundleId", storeInfo.productIdentifier);
					if(SessionDb.DB != null){
						_parameters2.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_parameters2.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Lives_Buy", _parameters2);
					GameManager.Instance.InAppAnalytics ("Store", storeInfo);
					if (storeInfo.offerBasedOnInstall) {
						if (!string.IsNullOrEmpty (storeInfo.offerEffectDuration) && storeInfo.offerEffectDuration != "0") {
							offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
							CancelInvoke ("updateTimerText");
							timerText.text = LocalizationManager.Instance.GetText ("expired");
							if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshLivesUI ();
							}else{
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshLivesUI ();
							}
						}
					}  else if(storeInfo.purchaseCounter > 0){
						offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
						if (offerInfo != null) {
							offerInfo.offerPurchasedCount += 1;
							offerInfo.offerStartDate = storeInfo.offerStartTime;
							offerInfo.offerEndDate = storeInfo.offerEndTime;
						}
						SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id,0,false,1,storeInfo.offerStartTime,storeInfo.offerEndTime);
						if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshLivesUI ();
						}else{
							base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshLivesUI ();
						}
					}
					break;
				case Constants.Store_Type.Dice:
					// Dice get the same per-code granting as AddProduct. The offer bookkeeping,
					// store refresh and InAppAnalytics then run once per unit of productAmount.
					for(int _main= 0; _main < storeInfo.productAmount; _main++){
						string[] _tempMainArray = storeInfo.productType.Split (',', '-');
						for (int i = 1; i < _tempMainArray.Length; i += 2) {
							var _code = _tempMainArray [i];

							TreasureDiceInfo _tempTreasureDice = new TreasureDiceInfo ();

							_tempTreasureDice.endTime = ServerTimer.Instance.TimeStamp;
							_tempTreasureDice.tresureCode = _code;
							_tempTreasureDice.name = storeInfo.title;

							SessionDb.DB.AddTreasureDice (_tempTreasureDice);
							RewardsSession.Instance.AddTreasureDiceCount (1,"IAP");
						}


						// Inside the per-unit loop, offerInfo is null-checked here because this
						// offer may never have had a timer set up.
						if (storeInfo.offerBasedOnInstall) {
							if (!string.IsNullOrEmpty (storeInfo.timeForOffer) && storeInfo.timeForOffer != "0") {
								if (offerInfo != null) {
									offerInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
								}
								// this != null uses Unity's check for a destroyed object before
								// the tile touches its own timer and transforms.
								if (this != null) {
									CancelInvoke ("updateTimerText");
									timerText.text = LocalizationManager.Instance.GetText ("expired");
									if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
										base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshDiceStore ();
									}else{
										base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshDiceStore ();
									}
								}
							}
						} else if(storeInfo.purchaseCounter > 0){
							offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
							if (offerInfo != null) {
								offerInfo.offerPurchasedCount += 1;
								offerInfo.offerStartDate = storeInfo.offerStartTime;
								offerInfo.offerEndDate = storeInfo.offerEndTime;
							}
							SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id,0,false,1,storeInfo.offerStartTime,storeInfo.offerEndTime);
							if(base.transform.parent.parent.parent.parent.GetComponent<StoreScreen>() != null){
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreen> ().RefreshDiceStore ();
							}else{
								base.transform.parent.parent.parent.parent.GetComponent<StoreScreenWithHud> ().RefreshDiceStore ();
							}
						}
						GameManager.Instance.InAppAnalytics ("Store", storeInfo);

					}

					// Only the dice branch unsubscribes here; the other types stay subscribed
					// until OnDestroy.
					if (inappController != null) {
						inappController.InAppPurchaseAction -= onInappResult;
						inappController = null;
					}
					break;
				}
			} else {
				// Failed purchases only log an event, and only for gems.
				switch(storeType){
				case Constants.Store_Type.Gems:
					int _count = 1;
					Dictionary<string, object> _parameters = new Dictionary<string, object> ();
					_parameters.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
					_parameters.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
					_parameters.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
					_parameters.Add ("IAPAmount", storeInfo.costUsd);
					_parameters.Add ("isProduction", _count);
					_parameters.Add ("purchasedGems", storeInfo.productAmount);
					_parameters.Add ("bundleId", storeInfo.productIdentifier);
					if(SessionDb.DB != null){
						_parameters.Add ("bucketName",SessionDb.DB.userInfo.bucketName);
						_parameters.Add ("bucketCode",SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent ("Purchase_Gems_Cancel", _parameters);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Removes the purchase-result subscription so the controller no longer calls into a destroyed
	/// tile.
	/// </summary>
	void OnDestroy(){
		if (inappController != null) {
			inappController.InAppPurchaseAction -= onInappResult;
			inappController = null;
		}
	}

	/// <summary>
	/// The start and end offsets are read once, and the countdown then runs locally: one immediate
	/// update, then one every second.
	/// </summary>
	void setTimerNew(string timeForEvent,string timeForEndEvent){
		startTime = TimeCalculation.GetTotalRemainingSeconds (timeForEvent);
		if (startTime > 0) {
			isStart = true;
		} else {
			isStart = false;
		}
		endTime = TimeCalculation.GetTotalRemainingSeconds (timeForEndEvent);
		updateTimerTextNew ();
		InvokeRepeating ("updateTimerTextNew", 1, 1);
	}


	/// <summary>
	/// Formats the shown span: 90061 s (1 day, 1 h, 1 m, 1 s) shows "1d 1h 1m " without seconds,
	/// and 3725 s shows "1h 2m 5s". A negative span counts as expired, and the tile destroys itself
	/// once endTime falls below zero.
	/// </summary>
	void updateTimerTextNew(){
		TimeSpan t;
		if (isStart) {
			t = TimeSpan.FromSeconds(startTime);
		} else {
			t = TimeSpan.FromSeconds(endTime);
		}

		int days = t.Days;
		int hours = t.Hours;
		int minutes = t.Minutes;
		int seconds = t.Seconds;

		string _time = string.Empty;
		var isExpired = false;

		if (days > 0) {
			if (hours > 0) {
				if (minutes > 0) {
					_time = days + "d " + hours + "h " + minutes + "m ";
				} else {
					_time = days + "d " + hours + "h " + seconds + "s";
				}
			} else {
				if (minutes > 0) {
					_time = days + "d " + minutes + "m " + seconds + "s";
				} else {
					_time = days + "d " + seconds + "s";
				}
			}
		} else if (hours > 0) {
			if (minutes > 0) {
				_time = hours + "h " + minutes + "m " + seconds + "s";
			} else {
				_time = hours + "h " + seconds + "s";
			}
		} else if (minutes > 0) {
			_time = minutes + "m " + seconds + "s";
		} else {
			_time = seconds + "s";
		}

		// TimeSpan components carry the sign of the span, so any negative part means the span is
		// negative.
		if (days < 0 || hours < 0 || minutes < 0 || seconds < 0) {
			isExpired = true;
		}

		// Ticks down by one second per call, matching the InvokeRepeating interval.
		endTime--;
		// Destroying the GameObject also ends its invokes, so the tile is removed from the store
		// list.
		if (isExpired) {
			timerText.text = LocalizationManager.Instance.GetText ("expired");
			Destroy (this.gameObject);
			CancelInvoke ("updateTimerTextNew");
			}else if(endTime < 0){
				Destroy (this.gameObject);
			CancelInvoke ("updateTimerTextNew");
				timerText.gameObject.SetActive (false);
				timerText.transform.parent.gameObject.SetActive (false);
			} else if (isStart) {
				timerText.text = _time;
			} else {
				timerText.text = _time;
			}
	}

	/// <summary>
	/// With isLocalTime the countdown is kept in the offer session. The first setup creates a
	/// record ending timeForOffer seconds from now (e.g. 3600 gives now + 3600), and later setups
	/// read the remaining time from its endTime. Otherwise timeForOffer goes to TimeCalculation.
	/// </summary>
	void setTimer(string timeForEvent){
		if (storeInfo.isLocalTime) {
			// The record is looked up again after AddOffer, so offerInfo points to the stored
			// entry that updateTimerText reads.
			offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find(obj => obj.code == storeInfo.id);
			if (offerInfo == null) {
				leftTime = int.Parse (storeInfo.timeForOffer);
				SessionDb.DB.GetOfferSessionInfo ().AddOffer (storeInfo.id, ServerTimer.Instance.ServerTimeStamp + leftTime);
				offerInfo = SessionDb.DB.GetOfferSessionInfo ().offerStratedList.Find (obj => obj.code == storeInfo.id);
			}else{
				leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
			}
		}else{
			// Without local time, timeForOffer goes to TimeCalculation.GetTotalRemainingSeconds,
			// and the result is truncated to whole seconds.
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds (timeForEvent);
		}

		updateTimerText ();
		InvokeRepeating ("updateTimerText", 1, 1);
	}
	/// <summary>
	/// Formats leftTime the same way as updateTimerTextNew, then recomputes it for the next tick
	/// from the offer record or from timeForOffer. On expiry it disables buying, hides the banner
	/// button and destroys the tile.
	/// </summary>
	void updateTimerText() {

		TimeSpan t = TimeSpan.FromSeconds(leftTime);

		int days = t.Days;
		int hours = t.Hours;
		int minutes = t.Minutes;
		int seconds = t.Seconds;

		string _time = string.Empty;
		var isExpired = false;

		if (days > 0) {
			if (hours > 0) {
				if (minutes > 0) {
					_time = days + "d " + hours + "h " + minutes + "m ";
				} else {
					_time = days + "d " + hours + "h " + seconds + "s";
				}
			} else {
				if (minutes > 0) {
					_time = days + "d " + minutes + "m " + seconds + "s";
				} else {
					_time = days + "d " + seconds + "s";
				}
			}
		} else if (hours > 0) {
			if (minutes > 0) {
				_time = hours + "h " + minutes + "m " + seconds + "s";
			} else {
				_time = hours + "h " + seconds + "s";
			}
		} else if (minutes > 0) {
			_time = minutes + "m " + seconds + "s";
		} else {
			_time = seconds + "s";
		}

		if (days < 0 || hours < 0 || minutes < 0 || seconds < 0) {
			isExpired = true;
		}
		// Recomputed from the clock rather than decremented, so a paused or late tick still shows
		// the real remaining time on the next call.
		if (offerInfo != null) {
			leftTime = offerInfo.endTime - ServerTimer.Instance.ServerTimeStamp;
		} else {
			leftTime = (int)TimeCalculation.GetTotalRemainingSeconds (storeInfo.timeForOffer);
		}
		// A negative formatted span shows "expired" before the tile is destroyed; when only the
		// fresh value is negative, the timer and its panel are hidden instead.
		if (isExpired) {
			timerText.text = LocalizationManager.Instance.GetText ("expired");

			buyButton.interactable = false;
			if (bannerButton != null) {
				bannerButton.SetActive (false);
			}
			Destroy (this.gameObject);
		}else if (leftTime < 0) {
			CancelInvoke ("updateTimerText");
			timerText.gameObject.SetActive (false);
			timerText.transform.parent.gameObject.SetActive (false);
			buyButton.interactable = false;
			if (bannerButton != null) {
				bannerButton.SetActive (false);
			}
			Destroy (this.gameObject);
		} else {
			timerText.text = _time;
		}
	}

	/// <summary>
	/// Opens the offer pack popup for this entry with the banner textures from
	/// LoadOfferPackAssetFromBundle, parented beside the HUD controller. Entries with an empty id
	/// open nothing.
	/// </summary>
	public void ShowBanner(){
		GameObject _obj = null;
		if (!string.IsNullOrEmpty (storeInfo.id)) {
			var textureDictionary = LoadOfferPackAssetFromBundle.Instance.GetOfferBannerAssets ();
			_obj = Instantiate (Resources.Load ("Prefabs/UI/Store/OfferPack")) as GameObject;
			_obj.GetComponent <StarterPack> ().SetData (storeInfo, textureDictionary);
			_obj.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent,false);
		}
	}
}
