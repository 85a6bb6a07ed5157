/*
 * Holds the scene's UI services: a lazily found UIManager singleton creates the navigation and
 * dialogue controllers in Awake, finds or instantiates the door loading object, and routes back,
 * home, store and scene-switch requests through the navigation controller and the scene
 * controller. Scene loading goes through the door manager while input on the current event system
 * is switched off. UnseenRewardSession, a separate lazily created singleton, caches unseen reward
 * counts read from the session database, updates both the cache and the stored info on each add or
 * remove, and asks the registered main screen panel to refresh its counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;
using UnityEngine.EventSystems;
using Facebook.Unity;
using UnityEngine.Serialization;

/// <summary>
/// Manages all type of the UI controls.
/// </summary>
public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Backing field for Instance; it stays null until the property is first read and finds a
    /// UIManager in the loaded scenes.
    /// </summary>
    public static UIManager m_instance;

    #region Variables

    [SerializeField] private NavigationController navigationController;

    [SerializeField] private DialogueController dialogueController;

    [SerializeField] private DoorManager doorManager;

    [SerializeField] private HudController hudController;

    /// <summary>
    /// isDoorOpening is set by StartLoading; the other flags are only declared here, for other
    /// scripts to set and read.
    /// </summary>
    public bool isDiceRewardInProcess, isDoorOpening, isCharacterUpgradeInProcess, isCharacterTierUpInProcess;

    #endregion

    #region  Public Properties

    public static UIManager Instance
    {
        get
        {
            // Unity's overloaded null check also treats a destroyed UIManager as null, so the
            // lookup runs again after the old one is gone; the result is null when no UIManager
            // exists.
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<UIManager>();
            }

            return m_instance;
        }
    }

    #endregion

    #region  Unity Events

    private void Awake()
    {
        // Running Init in Awake makes the controllers and door manager exist before other scripts
        // reach them in their Start methods.
        Init();
    }

    #endregion

    #region  Private Members

    private void Init()
    {
        // Both controllers are created with new here, replacing whatever the serialized fields
        // held from the inspector.
        navigationController = new NavigationController();
        dialogueController = new DialogueController();
        // An existing DoorManager in the scene is reused; the prefab is loaded only when none is
        // found.
        doorManager = FindObjectOfType<DoorManager>();

        if (doorManager == null)
        {
            var doorPrefab = Resources.Load("Prefabs/UI/DoorLoading/Doors") as GameObject;
            // When the door prefab cannot be loaded from Resources, a "Drop_Off" analytics event
            // is fired; the dictionary stays null unless a DownloadObbExample exists and the main
            // expansion file path is non-empty.
            if (doorPrefab == null)
            {
                var downloadObbExample = FindObjectOfType<DownloadObbExample>();
                Dictionary<string, object> dictionary = null;
                if (downloadObbExample != null)
                {
                    var xPath = GooglePlayDownloader.GetExpansionFilePath();
                    var mPath = GooglePlayDownloader.GetMainOBBPath(xPath);

                    if (!string.IsNullOrEmpty(mPath))
                    {
                        // The event carries the size in bytes of the main expansion file found at
                        // that path.
                        var dInfo = new FileInfo(mPath); 
                        dictionary = new Dictionary<string, object>();
                        dictionary.Add("obbFileSize", dInfo.Length);
                        
                        // Bucket name and code are added only when the session database has been
                        // created.
                        if (SessionDb.DB != null)
                        {
                            dictionary.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                            dictionary.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                        }
                    }
                }
                AnalyticsManager.FireAnalyticsEvent("Drop_Off", dictionary);
            }

            if (doorPrefab != null)
            {
                // The DoorManager sits on a child of the instantiated prefab, and its object is
                // switched off right after creation.
                doorManager = Instantiate(doorPrefab).GetComponentInChildren<DoorManager>();
                doorManager.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Public Members    

    public void BackClick()
    {
        // Steps back by one screen in the navigation stack and plays the close tap sound.
        NavigationControllerInstance.GoToPreviousScreen(1);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    public void HomeClick()
    {
        // Unlike BackClick, this plays no sound.
        NavigationControllerInstance.GoToHomeScreen();
    }

    public void EnableCurrentScreen(bool isEnable)
    {
        NavigationControllerInstance.EnableCurrentScreen(isEnable);
    }

    public NavigationController NavigationControllerInstance
    {
        get { return navigationController; }
    }

    public HudController HudControllerInstance
    {
        get
        {
            // Found on first use and cached; it is searched again whenever the cached reference is
            // null or destroyed.
            if (hudController == null)
            {
                hudController = FindObjectOfType<HudController>();
            }

            return hudController;
        }
    }
    #endregion

    #region Screens

    /// <summary>
    /// Wraps the path in a ScreenTraceClass marked to load from Resources and hands it to the
    /// navigation controller, which returns the created screen object.
    /// </summary>
    public GameObject CreateScreen(string path, bool isFirst, bool IsLoadFromResources = true)
    {
        var screeNavigation = new ScreenTraceClass();
        screeNavigation.Path = path;
        screeNavigation.IsLoadFromResources = true;
        return NavigationControllerInstance.LoadScreen(screeNavigation, isFirst, true);
    }

    public DoorManager DoorManagerInstance
    {
        get { return doorManager; }
    }
    #endregion

    #region Dialogues

    public DialogueController DialogueControllerInstance
    {
        get { return dialogueController; }
    }
    #endregion

    #region Store
    /// <summary>
    /// Clears the main canvas before showing the store: a child named "Level" is emptied but kept,
    /// and every other child is destroyed. Unity's Destroy takes effect at the end of the frame, so
    /// the child counts read by both loops do not shrink while they run. The store-with-HUD prefab
    /// is used in the combat scene, and the regular store screen in any other scene.
    /// </summary>
    public void OpenStore(string storeTab, string _drivenType)
    {
        for (int i = 0; i < CanvasInstance.transform.childCount; i++)
        {
            if (CanvasInstance.transform.GetChild(i).gameObject.name == "Level")
            {
                if (CanvasInstance.transform.GetChild(i).childCount > 0)
                {
                    for (int j = 0; j < CanvasInstance.transform.GetChild(i).childCount; j++)
                    {
                        Destroy(CanvasInstance.transform.GetChild(i).GetChild(j).gameObject);
                    }
                }
            }
            else
            {
                Destroy(CanvasInstance.transform.GetChild(i).gameObject);
            }
        }
        if(GameManager.Instance.sceneController.CurrentScene == Scenes.Combat)
        {
            // In combat the store is instantiated straight from Resources instead of going through
            // the navigation controller.
            GameObject storeWithHud = Instantiate(Resources.Load("Prefabs/UI/Store/StoreScreenWithHud")) as GameObject;
            // The store goes under the kept "Level" object when the canvas has one, and under the
            // canvas itself otherwise.
            Transform levelTransform = Instance.CanvasInstance.transform.Find("Level");
            if(levelTransform != null)
            {
                GameObject level = levelTransform.gameObject;
                storeWithHud.transform.SetParent(level.transform, false);
                // Moving Level to the last sibling draws it, and the store inside it, above the
                // other canvas children.
                level.transform.SetAsLastSibling();
            }
            else
            {
                storeWithHud.transform.SetParent(Instance.CanvasInstance.transform, false);
            }
            storeWithHud.GetComponent<StoreScreenWithHud>().HudButtonClick(storeTab, _drivenType);
        }
        else
        {
            // Outside combat the store is pushed as a non-first screen through CreateScreen, and
            // the store tab and driven type are passed on the same way as in combat.
            StoreScreen store = Instance.CreateScreen("Store/StoreScreen", false, true).GetComponent<StoreScreen>();
            store.HudButtonClick(storeTab, _drivenType);
            // FindGameObjectWithTag returns only active objects, so the main menu is hidden only
            // when it is currently shown.
            if (GameObject.FindGameObjectWithTag("MainMenu") != null)
                GameObject.FindGameObjectWithTag("MainMenu").SetActive(false);
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
	}
    #endregion

    public Canvas CanvasInstance
    {
        get
        {
            // The main canvas is fetched from MainCanvas on first use and cached; it is fetched
            // again whenever the cached canvas is null or destroyed.
            if (canvsInstance == null)
            {
                canvsInstance = MainCanvas.MainCanvasInstance;
            }
            return canvsInstance;
        }
    }

    Canvas canvsInstance;

    #region Universal Navigations

    /// <summary>
    /// Does nothing in the main menu scene; from any other scene it loads the main menu and resets
    /// navigation to the home screen.
    /// </summary>
    public void SwitchToMap()
    {
        if (GameManager.Instance.sceneController.CurrentScene != Scenes.MainMenu)
        {
            GameManager.Instance.LoadScene(Scenes.MainMenu);
            Instance.NavigationControllerInstance.GoToHomeScreen();
        }
    }

    /// <summary>
    /// Makes the same scene change and home reset as SwitchToMap.
    /// </summary>
    public void SwitchToReward()
    {
        if (GameManager.Instance.sceneController.CurrentScene != Scenes.MainMenu)
        {
            GameManager.Instance.LoadScene(Scenes.MainMenu);
            Instance.NavigationControllerInstance.GoToHomeScreen();
        }
    }
    #endregion

    public void LoadHud()
    {
        GameObject hud = Instantiate(Resources.Load("Prefabs/HudCanvas")) as GameObject;
        // Unity names instances "HudCanvas(Clone)", so the name is reset to the prefab's to let
        // lookups by name find it.
        hud.name = "HudCanvas";
    }

    #region Loading

    /// <summary>
    /// true starts the door loading sequence and blocks input; false finishes it and restores
    /// input.
    /// </summary>
    public void SceneLoading(bool isLoading)
    {
        if (isLoading)
        {
            StartLoading();
        }
        else
        {
            StopLoading();
        }
    }

    private void StartLoading()
    {
        // The input module is switched off so taps cannot reach the UI during the transition. This
        // needs EventSystem.current with an input module and a door manager to exist.
        isDoorOpening = true;
        EventSystem.current.currentInputModule.enabled = false;
        doorManager.OnSceneLoadingStart(Scenes.None);
    }

    private void StopLoading()
    {
        // The door manager is told first, and input is switched back on only when an event system
        // and input module still exist.
        doorManager.OnSceneLoadingFinished(Scenes.None);
        if (EventSystem.current != null && EventSystem.current.currentInputModule != null)
            EventSystem.current.currentInputModule.enabled = true;
    }
    
    private void OnDestroy()
    {
        // The door object is a separate scene object, so it is destroyed together with this
        // manager, whether it was found in the scene or instantiated.
        if (doorManager != null)
        {
            DestroyImmediate(doorManager.gameObject);
            doorManager = null;
        }
    }

    #endregion
}

/// <summary>
/// Session cache of unseen reward counts, created on first access of Instance. The int fields
/// mirror the UnseenRewardsInfo stored in SessionDb.DB, and each add or remove updates both so they
/// stay equal.
/// </summary>
public class UnseenRewardSession
{
    static UnseenRewardSession _unseenRewardsSession;

    /// <summary>
    /// Panel whose counts are refreshed after each change; set through SetMainPanel, and no refresh
    /// happens while it is null.
    /// </summary>
    private MainScreenScroll _mainScreenPanel;
    #region TemporaryUnseenRewards
    /// <summary>
    /// Inventory counts are plain totals, while each character count is kept equal to the size of
    /// the matching list in the stored info.
    /// </summary>
    int _trickRewardCount;
    int _artifactsRewardCount;
    int _mightCharacterCount;
    int _magicCharacterCount;
    int _scienceCharacterCount;
    int _fireCharacterCount;
    int _darkCharacterCount;
    int _tokenRewardCount;
    int _totalInventoryCount;
    #endregion

    public static UnseenRewardSession Instance
    {
        get
        {
            if (_unseenRewardsSession == null)
            {
                _unseenRewardsSession = new UnseenRewardSession();
            }
            return _unseenRewardsSession;
        }
    }

    /// <summary>
    /// Runs on the first read of Instance, so SessionDb.DB and its unseen rewards info must already
    /// exist by then.
    /// </summary>
    public UnseenRewardSession()
    {
        UnseenRewardsInfo info = SessionDb.DB.GetUnseenRewardsInfo();
        _artifactsRewardCount = info.artifactsRewardCount;
        _trickRewardCount = info.trickRewardCount;
        _tokenRewardCount = info.tokenRewardCount;
        _darkCharacterCount = info.darkCharactersList.Count;
        _fireCharacterCount = info.fireCharactersList.Count;
        _magicCharacterCount = info.magicCharactersList.Count;
        _mightCharacterCount = info.mightCharactersList.Count;
        _scienceCharacterCount = info.scienceCharactersList.Count;
    }
    public void SetMainPanel(MainScreenScroll scroll)
    {
        _mainScreenPanel = scroll;
    }

    /// <summary>
    /// Adds the unseen reward for the user.
    /// </summary>
    /// <param name="categoryCode">Category code.</param>
    /// <param name="count">Count.</param>
    /// <param name="code">Item code or Char code.</param>
    /// <param name="race">Race indicate for character.</param>
    public void AddUnseenReward( string categoryCode , int count , string code ,string race = ""  )
    {
        // For the three inventory categories count is added to both the cache and the stored
        // value, then each is clamped at zero: a stored 1 plus count 2 gives 3, and 3 plus -5
        // gives -2, which becomes 0. Unknown category codes change nothing.
        UnseenRewardsInfo info = SessionDb.DB.GetUnseenRewardsInfo();
        switch (categoryCode)
        {
            case "oc52":
                this._artifactsRewardCount += count;
                info.artifactsRewardCount+= count;
                if (this._artifactsRewardCount < 0)
                    this._artifactsRewardCount = 0;

                if (info.artifactsRewardCount < 0)
                    info.artifactsRewardCount = 0;

                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc50":
                this._trickRewardCount += count;
                info.trickRewardCount+= count;
                if (this._trickRewardCount < 0)
                    this._trickRewardCount = 0;

                if (info.trickRewardCount < 0)
                    info.trickRewardCount = 0;

                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc88":
                this._tokenRewardCount += count;
                info.tokenRewardCount+= count;
                if (this._tokenRewardCount < 0)
                    this._tokenRewardCount = 0;

                if (info.tokenRewardCount < 0)
                    info.tokenRewardCount = 0;

                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc24":
                // race must hold the integer value of a CharacterType; int.Parse throws on the
                // default empty string, so callers must pass it for this category.
                switch ((WizardController.CharacterType)int.Parse(race))
                {
                    case WizardController.CharacterType.Dark:
                        // List.Add accepts duplicates, so adding the same code twice counts it
                        // twice.
                        info.darkCharactersList.Add(code);
                        _darkCharacterCount = info.darkCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Fire:
                        info.fireCharactersList.Add(code);
                        _fireCharacterCount = info.fireCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Magic:
                        info.magicCharactersList.Add(code);
                        _magicCharacterCount = info.magicCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Might:
                        info.mightCharactersList.Add(code);
                        _mightCharacterCount = info.mightCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Science:
                        info.scienceCharactersList.Add(code);
                        _scienceCharacterCount = info.scienceCharactersList.Count;
                        break;

                    default: break;
                }

                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshHeroesCount();
                break;

            default: break;
        }
    }

    /// <summary>
    /// Removes the unseen reward for the user.
    /// </summary>
    /// <param name="categoryCode">Category code.</param>
    /// <param name="code">Item code or Char code.</param>
    /// <param name="race">Race indicate for character.</param>
    public void RemoveUnseenReward(string categoryCode, string code, string race = "")
    {
        // The inventory categories are reset to zero whatever code is passed, while a character
        // category removes one entry for the code and recounts.
        UnseenRewardsInfo info = SessionDb.DB.GetUnseenRewardsInfo();
        switch (categoryCode)
        {
            case "oc52":
                info.artifactsRewardCount = 0;
                this._artifactsRewardCount = 0;
                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc50":
                info.trickRewardCount = 0;
                this._trickRewardCount = 0;
                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc88":
                info.tokenRewardCount = 0;
                this._tokenRewardCount = 0;
                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshInventoryCount();
                break;

            case "oc24":
                switch ((WizardController.CharacterType)int.Parse(race))
                {
                    case WizardController.CharacterType.Dark:
                        // List.Remove removes only the first matching code, and the count stays
                        // the same when the code is absent.
                        info.darkCharactersList.Remove(code);
                        _darkCharacterCount = info.darkCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Fire:
                        info.fireCharactersList.Remove(code);
                        _fireCharacterCount = info.fireCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Magic:
                        info.magicCharactersList.Remove(code);
                        _magicCharacterCount = info.magicCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Might:
                        info.mightCharactersList.Remove(code);
                        _mightCharacterCount = info.mightCharactersList.Count;
                        break;
                    case WizardController.CharacterType.Science:
                        info.scienceCharactersList.Remove(code);
                        _scienceCharacterCount = info.scienceCharactersList.Count;
                        break;

                    default: break;
                }
                if (_mainScreenPanel != null)
                    _mainScreenPanel.RefreshHeroesCount();
                break;

            default: break;
        }

    }

    /// <summary>
    /// Gets the unseen reward count.
    /// </summary>
    /// <returns>The unseen reward.</returns>
    /// <param name="categoryCode">Category code.</param>
    /// <param name="race">Race.</param>
    public int GetUnseenReward(string categoryCode, string race = "")
    {
        // Reads only the cached fields, never the stored info; an unknown category or race returns
        // 0.
        int count = 0;
        switch (categoryCode)
        {
            case "oc52":
                count = _artifactsRewardCount;
                break;
            case "oc50":
                count = _trickRewardCount;
                break;
            case "oc88":
                count = _tokenRewardCount;
                break;
            case "oc24":
                switch ((WizardController.CharacterType)int.Parse(race))
                {
                    case WizardController.CharacterType.Dark:
                        count = _darkCharacterCount;
                        break;
                    case WizardController.CharacterType.Fire:
                        count = _fireCharacterCount;
                        break;
                    case WizardController.CharacterType.Magic:
                        count = _magicCharacterCount;
                        break;
                    case WizardController.CharacterType.Might:
                        count = _mightCharacterCount;
                        break;
                    case WizardController.CharacterType.Science:
                        count = _scienceCharacterCount;
                        break;

                    default: break;
                }
                break;
            default: break;

        }
        return count;
    }

    /// <summary>
    /// Gets the unseen characters.
    /// </summary>
    /// <returns>The unseen characters.</returns>
    /// <param name="race">Race.</param>
    public List<string> GetUnseenCharacters(string race)
    {
        // Returns the list held by the info object SessionDb returns, not a copy, so a caller that
        // edits it changes the stored data without updating the cached counts; an unknown race
        // returns null.
        UnseenRewardsInfo info = SessionDb.DB.GetUnseenRewardsInfo();
        switch ((WizardController.CharacterType)int.Parse(race))
        {
            case WizardController.CharacterType.Dark:
                return info.darkCharactersList;
            case WizardController.CharacterType.Fire:
                return info.fireCharactersList;
            case WizardController.CharacterType.Magic:
                return info.magicCharactersList;

            case WizardController.CharacterType.Might:
                return info.mightCharactersList;

            case WizardController.CharacterType.Science:
                return info.scienceCharactersList;

            default: break;

        }
        return null;
    }

    /// <summary>
    /// Gets the total inventory rewards count.
    /// </summary>
    /// <returns>The total inventory count.</returns>
    public int GetTotalInventoryRewardsCount()
    {
        // Sums the three inventory counts, e.g. artifacts 2, tricks 1 and tokens 0 give 3, and
        // keeps the result in _totalInventoryCount.
        _totalInventoryCount = _artifactsRewardCount + _trickRewardCount + _tokenRewardCount;
        return _totalInventoryCount;
    }

    /// <summary>
    /// Gets the total character rewards count.
    /// </summary>
    /// <returns>The total character rewards count.</returns>
    public int GetTotalCharacterRewardsCount()
    {
        // Adds the five per-race counts, each already equal to its list size.
        return _mightCharacterCount + _magicCharacterCount + _scienceCharacterCount + _fireCharacterCount + _darkCharacterCount;
    }

}
