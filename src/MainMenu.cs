using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class is act as a controller for Main Menu 
/// Responsible for Handling the logics and displaying it to the player 
/// </summary>
public class MainMenu : MonoBehaviour
{
    //Handle to the Game Manger instane 
    private GameManager gameManager;

    private void Awake()
    {
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            // The iPad's 4:3 screen uses a 2048×1536 reference.
            gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2048, 1536);
        }
        else if(Screen.width > 2000 || Utility.AspectRatio == EAspectRatio.IPhoneX || Utility.AspectRatio == EAspectRatio.OnePlus6 || Utility.AspectRatio == EAspectRatio.MiNote5Pro)
        {
            // Wide or very large screens use a wider 2560×1536 reference at the same height.
            gameObject.GetComponent<CanvasScaler>().referenceResolution = new Vector2(2560, 1536);
        }

        // Only one touch is handled across the menu.
        Input.multiTouchEnabled = false;
		
        gameManager = GameManager.Instance;
        Canvas HudCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        // The HUD canvas renders through the main camera, so "HudCanvas" must exist in the scene.
        HudCanvas.worldCamera = Camera.main;
        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += OnFullDoorOpened;
		gameManager.OnFirstLaunch += OnFirstLaunch;
        SessionDb.DB.ShowOfferBanner += ShowOfferPack;

        // PvP logs are fetched only once this character reaches the unlock level.
        int bunny = GameManager.Instance.gameDb.GetCharacterLevel("o615");
        if(bunny >= GameDb.DB.masterValues.pvpUnlockLevel)
        {
            GetAttackAndDefenceBattleInfo();
        }

        // This runs after the fetch has started. The check inside GetAttackAndDefenceBattleInfo
        // therefore still sees null and requests the details.
        if (gameManager.pvpUserDetails == null)
        {            
            gameManager.pvpUserDetails = new PVPUser();
        }
    }

    void DelayOfferPackShow()
    {
        SessionDb session = SessionDb.DB;

        int currentEpisodeIndex = session.GetCurrentEpisodeIndex();
        // The finished count of the current episode plus one gives the level being played. With 4
        // finished, that is level 5.
        int levelInEpisode = session.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;

        if(currentEpisodeIndex > 1 || levelInEpisode >= 5)
        {
            ShowOfferPack(true);
        }
    }

    /// <summary>
    /// Getting Player PvP Battle Info
    /// </summary>
    private void GetAttackAndDefenceBattleInfo()
    {
        AsyncPVPController apc = GameManager.Instance.AsyncPVPControllerInstance;

        StartCoroutine(apc.GetPvPUserLogs(SKApiHandler.Instance.Username, null, UILocalStatus.GetCurrentArenaCode(), 0,
                ServerTimer.Instance.ServerTimeStamp - 172800,// minimum of last two days of battle logs only to be fetched
                2, (PVPBattleInfo[] dBattlesInfo) =>
                {
                    gameManager.defenceBattleInfo = dBattlesInfo;

                    // An empty defence list means there is nothing to notify, so the rating prompt
                    // is offered instead.
                    if (gameManager.defenceBattleInfo != null && gameManager.defenceBattleInfo.Length <= 0)
                    {
                        ShowRateScreen();
                    }
                    else
                    {
                        // Only battles played after the last quit timestamp are reported, so logs
                        // the player has already seen are not notified again.
                        PVPBattleInfo[] defenceBattleInfo = Array.FindAll(dBattlesInfo, log => log.playedTimeStamp > SessionDb.DB.quitTimeStamp);
                        ShowNotification(defenceBattleInfo);
                    }
                })
           );
                       

        // Attack logs are fetched only once, while the cached value is still null.
        if (gameManager.attackBattleInfo == null)
        {
            StartCoroutine(apc.GetPvPUserLogs(SKApiHandler.Instance.Username, null, UILocalStatus.GetCurrentArenaCode(), 0,
                ServerTimer.Instance.ServerTimeStamp - 172800,// minimum of last two days of battle logs only to be fetched
                1, (PVPBattleInfo[] aBattlesInfo) =>
                {
                    gameManager.attackBattleInfo = aBattlesInfo;
                })
            );                       
        }

        if (gameManager.pvpUserDetails == null)
        {
            StartCoroutine(apc.GetPvPUserDetails(SKApiHandler.Instance.Username, null, (user) =>
            {
                if (user != null)
                {
                    gameManager.pvpUserDetails = user;
                }
                // Loading is reported finished even when no user came back, so the menu does not
                // wait on a failed request.
                gameManager.DispatchGameLoadingFinished(Scenes.MainMenu);
            })
            );
        }
    }

    /// <summary>
    /// Show a special store (OfferBanner) to the player on level 16
    /// </summary>
    void ShowOfferPack(bool isShown)
    {
        //For dynamic tutorial users return
        //Added on 22/02/2019
        if(GameDb.DB == null || SessionDb.DB == null || TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }

        //Prevent the OfferPack from being shown twice
        if (GameObject.Find("OfferPack(Clone)") != null || GameObject.Find("PrincessBubbleGumOfferPack(Clone)") != null)
        {
            return;
        }

        //Show the offer only when the daily rewards panel isn't open
        if (isShown && GameObject.Find("DailyRewardsPanel(Clone)") == null)
        {
            SessionDb session = SessionDb.DB;
            
            int currentEpisodeIndex = session.GetCurrentEpisodeIndex();
            int levelInEpisode = session.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;            

            var stores = GameManager.Instance.gameDb.stores;

            //Filter out the offers
            List<StoreInfo> storeInfo = stores.FindAll(obj => obj.id == "o1920" ||      //Starter Pack B
                                           obj.id == "o1924");                          //Big Pack No Ads

            //Skip if the user already purchased the store
            for (int i = 0; i < storeInfo.Count; i++)
            {
                // An offer is kept only if its parent store is not showing and it is still valid.
                // Every other offer is dropped from the random pool.
                if (!Utility.IsParentShowing(storeInfo[i]) && Utility.IsValid(storeInfo[i]))
                {
                    continue;
                }

                // Removing shifts the next entry into slot i, so i is stepped back to recheck that
                // slot rather than skip it.
                storeInfo.RemoveAt(i);
                i--;
            }

            int experimentLevel = (int)session.showOfferLevel;
            int experimentEpisode = (int)session.showEpisodeIndex;

            //Pick a random offer
            int rand = UnityEngine.Random.Range(0, storeInfo.Count);

            //Offer price increment logic 
            StoreInfo storeInAppInfo = storeInfo.Count > 0 ? storeInfo[rand] : null;
            // The first time this runs, the random pick is replaced by Starter Pack B. This
            // ignores the filter above, but the check further down still applies to it.
            if(!session.isPackOfferShown)
            {
                //Show Starter Pack B on level 16
                storeInAppInfo = stores.Find(obj => obj.id == "o1920");
                session.isPackOfferShown = true;
            }

            // Once the player reaches a later episode, the stored offer level becomes the current
            // level in the new episode. The experiment threshold then counts from there.
            if(experimentEpisode < currentEpisodeIndex)
            {
                //Reset the offer level
                session.showOfferLevel = levelInEpisode;
                session.showEpisodeIndex = currentEpisodeIndex;
            }

            //Only if the particular offer wasn't purchased will we show it
            if (storeInAppInfo != null && !Utility.IsParentShowing(storeInAppInfo) && Utility.IsValid(storeInAppInfo) && !session.isQuitPackOfferShown)
            {
                // The last clause is enough by itself. For example, episode 1 with 4 finished
                // levels gives level 5, which is greater than 4, so the offer shows whatever the
                // experiment level is.
                if((currentEpisodeIndex >= 1 && levelInEpisode >= experimentLevel) || currentEpisodeIndex > 1 || (currentEpisodeIndex > 1 || levelInEpisode > 4))
                {
                    GameObject offerPack = null;                  

                    var offerBannerAssets = LoadOfferPackAssetFromBundle.Instance.GetOfferBannerAssets();

                    //The offers are all classed under one prefab, once we've retreived the random offer, we'll set the sprites of the PVP logos
                    offerPack = Instantiate(Resources.Load("Prefabs/UI/Store/OfferPack")) as GameObject;
                    offerPack.GetComponent<StarterPack>().SetData(storeInAppInfo, offerBannerAssets);

                    //We're always going to have the parent transform of the offer pack to be the root directory of the main menu
                    offerPack.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);

                    // While this flag stays true, the check above blocks any further offer pack.
                    session.isQuitPackOfferShown = true;
                }
            }
        }
    }

    void ShowRateScreen()
    {
        if((GameDb.DB == null) || (SessionDb.DB == null))
        {
            return;
        }

        if(GameDb.DB.masterValues.rateScreen.Count == 0)
        {
            return;
        }

        if(SessionDb.DB.isRate)
        {
            return;
        }

        int repeat = GameDb.DB.masterValues.rateScreenRepeat;
        // rateScreen needs at least two numeric entries: an episode and a level within it. The
        // Count check above only guards against an empty list.
        int level = int.Parse(GameDb.DB.masterValues.rateScreen[0]); // show level rate screen
        int level1 = int.Parse(GameDb.DB.masterValues.rateScreen[1]); // show level rate screen

        SessionDb session = SessionDb.DB;

        int currentEpisodeIndex = session.GetCurrentEpisodeIndex();
        int levelInEpisode = session.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;

        // For example, with entries "2" and "3", episode 2 unlocks after level 3 and any level of
        // episode 3 or later unlocks.
        bool isUnlocked = currentEpisodeIndex >= level && (currentEpisodeIndex > level || levelInEpisode > level1);

        GameObject rateScreen;

        if (isUnlocked && SessionDb.DB.isRateEnabled && !TutorialController.Instance.IsDynamicTutorialRunning)
        {
            // The flag is cleared before the panel is created, so the prompt appears at most once
            // while the flag stays false.
            SessionDb.DB.isRateEnabled = false;
            rateScreen = Resources.Load("Prefabs/UI/Alerts/RatingPanel") as GameObject;
            GameObject ratingPanel = Instantiate(rateScreen);
            ratingPanel.transform.SetParent(TopMostCanvas.Instance.levelTransforms[(int)HudCanvasViews.alertLayer], false);
            ratingPanel.transform.SetAsLastSibling();
        }
    }

    void Start()
    {
        //Display the  Hero selection tutorial here if it's the first time
        if (TutorialController.Instance.GetTutorialCurrentGroup() == 2)
        {
            GameObject heroSelection = Resources.Load("Prefabs/UI/Alerts/HeroSelectionPanel") as GameObject;
            GameObject heroSelectionPanel = Instantiate(heroSelection);
            heroSelectionPanel.transform.SetParent(TopMostCanvas.Instance.levelTransforms[(int)HudCanvasViews.confirm], false);
        }        

        //For show compensation message
        if (SessionDb.DB.isCompensationRequired)
        {
            // Gems are granted only when both the session flag and the stored preference are set.
            // Both are then cleared so the 200 gems are given once.
            if (PlayerPrefs.GetInt("isCompensationRequired").Equals(1))
            {
                SessionDb.DB.currency.Add(CurrencyType.Gems, 200);
                SessionDb.DB.isCompensationRequired = false;
                PlayerPrefs.SetInt("isCompensationRequired", 0);
            }
        }

        //i hate peeling this tutorial hack
        if (SessionDb.DB != null)
        {
            int episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
            int levelInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(episodeIndex - 1) + 1;
            // Reaching level 3 of episode 1 marks the tutorial completed, even if it was never
            // flagged.
            if (episodeIndex == 1 && levelInEpisode == 3 && !TutorialController.Instance.sessionInfo.IsTutorialCompleted)
            {
                TutorialController.Instance.sessionInfo.IsTutorialCompleted = true;
            }
        }

        int bunny = Utility.GetCharacterLevel("o615", true);
        if (bunny < GameDb.DB.masterValues.pvpUnlockLevel)
        {
            // When PvP is locked, Awake starts no fetch, so loading must be reported finished here
            // instead.
            gameManager.DispatchGameLoadingFinished(Scenes.MainMenu);
        }
        
        //PVP
        SessionDb.DB.Heroes = null;
        DownloadPvPNameInfo();
    }

    private void DownloadPvPNameInfo()
    {
        //we found an issue where PvP names not matching with the server.
        //so always force to update only when difference occurs in timestamp
        if (SessionDb.DB.playerNameTs != GameDb.DB.masterValues.playerNameTs)
        {
            // Names are downloaded only when the local timestamp differs from the master value.
            // Any difference triggers it, whether older or newer.
            StartCoroutine(gameManager.skAPIHandler.DownlodingPvPNames());
        }
    }

	private void OnFullDoorOpened(Scenes scene)
	{
        // This handler is one-shot: it unsubscribes itself on the first door opening.
        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= OnFullDoorOpened;

        if (gameObject.activeSelf)
        {
            gameManager.ShowDailyRewards();
        }

        // The rating prompt waits 2 seconds so it appears after the daily rewards.
        Invoke("ShowRateScreen", 2f);
    }

	/// <summary>
	/// Invoked when first launch happens
	/// </summary>
    private void OnFirstLaunch(bool isFirstLauch)
	{
		if (isFirstLauch)
		{
            int bunny = Utility.GetCharacterLevel("o615", true);// Bunny level                       
            if(bunny >= GameDb.DB.masterValues.pvpUnlockLevel)
            {
                Invoke("ShowNotification",1f);
            }
		}
        
        //For live event gems
        if (GameManager.Instance.IsComplementoryGemsEnable)
        {
            StartCoroutine(AddComplementoryGems());
        }
    }

    /// <summary>
    /// Displays the notification 
    /// </summary>
	void ShowNotification(PVPBattleInfo[] dBattlesInfo)
    {
        if(dBattlesInfo != null && dBattlesInfo.Length > 0)
        {
            GameObject liveEventNotification = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/LiveEventNotification")) as GameObject;
            GameObject main;
            //Only if level view is showing, we're going to display the live event currency enter prefab
            if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                //Get the reference for main game panel 
                main = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                liveEventNotification.transform.SetParent(main.transform, false);
                // The level panel is moved to the front so the notification attached to it draws
                // above other views.
                main.transform.SetAsLastSibling();
            }
            else
            {
                liveEventNotification.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            //Update the Notification panel data
            LiveEventBattleLogNotification liveEventBattleLogNotification = liveEventNotification.GetComponent<LiveEventBattleLogNotification>();
            liveEventBattleLogNotification.Init(dBattlesInfo);

            //For iPad resolution need to be scale down
            if (Utility.AspectRatio == EAspectRatio.IPad)
            {
                // The iPad uses a 0.9 scale. Every other screen resets to full size.
                liveEventNotification.transform.localScale = new Vector3(0.9f, 0.9f, 1);
            }
            else
            {
                liveEventNotification.transform.localScale = Vector3.one;
            }
        }        
    }
    
    /// <summary>
    /// To add complementory gems
    /// </summary>
    private IEnumerator AddComplementoryGems()
    {
        // Wait one frame before adding the event gems.
        yield return null;
        SessionDb.DB.currency.Add(CurrencyType.Gems, GameDb.DB.masterValues.complementoryGems);
        // Clearing the flag stops the gems from being added again on a later launch.
        GameManager.Instance.IsComplementoryGemsEnable = false;
    }

	private void OnDestroy()
	{
        if(gameManager != null)
        {
		    gameManager.OnFirstLaunch -= OnFirstLaunch;
        }
	}

    private void OnApplicationFocus(bool isFocused)
    {
    }
    
}
