using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;

/// <summary>
/// This class is used to trigger notifications when app is running in background.
/// </summary>
public class LocalNotification : MonoBehaviour
{
	/// <summary>
	/// Resolved lazily by looking up a scene object named "LocalNotification", so renaming that
	/// object breaks Instance.
	/// </summary>
	private static LocalNotification instance;

	public static LocalNotification Instance
	{
		get
		{
			if (instance == null)
			{
				instance = GameObject.Find("LocalNotification").GetComponent<LocalNotification>();
			}
			return instance;
		}
	}

	void Awake()
	{
		// Kept alive across scene loads so the pause and quit callbacks keep firing for the whole
		// session.
		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		// Clears reminders left from the previous run, because they were scheduled at quit for a
		// game that is now open.
		CancelAllNotifications();
	}

	private void OnApplicationPause(bool isPaused)
	{
		if (!isPaused)
		{
			// Game is coming from background, so remove all notifications.
			CancelAllNotifications();
		}
		else
		{
			OnApplicationQuit();
		}
	}

	/// <summary>
	/// When the session was reset, nothing is scheduled and leftover reminders are removed instead.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (Globals.Instance.isSessionReset)
		{
			CancelAllNotifications();
		}
		else
		{
			CancelAllNotifications();
			RegisterNotification();
		}
	}

	/// <summary>
	/// Registers the local notifications for events that occur while the game is closed.
	/// </summary>
	private void RegisterNotification()
	{
		// Skips scheduling until session data is ready, since every reminder below reads from
		// SessionDb.
		if (!GameManager.Instance.sessionOperationsCompleted)
		{
			return;
		}

		// Free spin notification
		float fDailySpinRemainingTime = SessionDb.DB.GetDailySpinInfo().spinRemainingTime;
		int iFreeDiceCount = SessionDb.DB.GetDailySpinInfo().freeDiceCount;

		// A free spin reminder is only useful when no free dice remain and the timer is still
		// counting down.
		if (fDailySpinRemainingTime > 0 && iFreeDiceCount == 0)
		{
			ScheduleLocalNotification(LocalizationManager.Instance.GetText("notificationFreeSpin"),(int)fDailySpinRemainingTime);	
		}

		// Character push notifications
		fDailySpinRemainingTime = 0;

		CharacterInfo[] characters = SessionDb.DB.GetAllCharacters();

		foreach (var character in characters)
		{
			//You should not get any notifications for Kabuki Chan
			if(character.id == "o615")
			{
				// This character id is excluded from upgrade and chest reminders, and is used
				// further down only for its level.
				continue;
			}

			// Character upgrade notification
			int tokenCount = SessionDb.DB.GetTokenCount(character.GetTokenID());
			// A max count of zero would otherwise match every character, so only positive limits
			// count; the reminder fires 900 seconds, that is 15 minutes, after quit.
			if (character.LevelTokenMaxCount > 0 && tokenCount >= character.LevelTokenMaxCount)
			{
				ScheduleLocalNotification((character.name + " " + LocalizationManager.Instance.GetText("notificationCharacterUpgrade")), 900);
			}

			// Treasure time notification
			if (character.tresureChest != null && character.tresureChest.Count > 0 && float.Parse(character.diceEndTime) > 0)
			{
				// Seconds left until the chest is ready, for example 5000 end minus 3200 now gives
				// a delay of 1800.
				fDailySpinRemainingTime = float.Parse(character.diceEndTime) - ServerTimer.Instance.TimeStamp;
				if (fDailySpinRemainingTime > 0)
				{
					ScheduleLocalNotification(character.name + " " + LocalizationManager.Instance.GetText("notificationDie"), (int)fDailySpinRemainingTime);
				}
			}
		}

		// Reset so that an unclaimed daily reward gets a delay of 0 rather than the last chest
		// delay.
		fDailySpinRemainingTime = 0;
		DailyRewardSession dailyRewardInfo = SessionDb.DB.GetDailyRewardInfo();
		//get the state of daily reward object
		DailyRewardItem.DailyRewardStatus dailyRewardState = DailyRewardCalculation.GetTodayStatus();

		// After a claim the next reward is due 24 hours after it was shown, for example 86400
		// minus 3600 elapsed gives 82800 seconds.
		if (dailyRewardState == DailyRewardItem.DailyRewardStatus.Claimed)
		{
			//Find the remaining time for next day of daily rewards
			fDailySpinRemainingTime = 24 * 3600 - (ServerTimer.Instance.ServerTimeStamp - SessionDb.DB.dailyRewardShowTimeStamp);
		}
		
		int iKabukiChanlevel = Utility.GetCharacterLevel("o615", true);

		// Daily reward notification
		if (dailyRewardInfo != null && iKabukiChanlevel >= GameDb.DB.masterValues.dailyRewardUnlockLevel)
		{
			ScheduleLocalNotification( LocalizationManager.Instance.GetText("notificationDailyReward"), (int)fDailySpinRemainingTime);
		}

		//Schedule notification after 24 hrs from startgame.
		ScheduleLocalNotification(LocalizationManager.Instance.GetText("notification24"), 24 * 60 * 60);

		//Schedule notification after 48 hrs from startgame
		ScheduleLocalNotification(LocalizationManager.Instance.GetText("notification48"), 48 * 60 * 60);

		//Notification for energy full
		//get the remaining time to reach next life to max number of lives
		int remainingLivesTime = SessionDb.DB.currency.LivesEndTime - ServerTimer.Instance.ServerTimeStamp;
		int currentLivesCount = SessionDb.DB.currency.Get(CurrencyType.Lives);
		int maxLifeCount = GameDb.DB.livesValues.GetLevelLivesData(0).maxLives;
		int livesToAdd = maxLifeCount - currentLivesCount;
		// The time left until the next life, plus one reset time for each further missing life.
		int notificationTime = remainingLivesTime + (livesToAdd - 1) * GameDb.DB.livesValues.GetLevelLivesData(0).resetTime;

		if (livesToAdd > 0)//schedule notification only when lives are not max
		{
			ScheduleLocalNotification(LocalizationManager.Instance.GetText("energy_full"),notificationTime);
		}
	}

	/// <summary>
	/// Schedules the local notification.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="delay">Delay.</param>
	private void ScheduleLocalNotification(string message, int delay)
	{
		// Every reminder goes through this check, so turning notifications off stops all
		// scheduling here.
		if (SessionDb.DB != null && SessionDb.DB.isNotificationEnabled)
		{
			// The counter is raised first, so stored ids begin at slot 1, which matches the cancel
			// loop.
			NotificationCount ++;
			AndroidNotificationConfiguration configuration = new AndroidNotificationConfiguration(delay, "Champions", message, message);

			// Use the exact image name, without extensions.
			// Image assets should be present on both Android visual studio and unity projects.
			configuration.smallIcon = "notify_icon_small";
			configuration.largeIcon = "app_icon";

			// The id from the plugin is saved by slot so it can still be cancelled in a later run
			// after a restart.
			SetNotificationID(NotificationCount,EtceteraAndroid.scheduleNotification(configuration));
		}
	}

	private int NotificationCount
	{
		get
		{
			// A missing key is stored as 0, so the cancel loop runs zero times on the first
			// launch.
			if (!PlayerPrefs.HasKey("NotificationCount"))
			{
				PlayerPrefs.SetInt("NotificationCount", 0);
			}
			return PlayerPrefs.GetInt("NotificationCount");
		}
		set
		{
			PlayerPrefs.SetInt("NotificationCount", value);
		}
	}

	private int GetNotificationID(int notificationID)
	{
		if (!PlayerPrefs.HasKey("Notification" + notificationID.ToString()))
		{
			// -1 marks a slot that has no scheduled notification.
			PlayerPrefs.SetInt("Notification" + notificationID.ToString(), -1);
		}
		return PlayerPrefs.GetInt("Notification" + notificationID.ToString());
	}

	private void SetNotificationID(int notificationID,int value)
	{
		PlayerPrefs.SetInt ("Notification" + notificationID.ToString (), value);
	}

	public void CancelAllNotifications()
	{
		// The loop uses stored ids from slot 1 up to the saved count; slots already at -1 are
		// skipped.
		for (int i = 1; i <= NotificationCount; i++)
		{
			int notificationID = GetNotificationID (i);
			if (notificationID != -1)
			{
				EtceteraAndroid.cancelNotification(notificationID);				
				SetNotificationID(i,-1);
			}
		}
		EtceteraAndroid.cancelAllNotifications();
		// Counting is reset so the next schedule starts again at slot 1.
		NotificationCount = 0;	
	}
}
