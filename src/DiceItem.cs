/*
 * Shows one dice slot: the character icon and name, dice art chosen by battle type, and either a
 * countdown or a claim button. SetData stores the rewards and panel and sets the language layout.
 * For a non-null reward list, it compares the end time with the server timestamp to pick
 * Timer_State or Claim_State. UpdateTimer counts down and, at zero, registers the treasure and
 * switches to claim. RollTapAction either opens the rewards panel or offers a gem purchase to skip
 * the timer. OpenNow completes that purchase and, one second later, removes this item and rebuilds
 * the panel's dice list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class DiceItem : MonoBehaviour
{
	public Text nameText;
	public Text timerText;
	public Text buttonTitleText;
	public Text countText;
	public Image icon;
	public Image diceImage;
	public GameObject buttonGemIcon;
	public GameObject timeImage;
	public Button claimButton;
	/// <summary>
	/// Starts as Unknown_State. SetUI only handles Claim_State and Timer_State, so any other state
	/// leaves the prefab's UI as it is.
	/// </summary>
	[HideInInspector]
	public DiceState diceState = DiceState.Unknown_State;
	[HideInInspector]
	public string characterCode;
	[HideInInspector]
	public bool isTapped;

	public List<CombatReward> _rewardsList;
	/// <summary>
	/// Seconds left until diceEndTime. It is recomputed by SetData and UpdateTimer, and it also
	/// sets the gem price.
	/// </summary>
	private int remainingTime;
	private DicePanel _dicePanel;
	/// <summary>
	/// The purchase alert while it is open. It is kept so OpenNow can be unsubscribed and the alert
	/// closed or updated.
	/// </summary>
	private AlertView alert;
	/// <summary>
	/// The server timestamp at which the dice opens, parsed from SetData's endTime.
	/// </summary>
	private int diceEndTime;
	private float _speedUpFactor;
	private string _drivenType;

	public Image PaperImage;
	public Sprite greenSprite;
	public Sprite brownSprite;

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="rewardsList">Rewards list.</param>
	/// <param name="endTime">End time.</param>
	/// <param name="code">Code.</param>
	/// <param name="dicePanel">Dice panel.</param>
	public void SetData (List<CombatReward> rewardsList, string endTime, string code, DicePanel dicePanel, float speedUpFactor, string type)
	{
		this._rewardsList = rewardsList;
		this.characterCode = code;
		this._dicePanel = dicePanel;
		this._speedUpFactor = speedUpFactor;
		this._drivenType = type;

		this.icon.sprite = Utility.GetIconsImage (this.characterCode + "_1");
		icon.SetNativeSize ();

		CharacterInfo charInfo = SessionDb.DB.GetCharacterById (characterCode);
		nameText.text = charInfo.name;
		// Only battle types 1 to 3 have their own dice art. Any other type keeps the sprite the
		// image already has.
		if (charInfo.battleType == 1) {
			diceImage.sprite = Utility.GetIconsImage ("Dice/arena_1");
		} else if (charInfo.battleType == 2) {
			diceImage.sprite = Utility.GetIconsImage ("Dice/live_event");
		} else if (charInfo.battleType == 3) {
			diceImage.sprite = Utility.GetIconsImage ("Dice/PvP_live");
		}

		if (LocalizationManager.Instance.GetCurrentLanguage () == "ru")
        {
            nameText.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" 
            || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            nameText.lineSpacing = 1f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            nameText.lineSpacing = 0.7f;
        }
        else
        {
            nameText.lineSpacing = 0.6f;
        }

        if (Utility.GetFont () != null) 
		{
			this.nameText.font = Utility.GetFont ();
			this.buttonTitleText.font = Utility.GetFont ();
		}

		// A null reward list shows a disabled "no dice" slot. The state is not changed and SetUI
		// is not called.
		if (_rewardsList == null) {
			this.diceImage.color = new Color (1f, 1f, 1f, 0.5f);
			this.buttonTitleText.text = LocalizationManager.Instance.GetText ("noDice");
			this.buttonTitleText.fontSize = 200;
			this.claimButton.interactable = false;
			this.timerText.text = string.Empty;

			timeImage.SetActive (false);
			buttonGemIcon.SetActive (false);
		} else {
			// An empty endTime leaves diceState as it was, but SetUI still runs with that state.
			if (endTime == string.Empty) {

			} else {
				// int.Parse throws if endTime is not a whole number.
				diceEndTime = int.Parse (endTime);
				int diff = ServerTimer.Instance.TimeStamp - diceEndTime;

				// With now = 1000, an end time of 900 gives diff 100, so the slot is claimable. An
				// end time of exactly 1000 gives diff 0, so it enters Timer_State with
				// remainingTime 0.
				if (diff > 0) {
					diceState = DiceState.Claim_State;
				} else {
					remainingTime = diceEndTime - ServerTimer.Instance.TimeStamp;
					diceState = DiceState.Timer_State;
				}
			}
			SetUI();
		}
	}

	void SetUI()
	{
		switch (diceState) 
		{
			case DiceState.Claim_State:
				this.timerText.text = string.Empty;
				this.timeImage.SetActive (false);
				this.buttonTitleText.text = LocalizationManager.Instance.GetText ("claim");
				this.buttonTitleText.fontSize = 200;
				this.buttonGemIcon.SetActive (false);
				PaperImage.sprite = greenSprite;
			break;
			case DiceState.Timer_State:
				this.timeImage.SetActive (true);
				this.timerText.text = TimeCalculation.ConvertSecToString (remainingTime);
				this.buttonTitleText.text = LocalizationManager.Instance.GetText ("openNowButton");
				this.buttonTitleText.fontSize = 150;
				// French overrides the 150 size set just above.
				if (LocalizationManager.Instance.GetCurrentLanguage() == "fr")
				{
					buttonTitleText.lineSpacing = 0.5f;
					buttonTitleText.fontSize = 200;
				} 
				this.buttonGemIcon.SetActive (true);
				PaperImage.sprite = brownSprite;
			break;
		}
	}
		
	/// <summary>
	/// This function is called on Tap.
	/// </summary>
	public void RollTapAction()
	{
		// Taps are ignored while an object named StoreDiceAlert exists.
		if (GameObject.Find ("StoreDiceAlert") != null)
        {
			return;
		}

        PlaySoundManager.Instance.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        switch (diceState) {
		case DiceState.Claim_State:
			// The button is disabled first so it cannot trigger a second claim.
			this.claimButton.interactable = false;
			ShowRewards();
			break;
		case DiceState.Timer_State:
				// The gem cost is computed from remainingTime and _speedUpFactor. It is computed
				// the same way when the alert opens, when OpenNow deducts gems, and in the
				// analytics payload.
				if (SessionDb.DB.currency.Get (CurrencyType.Gems) >= Utility.GetGemsForTimeInSecs (remainingTime, _speedUpFactor)) {
					GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("openNowButton"), string.Empty, LocalizationManager.Instance.GetText ("spendGems"), AlertType.SpentCurrency, CurrencyType.Gems, Utility.GetGemsForTimeInSecs (remainingTime, _speedUpFactor),0);
					this.alert = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView> ();
					// OpenNow runs when the alert is dismissed. OpenNow removes this subscription
					// itself.
					this.alert.AlertDismissAction += this.OpenNow;
				} else {
               
                    int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
                    // The reported node is the number of finished levels in the episode at index
                    // currentEpisodeIndex - 1, plus one.
                    int playableEpisodeEpisode = (SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1);

                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                    properties.Add("currentNode", playableEpisodeEpisode);
                    properties.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                    properties.Add("expectedGems", Utility.GetGemsForTimeInSecs(remainingTime, _speedUpFactor));
                    properties.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
                    properties.Add("drivenType", "Dice");
                    if (SessionDb.DB != null)
                    {
                        properties.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                        properties.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                    }

                    AnalyticsManager.FireAnalyticsEvent("Less_Gems_Alert", properties);

                    // The alert shows the shortfall. For example, a cost of 30 with 12 gems held
                    // shows 18.
                    GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("alertTitle"), string.Empty, LocalizationManager.Instance.GetText ("moreGems"), AlertType.NotEnough, CurrencyType.Gems, Utility.GetGemsForTimeInSecs (remainingTime, _speedUpFactor) - SessionDb.DB.currency.Get (CurrencyType.Gems),0);
				}
                // The tutorial hand is removed only in the timer branch, not when claiming.
                TutorialController.Instance.RemoveUIHand();
                break;
		}
	}

	/// <summary>
	/// This function is called when user confirms to Open the Dice Now.
	/// </summary>
	/// <param name="isPurchased">If set to <c>true</c> is purchased.</param>
	public void OpenNow(bool isPurchased)
	{
		// Unsubscribes before anything else so a later dismissal of the same alert cannot call
		// this again.
		if (alert != null) {
			alert.AlertDismissAction -= this.OpenNow;
			alert = null;
		}
		// Runs whether or not the purchase went through.
		CheckTutorial ();
		if (isPurchased) {
			diceState = DiceState.Claim_State;
            CharacterInfo charInfo = SessionDb.DB.GetCharacterById(characterCode);
            // Registers the treasure at the current timestamp. UpdateTimer makes the same call
            // when the timer runs out on its own.
            Utility.AddTreasureToCharacter(characterCode, _rewardsList, ServerTimer.Instance.TimeStamp, 1f,charInfo.pvpRewardId, charInfo.battleType);
			this.SetUI ();
			// The charge uses remainingTime as last computed, which matches the last price the
			// alert was updated with.
			SessionDb.DB.currency.Deduct (CurrencyType.Gems, Utility.GetGemsForTimeInSecs (remainingTime, _speedUpFactor),"Dice");

            Dictionary<string, object> purchaseDictionary = new Dictionary<string, object>();
            purchaseDictionary.Add("diceName", GameDb.DB.GetCharacterById(characterCode).name);
            purchaseDictionary.Add("heroLevel", GameDb.DB.GetCharacterById(characterCode).level);
            purchaseDictionary.Add("gemsUsed", Utility.GetGemsForTimeInSecs(remainingTime, _speedUpFactor));
            purchaseDictionary.Add("currentGems", SessionDb.DB.currency.Get(CurrencyType.Gems));
            purchaseDictionary.Add("drivenType", _drivenType);
            purchaseDictionary.Add("timeSaved", remainingTime);
            purchaseDictionary.Add("diceSpeedUpcounter", _speedUpFactor);
            purchaseDictionary.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
            purchaseDictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            purchaseDictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

            AnalyticsManager.FireAnalyticsEvent("Tap_Dice_Speedup", purchaseDictionary);

            if (UIManager.Instance.HudControllerInstance != null)
            {
                UIManager.Instance.HudControllerInstance.UpdateDiceText();
            }

            if (SessionDb.DB.DiceSpeedUpFactor != null)
            {
                SessionDb.DB.DiceSpeedUpFactor(characterCode);
            }
			// Removal is delayed through a coroutine so the claim UI set above is visible first.
			StartCoroutine (AddDiceList ());
		}
	}

	/// <summary>
	/// This function is called to Add the Dice to the List.
	/// </summary>
	/// <returns>The dice list.</returns>
	private IEnumerator AddDiceList()
	{
		yield return new WaitForSeconds (1f);
		// Destroy takes effect at the end of the frame, so the panel refresh on the next line
		// still runs.
		Destroy (this.gameObject);
		_dicePanel.SetTreasureDiceContent ();
		yield return null;
	}

	/// <summary>
	/// This functin Updates the Timer value.
	/// </summary>
	public void UpdateTimer()
	{
		if (diceState == DiceState.Timer_State) {
			// The countdown is always recalculated from server time rather than decremented, so
			// skipped calls do not drift.
			remainingTime = diceEndTime - ServerTimer.Instance.TimeStamp;
			this.timerText.text = TimeCalculation.ConvertSecToString (remainingTime);
			// When time is up, the treasure is registered and the slot switches to claim, the same
			// steps as a paid skip but without a gem charge.
			if (remainingTime <= 0) {
				diceState = DiceState.Claim_State;

                CharacterInfo charInfo = SessionDb.DB.GetCharacterById(characterCode);
                Utility.AddTreasureToCharacter(characterCode, _rewardsList, ServerTimer.Instance.TimeStamp, 1f,charInfo.pvpRewardId, charInfo.battleType);

				this.SetUI ();
                if (SessionDb.DB.DiceSpeedUpFactor != null)
                {
                    SessionDb.DB.DiceSpeedUpFactor(characterCode);
                }
				// An open purchase alert is closed because there is no longer anything to buy.
				if (alert != null) {
					alert.AlertDismissAction -= this.OpenNow;
					GameManager.Instance.alertController.RemoveAlert ();
					alert = null;
				}
			}
			// Refreshes the alert's price each tick. This is skipped once the alert has been
			// closed above.
			if (alert != null) {
				alert.UpdateAlertText (Utility.GetGemsForTimeInSecs (remainingTime, _speedUpFactor));
			}
		}
	}

	/// <summary>
	/// Shows the Rewards.
	/// </summary>
	void ShowRewards()
	{
		// Marks the item as tapped, then asks the panel to show the rewards panel with false.
		isTapped = true;
		_dicePanel.ShowDiceRewardsPanel (false);
	}

    void CheckTutorial()
    {
        // Runs only while the dice tutorial is not completed and a dynamic tutorial is running,
        // and only at step 3.
        if (!TutorialController.Instance.sessionInfo.IsDiceTutorialCompleted && TutorialController.Instance.IsDynamicTutorialRunning)
        {
            int currentTutorialStep = TutorialController.Instance.GetTutorialCurrentStep();
            if (currentTutorialStep == 3)
            {
                GameObject tutorialHand = Globals.Instance.tutorialHandObject;
                if (tutorialHand == null)
                {
                    tutorialHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
                }
                tutorialHand.SetActive(true);
                
                Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
                tutorialHand.transform.SetParent(canvas.transform, false);
                // Becomes the last child, so it is drawn above the canvas's other children.
                tutorialHand.transform.SetAsLastSibling();

                TutorialStep step = TutorialController.Instance.GetDynamicStepForName("DiceReward");
                // Expects the position as "x,y". The values are parsed with the invariant culture,
                // so the device locale does not affect this parsing.
                string posX = step.position.Split(',')[0];
                string posY = step.position.Split(',')[1];
                float positionX = float.Parse(posX, CultureInfo.InvariantCulture);
                float positionY = float.Parse(posY, CultureInfo.InvariantCulture);
                Vector2 pos = new Vector2(positionX, positionY);
                tutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = pos;
                // Uses the "Tap" trigger, where DiceDrag's hand uses "Moving".
                tutorialHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
            }
        }
    }

    /// <summary>
    /// Lets other code block claiming without changing diceState.
    /// </summary>
    public void DisableButton()
    {
        this.claimButton.interactable = false;
    }
}
