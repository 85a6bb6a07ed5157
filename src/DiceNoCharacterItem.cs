/*
 * Drives one dice entry in a dice panel list. SetData fills the name, icon and fonts, then uses
 * the server time to decide whether the dice is ready to claim or still counting down, and SetUI
 * redraws the button for that state. UpdateTimer removes one second per call, switches to the
 * claim state at zero and keeps any open gem alert's price in step. RollTapAction either opens the
 * panel's reward view or offers a gem speed-up whose alert calls back into OpenNow. After a paid
 * speed-up the item hides itself, destroys itself a second later and asks the panel to rebuild its
 * list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiceNoCharacterItem : MonoBehaviour
{
	public Text timerText;
	public Text buttonTitleText;
	public Text DiceName;
	public Text countText;
	public Image diceImage;
	public GameObject buttonGemIcon;
	public GameObject timeImage;
	public Button claimButton;

	[HideInInspector]
	public DiceState diceState = DiceState.Unknown_State;

	/// <summary>
	/// Seconds left before the dice can be claimed; set only when endTime lies in the future, then
	/// counted down by UpdateTimer.
	/// </summary>
	private int remainingTime;
	private DicePanel _dicePanel;
	public TreasureDiceInfo diceInfo;
	[HideInInspector]
	public string treasureCode;
	[HideInInspector]
	public bool isTapped;

	private string _drivenType;

	/// <summary>
	/// Speed-up alert currently subscribed to OpenNow; it is set to null whenever the handler is
	/// removed, so the handler is never removed twice.
	/// </summary>
	private AlertView alert;

	public void SetData(int endTime, string code, TreasureDiceInfo dict, DicePanel dicePanel, string type)
	{
		treasureCode = code;
		diceInfo = dict;
		_dicePanel = dicePanel;
		// Stays the state when endTime is 0, meaning no timer, or when endTime has already passed.
		diceState = DiceState.Claim_State;

		DiceName.text = dict.name;
		_drivenType = type;

		Sprite sprite = null;
		// The icon is looked up by treasure code plus "_1"; a fixed fallback icon is used when the
		// lookup returns null.
		sprite = Utility.GetIconsImage(treasureCode + "_1");
		if (sprite == null)
		{
			sprite = Utility.GetIconsImage("oc78_1");
		}
		diceImage.sprite = sprite;
		diceImage.SetNativeSize();

		if (code == "o1963") {
			DiceName.text = LocalizationManager.Instance.GetText("hero_dice");
		}

		// Each language gets its own line spacing for the dice name; ko and ja also align by glyph
		// geometry.
		if (LocalizationManager.Instance.GetCurrentLanguage() == "ru")
		{
			DiceName.lineSpacing = 0.7f;
		}
		else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
		{
			DiceName.lineSpacing = 1.0f;
			DiceName.alignByGeometry = true;
		}
		else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
		{
			DiceName.lineSpacing = 0.7f;
		}
		else
		{
			DiceName.lineSpacing = 0.6f;
		}

		if (Utility.GetFont() != null)
		{
			buttonTitleText.font = Utility.GetFont();
			DiceName.font = Utility.GetFont();
		}

		if (endTime != 0)
		{
			int currentTimeStamp = ServerTimer.Instance.TimeStamp;
			// Positive once endTime has passed. With now 1000: endTime 990 gives 10, so the dice
			// is claimable; endTime 1060 gives -60, so remainingTime is 60. Equal times take the
			// timer branch with remainingTime 0.
			int expectedTime = currentTimeStamp - endTime; 
			if (expectedTime > 0)
			{
				diceState = DiceState.Claim_State;
			}
			else
			{
				remainingTime = endTime - ServerTimer.Instance.TimeStamp;
				diceState = DiceState.Timer_State;
			}
		}
		SetUI();
	}

	private void SetUI()
	{
		// Any other state, including Unknown_State, leaves the widgets as they are.
		switch (diceState)
		{
			case DiceState.Claim_State:
				timerText.text = string.Empty;
				timeImage.SetActive(false);
				buttonTitleText.text = LocalizationManager.Instance.GetText("claim");
				buttonTitleText.fontSize = 200;
				buttonGemIcon.SetActive(false);
				break;
			case DiceState.Timer_State:
				timeImage.SetActive(true);
				timerText.text = TimeCalculation.ConvertSecToString(remainingTime);
				buttonTitleText.text = LocalizationManager.Instance.GetText("openNowButton");
				buttonTitleText.fontSize = 150;
				buttonGemIcon.SetActive(true);
				break;
		}
	}

	public void RollTapAction()
	{
		// Check if StoreDiceAlert canvas is active
		if (GameObject.Find("StoreDiceAlert") != null) return;
		PlaySoundManager.Instance.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

		switch (diceState)
		{
			case DiceState.Claim_State:
				// Disabled so that later taps on this item cannot call ShowRewards again.
				claimButton.interactable = false;
				ShowRewards();
				break;
			case DiceState.Timer_State:
				// The price comes from remainingTime at tap time; UpdateTimer then refreshes the
				// alert text as the price falls.
				if (SessionDb.DB.currency.Get(CurrencyType.Gems) >= Utility.GetGemsForTimeInSecs(remainingTime))
				{
					GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("openNowButton"), string.Empty, 
						LocalizationManager.Instance.GetText("spendGems"), AlertType.SpentCurrency, CurrencyType.Gems, 
						Utility.GetGemsForTimeInSecs(remainingTime), 0);
					alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
					// OpenNow receives the alert's dismiss result; the alert reference is kept so
					// OpenNow or UpdateTimer can unsubscribe.
					alert.AlertDismissAction += OpenNow;
				}
				else
				{
					int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
					int nodeNumber = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
					Dictionary<string, object> openNowClickDict = new Dictionary<string, object>();
					openNowClickDict.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
					openNowClickDict.Add("currentNode", nodeNumber);
					openNowClickDict.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
					openNowClickDict.Add("expectedGems", Utility.GetGemsForTimeInSecs(remainingTime));
					openNowClickDict.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
					openNowClickDict.Add("drivenType", "Dice");
					if (SessionDb.DB != null)
					{
						openNowClickDict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
						openNowClickDict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
					}
					AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", (Dictionary<string, object>)openNowClickDict);
					// The amount shown is the shortfall. For example, a price of 30 with 12 gems
					// held shows 18.
					GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, 
						LocalizationManager.Instance.GetText("moreGems"), AlertType.NotEnough, CurrencyType.Gems, 
						Utility.GetGemsForTimeInSecs(remainingTime) - SessionDb.DB.currency.Get(CurrencyType.Gems), 0);
				}

				TutorialController.Instance.RemoveUIHand();
				break;
		}
	}

	public void OpenNow(bool isPurchased)
	{
		// Unsubscribing first means this handler runs only once per alert.
		if (alert != null)
		{
			alert.AlertDismissAction -= OpenNow;
			alert = null;
		}

		if (isPurchased)
		{
			diceState = DiceState.Claim_State;
			int currentTimeStamp = ServerTimer.Instance.TimeStamp;
			// Setting the end time to now makes the stored dice read as claimable.
			diceInfo.endTime = currentTimeStamp;
			SetUI();

			// remainingTime is not reset, so the charge equals the price the alert last showed.
			SessionDb.DB.currency.Deduct(CurrencyType.Gems, Utility.GetGemsForTimeInSecs(remainingTime), "Dice");
			Dictionary<string, object> openNowClickDict = new Dictionary<string, object>();
			openNowClickDict.Add("diceName", diceInfo.name);
			openNowClickDict.Add("heroLevel", Utility.GetCharacterLevel("o615", true));
			openNowClickDict.Add("gemsUsed", Utility.GetGemsForTimeInSecs(remainingTime));
			openNowClickDict.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
			openNowClickDict.Add("drivenType", _drivenType);
			openNowClickDict.Add("timeSaved", remainingTime);
			openNowClickDict.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
			openNowClickDict.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
			openNowClickDict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
			openNowClickDict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			AnalyticsManager.FireAnalyticsEvent("Tap_Dice_Speedup", (Dictionary<string, object>)openNowClickDict);

			UIManager.Instance.HudControllerInstance.UpdateDiceText();
			// The object is hidden before the Invoke. AddDiceList runs one second later to
			// destroy it and rebuild the panel's list.
			gameObject.SetActive(false);
			Invoke("AddDiceList", 1.0f);
		}
	}

	void AddDiceList()
	{
		// The item is removed before the panel rebuilds its list.
		Destroy(gameObject);
		_dicePanel.SetTreasureDiceContent();
	}

	public void UpdateTimer()
	{
		if (diceState == DiceState.Timer_State)
		{
			// Each call counts as one elapsed second.
			remainingTime--;
			timerText.text = TimeCalculation.ConvertSecToString(remainingTime);

			// Using <= also catches an item that SetData started at 0, which reaches -1 here.
			if (remainingTime <= 0)
			{
				diceState = DiceState.Claim_State;
				int currentTimeStamp = ServerTimer.Instance.TimeStamp;
				diceInfo.endTime = currentTimeStamp;
				SetUI();

				if (alert != null)
				{
					alert.AlertDismissAction -= OpenNow;
					// The open speed-up alert is closed because the dice no longer costs gems.
					GameManager.Instance.alertController.RemoveAlert();
					alert = null;
				}
			}

			// An alert can only still be set here while counting, since the zero branch clears it.
			if (alert != null)
			{
				alert.UpdateAlertText(Utility.GetGemsForTimeInSecs(remainingTime));
			}
		}
	}

	private void ShowRewards()
	{
		// Marks this item as tapped before the panel opens its reward view.
		isTapped = true;
		_dicePanel.ShowDiceRewardsPanel(false);
	}

	public void DisableButton()
	{
		// Applies the same lock that a claim tap applies, without needing a tap.
		claimButton.interactable = false;
	}
}
