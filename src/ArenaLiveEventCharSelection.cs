/*
 * Drives a squad-selection screen for an arena live event, picking heroes, showing rewards and
 * starting a PvP match. OnEnable runs before Start, so it loads the event and session records that
 * Init relies on. Init then filters the owned characters by race and rank range and builds the
 * available and slot cells. Each placement goes through SetSelectedHero, which updates the shared
 * selectedHeroesCodes array, the battle button and heroesPower. ContinueButtonClick and
 * SaveCharacters read that same array to start a match search or to persist the squad into the
 * event's saved character list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class ArenaLiveEventCharSelection : LiveCharacterSelectionNewV2
{
    /// <summary>
    /// Inclusive rank bounds copied from RewardsHandler in setData; a configured max of 0 becomes
    /// 100, so min 3 and max 0 allows ranks 3 to 100.
    /// </summary>
    int rank_Min, rank_Max;
    private enum Tabs
    {
        Characters,
        Tricks,
    }

    /// <summary>
    /// Sum of Power over the filled slots, rebuilt by CalculatePower after every placement and sent
    /// to analytics as playerPowerValue.
    /// </summary>
    public float heroesPower;

	/// <summary>
	/// Template for completion reward cells; SetRewards clones it into its own parent and then
	/// hides it, so only the clones stay visible.
	/// </summary>
	public GameObject RewardCellCache;
	public GameObject battleRewardCell;
	public GameObject resetInfo;
	public Image eventIcon;
	public Text eventName;

    /// <summary>
    /// Race required by the event; CharacterType.Any turns off the type filter in setData.
    /// </summary>
    WizardController.CharacterType selectedRace;
    /// <summary>
    /// Event definition read from GameDb, which holds costs, rewards, match ranges and the saved
    /// liveEventCharList.
    /// </summary>
    LiveEventsInfo liveEventInfo;
    /// <summary>
    /// Event record kept in SessionDb; a non-empty heroTeam here limits the candidate characters in
    /// setData.
    /// </summary>
    LiveEventsInfo sessionInfo;
    /// <summary>
    /// Candidate pool before the race and rank filter; it is also the source for hero names and
    /// levels in the analytics data.
    /// </summary>
    List<CharacterInfo> allCharacterInfo;
    /// <summary>
    /// Syncs the button animator with the current interactable state, then loads both event records
    /// by episode code before Start's Init reads them.
    /// </summary>
    void OnEnable()
    {
        if (BattleButton.interactable)
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        }
        sessionInfo = SessionDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
        liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
        // Reward cells are built only when the screen is not in battle-selection mode.
        if (!RewardsHandler.Instance.isBattleSelection)
        {
	        SetRewards(liveEventInfo.arenaRewards.ToArray());
        }

        if (eventIcon != null)
        {
	        // The event icon sprite is looked up as the event id plus "_1"; if no sprite is found,
	        // the icon object is hidden.
	        eventIcon.sprite = Utility.GetIconsImage(liveEventInfo.id + "_1");
	        if (eventIcon.sprite == null)
		        eventIcon.transform.gameObject.SetActive(false);
        }

        if (eventName != null)
	        eventName.text = liveEventInfo.name;
    }

    public void OnNextButtonclick()
    {

    }

    public void OnCLickBack()
    {
        UIManager.Instance.HudControllerInstance.BackClick();
    }

    /// <summary>
    /// Clones one cell per completion reward from the argument and one per battle reward from
    /// RewardsHandler, each next to its template. Both templates are hidden at the end.
    /// </summary>
    void SetRewards(CombatReward[] completionRewardArray)
    {
	    for (int i=0; i < completionRewardArray.Length; i++)
	    {
		    TSRewardCell completionRewardCell = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
		    completionRewardCell.transform.SetParent(RewardCellCache.transform.parent, false);
		    completionRewardCell.Init(completionRewardArray[i], false, false, false);
	    }

	    var battleReward = RewardsHandler.Instance.BattleReward.ToArray();
	    for (int i = 0; i < battleReward.Length; i++)
	    {
		    TSRewardCell battleRewardCells = Instantiate(battleRewardCell).GetComponent<TSRewardCell>();
		    battleRewardCells.transform.SetParent(battleRewardCell.transform.parent, false);
		    battleRewardCells.Init(battleReward[i], false, false, false);
	    }

	    battleRewardCell.SetActive(false);
	    RewardCellCache.SetActive(false);
    }

    void disableScrollAnimator()
    {
    }

    /// <summary>
    /// Removes the two handlers added in Init; each removal is guarded because the singletons may
    /// already be gone during teardown.
    /// </summary>
    void OnDestroy()
    {
        if (SessionDb.DB != null)
        {
            SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
        }

        if (UIManager.Instance != null && UIManager.Instance.DialogueControllerInstance != null)
        {
            UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= ShowDiceCharacterPanel;
        }
    }
    void Start()
    {
        Init();
    }
    /// <summary>
    /// Sets the defaults of five slots and hiding the custom character. setData must run before
    /// setUI, because setUI reads availableCharactersInfo and the slot array that setData creates.
    /// </summary>
    public void Init()
    {
        selectedHeroCount = 5;
        isCustomCharacterByDefault = true;
        setData();
        setUI();
        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ShowDiceCharacterPanel;
    }
    void setData()
    {
        // A noHeros of 0 keeps the default slot count set in Init.
        if (RewardsHandler.Instance.noHeros != 0)
        {
            selectedHeroCount = RewardsHandler.Instance.noHeros;
        }

        rank_Max = RewardsHandler.Instance.max_Rank;
        rank_Min = RewardsHandler.Instance.min_Rank;
        selectedRace = RewardsHandler.Instance.raceType;

        if (rank_Max == 0)
        {
            rank_Max = 100;
        }

        // One entry per slot, all null at first; SetSelectedHero writes a code into the entry that
        // matches the slot's position.
        selectedHeroesCodes = new string[selectedHeroCount];


        // When the session already has a hero team and this is not battle selection, candidates
        // are only that team's members that SessionDb can resolve. Otherwise every owned character
        // is a candidate.
        if (sessionInfo != null && sessionInfo.heroTeam.Count > 0 && !RewardsHandler.Instance.isBattleSelection)
        {
            if (allCharacterInfo == null)
            {
                allCharacterInfo = new List<CharacterInfo>();
            }
            for (int i = 0; i < sessionInfo.heroTeam.Count; i++)
            {
                var session = SessionDb.DB.GetCharacterById(sessionInfo.heroTeam[i]);
                if (session != null)
                {
                    allCharacterInfo.Add(session);
                }
            }
        }
        else
        {
            allCharacterInfo = SessionDb.DB.GetAllCharacters().ToList();
        }



        // Filters by rank range and, unless the race is Any, also by character type. For example,
        // an Any race with ranks 1 to 100 keeps every candidate ranked 1 to 100.
        if (selectedRace != WizardController.CharacterType.Any)
        {
            availableCharactersInfo = allCharacterInfo.Where<CharacterInfo>(
                info => info.characterType == selectedRace && info.rank >= rank_Min && info.rank <= rank_Max).ToList<CharacterInfo>();
        }
        else
        {
            availableCharactersInfo = allCharacterInfo.Where<CharacterInfo>(
                info => info.rank >= rank_Min && info.rank <= rank_Max).ToList<CharacterInfo>();
        }

    }
    /// <summary>
    /// Runs when the last dialogue closes. It shows the dice panel only if none tagged DicePanel
    /// exists and isReadyToclaim is set, reusing the cached panel from Globals before loading the
    /// prefab. The parent's _isDiceShow flag is cleared in either case.
    /// </summary>
    void ShowDiceCharacterPanel()
    {
        if (GameObject.FindWithTag("DicePanel") == null && isReadyToclaim)
        {
            GameObject buttonObject = Globals.Instance.dicePanelObject;
            if (buttonObject == null)
            {
                buttonObject = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
            }
            buttonObject.SetActive(true);
            buttonObject.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);

            buttonObject.GetComponent<DicePanel>().SetData("PVP_Select_Squad");

        }

        transform.GetComponentInParent<LiveEventContent>()._isDiceShow = false;
    }

    /// <summary>
    /// Entry cost depends on the level of the "o615" character. A positive cost shows the coin icon
    /// with the amount, and a cost of 0 shows the localized "battle" label.
    /// </summary>
    void setUI()
    {
        String selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
        setCharactersUI(selectedCustomCharactercode);

        int currentLevel = Utility.GetCharacterLevel("o615", true);

        if (Utility.GetFont() != null)
            BattleButton.transform.Find("Parent/Text").GetComponent<Text>().font = Utility.GetFont();

        if (liveEventInfo.EntryCost(currentLevel) > 0)
        {
	        BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(true);
            BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = (liveEventInfo.EntryCost(currentLevel)).ToString();
        }
        else
        {
	        BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(false);
	        BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("battle");
        }
    }
    /// <summary>
    /// Builds the available cells, then the slot cells, and prefills the slots from the event's
    /// saved liveEventCharList.
    /// </summary>
    void setCharactersUI(string selectedCustomCharactercode)
    {
        int i = 0;

        List<LiveEventCSCharacterCell> instantiateCells = new List<LiveEventCSCharacterCell>();
        foreach (CharacterInfo entity in availableCharactersInfo)
        {
	        string tempCode = entity.id;

	        // The "o615" entry stands for the active custom character, so it is compared by that
	        // code instead of its own id.
	        if (entity.id == "o615")
		        tempCode = selectedCustomCharactercode;

	        // When isCustomCharacterByDefault is set, the custom character gets no available cell.
	        if (isCustomCharacterByDefault && tempCode == selectedCustomCharactercode)
                continue;

            LiveEventCSCharacterCell characterCell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
            characterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            characterCell.InIt(entity.id, entity, this, false);

            // Cells whose character is in the saved list are hidden and kept, so the prefill loop
            // below can pair them with slots. Counter i stops this once as many cells as saved
            // entries have been hidden.
            string infoStr = liveEventInfo.liveEventCharList.Find(code => code == entity.id);

	        if (liveEventInfo.liveEventCharList != null && i < liveEventInfo.liveEventCharList.Count && tempCode == infoStr  && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[i].ToString()))
	        {
		        characterCell.gameObject.SetActive(false);
		        instantiateCells.Add(characterCell);
		        i++;
	        }
        }

        AvailableCharacterCellCache.SetActive(false);



        // Each slot is moved to the end of the parent. Slot number j therefore ends up at sibling
        // index j+1, which SetSelectedHero turns back into array index j.
        i = 0;
        for (int j = 0; j < selectedHeroCount; j++)
        {
            LiveEventCSCharacterCell casterSelectionCharacterCell = Instantiate(SelectedHeroCellCache).GetComponent<LiveEventCSCharacterCell>();
            casterSelectionCharacterCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);

            // Slots tied to one race get a race-specific card background, loaded by the enum's
            // integer value.
            if (casterSelectionCharacterCell.sCharacterType != WizardController.CharacterType.Any)
            {
                if (casterSelectionCharacterCell.bgCard != null)
                    casterSelectionCharacterCell.bgCard.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int) casterSelectionCharacterCell.sCharacterType);
            }

            casterSelectionCharacterCell.transform.SetAsLastSibling();
            
	        // Saved codes fill the slots in order; i moves to the next saved code only after one
	        // has been placed.
	        if (liveEventInfo.liveEventCharList!=null && i < liveEventInfo.liveEventCharList.Count && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[i].ToString()))
	        {
		        
		        CharacterInfo characterInfo = SessionDb.DB.GetCharacterById(liveEventInfo.liveEventCharList[i].ToString());

		        if (characterInfo != null)
		        {
			        // The matching hidden available cell is passed along, so the slot remembers
			        // where its hero came from.
			        var instantiateCell = instantiateCells.Find(infotemp => infotemp.CharacterCode == characterInfo.id);
			        SetSelectedHero(casterSelectionCharacterCell.gameObject, characterInfo.id, characterInfo, instantiateCell);
			        i++;
		        }
	        }
        }

        SelectedHeroCellCache.SetActive(false);
    }

    /// <summary>
    /// Handles OnCharacterUnlock by adding a visible available cell for the unlocked character; no
    /// race or rank filter is applied at this point.
    /// </summary>
    void AddUnlockedCharacter(string code)
    {
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);
        if (info != null)
        {
            if (AvailableCharacterCellCache != null)
            {
                LiveEventCSCharacterCell newCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
                newCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
                newCharacterCell.InIt(info.id, info, this,false);
                newCharacterCell.gameObject.SetActive(true);

            }
        }
    }

    /// <summary>
    /// Destroys every cloned cell under both parents but keeps the two templates and re-enables
    /// them, so the cells can be cloned again later. It also disables battle, resets
    /// enemiesAvgPower and stops listening for unlocks.
    /// </summary>
    public void DestroyCharacterSelection()
    {

        foreach (Transform child in SelectedHeroCellCache.transform.parent)
        {
            if (child.gameObject != SelectedHeroCellCache.gameObject)
            {
                Destroy(child.gameObject);
            }
                
        }

        SelectedHeroCellCache.gameObject.SetActive(true);

        foreach (Transform child in AvailableCharacterCellCache.transform.parent)
        {
            if (child.gameObject != AvailableCharacterCellCache.gameObject)
            {
                Destroy(child.gameObject);
            }
                
        }

        AvailableCharacterCellCache.SetActive(true);

        BattleButton.interactable = false;
        BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        enemiesAvgPower = 0;

        SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;

    }

    /// <summary>
    /// Places a character in a slot whose type is Any or matches the character's type; any other
    /// type shows a floating hint instead. The slot hands back the available cell it held before,
    /// which is shown again, and the cell just used is hidden.
    /// </summary>
    public override void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, LiveEventCSCharacterCell newCharacterCell)
    {
        LiveEventCSCharacterCell characterCell = detectedObject.GetComponent<LiveEventCSCharacterCell>();

        if (characterCell != null)
        {
            if (characterCell.sCharacterType == WizardController.CharacterType.Any ||
                characterCell.sCharacterType == data.characterType)
            {


                characterCell.InIt(characterCode, data, this, true);

                // Sibling index minus one gives the array entry, for example a slot at sibling
                // index 3 writes selectedHeroesCodes[2].
                int heroNumber = characterCell.transform.GetSiblingIndex();
                selectedHeroesCodes[heroNumber - 1] = characterCode;

                LiveEventCSCharacterCell previousCharacterCell = characterCell.setGetPreviousAvailableCharacter(newCharacterCell);

                if (previousCharacterCell != null)
                {
                    previousCharacterCell.gameObject.SetActive(true);
                }

                if (newCharacterCell != null && newCharacterCell.gameObject.activeSelf)
                {
                    newCharacterCell.gameObject.SetActive(false);
                }

            }
            else
            {
                StartCoroutine(GenerateGameText("Drag and drop " + characterCell.characterType + " type", Vector3.zero, Color.white));
            }
        }

        // The battle button becomes enabled once any slot holds a code; this method never turns it
        // back off.
        if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }

        // In battle-selection mode every placement overwrites the event's heroTeam with the full
        // slot array, including empty entries.
        if (RewardsHandler.Instance.isBattleSelection)
        {
	        liveEventInfo.heroTeam = selectedHeroesCodes.ToList();    
        }

        CalculatePower();

    }

	public void OnResetButtonClick()
	{
		resetInfo.SetActive(true);

	}
	/// <summary>
	/// Needs enough coins for the level-based entry cost. If the revenge id matches this episode,
	/// it opens opponent selection against the revenge user. Otherwise it opens the searching
	/// screen with the match request.
	/// </summary>
	void PVPClick()
    {
	    int currentLevel = Utility.GetCharacterLevel("o615", true);

	    if (liveEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(currentLevel))
	    {
		    //for rematch || revenge
		    if (UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
		    {
			    AsyncPVPOpponentSelect selectOpponentPvP = ((GameObject) Instantiate(
				    Resources.Load("Prefabs/UI/AsyncPVP/PVPOpponentSelect"))).GetComponent<AsyncPVPOpponentSelect>();
			    selectOpponentPvP.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
			    selectOpponentPvP.transform.SetAsLastSibling();
			    
			    AsyncPVPController asyncPVPController = GameManager.Instance.GetComponent<AsyncPVPController>();
			    PVPUser pvPUser = asyncPVPController.revangeUser;
			    if (pvPUser != null)
			    {
				    if (pvPUser.myTeam == null)
				    {
					    // Integer Random.Range excludes its upper bound, so rolls run from 1 to
					    // 99. Rolls 1 to 10 give 1, rolls 11 to 30 give 2 and the other 69 rolls
					    // give 3.
					    int rand = Random.Range(1, 100);
					    int value;
					    if (rand <= 10)
						    value = 1;
					    else if (rand <= 30)
						    value = 2;
					    else
						    value = 3;
					    

					    SessionDb.DB.enemies = Utility.GetRandomCharactersForLiveEvent(value);
					    pvPUser.myTeam = new string[SessionDb.DB.enemies.Length];
					    for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
					    {
						    // Each team entry is encoded as "id|Level". The entries are joined
						    // with commas and parsed back into CharacterInfo objects for
						    // SessionDb.enemies.
						    pvPUser.myTeam[i] = SessionDb.DB.enemies[i].id + "|" +
						                        SessionDb.DB.enemies[i].Level;
					    }
				    }

				    pvPUser.myTeamInfo = Utility.GetTeamFromProtocol(String.Join(",", pvPUser.myTeam));
				    SessionDb.DB.enemies = pvPUser.myTeamInfo;
					    
				    selectOpponentPvP.Init(pvPUser, null, pvPUser.myTeam);
				    // Unity destroys the object only at the end of the frame, so the opponent udid
				    // assignment below still runs.
				    Destroy(gameObject);
				    asyncPVPController.opponentUdid = pvPUser.udid;
			    }
		    }
		    else
		    {
			    GameObject buttonObject = (GameObject) (Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPSearching")));
			    buttonObject.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
			    buttonObject.transform.SetAsLastSibling();
			    buttonObject.GetComponent<PVPSearching>().Search(GetMatchUserAPIModel());
		    }

	    }
	    else
	    {
		    // The alert shows the shortfall; for example, a cost of 500 with 320 coins shows 180.
		    int PVPCost = liveEventInfo.EntryCost(currentLevel) - SessionDb.DB.currency.Get(CurrencyType.Coins);
		    GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"),
			    string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough,
			    CurrencyType.Coins, PVPCost);
	    }
    }

    /// <summary>
    /// Without internet it goes back two screens and shows the no-connection alert. With internet
    /// it checks coins, stores the squad, starts the match through PVPClick and sends a
    /// PvP_Battle_Start analytics event.
    /// </summary>
    public void ContinueButtonClick()
    {
        if (Utility.IsInternetAvailable())
        {
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Battle_Effect);

            int currentLevel = Utility.GetCharacterLevel("o615", true);

	        if (liveEventInfo != null &&
	            SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(currentLevel))
	        {
		        // Empty slots are removed before the squad is stored. After this, the array no
		        // longer has one entry per slot and holds only the chosen codes in slot order.
		        selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
		        SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;

		        TutorialController.Instance.CheckAndSetUpGestureList(SessionDb.DB.SelectedHeroesCodes);
		        TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);

                PVPClick();


                // Hero details for analytics come from allCharacterInfo, limited to the stored
                // codes.
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                List<CharacterInfo> selectedCharacterInfo = allCharacterInfo.Where<CharacterInfo>(
                    info => selectedHeroesCodes.Contains(info.id)).ToList<CharacterInfo>();
                int currentLevel2 = Utility.GetCharacterLevel("o615", true);
                int xpToUp = Utility.GetCharacterLevelXp(currentLevel2 + 1) - Utility.GetCharacterXp("o615", true);

                if (xpToUp < 0)
                {
                    xpToUp = 1;
                }

                int numberOfTreasures = SessionDb.DB.GetAllTreasureDice().Count();

                string episodeCode = UILocalStatus.GetCurrentEpisodeCode();

                // numberOfHeroes and totalNumberOfHeroes both take the compacted squad size; the
                // second one is sent as a string.
                parameters.Add("numberOfHeroes", selectedHeroesCodes.Length);
                Dictionary<string, string> heroeNameDict = new Dictionary<string, string>();
                for (int i = 0; i < selectedCharacterInfo.Count; i++)
                {
                    heroeNameDict.Add("name_" + selectedCharacterInfo[i].id, selectedCharacterInfo[i].name);
                    heroeNameDict.Add("level_" + selectedCharacterInfo[i].id, selectedCharacterInfo[i].Level.ToString());
                    if (selectedCharacterInfo[i].tresureChest != null && selectedCharacterInfo[i].tresureChest.Count > 0)
                    {
                        heroeNameDict.Add("diceAssignedStatus_" + selectedCharacterInfo[i].id, "1");
                        numberOfTreasures++;
                    }
                    else
                    {
                        heroeNameDict.Add("diceAssignedStatus_" + selectedCharacterInfo[i].id, "0");
                    }
                }
                parameters.Add("currentPlayerLevel", currentLevel2.ToString());
                parameters.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString());
                parameters.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
                parameters.Add("pvpID", liveEventInfo.id);
                parameters.Add("pvpCost", liveEventInfo.cost.ToString());
                parameters.Add("playerPowerValue", heroesPower.ToString());
                parameters.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);

                // Bucket fields are added only when SessionDb exists.
                if (SessionDb.DB != null)
                {
                    parameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
                    parameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
                }

                AnalyticsManager.FireAnalyticsEvent("PvP_Battle_Start", parameters);
            }
	        else
	        {
		        int PVPCost = liveEventInfo.EntryCost(currentLevel) - SessionDb.DB.currency.Get(CurrencyType.Coins);
		        GameManager.Instance.alertController.ShowCurrencyAlert(
			        LocalizationManager.Instance.GetText("alertTitle"), string.Empty,
			        LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough,
			        CurrencyType.Coins, PVPCost);
	        }
        }
        else
        {
            if(UIManager.Instance.HudControllerInstance != null)
            {
				UIManager.Instance.HudControllerInstance.BackClick();
                UIManager.Instance.HudControllerInstance.BackClick();
            }
            GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
        }
    }

    /// <summary>
    /// Empty slots are skipped. For slots holding heroes of power 120, nothing and 80, heroesPower
    /// becomes 200.
    /// </summary>
    public void CalculatePower()
    {
        CharacterInfo[] enemies = new CharacterInfo[selectedHeroesCodes.Length];
        heroesPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                enemies[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                heroesPower += enemies[i].Power;
            }
        }
    }

    /// <summary>
    /// Replaces the saved list with the non-empty codes in slot order, which setCharactersUI later
    /// reads to prefill the slots. It then sends a match request, and its callback logs success
    /// when no user comes back and failure otherwise.
    /// </summary>
    public void SaveCharacters()
    {
	    liveEventInfo.liveEventCharList.Clear();

	    for (int i=0; i<selectedHeroesCodes.Length;i++)
	    {
		    if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
		    {
			    liveEventInfo.liveEventCharList.Add(selectedHeroesCodes[i].ToString());
		    }
	    }

        AsyncPVPController asyncPVPController = GameManager.Instance.AsyncPVPControllerInstance;
        asyncPVPController.StartCoroutine(asyncPVPController.GetPvPMatchUser(GetMatchUserAPIModel(),
	        delegate(PVPUser user)
	        {

		        if (user == null)
		        {
			        Debug.Log("***** SAVE SUCCESS");
		        }
		        else
		        {
			        Debug.Log("***** SAVE FAILED");
		        }
	        }));
    }

    /// <summary>
    /// Builds the match-search request from the player's id and event score, the event's score,
    /// power, health, damage and level ranges, and the squad's summed stats.
    /// </summary>
    PVPSearchAPIModel GetMatchUserAPIModel()
    {
        int selectedCharactersCount, playerLevelNo;
        selectedCharactersCount = selectedHeroesCodes.Length;
        playerLevelNo = Utility.GetCharacterLevel("o615", true);

        PVPSearchAPIModel pvpSearchAPIModel = new PVPSearchAPIModel();
        pvpSearchAPIModel.udid = SKApiHandler.Instance.Username;
        pvpSearchAPIModel.eventScore = GameManager.Instance.pvpUserDetails.eventScore;
        pvpSearchAPIModel.eventId = RewardsHandler.Instance.episodeCode;

        LiveEventsInfo liveEventsInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
        pvpSearchAPIModel.minEventScoreRange = liveEventsInfo.minEventScoreRange;
        pvpSearchAPIModel.maxEventScoreRange = liveEventsInfo.maxEventScoreRange;
        pvpSearchAPIModel.minPowerRange = liveEventsInfo.minPowerRange;
        pvpSearchAPIModel.maxPowerRange = liveEventsInfo.maxPowerRange;
        pvpSearchAPIModel.minHealthRange = liveEventsInfo.minHealthRange;
        pvpSearchAPIModel.maxHealthRange = liveEventsInfo.maxHealthRange;
        pvpSearchAPIModel.minDamageRange = liveEventsInfo.minDamageRange;
        pvpSearchAPIModel.maxDamageRange = liveEventsInfo.maxDamageRange;
        pvpSearchAPIModel.minPlayerLevelRange = liveEventsInfo.minPlayerLevelRange;
        pvpSearchAPIModel.maxPlayerLevelRange = liveEventsInfo.maxPlayerLevelRange;

        pvpSearchAPIModel.usersList = 1;
        // heroesCount is the array length, so it includes empty slots unless ContinueButtonClick
        // has already removed them; the min and max hero counts are derived from it.
        pvpSearchAPIModel.heroesCount = selectedCharactersCount;

        Utility.GetMinAndMaxWizardsCountForBot(selectedCharactersCount, ref pvpSearchAPIModel.minHeroesCountRange, ref pvpSearchAPIModel.maxHeroesCountRange);

        pvpSearchAPIModel.pvpXP = GameManager.Instance.pvpUserDetails.eventScore;
        pvpSearchAPIModel.playerLevel = playerLevelNo;
        for (int i = 0; i < selectedCharactersCount; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                CharacterInfo info = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                pvpSearchAPIModel.power += info.Power;
                pvpSearchAPIModel.health += info.Health;
                pvpSearchAPIModel.damage += info.Damage;
            }
        }
        // SessionDb.Heroes is cleared before HeroesInfo builds the team protocol string from the
        // selected codes.
        SessionDb.DB.Heroes = null;
        pvpSearchAPIModel.myTeam = Utility.GetTeamProtocol(
            SessionDb.DB.HeroesInfo(selectedHeroesCodes));

        return pvpSearchAPIModel;
    }
}
