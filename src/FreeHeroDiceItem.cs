/*
 * Offers a one-time free hero dice that unlocks when a timer runs out or can be opened early for
 * gems. Start stores an end time in SessionDb if none exists and hides the item once the dice is
 * claimed. Otherwise it builds a TreasureDiceInfo from the hero free die code and chooses the
 * Claim or Timer state. In Timer state, UpdateTimer reschedules itself each second and grants the
 * dice when the remaining time reaches zero. RollTapAction either claims the dice or opens a
 * gem-spend alert whose dismissal calls OpenNow. Every grant path adds the dice, counts it in
 * RewardsSession and sets isHeroDiceClaim.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;


public class FreeHeroDiceItem : MonoBehaviour
{
	public Text buttonTitleText;
	public Text timerText;
	public GameObject buttonGemIcon;
	public GameObject timeImage;
	public Button claimButton;
	public List<CombatReward> _rewardsList;
	private int remainingTime;
	public DicePanel _dicePanel;
	[HideInInspector]
	public bool isTapped;
	AlertView alert;
	private int diceEndTime;
	private float _speedUpFactor;
	private string _drivenType;
	SessionDb sessionDb;
	[HideInInspector]
	public DiceState diceState = DiceState.Unknown_State;
	TreasureDiceInfo diceInfo;

	// Use this for initialization
	void Start ()
	{

		Font resourceFont = Utility.GetFont ();
		if (resourceFont != null) {
			if (buttonTitleText != null) {
				buttonTitleText.font = resourceFont;
			}
		} 

		sessionDb = SessionDb.DB;
		// The end time is set only when the dice is unclaimed and no end time is stored yet: it
		// becomes now plus freeHeroDiceTime.
		if (!sessionDb.isHeroDiceClaim && sessionDb.freeHeroDiceEndTime == 0 && sessionDb.freeHeroDiceEndTime < ServerTimer.Instance.ServerTimeStamp) {
			sessionDb.freeHeroDiceEndTime = (ServerTimer.Instance.ServerTimeStamp + GameDb.DB.masterValues.freeHeroDiceTime);
			sessionDb.freeHeroDiceRemainingTime = ServerTimer.Instance.ServerTimeStamp;
		}
		if (sessionDb.isHeroDiceClaim) {
			transform.gameObject.SetActive (false);
		} else {
			// The second part of heroFreeDieCode after its dash is the dice id, so the code must
			// contain a dash.
			DiceInfo dinfo = GameDb.DB.GetDiceById (GameDb.DB.masterValues.heroFreeDieCode.Split ('-') [1]);
			List<CombatReward> rewardsList = dinfo.diceRewards.ToList ();

			diceInfo = new TreasureDiceInfo {
				battleCode = string.Empty,
				isDailyDice = false,
				name = LocalizationManager.Instance.GetText ("free_hero"),
				tresureCode = GameDb.DB.masterValues.heroFreeDieCode.Split ('-') [1]
			};


			SetData (rewardsList, "Self");
			UpdateTimer ();
		}
	}

	void SetData (List<CombatReward> rewardsList, string type)
	{	
		this._rewardsList = rewardsList;
		// For example, a speed-up factor of 8 gives 24 / 8 = 3, and 3 × 3600 = 10800. This value
		// is passed to every gem-cost calculation.
		_speedUpFactor = 24 / GameDb.DB.masterValues.freeHeroDiceSpeedUpFactor * 3600; 
		this._drivenType = type;
		// With no rewards list, diceState stays Unknown_State. SetUI, RollTapAction and
		// UpdateTimer all ignore that state, so the item stays inert.
		if (this._rewardsList == null) {
			claimButton.interactable = false;
			timerText.text = string.Empty;

			timeImage.SetActive (false);
			buttonGemIcon.SetActive (false);
			return;
		} else {
			diceEndTime = (int)SessionDb.DB.freeHeroDiceEndTime;
			// A positive difference means the end time has passed. For example, now = 1000 and end
			// = 900 gives 100, which is Claim. An end equal to now gives 0, which stays Timer
			// until UpdateTimer sees zero remaining.
			int diceEndTimeDiff = ServerTimer.Instance.ServerTimeStamp - diceEndTime;


			if (diceEndTimeDiff > 0) {
				diceState = DiceState.Claim_State;
			} else {
				diceState = DiceState.Timer_State;

			}
			SetUI ();
		}
	}

	private void SetUI ()
	{
		// Unknown_State matches no case, so the UI is left unchanged.
		switch (diceState) {
		case DiceState.Claim_State:
			timerText.text = string.Empty;
			timeImage.SetActive (false);
			buttonTitleText.text = LocalizationManager.Instance.GetText ("claim");
			buttonTitleText.fontSize = 200;
			buttonGemIcon.SetActive (false);
			break;
		case DiceState.Timer_State:
			timeImage.SetActive (true);
			timerText.text = TimeCalculation.ConvertSecToString ((int)sessionDb.freeHeroDiceRemainingTime);
			buttonTitleText.text = LocalizationManager.Instance.GetText ("openNowButton");
			buttonTitleText.fontSize = 200;

			if (LocalizationManager.Instance.GetCurrentLanguage () == "fr") {
				buttonTitleText.lineSpacing = 0.5f;
			}
            if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
                buttonTitleText.lineSpacing = 0.8f;
            }

            buttonGemIcon.SetActive (true);
			break;
		}
	}

	public void RollTapAction ()
	{
		// Taps are ignored while the store dice alert is open or a dynamic tutorial runs.
		if (GameObject.Find ("StoreDiceAlert") != null || TutorialController.Instance.IsDynamicTutorialRunning) {
			return;
		}
		PlaySoundManager.Instance.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);

		switch (diceState)
		{
			case DiceState.Claim_State:
			// The button is disabled before granting so that a second tap cannot claim again.
			claimButton.interactable = false;
			ShowRewards ();

			break;
		case DiceState.Timer_State:
			// The gem price comes from the remaining seconds and the speed-up factor. With enough
			// gems, a spend alert opens and OpenNow listens for its dismissal.
			if (SessionDb.DB.currency.Get (CurrencyType.Gems) >= Utility.GetGemsForTimeInSecs ((int)sessionDb.freeHeroDiceRemainingTime, _speedUpFactor)) {
				
				GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("openNowButton"), string.Empty,LocalizationManager.Instance.GetText ("spendGems"), AlertType.SpentCurrency, CurrencyType.Gems, Utility.GetGemsForTimeInSecs ((int)sessionDb.freeHeroDiceRemainingTime, _speedUpFactor));
				alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
				alert.AlertDismissAction += OpenNow;
			} else {
				
				int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex ();
				int currentBattleIndex = SessionDb.DB.GetFinishedLevelsInEpisode (currentEpisodeIndex - 1) + 1;

				var props = new Dictionary<string, object> ();
				props.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
				props.Add ("currentNode", currentBattleIndex);
				props.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));

				props.Add ("expectedGems", Utility.GetGemsForTimeInSecs ((int)sessionDb.freeHeroDiceRemainingTime, _speedUpFactor));
				props.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
				props.Add ("drivenType", "Dice");
				if (SessionDb.DB != null) {
					props.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
					props.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}


				AnalyticsManager.FireAnalyticsEvent ("Less_Gems_Alert", props);
			
				// The not-enough alert shows the shortfall: the gem price minus the current
				// balance.
				GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("alertTitle"), string.Empty,LocalizationManager.Instance.GetText ("moreGems"), AlertType.NotEnough, CurrencyType.Gems, Utility.GetGemsForTimeInSecs ((int)sessionDb.freeHeroDiceRemainingTime, _speedUpFactor) - SessionDb.DB.currency.Get (CurrencyType.Gems));

			}
			TutorialController.Instance.RemoveUIHand ();
			break;				
		}
	
	}

	public void OpenNow (bool isPurchased)
	{
		if (alert != null) {
			// Unsubscribing first means each alert triggers OpenNow at most once.
			alert.AlertDismissAction -= OpenNow;
			alert = null;
		}
		if (isPurchased) {
			diceState = DiceState.Claim_State;
			diceInfo.endTime = ServerTimer.Instance.ServerTimeStamp;
			SessionDb.DB.AddTreasureDice (diceInfo);
			RewardsSession.Instance.AddTreasureDiceCount (1, "FreeHeroDice");
			sessionDb.isHeroDiceClaim = true;
			SetUI ();
			// The price is recomputed from the remaining time at this moment. The dice is already
			// granted and the UI updated before the gems are deducted.
			SessionDb.DB.currency.Deduct (CurrencyType.Gems, Utility.GetGemsForTimeInSecs (((int)sessionDb.freeHeroDiceRemainingTime), _speedUpFactor), "Dice");
			var props = new Dictionary<string, object> ();
			props.Add ("gemsUsed", Utility.GetGemsForTimeInSecs (((int)sessionDb.freeHeroDiceRemainingTime), _speedUpFactor));
			props.Add ("currentGems", SessionDb.DB.currency.Get (CurrencyType.Gems));
			props.Add ("drivenType", _drivenType);
			props.Add ("timeSaved", (int)sessionDb.freeHeroDiceRemainingTime);
			props.Add ("diceSpeedUpcounter", _speedUpFactor);
			props.Add ("currentPlayerLevel", Utility.GetCharacterLevel ("o615", true));
			props.Add ("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode ());
			props.Add ("bucketName", SessionDb.DB.userInfo.bucketName);
			props.Add ("bucketCode", SessionDb.DB.userInfo.bucketCode);
			AnalyticsManager.FireAnalyticsEvent ("Tap_Dice_Speedup", props);

			if (UIManager.Instance.HudControllerInstance != null) {
				UIManager.Instance.HudControllerInstance.UpdateDiceText ();
			}
			// The coroutine runs on the panel because this object destroys itself inside it.
			_dicePanel.StartCoroutine (AddDiceList ());
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame; the coroutine runs on the dice panel, so
	/// the code after the wait still runs.
	/// </summary>
	IEnumerator AddDiceList ()
	{
		Destroy (this.gameObject);
		yield return new WaitForSeconds (1.0f);
		_dicePanel.SetTreasureDiceContent ();
		yield return null;
	}

	void UpdateTimer ()
	{
		if (diceState == DiceState.Timer_State) {

			timerText.text = TimeCalculation.ConvertSecToString ((int)sessionDb.freeHeroDiceRemainingTime);
			// Reaching zero grants the dice the same way the gem purchase does, then closes any
			// open spend alert.
			if ((int)sessionDb.freeHeroDiceRemainingTime <= 0) {
				diceState = DiceState.Claim_State;

				SessionDb.DB.AddTreasureDice (diceInfo);
				RewardsSession.Instance.AddTreasureDiceCount (1, "FreeHeroDice");
				sessionDb.isHeroDiceClaim = true;
				CancelInvoke ("UpdateTimer");
				_dicePanel.StartCoroutine (AddDiceList ());
				SetUI ();
				if (alert != null) {
					alert.AlertDismissAction -= OpenNow;
					GameManager.Instance.alertController.RemoveAlert ();
					alert = null;
				}
			}
			// This still schedules one call after CancelInvoke, but that call finds Claim_State
			// and does nothing.
			Invoke ("UpdateTimer", 1);
			if (alert != null) {
				// While the spend alert is open, its gem amount is refreshed each second as the
				// remaining time drops.
				alert.UpdateAlertText (Utility.GetGemsForTimeInSecs ((int)sessionDb.freeHeroDiceRemainingTime, _speedUpFactor));
			} 
		}
	}

	private void ShowRewards ()
	{
		SessionDb.DB.AddTreasureDice (diceInfo);
		RewardsSession.Instance.AddTreasureDiceCount (1, "FreeHeroDice");
		sessionDb.isHeroDiceClaim = true;
		isTapped = true;
		// Passing false here differs from FreeDice, which opens the same rewards panel with true.
		_dicePanel.ShowDiceRewardsPanel (false);
	}

	public void DisableButton ()
	{
		claimButton.interactable = false;
	}
}
