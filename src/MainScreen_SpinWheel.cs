/*
 * Controls the daily spin button on the main screen, and both entry points hide it below the
 * unlock level. StartTimer shows a countdown that refreshes itself every second from the session's
 * daily spin data. StopTimer cancels that loop and shows the remaining spin count instead.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainScreen_SpinWheel : MonoBehaviour
{
    public Text timerText;
    public Text spinCountText;
    public GameObject timerBG;

    /// <summary>
    /// Hides the spin-count badge, shows the button only at or above the unlock level, shows the timer, then starts it.
    /// </summary>
    public void StartTimer(bool isSet)
    {
        int levelNumber = Utility.GetCharacterLevel("o615", true);
        if(levelNumber < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            this.gameObject.SetActive(true);
        }
        this.timerText.gameObject.SetActive(true);
        this.timerBG.SetActive(true);
        this.spinCountText.transform.parent.gameObject.SetActive(false);

        updateSpinWheelTimer();
    }

    public void StopTimer(int spinCount, bool isSet)
    {
        int levelNumber = Utility.GetCharacterLevel("o615", true);
        if (levelNumber < GameDb.DB.masterValues.dailySpinUnlockLevel)
        {
            this.gameObject.SetActive(false);
        }
        else
        {
            // At or above the unlock level, isSet true leaves the button's current visibility as
            // it is.
            if(!isSet)
            {
                this.gameObject.SetActive(true);
            }
            
        }
        
        this.timerText.gameObject.SetActive(false);
        this.timerBG.SetActive(false);
        CancelInvoke("updateSpinWheelTimer");

        // The badge is only switched on here, never off; the count text is updated either way.
        if (spinCount > 0)
        {
            this.spinCountText.transform.parent.gameObject.SetActive(true);
        }

        this.spinCountText.text = spinCount.ToString();
    }

	private void updateSpinWheelTimer()
	{
        // The loop reschedules itself only while SessionDb.DB exists, so it stops once that is
        // null; StopTimer also ends it.
        if (SessionDb.DB != null)
        {
            this.timerText.text = TimeCalculation.ConvertSecToString(SessionDb.DB.GetDailySpinInfo().spinRemainingTime);
            Invoke("updateSpinWheelTimer", 1.0f);
        }
	}
}
