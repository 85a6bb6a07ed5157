using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts the game and holds what every scene reaches: the sub-systems on the "GameManager" object, the scene
/// flow, the combat settings of the next battle, the PvP cache, saving, and the server error of the last call.
/// The boot runs: expansion file check, account and game info with the server (SKApiHandler), the session read,
/// the required asset bundles, then the main menu.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	#region Sub-systems
	public PlaySoundManager PlaySound;
	public AlertController alertController;
	public SceneController sceneController;
	public SKApiHandler skAPIHandler;
	public SessionSyncHandler sessionSyncHandler;
	public GameDb gameDb;
	public AsyncPVPController AsyncPVPControllerInstance;
	public AssetBundleHandler assetBundleHandler;
	public SKGameDataHandler skGameDatahandler;
	public GameObject gameResetUpdateAlertView;
	public GameObject LoadingBar;

	/// <summary>
	/// Each scene has its own UIManager, so this always gives the live one.
	/// </summary>
	public UIManager uiManager
	{
		get { return UIManager.Instance; }
	}
	#endregion

	#region State
	/// <summary>
	/// Raised when the main menu has loaded; true the first time in this run of the game.
	/// </summary>
	public event Action<bool> OnFirstLaunch;

	public bool isFirstScene;
	public bool sessionOperationsCompleted;
	public bool canDoGamePauseOpertaions;

	public CombatGamePlayType CombatType { get; set; }
	public CombatDifficulty combatDifficulty;
	public CombatMode combatMode;
	public bool isReplayMode;
	public bool isAutoWin;
	public List<string> CharacterCodeWithVOs = new List<string>();

	public PVPUser pvpUserDetails;
	/// <summary>The PvP attack and defence logs: null until the server sends them (so not serialized), as their callers check.</summary>
	[NonSerialized] public PVPBattleInfo[] attackBattleInfo;
	[NonSerialized] public PVPBattleInfo[] defenceBattleInfo;

	public string currentGameVersion;
	public bool ABTesting;
	public string ABGameCode { get; set; }
	/// <summary>
	/// Live-event gems to hand out on the menu's next launch; nothing in this version grants them (the data-reset
	/// compensation is MainMenu's own, from the isCompensationRequired flag).
	/// </summary>
	public bool IsComplementoryGemsEnable { get; set; }

	public string FailedUrl;
	public string APIErrorDescription;

	private bool menuShownBefore;

	/// <summary>
	/// Analytics sessions read the device's advertising id through the Android bridge, so they run on Android only.
	/// </summary>
	private static bool IsAndroid
	{
		get { return Application.platform == RuntimePlatform.Android; }
	}
	#endregion

	#region Unity
	void Awake()
	{
		if (Instance != null && Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);

		isFirstScene = SceneManager.GetActiveScene().buildIndex == (int)Scenes.Boot;
		sceneController = new SceneController();
		alertController = new AlertController();
		PlaySound = GetComponent<PlaySoundManager>();
		skAPIHandler = GetComponent<SKApiHandler>();
		sessionSyncHandler = GetComponent<SessionSyncHandler>();
		AsyncPVPControllerInstance = GetComponent<AsyncPVPController>();
		assetBundleHandler = GetComponent<AssetBundleHandler>();
		gameDb = FindObjectOfType<GameDb>();
		skGameDatahandler = new SKGameDataHandler();

		ABGameCode = PlayerPrefs.GetString("ABGAMECODE");
		ABTesting = !string.IsNullOrEmpty(ABGameCode);
		currentGameVersion = Application.version;
	}

	void Start()
	{
		if (!isFirstScene)
		{
			return;
		}
		SKAnalytics.Instance.GetPendingEventDataFromFile();
		CheckAndAskForPermission();
	}

	void OnApplicationPause(bool isPaused)
	{
		if (!sessionOperationsCompleted)
		{
			return;
		}
		if (isPaused)
		{
			SaveGame(GameSavingStates.PauseGame);
			if (IsAndroid) SKAnalytics.Instance.onSessionEnd();
		}
		else if (canDoGamePauseOpertaions)
		{
			if (IsAndroid) SKAnalytics.Instance.onSessionStart(Utility.GetCharacterLevel("o615", true));
			StartCoroutine(skAPIHandler.CheckForUpdatesFromSkOnGameActive(null));
		}
	}

	void OnApplicationQuit()
	{
		if (sessionOperationsCompleted)
		{
			SaveGame(GameSavingStates.QuitGame);
			if (IsAndroid) SKAnalytics.Instance.onSessionEnd();
		}
	}
	#endregion

	#region Boot
	/// <summary>
	/// A standalone player asks for no runtime permission, so the boot goes straight on to the expansion file check.
	/// </summary>
	public void CheckAndAskForPermission()
	{
		DownloadObbExample obb = FindObjectOfType<DownloadObbExample>();
		if (obb != null)
		{
			obb.Init();
		}
		else
		{
			OnExpansionFileSuccessfulDownload();
		}
	}

	public void OnExpansionFileSuccessfulDownload()
	{
		SessionDb.DB.userInfo = UserInfo.LoadFromFile();
		if (IsAndroid) SKAnalytics.Instance.onSessionStart(1);
		skAPIHandler.ProcessSkOperations(OnSkOperationsCompleted);
	}

	private void OnSkOperationsCompleted()
	{
		sessionOperationsCompleted = true;
		canDoGamePauseOpertaions = true;
		assetBundleHandler.CheckForDownloadableAssetBundles(() => LoadScene(Scenes.MainMenu));
		if (SessionDb.DB.isCoinOfferPurchased) ShowCoinsOfferTimer();
		if (SessionDb.DB.isLivesOfferPurchased) ShowLiveOfferTimer();
		if (SessionDb.DB.isXpOfferPurchased) ShowXpOfferTimer();
	}

	/// <summary>
	/// Without a connection the game starts from the game info and session already on this device.
	/// </summary>
	public bool CanPlayOffline()
	{
		return SessionDb.DB.userInfo != null && !string.IsNullOrEmpty(SessionDb.DB.userInfo.skUDID);
	}

	/// <summary>
	/// Another account's session replaces this one: the state in memory is dropped and read again.
	/// </summary>
	public void RefreshUserSession()
	{
		SessionDb.DB.ReadSessionFile();
	}

	/// <summary>
	/// Called when the first-run hero pick is done: the tutorial's state is kept at once.
	/// </summary>
	public void GameLaunchedSuccessfully()
	{
		SaveGame(GameSavingStates.CharacterUnlock);
	}

	/// <summary>
	/// This version ships no age question, so there is no panel to load and the player is not taken as under age.
	/// </summary>
	public void LoadAgeGatePanel()
	{
	}
	#endregion

	#region Scene flow
	/// <summary>
	/// The main menu fetches the player's PvP details anew (a battle may have changed them) and opens its doors when
	/// they arrive.
	/// </summary>
	public void LoadScene(Scenes scene)
	{
		if (scene == Scenes.MainMenu)
		{
			pvpUserDetails = null;
		}
		uiManager.SceneLoading(true);
		sceneController.SwitchScene(scene);
	}

	/// <summary>
	/// Called by each scene's starter when the scene is ready: the doors open (the scene's music starts when they
	/// are open; each scene has doors of its own) and the menu's first launch is told.
	/// </summary>
	public void DispatchGameLoadingFinished(Scenes scene)
	{
		sceneController.DispatchSceneLoadingFinished(scene);
		PlaySound.AddDoorOpenObserver();
		uiManager.SceneLoading(false);
		if (scene == Scenes.MainMenu)
		{
			bool isFirst = !menuShownBefore;
			menuShownBefore = true;
			if (OnFirstLaunch != null)
			{
				OnFirstLaunch(isFirst);
			}
		}
	}

	/// <summary>
	/// Character assets come from Resources here (no bundles), so the squad's assets need no loading before combat.
	/// </summary>
	public void LoadCharacterAssets()
	{
		Resources.UnloadUnusedAssets();
	}

	public void UnloadAssetBundles()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Shows the daily rewards once it is unlocked and today's reward is waiting.
	/// </summary>
	public void ShowDailyRewards()
	{
		if (Utility.GetCharacterLevel("o615", true) < gameDb.masterValues.dailyRewardUnlockLevel || FindObjectOfType<DailyRewards>() != null)
		{
			return;
		}
		if (DailyRewardCalculation.GetTodayStatus() != DailyRewardItem.DailyRewardStatus.ReadyToClaim)
		{
			return;
		}
		SessionDb.DB.dailyRewardShowTimeStamp = ServerTimer.Instance.ServerTimeStamp;
		GameObject panel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DailyRewardsPanel")) as GameObject;
		panel.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
		panel.transform.SetAsLastSibling();
	}
	#endregion

	#region Saving and analytics
	/// <summary>
	/// Keeps the session on the device and sends it to the server; leaving the game (quit or pause) stamps the time it was left.
	/// </summary>
	public void SaveGame(GameSavingStates state)
	{
		if (state == GameSavingStates.QuitGame || state == GameSavingStates.PauseGame)
		{
			SessionDb.DB.quitTimeStamp = ServerTimer.Instance.TimeStamp;
		}
		SessionDb.DB.Write();
		if (sessionOperationsCompleted && Utility.IsInternetAvailable())
		{
			StartCoroutine(skAPIHandler.UploadUserSession(false, null));
		}
	}

	public void GetDelayed(float seconds, Action action)
	{
		StartCoroutine(Delayed(seconds, action));
	}

	private IEnumerator Delayed(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	public void InAppAnalytics(string where, StoreInfo storeInfo)
	{
		AnalyticsManager.FireAnalyticsEvent("InApp_" + where, StoreAnalytics(storeInfo));
	}

	public void OfferTapAnalytics(string where, StoreInfo storeInfo)
	{
		AnalyticsManager.FireAnalyticsEvent("Offer_Tap_" + where, StoreAnalytics(storeInfo));
	}

	private Dictionary<string, object> StoreAnalytics(StoreInfo storeInfo)
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
		if (storeInfo != null)
		{
			data.Add("storeId", storeInfo.id);
			data.Add("productType", storeInfo.productType);
		}
		return data;
	}

	/// <summary>
	/// Records the failure of a server call for the support mail and the analytics.
	/// </summary>
	public void UpdateErrorDescription(string error, string url)
	{
		FailedUrl = url;
		APIErrorDescription = error;
		AnalyticsManager.FireAnalyticsEvent("API_Error", new Dictionary<string, object> { { "url", url }, { "errorMessage", error } });
	}
	#endregion

	#region Offer timers
	/// <summary>
	/// A bought coin boost runs from its purchase stamp for coinOfferEndTime seconds, then ends.
	/// </summary>
	public void ShowCoinsOfferTimer()
	{
		StartCoroutine(OfferTimer(() => SessionDb.DB.coinOfferPurchaseTime + SessionDb.DB.coinOfferEndTime, () =>
		{
			SessionDb.DB.isCoinOfferPurchased = false;
			SessionDb.DB.coinOfferPurchaseTime = SessionDb.DB.coinOfferEndTime = 0;
		}));
	}

	public void ShowLiveOfferTimer()
	{
		StartCoroutine(OfferTimer(() => SessionDb.DB.livesOfferPurchasedTime + SessionDb.DB.livesOfferEndTime, () =>
		{
			SessionDb.DB.isLivesOfferPurchased = false;
			SessionDb.DB.livesOfferPurchasedTime = SessionDb.DB.livesOfferEndTime = 0;
		}));
	}

	public void ShowXpOfferTimer()
	{
		StartCoroutine(OfferTimer(() => SessionDb.DB.xpOfferPurchasedTime + SessionDb.DB.xpOfferEndTime, () =>
		{
			SessionDb.DB.isXpOfferPurchased = false;
			SessionDb.DB.xpOfferPurchasedTime = SessionDb.DB.xpOfferEndTime = 0;
		}));
	}

	private IEnumerator OfferTimer(Func<long> endTime, Action expired)
	{
		yield return new WaitUntil(() => ServerTimer.Instance.ServerTimeStamp >= endTime());
		expired();
		SaveGame(GameSavingStates.IAPSuccess);
	}
	#endregion
}
