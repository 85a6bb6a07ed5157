/*
 * Manages local notifications over the app lifecycle through an AndroidNotification on the same
 * GameObject. On start it clears pending notifications. On quit, or when pausing, it clears them
 * and schedules reminders from session data. Each handler calls Init before clearing, because the
 * plugin handle is created there.
 */
using Prime31;
using UnityEngine;

public class PushNotificationController : MonoBehaviour
{
	private void Start()
	{
		AndroidHelper.AndroidNotification mObj = GetComponent<AndroidHelper.AndroidNotification>();

		mObj.Init();

		mObj.ClearAllNotification();
	}

	private void OnApplicationQuit()
	{
		AndroidHelper.AndroidNotification mObj = GetComponent<AndroidHelper.AndroidNotification>();

		mObj.Init();

		mObj.ClearAllNotification();

		setPushNotification();
	}

	private void OnApplicationPause(bool isPaused)
	{
		AndroidHelper.AndroidNotification mObj = GetComponent<AndroidHelper.AndroidNotification>();

		mObj.Init();

		mObj.ClearAllNotification();

		if (isPaused)
		{
			setPushNotification();
		}
	}

	void setPushNotification()
	{
		// Nothing is scheduled until GameManager reports its session operations done. The clearing
		// done by the caller still applies, so no notifications remain.
		if(!GameManager.Instance.sessionOperationsCompleted)
		{
			Debug.Log("PUSH NOTIFICATIONS NOT SCHEDULED AS GAME NOT LAUNCHED COMPLETLY");
			return;
		}

		AndroidHelper.AndroidNotification mObj = GetComponent<AndroidHelper.AndroidNotification>();

		mObj.Init();

		mObj.ClearAllNotification();

		float timeDelay;

		timeDelay = SessionDb.DB.GetDailySpinInfo().spinRemainingTime;

		if (timeDelay > 0)
		{
			if (timeDelay > 0)
			{
				// The remaining spin time is divided by 60 because SetNotification takes minutes.
				mObj.SetNotification("Free Spin Wheel spins available", timeDelay / 60f);
			}
		}

		timeDelay = 0;
		foreach(CharacterInfo _info in SessionDb.DB.GetAllCharacters())
		{
			// Character o615 is left out here. Its level is read below for the daily reward check.
			if(_info.id == "o615")
				continue;

			if(_info.collectedCardCount >= _info.RankCardMaxCount)
			{
				mObj.SetNotification(_info.name + " Character upgrade boost available", 15);
			}
			if (_info.tresureChest != null && _info.tresureChest.Count > 0 && float.Parse(_info.diceEndTime) > 0)
			{
				// This is the delay until the character's dice end time, measured from the server
				// timestamp. A time already past gives zero or less, and nothing is scheduled.
				timeDelay = float.Parse(_info.diceEndTime) - ServerTimer.Instance.TimeStamp;

				if (timeDelay > 0)
				{
					mObj.SetNotification("Battle Dice is ready to be unlocked", timeDelay / 60f);
				}
			}
		}

		timeDelay = 0;

		DailyRewardSession dailyRewardSession = SessionDb.DB.GetDailyRewardInfo();

		int level = Utility.GetCharacterLevel ("o615", true);

		if (dailyRewardSession != null && level >= GameDb.DB.masterValues.dailyRewardUnlockLevel)
		{
			int timeDiff = ServerTimer.Instance.ServerTimeStamp - dailyRewardSession.startTime;
			// This gives the seconds left in a 24-hour window from the reward start. A start 3600
			// s ago gives 86400 - 3600 = 82800 s, or 1380 minutes.
			timeDelay = (86400 - timeDiff);

			mObj.SetNotification("Daily Reward is ready to be claimed", timeDelay / 60f);
		}
	}

}
