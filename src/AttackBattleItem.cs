/*
 * Shows one row of a player-versus-player attack log: the opponent, win or loss, trophies, the
 * opponent's team and the state of the dice reward for that battle. Init stores the battle and its
 * reward status, looks up the dice character tied to the battle id and fills the row through
 * setWonUI, which calls SetEnemyUI and SetStatusUI. For a pending reward, SetStatusUI starts a
 * once-a-second countdown and subscribes to SessionDb dice events. The countdown reaching zero, a
 * gem purchase through OpenNow or a matching speed-up event each switch Dicestate to Claim_State,
 * after which the claim button opens the reward panel. OnDestroy removes the event handlers.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class AttackBattleItem : MonoBehaviour {
	public Text opponentText;
	public Text nameText;
	public Text statusText;
	public Text trophiesCountText;
	public Text TimerText;
	public Image bg;
	public Sprite greenBgSprite;
	public GameObject winPanel;
	public GameObject lostPanel;
	public GameObject Expired;
	public GameObject claimedObj;
	public GameObject timerObj;
	public GameObject cell;
	public Image profilePic;
	public Button claimButton;
	public Text claimButtonText;
	public Transform trophiesTrans;
	/// <summary>
	/// Seconds left on the dice timer, as computed by CalculateTime; the countdown loop keeps
	/// running while this is above zero.
	/// </summary>
	double timeForEvent;
	string pvpBattleId;
	bool isWon = false;
	PVPBattleInfo battleInfo;
	CharacterInfo[] enemyInfo;
	PvPBattleRewardStatus statusInfo;
	CharacterInfo DiceCharInfo;
	/// <summary>
	/// Seconds left used to price the gem speed-up, refreshed on each timer tick so the price in
	/// onClickClaim and OpenNow matches the current time.
	/// </summary>
	int remainingTime = 0;
	AlertView alert;
	/// <summary>
	/// onClickClaim branches on this: Timer_State offers a gem purchase, and Claim_State opens the
	/// reward panel.
	/// </summary>
	DiceState Dicestate;


	public void Init (PVPBattleInfo info ,PvPBattleRewardStatus _statusInfo) {
		remainingTime = 0;
		// Overwritten by the switch below, so only the battle's win status decides the final
		// value.
		isWon = true;
		enemyInfo = info.opponent.myTeamInfo;
		statusInfo = _statusInfo;
		Dicestate = DiceState.Timer_State;

		// With no team stored on the opponent, the team is read from the battle's replay data
		// instead.
		if(enemyInfo==null)
		{
			PvPReplayInfo replayInfo = new PvPReplayInfo(info.battleInfo);
			enemyInfo = replayInfo.opponent;
		}
		winPanel.SetActive (false);
		lostPanel.SetActive (false);

		switch (info.battleWinStatus) {
		case BattleStatus.Win:
			isWon = true;
			break;
		default:
			isWon = false;
			break;
		}
		battleInfo = info;
		DiceCharInfo = SessionDb.DB.GetCharacterByPvPBattleId (battleInfo.battleId);
		// With no dice character for this battle and a status other than 2, the stored status
		// becomes 1 (claimed); the statusInfo held here is not reread at this point.
		if (DiceCharInfo == null) {
			if (_statusInfo != null && _statusInfo.status != 2) {
				SessionDb.DB.UpdatePvPAttackStatusInfo (battleInfo.battleId, 1);
			}
		}

		if (info.opponent.profilePic != null) {
			profilePic.sprite = Utility.GetIconsImage (info.opponent.profilePic);
		} else {
			profilePic.sprite = Utility.GetIconsImage ("o554_1");
		}
		setUI ();

		if (Utility.GetFont () != null) {
			opponentText.font = Utility.GetFont ();
			nameText.font = Utility.GetFont ();
			statusText.font = Utility.GetFont ();
			claimButtonText.font = Utility.GetFont ();
			Expired.GetComponent<Text> ().font = Utility.GetFont ();
		}
	}

	/// <summary>
	/// Parses diceEndTime as whole seconds and subtracts the server time, e.g. end 1000 and now 940
	/// give 60. With no dice character it returns 0, so the timer path goes straight to the claim
	/// state.
	/// </summary>
	double CalculateTime()
	{
		double remainingtimeInSecs = 0;
		if (DiceCharInfo != null) {
			remainingtimeInSecs = int.Parse (DiceCharInfo.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
		}
		return remainingtimeInSecs;
	}

	/// <summary>
	/// Reschedules itself by name with Invoke every second until time runs out. The text shown
	/// comes from the previous tick's timeForEvent, because the value is recomputed only after
	/// display. Nothing happens for a lost battle.
	/// </summary>
	void updateLiveEventTimerText()
	{
		if (isWon) 
		{
			string timeString = TimeCalculation.GetTimerString (timeForEvent);
			if (timeString == "Expired") 
			{
				timerObj.SetActive (false);
				trophiesTrans.localPosition = new Vector3 (229.8f,-110.0f, 0.0f);
			} 
			else 
			{
				TimerText.text = timeString;
				if (DiceCharInfo != null) {
					remainingTime = int.Parse (DiceCharInfo.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
				}
			}
			// Recomputed here so that the check below uses the current server time.
			timeForEvent = CalculateTime ();
			if (timeForEvent <= 0)
			{
				timerObj.SetActive (false);
				trophiesTrans.localPosition =new Vector3 (229.8f,-110.0f, 0.0f);
				// Moves the trophies and win panel into the space left by the hidden timer.
				winPanel.transform.localPosition = new Vector3(396.3f,-110.0f,0.0f);

				claimButton.interactable = true;
				claimButtonText.text = LocalizationManager.Instance.GetText ("claim");
				Dicestate = DiceState.Claim_State;
				if (DiceCharInfo != null) {
					remainingTime = int.Parse (DiceCharInfo.diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
				}
			}
			else
			{
				Invoke ("updateLiveEventTimerText", 1.0f);
			}
		}
	}

	/// <summary>
	/// Runs as the alert's dismiss handler. It is detached first so that one alert triggers it only
	/// once. With isPurchased false, nothing else happens.
	/// </summary>
	public void OpenNow(bool isPurchased)
	{
		if (alert != null) {
			alert.AlertDismissAction -= OpenNow;
			alert = null;
		}

		if (isPurchased) {
			// The gem price uses the same remainingTime and speedUpFactor formula that
			// onClickClaim used to check affordability.
			SessionDb.DB.currency.Deduct (CurrencyType.Gems, Utility.GetGemsForTimeInSecs (remainingTime, DiceCharInfo.speedUpFactor), "Dice");
			timerObj.SetActive (false);
			trophiesTrans.localPosition = new Vector3 (229.8f,-110.0f, 0.0f);
			winPanel.transform.localPosition = new Vector3(396.3f,-110.0f,0.0f);

			claimButton.interactable = true;
			claimButtonText.text = LocalizationManager.Instance.GetText ("claim");
			Dicestate = DiceState.Claim_State;
			Utility.AddTreasureToCharacter(DiceCharInfo.id,DiceCharInfo.tresureChest,ServerTimer.Instance.TimeStamp,1.0f,DiceCharInfo.pvpRewardId,DiceCharInfo.battleType);
			if (UIManager.Instance.HudControllerInstance != null) {
				UIManager.Instance.HudControllerInstance.UpdateDiceText ();
			}
			// After a purchase the reward is granted and the claim panel opens at once, without a
			// second tap.
			ClaimAction ();
		}
	}

	void setUI()
	{
		setWonUI ();
	}

	void setWonUI()
	{
		// Defaults to the lost text, which is replaced only when the battle was won.
		statusText.text = LocalizationManager.Instance.GetText ("youLost");
		if (isWon) {
			bg.sprite = greenBgSprite;
			statusText.text = LocalizationManager.Instance.GetText ("youWon");
			statusText.color = new Color (0.0f, 1.0f, 0.0f, 1.0f);
			statusText.GetComponent<Outline> ().effectColor = new Color (9.0f / 255.0f, 87.0f / 255.0f, 45.0f / 255.0f);
		}
		trophiesCountText.text = battleInfo.trophies.ToString ();
		opponentText.text = battleInfo.opponent.name;
		nameText.text = SessionDb.DB.ProfileName;
		SetEnemyUI ();
		SetStatusUI ();


	}

	/// <summary>
	/// Clones the template cell once per opponent character under the template's parent, then hides
	/// the template. Each call adds new clones without removing earlier ones.
	/// </summary>
	void SetEnemyUI()
	{
		if (enemyInfo != null && enemyInfo.Length > 0) {
			for (int i = 0; i < enemyInfo.Length; i++) {
				GameObject temp = GameObject.Instantiate (cell);
				OpponentCharacterCell _cell = temp.GetComponent<OpponentCharacterCell> ();
				temp.transform.SetParent (cell.transform.parent, false);
				_cell.SetData (enemyInfo [i]);
			}
		}
		cell.SetActive (false);
	}

	public void onClickClaim()
	{
		PlaySoundManager.Instance.PlaySoundsForType (PlaySoundManager.Sound_Effect.Button_Tap_Effect);

		switch (Dicestate) {
		case DiceState.Claim_State:
			ClaimAction();
			break;
		case DiceState.Timer_State:
			// The purchase is offered only when the gems held cover the price for the remaining
			// seconds.
			if (DiceCharInfo!=null && SessionDb.DB.currency.Get (CurrencyType.Gems) >= Utility.GetGemsForTimeInSecs (remainingTime, DiceCharInfo.speedUpFactor)) {
				GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("openNowButton"), string.Empty, LocalizationManager.Instance.GetText ("spendGems"), AlertType.SpentCurrency, CurrencyType.Gems, Utility.GetGemsForTimeInSecs (remainingTime, DiceCharInfo.speedUpFactor),0);
				alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
				// OpenNow receives the alert's result when the alert is dismissed.
				alert.AlertDismissAction += OpenNow;
			} else if (DiceCharInfo != null) {
				// This branch is reached only when a dice character exists and the gems held are
				// fewer than the price.
				GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("alertTitle"), string.Empty, LocalizationManager.Instance.GetText ("moreGems"), AlertType.NotEnough, CurrencyType.Gems, (Utility.GetGemsForTimeInSecs (remainingTime, DiceCharInfo.speedUpFactor) - SessionDb.DB.currency.Get (CurrencyType.Gems)),0);
			}

			break;
		}




	}
	/// <summary>
	/// Wraps the dice character's chest into a one-entry list of a dictionary with the keys
	/// CharacterCode and Rewards, the shape that DiceRewardsPanel.SetData receives here.
	/// </summary>
	void ClaimAction()
	{
		List<object> tresureChestData = new List<object>();
		Dictionary<string,object> chestData = new Dictionary<string, object>();
		List<CombatReward> reward = DiceCharInfo.tresureChest;
		chestData.Add("CharacterCode",DiceCharInfo.id);
		chestData.Add ("Rewards", reward);
		tresureChestData.Add(chestData);

		GameObject rewardPanel = Globals.Instance.diceRewardPanelObject;

		// Reuses the shared panel from Globals when one exists; otherwise a new one is loaded from
		// Resources.
		if (rewardPanel == null) {
			rewardPanel = Instantiate (Resources.Load ("Prefabs/UI/DailyReward/DiceRewardsPanel")) as GameObject;
		}
		rewardPanel.SetActive (true);
		if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
			// When the canvas has children, a child named Level must exist, because the panel is
			// placed under it and that child is moved to the front.
			GameObject obj = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
			rewardPanel.transform.SetParent (obj.transform, false);
			obj.transform.SetAsLastSibling ();

		} else {
			rewardPanel.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
		}

		rewardPanel.transform.localScale = Vector3.one;
		rewardPanel.transform.localPosition = Vector3.zero;
		rewardPanel.GetComponent<DiceRewardsPanel> ().SetData (tresureChestData, "PvPAttackLog",string.Empty);


	}

	void OnDestroy()
	{
		// Removes the handlers added in SetStatusUI. Removing a handler that was never added has
		// no effect.
		if (SessionDb.DB != null) {
			SessionDb.DB.OnDiceClaimed -= OnDiceClaimed;
			SessionDb.DB.DiceSpeedUpFactor -= DiceSpeedUpfactor;
		
		}
	}

	void OnDiceClaimed(string code)
	{
		if (DiceCharInfo != null) {
			// Only the event for this row's dice character marks the battle claimed and redraws
			// the status as claimed.
			if (DiceCharInfo.id == code) {
				SessionDb.DB.OnDiceClaimed -= OnDiceClaimed;
				SessionDb.DB.UpdatePvPAttackStatusInfo (battleInfo.battleId, 1);
				GetStatus ();
			}
		}

	}


	/// <summary>
	/// Coroutine that rereads and redraws the status after the given delay in seconds.
	/// </summary>
	IEnumerator DelayInSecs(float delay)
	{
		yield return new WaitForSeconds (delay);
		GetStatus ();
	}
	void GetStatus()
	{
		statusInfo = SessionDb.DB.GetPVPAttackStatusForBattleId (battleInfo.battleId);
		SetStatusUI ();
	}

	void SetStatusUI()
	{
		// Unity's overloaded equality reports a destroyed object as null, so a row destroyed
		// before a late callback skips all UI work.
		if (this == null) {
			return;
		}
		if (winPanel == null) {
			return;
		}
		winPanel.SetActive (false);
		lostPanel.SetActive (false);
		Expired.SetActive (false);
		claimedObj.SetActive (false);
		statusText.transform.gameObject.SetActive (true);
		// A missing status is shown as the lost panel, with the status text hidden.
		if (statusInfo == null) {
			lostPanel.SetActive (true);
			trophiesTrans.localPosition = new Vector3 (229.8f,-110.0f, 0.0f);
			statusText.transform.gameObject.SetActive (false);
			return;
		}
		// Status 0 is a pending reward with a running timer, 1 is claimed and 2 is missed. Any
		// other value leaves every panel hidden.
		switch (statusInfo.status) {
		case 0:
			claimButton.interactable = true;
			timeForEvent = CalculateTime ();
			updateLiveEventTimerText ();
			winPanel.SetActive (true);
			SessionDb.DB.OnDiceClaimed += OnDiceClaimed;
			SessionDb.DB.DiceSpeedUpFactor += DiceSpeedUpfactor;
			break;
		case 1:
			claimedObj.SetActive (true);
			trophiesTrans.localPosition = new Vector3 (229.8f,-110.0f, 0.0f);
			break;
		case 2:
			Expired.SetActive (true);
			Expired.GetComponent<Text> ().text = LocalizationManager.Instance.GetText ("missed");
			break;
		default:
			break;
		}

	}

	/// <summary>
	/// When the code matches this row's dice character, applies the same switch to the claim state
	/// that the timer uses when it reaches zero.
	/// </summary>
	public void DiceSpeedUpfactor(string code)
	{
		if (DiceCharInfo != null) {
			if (DiceCharInfo.id == code) {

				timerObj.SetActive (false);
				trophiesTrans.localPosition = new Vector3 (229.8f,-110.0f, 0.0f);
				winPanel.transform.localPosition = new Vector3(396.3f,-110.0f,0.0f);
				claimButton.interactable = true;
				claimButtonText.text = LocalizationManager.Instance.GetText ("claim");
				Dicestate = DiceState.Claim_State;
			}
		}
	}
}
