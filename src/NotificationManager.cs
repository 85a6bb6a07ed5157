/*
 * Hooks the device into Firebase Cloud Messaging and sends its push token to the game server, or,
 * while notifications are disabled, shows a prompt asking the player to enable them once they pass
 * a progress barrier. CheckAndShowNotificationAlert is the entry point: with notifications on, it
 * subscribes to the token and message events, and OnTokenReceived starts the upload coroutine.
 * With notifications off, it compares Level, the player's overall battle position computed by
 * SetLevelValue and kept in PlayerPrefs, against a barrier stored in SessionDb. The object
 * survives scene loads and is located by its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Firebase.Messaging;
using UnityEngine;


/// <summary>
/// Handles notification events - Implementation currently is onlt for Android
/// </summary>
public class NotificationManager : MonoBehaviour
{
    /// <summary>
    /// Guards the event subscriptions so that repeated calls to CheckAndShowNotificationAlert
    /// attach the handlers only once.
    /// </summary>
    bool isInitialized = false;

    private static NotificationManager instance;
    public static NotificationManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Lazy lookup by object name, so the scene must contain an object called
                // NotificationManager that carries this component.
                instance = GameObject.Find("NotificationManager").GetComponent<NotificationManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }
        
    /// <summary>
    /// Per-instance flag: the first read of Level in a run recomputes and stores the value, and
    /// later reads return the stored PlayerPrefs value.
    /// </summary>
    private bool isFirstTimeLaunch = false;

    public int Level
    {
        get
        {
            if (!isFirstTimeLaunch)
            {
                isFirstTimeLaunch = true;

                int value = SetLevelValue();
                PlayerPrefs.SetInt("Level", value);
            }
            return PlayerPrefs.GetInt("Level");
        }
        set
        {
            PlayerPrefs.SetInt("Level", value);
        }
    }

    /// <summary>
    /// Counts the battles that come before the current one across all episodes in order, giving a
    /// zero-based overall position. Example with two episodes of 10 battles, episode 2 current and
    /// GetFinishedLevelsInEpisode returning 3: the first episode adds 10, the second adds 3 before
    /// battle 4 matches, so 13 is returned. With no match it returns the total battle count.
    /// </summary>
    private int SetLevelValue()
    {
        List<EpisodeInfo> episodes = GameDb.DB.GetAllEpisodes().ToList();

        SessionDb sessionDbInstance = SessionDb.DB;
        int counter = 1;
        int levelNo = 1;
        int totalLevel = 0;
        int currentEpisode = sessionDbInstance.GetCurrentEpisodeIndex();
        int currentBattle = sessionDbInstance.GetFinishedLevelsInEpisode(currentEpisode - 1) + 1;
        bool isLevelFound = false;
        for (int episodeCount = 0; episodeCount < episodes.Count; episodeCount++)
        {
            levelNo = 1;
            // The inner break leaves only the inner loop, so this check ends the outer loop after
            // a match.
            if (isLevelFound == true)
                break;
            for (int battleCount = 0; battleCount < episodes[episodeCount].battles.Length; battleCount++)
            {
                if (currentEpisode == counter && currentBattle == levelNo)
                {
                    isLevelFound = true;
                    break;
                }
                levelNo++;
                totalLevel++;
            }
            counter++;
        }

        return totalLevel;
    }

    /// <summary>
    /// Registers the device for push notifications.
    /// </summary>
    private void RegisterDeviceForPushNotifications()
    {
		if (!isInitialized)
		{
            isInitialized = true;
            // These are static Firebase events, so the handlers stay attached across scene loads
            // along with this object.
            FirebaseMessaging.TokenReceived += OnTokenReceived;
			FirebaseMessaging.MessageReceived += OnMessageReceived;
		}
    }

    // called when a device token is received.
    void OnTokenReceived(object sender, TokenReceivedEventArgs token)
    {
        // Only the first token received in a run is stored and uploaded; later tokens are ignored
        // because deviceToken is no longer empty.
        if(string.IsNullOrEmpty(deviceToken))
        {
            deviceToken = token.Token;

            if (Utility.IsInternetAvailable())
            {
                StartCoroutine(UploadDeviceTokenToServer(deviceToken));
            }
        }
    }

	void OnMessageReceived(object sender, MessageReceivedEventArgs e)
	{
	}

    void Update()
    {
    }

    private string deviceToken = string.Empty;
    /// <summary>
    /// Sends the device token to server.
    /// </summary>
    /// <param name="deviceToken">Device token.</param>
    private IEnumerator UploadDeviceTokenToServer(string deviceToken)
    {
        // Hit the /users/start-session endpoint with username, deviceId, deviceToken and appVersion
        string url = SKConstants.UrlPrefix +
            "/users/start-session.json?";

        // Every value is URL-escaped so that spaces or reserved characters cannot break the query
        // string.
        url += "username=" + WWW.EscapeURL(SKApiHandler.Instance.Username) +
            "&deviceId=" + WWW.EscapeURL(SessionDb.DB.userInfo.udid) +
            "&deviceToken=" + WWW.EscapeURL(deviceToken) +
            "&appVersion=" + WWW.EscapeURL(GameManager.Instance.currentGameVersion);

        WWWRequest request = new WWWRequest(new WWW(url), SKConstants.REQUEST_TIMEOUT);
        // Waits until the request finishes or reaches SKConstants.REQUEST_TIMEOUT; Reset runs
        // whatever the outcome.
        yield return StartCoroutine(request);
        if (request.IsCompleted && request.IsSuccess)
        {
        }
        request.Reset();
    }

    /// <summary>
    /// Registers for push notifications if they are enabled, otherwise shows the notification alert once the level barrier is reached.
    /// </summary>
    public void CheckAndShowNotificationAlert()
    {
        if (SessionDb.DB != null && SessionDb.DB.isNotificationEnabled)
        {
			RegisterDeviceForPushNotifications();
        }
        else
        {
			// Zero marks the barrier as unset, so it is seeded from the first configured trigger
			// level.
			if ( SessionDb.DB.notificationBarrier == 0)
            {
                SessionDb.DB.notificationBarrier = Convert.ToInt32(GameDb.DB.masterValues.notificationAlertTriggerLevel[0]);
            }
                
            if (Level >= SessionDb.DB.notificationBarrier)
            {
                // Stores the current Level as the new barrier before showing the alert.
                SessionDb.DB.notificationBarrier = Level;

                GameObject pushNotificationAlert = Resources.Load("Prefabs/UI/Alerts/PushNotificationAlert") as GameObject;
                // Parented under the fourth level transform of the top canvas with
                // worldPositionStays false, so its local layout is kept; SetAsLastSibling then
                // draws it above its siblings.
                pushNotificationAlert = Instantiate(pushNotificationAlert, TopMostCanvas.Instance.levelTransforms[3], false);
                pushNotificationAlert.transform.SetAsLastSibling();
            }
        }
    }

    public void DidLaunchedFromRemoteNotification()
    {
        
    }

    public void onRemoteNotificationReceived(string notificationData)
    {
       
    }

    // called when the application is paused or resumed
    private void OnApplicationPause(bool isPaused)
    {
        // Tracks the foreground state and runs the launch-from-notification hook on each resume.
        isGameForground = !isPaused;
        if (isGameForground)
        {
            DidLaunchedFromRemoteNotification();
        }
    }

    private bool isGameForground = true; //by default,the game is in forground when it launches.
}
