/*
 * Drives the free-dice button. On Start, it enables claiming when the daily spin info still holds
 * free dice. Otherwise it disables the button and shows a countdown from diceRemainingTime.
 * Claiming opens the DicePanel's rewards panel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class FreeDice : MonoBehaviour
{
	public GameObject dicePanel;
	public Text titleText;
	public Image Icon;
	public Text timerText;
	public Button buyButton;
	public GameObject timerObject;

	// Use this for initialization
	void Start ()
	{
		SetTimer ();
	}

	public void ClaimDice ()
	{
		dicePanel.GetComponent<DicePanel> ().ShowDiceRewardsPanel (true);
	}

	void SetTimer ()
	{
		if (SessionDb.DB.GetDailySpinInfo ().freeDiceCount > 0) {
			buyButton.interactable = true;
			timerText.gameObject.SetActive (false);
			timerText.transform.parent.gameObject.SetActive (false);
		} else {
			buyButton.interactable = false;

			UpdateTimerText ();
		
		}
	}

	void UpdateTimerText ()
	{
		if (SessionDb.DB != null) {
			timerText.text = TimeCalculation.ConvertSecToString (SessionDb.DB.GetDailySpinInfo ().diceRemainingTime);

			// The method schedules itself every second for as long as SessionDb.DB exists.
			Invoke ("UpdateTimerText", 1.0f);
		}
	}
}
