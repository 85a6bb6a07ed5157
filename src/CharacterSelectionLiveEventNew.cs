/*
 * Builds the hero-selection screen for a live event and starts its matchmaking. OnEnable loads the
 * event from GameDb and SessionDb and lays out reward cells. Init then filters the roster by the
 * race and rank limits in RewardsHandler, builds the available and selected hero cells, and
 * subscribes to unlock and dialogue events. Drag-and-drop selections land in SetSelectedHero,
 * which updates selectedHeroesCodes, the battle button and heroesPower. ContinueButtonClick
 * compacts the team, checks the coin entry cost and hands off to PVPClick, which either replays a
 * revenge opponent or starts a search built by GetMatchUserAPIModel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class CharacterSelectionLiveEventNew : LiveCharacterSelectionNewV2
{
    /// <summary>
    /// Inclusive rank limits for which characters may be listed; filled from RewardsHandler in
    /// setData, where a maximum of 0 is widened to 100.
    /// </summary>
    int rank_Min = 0;
    int rank_Max = 0;
    /// <summary>
    /// Race filter from RewardsHandler; CharacterType.Any disables the race test in setData.
    /// </summary>
    private WizardController.CharacterType selectedRace;
    enum Tabs
    {
        Characters,
        Tricks,
    }
    /// <summary>
    /// Event definition from GameDb, keyed by RewardsHandler.Instance.episodeCode; its
    /// liveEventCharList holds the saved team, and SetSelectedHero writes heroTeam to it during a
    /// battle selection.
    /// </summary>
    LiveEventsInfo liveEventInfo = null;
    /// <summary>
    /// The same event looked up in SessionDb; a non-empty heroTeam here limits the roster in
    /// setData and makes OnNextButtonclick open the reset dialog.
    /// </summary>
    LiveEventsInfo sessionInfo = null;
    /// <summary>
    /// Roster that availableCharactersInfo is filtered from; the dice check and the analytics in
    /// ContinueButtonClick also read it.
    /// </summary>
    List<CharacterInfo> allCharacterInfo;
    /// <summary>
    /// Sum of Power over the filled slots, recomputed by CalculatePower after every selection
    /// change.
    /// </summary>
    public float heroesPower;
    /// <summary>
    /// Inactive template that SetRewards clones once per arena reward; clones are parented beside
    /// it.
    /// </summary>
    public GameObject RewardCellCache;

    /// <summary>
    /// Template for battle-reward cells, cloned the same way as RewardCellCache.
    /// </summary>
    public GameObject battleRewardCell;
    public GameObject resetInfo;
    public Image eventIcon;
    public Text eventName;
    public Image eventIconChild;
    /// <summary>
    /// Unity calls OnEnable when the object is enabled, which happens before an external Init call,
    /// so liveEventInfo and sessionInfo are loaded here before setData reads them.
    /// </summary>
    void OnEnable()
    {
        // The animator trigger is set to match the button's current interactable state.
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
        // Reward cells are built only outside battle selection.
        if(!RewardsHandler.Instance.isBattleSelection)
            SetRewards(liveEventInfo.arenaRewards.ToArray());

        if (eventIcon != null)
        {
            string path = "UI/LiveEventIcons/";
            // The sprite path is the event id under UI/LiveEventIcons; when no sprite loads, the
            // Generic icon is used.
            eventIcon.sprite = Utility.GetImageFromPath(path + liveEventInfo.id);
            if (eventIcon.sprite == null)
            {
                eventIcon.sprite = Utility.GetImageFromPath(path + "Generic");
            }
            eventIconChild.transform.gameObject.SetActive(false);
        }
        if(eventName != null)
        {
            eventName.text = liveEventInfo.name;
        }
    }
    /// <summary>
    /// When SessionDb already holds a hero team for this event, the reset dialog opens. Otherwise
    /// the event is registered in SessionDb and the screen closes.
    /// </summary>
    public void OnNextButtonclick()
    {
        if(sessionInfo != null && sessionInfo.heroTeam != null && sessionInfo.heroTeam.Count > 0)
        {
            ChangeSquad();
        }
        else
        {
            SessionDb.DB.AddLiveEventInfoForCharacter(liveEventInfo, liveEventInfo.id);
            UIManager.Instance.HudControllerInstance.BackClick();
        }
    }
    public void OnCLickBack()
    {
        UIManager.Instance.HudControllerInstance.BackClick();
    }

    /// <summary>
    /// Loads the ResetInfo prefab under the HUD at unit scale and origin and passes it the event.
    /// </summary>
    public void ChangeSquad()
    {
        GameObject LoadScreen = Instantiate(Resources.Load("Prefabs/UI/LiveEvents/NewLiveEvent/ResetInfo")) as GameObject;
        LoadScreen.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
        LoadScreen.transform.localScale = Vector3.one;
        LoadScreen.transform.localPosition = Vector3.zero;
        LoadScreen.transform.GetComponent<ResetLiveEvent>().SetData(liveEventInfo,true);
    }

    /// <summary>
    /// Clones a template for each reward so the clones appear beside it. The templates are hidden
    /// only after cloning; Instantiate copies the active state, so the clones stay visible.
    /// </summary>
    void SetRewards(CombatReward[] completionRewardArray)
    {
        for (int i = 0; i < completionRewardArray.Length; i++)
        {
            TSRewardCell cell = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
            cell.transform.SetParent(RewardCellCache.transform.parent, false);
            cell.Init(completionRewardArray[i], false,false,false);
        }
        // The second list comes from RewardsHandler.BattleReward, not from the event.
        CombatReward[] completionRewardArrays = RewardsHandler.Instance.BattleReward.ToArray();
        for (int i = 0; i < completionRewardArrays.Length; i++)
        {
            TSRewardCell cell = Instantiate(battleRewardCell).GetComponent<TSRewardCell>();
            cell.transform.SetParent(battleRewardCell.transform.parent, false);
            cell.Init(completionRewardArrays[i], false,false,false);

        }
        battleRewardCell.SetActive(false);
        RewardCellCache.SetActive(false);
    }

    void disableScrollAnimator()
    {
    }
    /// <summary>
    /// Removes the handlers that Init attached, checking each singleton for null because it may
    /// already be gone at teardown.
    /// </summary>
    private void OnDestroy()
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

    /// <summary>
    /// Call order matters. setData fills availableCharactersInfo and selectedHeroesCodes, setUI
    /// then builds cells from them, and the dice check runs one second later by method name, so
    /// renaming CheckDicePanelConditionForLiveEvent stops the timed call.
    /// </summary>
    public void Init(LiveEventItemNew item, int heroCount = 5)
    {
        // heroCount is only a default; setData replaces it when RewardsHandler.noHeros is
        // non-zero.
        this.selectedHeroCount = heroCount;

        // Set before setUI so setCharactersUI leaves out the active custom character.
        isCustomCharacterByDefault = true;

        setData();
        setUI();
        Invoke("CheckDicePanelConditionForLiveEvent", 1.0f);

        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;

        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ShowDiceCharacterPanel;
    }

    /// <summary>
    /// Returns early, leaving the lists unset, when no combat matches episodeCode.
    /// </summary>
    void setData()
    {
        battleInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.episodeCode);
        if (battleInfo == null)
        {
            return;
        }

        if(RewardsHandler.Instance.noHeros != 0)
        {
            selectedHeroCount = RewardsHandler.Instance.noHeros;
        }
        rank_Max = RewardsHandler.Instance.max_Rank;
        rank_Min = RewardsHandler.Instance.min_Rank;
        selectedRace = RewardsHandler.Instance.raceType;

        // A maximum of 0 counts as no upper limit. For example, min 2 and max 0 gives ranks 2 to
        // 100.
        if (rank_Max == 0)
        {
            rank_Max = 100;
        }

        // For Hero 
        selectedHeroesCodes = new string[selectedHeroCount];
        // Outside battle selection, a saved session team limits the roster to those characters,
        // and unknown ids are skipped. Otherwise every session character is listed.
        if (sessionInfo != null && sessionInfo.heroTeam.Count > 0 && !RewardsHandler.Instance.isBattleSelection)
        {
            allCharacterInfo = new List<CharacterInfo>();
            for (int i = 0; i < sessionInfo.heroTeam.Count; i++)
            {
                CharacterInfo temp = SessionDb.DB.GetCharacterById(sessionInfo.heroTeam[i]);
                if (temp != null)
                {
                    allCharacterInfo.Add(temp);
                }
            }
        }
        else
        {
            allCharacterInfo = SessionDb.DB.GetAllCharacters().ToList();
        }

        // Both branches apply the inclusive rank window. For example, with min 3 and max 5, ranks
        // 3, 4 and 5 pass.
        if (selectedRace != WizardController.CharacterType.Any)
        {
            availableCharactersInfo = allCharacterInfo.Where(info => info.characterType == selectedRace && info.rank >= rank_Min && info.rank <= rank_Max).ToList(); ;
        }
        else
        {
            availableCharactersInfo = allCharacterInfo.Where(info => info.rank >= rank_Min && info.rank <= rank_Max).ToList(); ;
        }
    }
    /// <summary>
    /// Runs only when the parent LiveEventContent flags the dice panel. Claiming is ready when any
    /// treasure dice exist, or when a roster character with a chest is within diceClaimTimeOffset
    /// of its diceEndTime.
    /// </summary>
    void CheckDicePanelConditionForLiveEvent()
    {
        bool isDiceShow = transform.GetComponentInParent<LiveEventContent>()._isDiceShow;

       
        isReadyToclaim = false;
        if (isDiceShow)
        {
            List<TreasureDiceInfo> diceInfoList = SessionDb.DB.GetAllTreasureDice();
            if (diceInfoList.Count != 0)
                isReadyToclaim = true;

            for (int i = 0; i < allCharacterInfo.Count; i++)
            {
                if (allCharacterInfo[i].tresureChest != null && allCharacterInfo[i].tresureChest.Count > 0)
                {
                    // diceEndTime is stored as a string and parsed as whole seconds against the
                    // server timestamp.
                    int diceEndTime = int.Parse(allCharacterInfo[i].diceEndTime);
                    int d = diceEndTime - ServerTimer.Instance.ServerTimeStamp;
                    // For example, end 1000, now 900 and offset 120 give d = 100, which is under
                    // 120, so claiming is ready and the loop stops.
                    if (d < GameDb.DB.masterValues.diceClaimTimeOffset)
                    {
                        isReadyToclaim = true;
                        break;
                    }
                }
            }

            // With a dialogue open, the panel waits; ShowDiceCharacterPanel is also hooked to
            // LastDialogueRemoved, so it can open once the last dialogue closes.
            if (UIManager.Instance.DialogueControllerInstance.dialogueView == null && isReadyToclaim == true)
            {
                ShowDiceCharacterPanel();
            }
        }
    }
    /// <summary>
    /// Opens the dice panel only if none tagged DicePanel exists and claiming is ready. It reuses
    /// Globals.dicePanelObject when set and loads the prefab otherwise.
    /// </summary>
    void ShowDiceCharacterPanel()
    {
         if(GameObject.FindWithTag("DicePanel") == null && isReadyToclaim == true)
        {
            GameObject LoadScreen = Globals.Instance.dicePanelObject;
            if (LoadScreen == null)
            {
                LoadScreen = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
                
            }
            LoadScreen.SetActive(true);
            LoadScreen.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
            LoadScreen.GetComponent<DicePanel>().SetData("PVP_Select_Squad");
        }
        // The flag is cleared on every call, whether or not the panel opened, so the parent does
        // not ask again.
        transform.GetComponentInParent<LiveEventContent>()._isDiceShow = false;
    }

    void setUI()
    {
        // The active custom character code is passed on so setCharactersUI can map entries with id
        // o615 to it.
        string customCharacterCode = Utility.GetActiveCustomCharacter();
        setCharactersUI(customCharacterCode);
        int charlevel = Utility.GetCharacterLevel("o615", true);

        if (Utility.GetFont() != null)
            BattleButton.transform.Find("Parent/Text").GetComponent<Text>().font = Utility.GetFont();


        // A positive entry cost at the current level of character o615 shows the coin icon and the
        // cost. Zero or less shows the localized "battle" label instead.
        if (liveEventInfo.EntryCost(charlevel) > 0)
        {
            BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(true);
            BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = liveEventInfo.EntryCost(charlevel).ToString();
        }
        else
        {
            BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(false);
            BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("battle");
        }
    }

    /// <summary>
    /// Works in two passes. First it builds an available cell for each filtered character and hides
    /// those already on the event's saved list, collecting them. Then it builds selectedHeroCount
    /// slot cells and pre-fills them in list order, linking each one to its hidden available cell.
    /// </summary>
    void setCharactersUI(string selectedCustomCharactercode)
    {
        int preselectHeroIndex = 0;
        List<LiveEventCSCharacterCell> hideAvailableCells = new List<LiveEventCSCharacterCell>();
        foreach (var entity in availableCharactersInfo)
        {
            string charCode = entity.id;
            // The entry with id o615 is compared under the active custom character's code.
            if (entity.id == "o615")
            {
                charCode = selectedCustomCharactercode;
            }


            // Skipped characters get no available cell at all.
            if (isCustomCharacterByDefault && charCode == selectedCustomCharactercode)
            {
                continue;
            }
            var cell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
            cell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            cell.InIt(entity.id, entity, this, false);

            // Returns entity.id when the saved list contains it and null otherwise, so the test
            // below is true only for saved characters.
            string CharactorcodeTemp = liveEventInfo.liveEventCharList.Find(
                                                                         delegate (string infoStr)
                                                                         {
                                                                             return infoStr == entity.id;
                                                                         }
                                                                         );
            // preselectHeroIndex counts the cells hidden so far and caps them at the list's
            // length.
            if (liveEventInfo.liveEventCharList != null && preselectHeroIndex < liveEventInfo.liveEventCharList.Count && charCode == CharactorcodeTemp && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[preselectHeroIndex].ToString()))
            {
                //hide
                cell.gameObject.SetActive(false);
                hideAvailableCells.Add(cell);
                preselectHeroIndex++;
            }
            
        }
        // The template is hidden only after the clones are made, so the clones stay active.
        AvailableCharacterCellCache.SetActive(false);

        //for Hero

        preselectHeroIndex = 0;


        // Each slot is appended after the existing children of the template's parent;
        // SetSelectedHero relies on this sibling order to find the slot index.
        for (int i = 0; i < selectedHeroCount; i++)
        {
            var cell = Instantiate(SelectedHeroCellCache).GetComponent<LiveEventCSCharacterCell>();
            cell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
            cell.transform.SetAsLastSibling();
            if (liveEventInfo.liveEventCharList != null && preselectHeroIndex < liveEventInfo.liveEventCharList.Count && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[preselectHeroIndex].ToString()))
            {
                // Slots are filled in saved-list order. An id missing from SessionDb leaves the
                // slot empty and does not advance the index, so that id's later slots stay empty.
                CharacterInfo infoTemp = SessionDb.DB.GetCharacterById($"{liveEventInfo.liveEventCharList[preselectHeroIndex].ToString()}");
                if (infoTemp != null)
                {
                    // Finds the hidden available cell for this hero so that a later swap can show
                    // it again.
                    LiveEventCSCharacterCell cellProperty = hideAvailableCells.Find(
                                                                        delegate (LiveEventCSCharacterCell infotemp)
                                                                        {
                                                                            return infotemp.CharacterCode == infoTemp.id;
                                                                        }
                                                                        );
                    SetSelectedHero(cell.gameObject, infoTemp.id, infoTemp, cellProperty);
                    preselectHeroIndex++;
                }
            }


        }
        SelectedHeroCellCache.SetActive(false);
    }

    /// <summary>
    /// Handler for SessionDb.OnCharacterUnlock. It appends a cell for the unlocked character and
    /// activates it, because the clone copies the template's inactive state.
    /// </summary>
    void AddUnlockedCharacter(string code)
    {
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);
        if (info != null && AvailableCharacterCellCache != null)
        {
            var cell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
            cell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            cell.InIt(info.id, info, this, false);
            cell.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Destroys every cloned slot and available cell but keeps the two templates and reactivates
    /// them, so setCharactersUI can clone them again. It also disables battle, resets
    /// enemiesAvgPower and drops the unlock handler.
    /// </summary>
    public void DestroyCharacterSelection()
    {
        Transform slot = SelectedHeroCellCache.transform.parent;
        foreach (Transform child in slot)
        {
            if (child.gameObject != SelectedHeroCellCache)
            {
                Destroy(child.gameObject);
            }
        }

        SelectedHeroCellCache.gameObject.SetActive(true);

        Transform availableChar = AvailableCharacterCellCache.transform.parent;
        foreach (Transform child in availableChar)
        {
            if (child.gameObject != AvailableCharacterCellCache)
            {
                Destroy(child.gameObject);
            }
        }
        AvailableCharacterCellCache.SetActive(true);

        BattleButton.interactable = false;
        BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");

        enemiesAvgPower = 0.0f;
        SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
    }
    /// <summary>
    /// The drop is accepted only when the slot's sCharacterType is Any or matches the hero's type;
    /// otherwise a floating hint names the required type.
    /// </summary>
    public override void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, LiveEventCSCharacterCell newCharacterCell)
    {

        var cell = detectedObject.GetComponent<LiveEventCSCharacterCell>();

        if (cell != null)
        {
            if (cell.sCharacterType == WizardController.CharacterType.Any || cell.sCharacterType == data.characterType)
            {
                // The slot's previous occupant is read before InIt overwrites it, so that
                // character can be swapped back into the available list.
                string previousCode = cell.CharacterCode;
                cell.InIt(characterCode, data, this, true);
                cell.slotFilled = true;
                SwapDroppedHeroInAvailable(data, SessionDb.DB.GetCharacterById(previousCode));

                int selectedHeroIndex = cell.transform.GetSiblingIndex();
                // The slot index is the sibling index minus one, so the first slot cell must be at
                // sibling index 1. For example, the third slot at sibling 3 writes
                // selectedHeroesCodes[2].
                selectedHeroesCodes[selectedHeroIndex - 1] = characterCode;

                // The slot swaps its linked available cell for the new one. The old cell is shown
                // again and the dragged cell is hidden, so a hero appears only once.
                var oldCell = cell.setGetPreviousAvailableCharacter(newCharacterCell);
                if (oldCell != null)
                {
                    oldCell.gameObject.SetActive(true);
                }
                if (newCharacterCell != null && newCharacterCell.gameObject.activeSelf)
                    newCharacterCell.gameObject.SetActive(false);
            }
            else
            {
                StartCoroutine(GenerateGameText("Drag and drop " + cell.characterType + " type", Vector3.zero, Color.white, 0.1f));
            }

        }

        // One filled slot is enough to enable battle; this method never disables the button.
        if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }

        // During battle selection the event's heroTeam mirrors all slots, including empty entries.
        if (RewardsHandler.Instance.isBattleSelection)
            liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
        CalculatePower();
    }
    /// <summary>
    /// Recomputes battle availability after a slot changes and disables the button when every slot
    /// is empty. It also mirrors heroTeam and power the same way SetSelectedHero does.
    /// </summary>
    public override void CheckToEnableBattleButton()
    {
        if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else
        {
            BattleButton.interactable = false;
        }
        if (RewardsHandler.Instance.isBattleSelection)
            liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
        CalculatePower();
    }

    public void OnResetButtonClick()
    {
        resetInfo.SetActive(true);
    }

    public void OnNoClick()
    {
        resetInfo.SetActive(false);
    }

    /// <summary>
    /// The RewardsHandler fields are set before CreateScreen, so the new selection screen reads
    /// this event with isBattleSelection on and setData lists every session character.
    /// </summary>
    public void OnYesButtonClick()
    {
        RewardsHandler.Instance.battleCode = string.Empty;
        RewardsHandler.Instance.episodeCode = liveEventInfo.id;
        RewardsHandler.Instance.isBattleSelection = true;
        UIManager.Instance.CreateScreen("LiveEvents/NewLiveEvent/LiveEventCharacterSelection", true, true);
    }

    /// <summary>
    /// Checks the coin entry cost again. A pending revenge on this episode reuses the stored
    /// opponent; otherwise a PVPSearching screen runs a search built from the current team. A
    /// shortfall opens an alert for the missing coins.
    /// </summary>
    void PVPClick()
    {
        int charlevel = Utility.GetCharacterLevel("o615", true);

        if (liveEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(charlevel))
        {
            if (UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
            {
                AsyncPVPOpponentSelect opponent = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPOpponentSelect"))).GetComponent<AsyncPVPOpponentSelect>();
                opponent.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
                opponent.transform.SetAsLastSibling();

                AsyncPVPController asyncController = GameManager.Instance.GetComponent<AsyncPVPController>();
                // If no revenge user is stored, nothing happens after the opponent screen is
                // created.
                PVPUser pvpUser = asyncController.revangeUser;
                if (pvpUser != null)
                {
                    if (pvpUser.myTeam == null)
                    {
                        // Random.Range with int bounds excludes the maximum, so the roll is 1 to
                        // 99: 1–10 gives one hero, 11–30 gives two and 31–99 gives three.
                        int wizardThreadHoldPoint = UnityEngine.Random.Range(1, 100);

                        int heroCount;
                        if (wizardThreadHoldPoint <= 10)
                        {
                            heroCount = 1;
                        }
                        else if (wizardThreadHoldPoint > 10 && wizardThreadHoldPoint <= 30)
                        {
                            heroCount = 2;
                        }
                        else
                        {
                            heroCount = 3;
                        }

                        SessionDb.DB.enemies = Utility.GetRandomCharactersForLiveEvent(heroCount);
                        pvpUser.myTeam = new string[SessionDb.DB.enemies.Length];
                        for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
                        {
                            // Each team entry is encoded as id|Level.
                            pvpUser.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;
                        }
                    }
                    // The entries are joined with commas and parsed back into character data,
                    // which becomes the battle's enemy list.
                    pvpUser.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", pvpUser.myTeam));
                    SessionDb.DB.enemies = pvpUser.myTeamInfo;
                    opponent.Init(pvpUser, null, pvpUser.myTeam);
                    // Unity defers Destroy to the end of the frame, so the following line and the
                    // rest of ContinueButtonClick still run.
                    Destroy(this.gameObject);
                    asyncController.opponentUdid = pvpUser.udid;
                }
            }
            else
            {
                GameObject searching = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPSearching")));
                searching.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
                searching.transform.SetAsLastSibling();
                searching.GetComponent<PVPSearching>().Search(GetMatchUserAPIModel());
            }
        }
        else
        {
            // Worked example: a cost of 50 with 30 coins asks for 20 more.
            int coinsReq  = liveEventInfo.EntryCost(charlevel) - SessionDb.DB.currency.Get(CurrencyType.Coins);
            GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"),
                                                                   string.Empty,
                                                                   LocalizationManager.Instance.GetText("moreCoins"),
                                                                   AlertType.NotEnough,
                                                                   CurrencyType.Coins,
                                                                   coinsReq);
        }
    }

    /// <summary>
    /// Plays the tap sound, then checks that coins cover the entry cost. On success it compacts the
    /// team, sets up tutorial gestures, starts matchmaking through PVPClick and sends a
    /// battle-start analytics event.
    /// </summary>
    public void ContinueButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Battle_Effect);
        int charlevel = Utility.GetCharacterLevel("o615", true);

        if (liveEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(charlevel))
        {
            // Empty slots are dropped here, so later code sees only chosen heroes. For example,
            // ["a","","b","",""] becomes ["a","b"], and GetMatchUserAPIModel then reports 2
            // heroes.
            selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
            SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;
            TutorialController.Instance.CheckAndSetUpGestureList(SessionDb.DB.SelectedHeroesCodes);
            TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);
            PVPClick();

            Dictionary<string, object> param = new Dictionary<string, object>();
            // Only chosen heroes that are also in allCharacterInfo are included.
            List<CharacterInfo> CharInfo = allCharacterInfo.Where(info => selectedHeroesCodes.Contains(info.id)).ToList();
            int wizardLevel = Utility.GetCharacterLevel("o615", true);
            // The XP left to the next level is raised to 1 if the computed value is negative.
            int xpToNextLevel = Utility.GetCharacterLevelXp(wizardLevel + 1) - Utility.GetCharacterXp("o615", true);
            if (xpToNextLevel < 0)
            {
                xpToNextLevel = 1;
            }

            int dice = SessionDb.DB.GetAllTreasureDice().Count();

            int _episodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
            // Counts finished levels in the previous index of the current episode; the reported
            // node is that count plus one.
            int finishedLevelCount = SessionDb.DB.GetFinishedLevelsInEpisode(_episodeIndex - 1);

            Dictionary<string, string> sessionWise = new Dictionary<string, string>();

            // Keys are built from character ids; Dictionary.Add throws on a repeated id.
            for (int i = 0; i < CharInfo.Count; i++)
            {
                sessionWise.Add("name_" + CharInfo[i].id, CharInfo[i].name);
                sessionWise.Add("level_" + CharInfo[i].id, CharInfo[i].Level.ToString());
                if (CharInfo[i].tresureChest != null && CharInfo[i].tresureChest.Count > 0)
                {
                    sessionWise.Add("diceAssignedStatus_" + CharInfo[i].id, "1");
                    dice++;
                }
                else
                {
                    sessionWise.Add("diceAssignedStatus_" + CharInfo[i].id, "0");
                }
            }

            param.Add("currentPlayerLevel", wizardLevel.ToString());
            param.Add("liveEventName", liveEventInfo.name);
            param.Add("liveEventChapterName", RewardsHandler.Instance.episodeCode);
            param.Add("liveEventChapterNode", SessionDb.DB.liveEventBattleNode.ToString());
            param.Add("startDuration", liveEventInfo.eventStartDate);
            param.Add("eventDuration", liveEventInfo.timeForEvent);
            param.Add("currentEpisodeName", _episodeIndex.ToString());
            param.Add("currentNode", (finishedLevelCount + 1).ToString());
            param.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            param.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            AnalyticsManager.FireAnalyticsEvent("Live_Episode_Battle_Start", param);
        }
        else
        {
            int coinsReq = liveEventInfo.EntryCost(charlevel) - SessionDb.DB.currency.Get(CurrencyType.Coins);
            GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"),
                                                                   string.Empty,
                                                                   LocalizationManager.Instance.GetText("moreCoins"),
                                                                   AlertType.NotEnough,
                                                                   CurrencyType.Coins,
                                                                   coinsReq);
        }
    }

  

    /// <summary>
    /// Sums Power over the non-empty codes; empty slots add nothing. Every filled code must resolve
    /// in SessionDb, because its Power is read directly.
    /// </summary>
    public void CalculatePower()
    {
        CharacterInfo[] heroesInfo = new CharacterInfo[selectedHeroesCodes.Length];
        heroesPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                heroesInfo[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                heroesPower += heroesInfo[i].Power;
            }
        }
    }

    /// <summary>
    /// Replaces the saved team with the non-empty codes in slot order, then sends the team through
    /// GetPvPMatchUser. A null user in the callback is logged as a success and any user as a
    /// failure.
    /// </summary>
    public void SaveCharacters()
    {
        liveEventInfo.liveEventCharList.Clear();
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
                liveEventInfo.liveEventCharList.Add(selectedHeroesCodes[i].ToString());
        }
        AsyncPVPController asyncPVPController = GameManager.Instance.AsyncPVPControllerInstance;
        asyncPVPController.StartCoroutine(asyncPVPController.GetPvPMatchUser(GetMatchUserAPIModel(),
             (PVPUser user) =>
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
    /// Builds the matchmaking request. The score, power, health, damage and level ranges come from
    /// a fresh GameDb lookup that shadows the liveEventInfo field. heroesCount is the length of
    /// selectedHeroesCodes, so after ContinueButtonClick's compaction it is the number of chosen
    /// heroes.
    /// </summary>
    PVPSearchAPIModel GetMatchUserAPIModel()
    {
        int heroCount = selectedHeroesCodes.Length;
        int wizardLevel = Utility.GetCharacterLevel("o615", true);

        PVPSearchAPIModel PostData = new PVPSearchAPIModel();
        PostData.udid = SKApiHandler.Instance.Username;
        PostData.eventScore = GameManager.Instance.pvpUserDetails.eventScore;
        PostData.eventId = RewardsHandler.Instance.episodeCode;
        LiveEventsInfo liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);

        PostData.minEventScoreRange = liveEventInfo.minEventScoreRange;
        PostData.maxEventScoreRange = liveEventInfo.maxEventScoreRange;
        PostData.minPowerRange = liveEventInfo.minPowerRange;
        PostData.maxPowerRange = liveEventInfo.maxPowerRange;
        PostData.minHealthRange = liveEventInfo.minHealthRange;
        PostData.maxHealthRange = liveEventInfo.maxHealthRange;
        PostData.minDamageRange = liveEventInfo.minDamageRange;
        PostData.maxDamageRange = liveEventInfo.maxDamageRange;
        PostData.minPlayerLevelRange = liveEventInfo.minPlayerLevelRange;
        PostData.maxPlayerLevelRange = liveEventInfo.maxPlayerLevelRange;
        // usersList is fixed at 1.
        PostData.usersList = 1;
        PostData.heroesCount = heroCount;
        // The minimum and maximum hero counts are passed by reference and filled in by Utility
        // from heroCount.
        Utility.GetMinAndMaxWizardsCountForBot(heroCount, ref PostData.minHeroesCountRange, ref PostData.maxHeroesCountRange);
        PostData.pvpXP = GameManager.Instance.pvpUserDetails.eventScore;
        PostData.playerLevel = wizardLevel;

        // Power, health and damage are totals over the filled slots.
        for (int i = 0; i < heroCount; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                CharacterInfo tempCharacter = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                PostData.power += tempCharacter.Power;
                PostData.health += tempCharacter.Health;
                PostData.damage += tempCharacter.Damage;
            }
        }
        SessionDb.DB.Heroes = null;
        // SessionDb.DB.Heroes is cleared just before HeroesInfo builds team data from the selected
        // codes, which is then encoded as the team protocol.
        PostData.myTeam = Utility.GetTeamProtocol(SessionDb.DB.HeroesInfo(selectedHeroesCodes));
        return PostData;
    }
}
