using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The daily free die on the home screen's rewards page: a count badge while free dice are waiting, otherwise the
/// countdown to the next one (the twin of MainScreen_SpinWheel).
/// </summary>
public class MainScreen_Dice : MonoBehaviour
{
	public Text timerText;
	public Text diceCountText;
	public GameObject countBadge;
	public GameObject timerBG;

	/// <summary>
	/// No free die left: hides the badge and shows the countdown, refreshed each second.
	/// </summary>
	public void StartTimer()
	{
		gameObject.SetActive(true);
		countBadge.SetActive(false);
		timerText.gameObject.SetActive(true);
		timerBG.SetActive(true);
		CancelInvoke("updateDiceTimer");
		updateDiceTimer();
	}

	/// <summary>
	/// Free dice waiting: hides the countdown and shows their number on the badge.
	/// </summary>
	public void StopTimer(int diceCount)
	{
		gameObject.SetActive(true);
		timerText.gameObject.SetActive(false);
		timerBG.SetActive(false);
		CancelInvoke("updateDiceTimer");

		countBadge.SetActive(diceCount > 0);
		diceCountText.text = diceCount.ToString();
	}

	/// <summary>
	/// Reschedules itself each second while SessionDb.DB exists.
	/// </summary>
	private void updateDiceTimer()
	{
		if (SessionDb.DB != null)
		{
			timerText.text = TimeCalculation.ConvertSecToString(SessionDb.DB.GetDailySpinInfo().diceRemainingTime);
			Invoke("updateDiceTimer", 1.0f);
		}
	}
}
