/*
 * Runs the hero selection screen for an arena live event and starts an asynchronous PvP match from
 * it. Init filters the player's characters by the event's race and rank range, builds the
 * available-hero cells and four squad slots whose required types come from the arena's hero
 * requirements, then fills the reward panel, using the revenge rewards when the stored revenge id
 * matches the episode. Tap selection, drag-and-drop and deselection all edit the shared
 * availableCharactersInfo list and selectedHeroesCodes array, rebuild the available cells, then
 * re-check the battle button and total power. ContinueButtonClick checks the connection and coin
 * cost, saves the squad, hands off to PVPClick, which either opens the revenge opponent or
 * searches for a match after one second, and then logs an analytics event.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterselectionArenaLiveEvent : CharacterSelectionNewV2
{
    /// <summary>
    /// Inclusive rank bounds set in setData; they filter both the first list and heroes unlocked
    /// later in AddUnlockedCharacter.
    /// </summary>
    int rank_Min;
    int rank_Max;
	public GameObject PowerUpObject;
	public GameObject CharacterCell;
	public Image rewardCharacterIcon;
	/// <summary>
	/// Found under PowerUpObject in OnEnable, which Unity runs before Start, so it is ready before
	/// Init and CalculatePower write to it.
	/// </summary>
	private Text PowerUpText;
	public Image bgCard;
	public Image crownImage;
	public RectTransform rewardScrollTrans;
	public Text characterChance;
	public Text upperDescription;
    /// <summary>
    /// Arena data for the current episode, from the session database with the game database as
    /// fallback; its requirements array needs at least four entries, one per squad slot.
    /// </summary>
    ArenaInfo arenaEventInfo;
    ArenaInfo gameDbArenaEventInfo;

    WizardController.CharacterType selectedRace;
    List<CharacterInfo> allCharacterInfo;
    float heroesPower;
    List<CombatReward> arenaRewards;
    List<CombatReward> tokenReward;
    /// <summary>
    /// Squad slots in creation order, so index i lines up with liveEventsheroesRequirements[i],
    /// which OnHeroDeselection relies on.
    /// </summary>
    CSCharacterCell[] heroSquadCells;

    private void Start()
    {
		Init();
		UIManager.Instance.SceneLoading(false);
    }
    void OnEnable ()
	{
		// Brings the button's Animator state in line with its interactable flag each time the
		// screen is shown.
		if (BattleButton.interactable) {
			BattleButton.gameObject.GetComponent<Animator> ().SetTrigger ("Normal");
		} else {
			BattleButton.gameObject.GetComponent<Animator> ().SetTrigger ("Disabled");
		}
		PowerUpText = PowerUpObject.transform.Find("Text").GetComponent<Text>();
	}

	void OnDestroy()
	{
		if (SessionDb.DB != null)
			SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;

		AsyncPVPController pvpController = GameManager.Instance.AsyncPVPControllerInstance;
		if (pvpController != null) 
		{
			// Clears revangeUser on the controller when the screen goes away, as PVPClick takes
			// the revenge path only while that field is set.
			pvpController.revangeUser = null;
		}
	}

	public void Init ()
	{
        // Must be set before setData, which sizes selectedHeroesCodes from it, and
        // setCharactersUI, which creates this many slot cells.
        selectedHeroCount = 4; 

        setData ();
		setUI ();

		// A stored revenge id equal to the current episode switches the reward panel to the
		// arena's revenge rewards.
		if (UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
		{
			setRevengeRewards ();
		}
		else
		{
			setRewards ();
		}

        // Subscribed last, once the lists exist; OnDestroy and DestroyCharacterSelection both
        // unsubscribe.
        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
		print ("available character" + availableCharactersInfo.Count);
	}
		
	//This function sets the revenge Rewards
	void setRevengeRewards ()
	{
		//Load the Rewards
		arenaRewards = arenaEventInfo.revengeRewards.ToList().FindAll(it=>it.specialReward == 0);

		for (int i = 0; i < arenaRewards.Count; i++) {

			TSRewardCell cell = Instantiate (RewardCellCache).GetComponent<TSRewardCell> ();
			cell.transform.SetParent (RewardCellCache.transform.parent, false);

			cell.Init (arenaRewards[i], false , false , false);

		}
		// The template is hidden only after cloning, since clones of an inactive object would
		// start inactive too; revenge mode also hides the character reward cell.
		RewardCellCache.SetActive (false);
		CharacterCell.SetActive (false);


		characterChance.text = string.Empty;
		// Revenge layout pins the reward scroll to a fixed position and turns off vertical
		// scrolling.
		rewardScrollTrans.anchoredPosition = new Vector2(-27,108);
		rewardScrollTrans.GetComponent<ScrollRect>().vertical = false;

	}
	//This function sets the Rewards
	void setRewards ()
	{
		// Only special rewards (1) are listed as cells. The default entries (0) of the same array
		// are handled below as the token reward icon.
		arenaRewards = arenaEventInfo.rewards.ToList().FindAll(it=>it.specialReward == 1);
		for (int i = 0; i < arenaRewards.Count; i++) {

			TSRewardCell cell = Instantiate (RewardCellCache).GetComponent<TSRewardCell> ();
			cell.transform.SetParent (RewardCellCache.transform.parent, false);

			cell.Init (arenaRewards[i], false , false , false);

		}
		RewardCellCache.SetActive (false);

		tokenReward = arenaEventInfo.rewards.ToList().FindAll(it=>it.specialReward == 0);

		//set reward images
		CombatReward[] cr = tokenReward.ToArray();
		// The loop breaks after the first entry, so only the first default reward sets the icon;
		// with no default entries the icon keeps whatever sprite it had.
		for (int i = 0; i < cr.Length; i++) 
		{
			// The icon sprite is looked up by the reward id with "_1" appended.
			rewardCharacterIcon.sprite = Utility.GetIconsImage(cr[i].id + "_1");
			break;
		}
		if ( Utility.GetFont() != null ) 
		{
			characterChance.font = Utility.GetFont();
		}
	}

	void setData ()
	{
        rank_Max = RewardsHandler.Instance.max_Rank;
        rank_Min = RewardsHandler.Instance.min_Rank;

        selectedRace = RewardsHandler.Instance.raceType;

        // A max rank of 0 counts as unset and is widened to 100, while rank_Min is used as given.
        if(rank_Max == 0)
        {
            rank_Max = 100;
        }

        selectedHeroesCodes = new string[selectedHeroCount];

        allCharacterInfo = SessionDb.DB.GetAllCharacters().ToList();

        // Race None means no race filter; either way the rank check is inclusive at both ends.
        if (selectedRace != WizardController.CharacterType.None)
        {
            availableCharactersInfo = allCharacterInfo.Where(info => info.characterType == selectedRace && (info.rank >= rank_Min && info.rank <= rank_Max)).ToList();
        }
        else
        {
            availableCharactersInfo = allCharacterInfo.Where(info => (info.rank >= rank_Min && info.rank <= rank_Max)).ToList();
        }

        // Sorts by descending Power, so powers 120, 300, 80 are shown as 300, 120, 80.
        availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));

		// The session copy is preferred; the game database copy is used only when the session has
		// no arena for this episode.
		arenaEventInfo = SessionDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);
		if (arenaEventInfo == null)
			arenaEventInfo = GameDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);
	}

	void setUI ()
	{
		string selectedCharacterCode = Utility.GetActiveCustomCharacter ();
		setCharactersUI (selectedCharacterCode);
		// Cost is written only when positive; otherwise CostText keeps the text it already has.
		if (arenaEventInfo.entryCost > 0) 
		{
			CostText.text = arenaEventInfo.entryCost.ToString ();
		}
		string attemptsLeft = arenaEventInfo.maxTrophiesRange.ToString();
	}

    void setCharactersUI(string selectedCustomCharactercode)
    {
        foreach (var charInfo in availableCharactersInfo)
        {
            string charcode = charInfo.id;
            // The entry with id o615 is compared under the active custom character code, so it and
            // any entry whose id equals that code get no cell here.
            if (charInfo.id == "o615")
            {
                charcode = selectedCustomCharactercode;
            }

            if (charcode == selectedCustomCharactercode)
                continue;

            CSCharacterCell arenaCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
			arenaCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            arenaCharacterCell.InIt(charInfo.id, charInfo, this, false, false);
        }

        // Hiding the template and moving it to the end keeps it as the last child, which the
        // rebuild loops rely on when they destroy children 0 to childCount - 2.
        AvailableCharacterCellCache.SetActive(false);
        AvailableCharacterCellCache.transform.SetAsLastSibling();

        heroSquadCells = new CSCharacterCell[selectedHeroCount];

        // Each slot takes its required type from the arena's requirement at the same index; a
        // requirements array shorter than four would throw here.
        for (int i = 0; i < selectedHeroCount; i++)
        {
            CSCharacterCell heroSquadCell = Instantiate(SelectedHeroCellCache).GetComponent<CSCharacterCell>();
            heroSquadCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
            heroSquadCells[i] = heroSquadCell;
            heroSquadCell.HeroSquadCell = true;
            heroSquadCell.sCharacterType = arenaEventInfo.liveEventsheroesRequirements[i];
			heroSquadCell.characterType = arenaEventInfo.liveEventsheroesRequirements[i];

			// Typed slots get a background sprite whose name ends with the enum's integer value;
			// Any slots keep the template's sprite.
			if (heroSquadCell.sCharacterType != WizardController.CharacterType.Any)
			{
				if (heroSquadCell.bgCard != null)
				{
                    heroSquadCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell_" + (int)heroSquadCell.sCharacterType);
				}
			}
            // With the template as the first child, slots end up at sibling indexes 1 to 4, which
            // is why other methods store codes at index - 1.
            heroSquadCell.transform.SetAsLastSibling();
        }

        SelectedHeroCellCache.SetActive(false);
    }

    private void AddUnlockedCharacter(string code)
    {
        CharacterInfo charInfo = SessionDb.DB.GetCharacterById(code);
        // The unlocked hero is listed only when it passes setData's race and rank filter.
        if (charInfo != null && AvailableCharacterCellCache != null && (selectedRace == WizardController.CharacterType.None || charInfo.characterType == selectedRace)
            && charInfo.rank >= rank_Min && charInfo.rank <= rank_Max)
        {
            // The list is resorted by power so the unlocked hero lands in its power order before
            // the cells are rebuilt.
            availableCharactersInfo.Add(charInfo);
            availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));
            // Destroy is deferred to the end of the frame, so childCount and GetChild indexes stay
            // stable while this loop runs, and the last child, the template, is spared.
            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
            {
                Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);
            }
            string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();

            LoadAvailableCharacters(selectedCustomCharactercode);
        }
    }

    public void DestroyCharacterSelection() 
    {
        // Returns both cell containers to just their templates, re-enabled, with the battle button
        // off and the power shown as 0.
        foreach (Transform t in SelectedHeroCellCache.transform.parent)
		{
			if (t.gameObject != SelectedHeroCellCache)
			{
                Destroy(t.gameObject);
			}
		}
		SelectedHeroCellCache.gameObject.SetActive(true);

        foreach (Transform t in AvailableCharacterCellCache.transform.parent)
		{
			if (t.gameObject != AvailableCharacterCellCache)
			{
				Destroy(t.gameObject);
			}
		}
		AvailableCharacterCellCache.SetActive(true);

		BattleButton.interactable = false;
		BattleButton.gameObject.GetComponent<Animator> ().SetTrigger ("Disabled");

        PowerUpText.text = "0";

        SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;

    }

    public override void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, CSCharacterCell newCharacterCell)
    {
        // detectedObject must carry a CSCharacterCell; if not, nothing is placed but the tutorial
        // and button checks still run.
        var squadCell = detectedObject.GetComponent<CSCharacterCell>();

        if (squadCell != null) {
            // A slot takes the dragged hero when it accepts Any type or its required type matches
            // the hero's.
            if (squadCell.sCharacterType == WizardController.CharacterType.Any
                || squadCell.sCharacterType == data.characterType)
            {
                // Read before InIt overwrites the slot, so the hero it held before can be handed
                // to SwapDroppedHeroInAvailable; Find gives null when the slot was empty.
                string previousCode = squadCell.CharacterCode;
                squadCell.InIt(characterCode, data, this, true, false);
                squadCell.slotFilled = true;
                SwapDroppedHeroInAvailable(data, allCharacterInfo.Find(c => c.id == previousCode));
                int index = squadCell.transform.GetSiblingIndex();
                // Relies on exactly one sibling, the template, before the slots, so the slot at
                // sibling index 1 writes entry 0.
                selectedHeroesCodes[index - 1] = characterCode;

				// The available cell the slot held earlier is shown again and the newly dragged
				// cell is hidden, so each hero appears in only one place.
				CSCharacterCell previousCharacterCell = squadCell.setGetPreviousAvailableCharacter(newCharacterCell);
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
                // Rejected drops only show a floating hint naming the slot's required type.
                StartCoroutine(GenerateGameText("Drag and drop " + squadCell.characterType + " type", Vector3.zero, Color.white,0.1f));
            }
        }

        if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
        {
            TutorialController.Instance.RemoveUIHand();
            TutorialController.Instance.SetTutorialStepCompleted(null);
        }

        //Check heroes Count
        if (arenaEventInfo.liveEventsheroesRequirements.Length == selectedHeroesCodes.Length)
		{
			// selectedHeroesCodes keeps its four-entry length while selecting, so with a
			// four-entry requirements array this enables the button even with empty slots; the
			// type check below sets the final interactable value.
			BattleButton.interactable = true;
			BattleButton.gameObject.GetComponent<Animator> ().SetTrigger ("Normal");
		}

        //Check Herostype
        int removeAnyTypeReqs = arenaEventInfo.liveEventsheroesRequirements.Count(entity => entity != WizardController.CharacterType.Any);
        // Only the first non-Any requirement is used as the type to count, and the count must
        // reach the number of non-Any requirements. With requirements X, X, Any, Any, two selected
        // heroes of type X are needed; with all Any the needed count is 0, so any one selected
        // hero enables the button.
        WizardController.CharacterType reqType = (arenaEventInfo.liveEventsheroesRequirements.ToList().Find(obj => obj != WizardController.CharacterType.Any));
        List<CharacterInfo> charInfo = new List<CharacterInfo>();
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
            charInfo.Add(SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]));
        // Codes that resolve to no character, such as empty slots, are dropped so they do not
        // count toward either test.
        charInfo = charInfo.FindAll(obj => obj != null);
        if (charInfo.Count > 0 && charInfo.FindAll(obj => obj.characterType == reqType).Count >= removeAnyTypeReqs)
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");

        }
        else 
        {
            BattleButton.interactable = false;
        }

        CalculatePower();
    }



	void PVPClick()
	{
		if (arenaEventInfo != null && SessionDb.DB.currency.Get (CurrencyType.Coins) >= arenaEventInfo.entryCost) {

			// Without a stored revenge user there is no opponent to select, so the normal search runs.
			if (UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode && GameManager.Instance.GetComponent<AsyncPVPController> ().revangeUser != null)
			{
				GameObject pvpSearch = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/AsyncPVP/PVPOpponentSelect"));
				pvpSearch.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);
				pvpSearch.transform.SetAsLastSibling ();

				AsyncPVPController asyncPVPController = GameManager.Instance.GetComponent<AsyncPVPController> ();

				PVPUser userDetails = asyncPVPController.revangeUser;
                if (userDetails != null)
                {
                    // A revenge opponent without a stored team gets a generated bot team, saved
                    // back onto the user so it is reused.
                    if (userDetails.myTeam == null)
                    {
                        // Range's upper bound is exclusive, giving 1 to 99: 1-10 picks difficulty
                        // 1, 11-30 difficulty 2, 31-99 difficulty 3.
                        int rand = UnityEngine.Random.Range(1, 100);
                        int botDifficulty = 0;
                        if (rand <= 10)
                        {
                            botDifficulty = 1;
                        }
                        else if (rand <= 30)
                        {
                            botDifficulty = 2;
                        }
                        else
                        {
                            botDifficulty = 3;
                        }

                        SessionDb.DB.enemies = Utility.GetRandomCharactersForArena(botDifficulty);
                        userDetails.myTeam = new string[SessionDb.DB.enemies.Length];
                        for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
                        {
                            // Each team entry is stored as "id|Level", the form
                            // GetTeamFromProtocol reads back after the entries are joined with
                            // commas.
                            userDetails.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;
                        }
                    }

                    userDetails.myTeamInfo = Utility.GetTeamFromProtocol(String.Join(",", userDetails.myTeam));
                    SessionDb.DB.enemies = userDetails.myTeamInfo;

                    pvpSearch.GetComponent<AsyncPVPOpponentSelect>().Init(userDetails, null, userDetails.myTeam);
                    // Destroy takes effect at the end of the frame, so the next line still runs.
                    Destroy(this.gameObject);
                    asyncPVPController.opponentUdid = userDetails.udid;
                }

			}
			else
			{
				// The search is started one second later by the Delay coroutine, started by name.
				StartCoroutine ("Delay");
			}
		} else {
			// Shortfall shown to the player: with a cost of 500 and 320 coins, moreCoins is 180.
			int moreCoins = arenaEventInfo.entryCost - SessionDb.DB.currency.Get (CurrencyType.Coins);
			GameManager.Instance.alertController.ShowCurrencyAlert (LocalizationManager.Instance.GetText ("alertTitle"), string.Empty, LocalizationManager.Instance.GetText ("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, moreCoins);
		}

	}
		
	IEnumerator Delay()
	{
		yield return new WaitForSeconds(1f);
		// Opens the searching overlay on top of the HUD and starts the search with the request
		// built from the current squad.
		GameObject pvpSearch = (GameObject)Instantiate (Resources.Load ("Prefabs/UI/AsyncPVP/PVPSearching"));
		pvpSearch.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.parent, false);

		pvpSearch.transform.SetAsLastSibling ();
		pvpSearch.GetComponent<PVPSearching>().Search(GetMatchUserAPIModel());
	}
	void ShowCoinsAnimation (int count)
	{
		GameObject batch = Instantiate (Resources.Load ("Prefabs/UI/DailyReward/MovableReward")) as GameObject;

		// Parent fallback: the HUD's TopHUD, else the canvas's Level child, else the canvas
		// itself.
		if (UIManager.Instance.HudControllerInstance != null) {
			batch.transform.SetParent (UIManager.Instance.HudControllerInstance.transform.Find ("TopHUD").transform, false);
		} else {
			if (UIManager.Instance.CanvasInstance.transform.childCount > 0) {
				GameObject levelText = UIManager.Instance.CanvasInstance.transform.Find ("Level").gameObject;
				batch.transform.SetParent (levelText.transform, false);
				levelText.transform.SetAsLastSibling ();
			} else {
				batch.transform.SetParent (UIManager.Instance.CanvasInstance.transform, false);
			}
		}
		// Placed first among its siblings so it renders behind them.
		batch.transform.SetAsFirstSibling ();
		batch.transform.localScale = Vector3.one;
		batch.transform.localPosition = Vector3.zero;

        // Animates the reward icon toward the coin counter with the entry cost as the amount.
        batch.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite, rewardIcon.gameObject, Destination.Coins, count, null, true);
	}

	public void ContinueButtonClick()
	{
		if (Utility.IsInternetAvailable ()) 
		{
			GameManager.Instance.PlaySound.PlaySoundsForType (PlaySoundManager.Sound_Effect.Tap_Battle_Effect);

            // Both the arena and enough coins are required; otherwise the coin alert shows the
            // shortfall.
            if (arenaEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= arenaEventInfo.entryCost) 
			{

				SaveCharacters();

				BattleButton.interactable = false;
				GameManager.Instance.CombatType = CombatGamePlayType.AsynchronousPVP;

                // Compacts the slots so empty ones drop out: a, null, c, d becomes a, c, d. From
                // here the array length is the number of chosen heroes, which GetMatchUserAPIModel
                // and the analytics counts use.
                selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
				SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;

				arenaEventInfo.liveEventCharList.Clear ();

                for(int i=0;i<selectedHeroesCodes.Length;i++)
                {
                    if(!string.IsNullOrEmpty(selectedHeroesCodes[i]))
                    {
                       
                        arenaEventInfo.liveEventCharList.Add(selectedHeroesCodes[i].ToString());

                    }
                }

                ShowCoinsAnimation (arenaEventInfo.entryCost);
				TutorialController.Instance.CheckAndSetUpGestureList (SessionDb.DB.SelectedHeroesCodes);
				TutorialController.Instance.CheckAndSetUpTrickGesture (SessionDb.DB.SelectedTricksData);

				// Runs before the analytics event; PVPClick repeats the coin check itself.
				PVPClick();

				Dictionary<string, object> eventParameters = new Dictionary<string, object>();


                List<CharacterInfo> chars = allCharacterInfo.Where(info => selectedHeroesCodes.Contains(info.id)).ToList();

				int playerLevel = Utility.GetCharacterLevel ("o615", true);
				int playerXP = Utility.GetCharacterLevelXp (playerLevel + 1) - Utility.GetCharacterXp ("o615", true);
				if (playerXP < 0) {
					playerXP = 1;
				}

				int diceAssignedCount = SessionDb.DB.GetAllTreasureDice ().Count ();

				string currentEpisode = UILocalStatus.GetCurrentEpisodeCode();
				if (!string.IsNullOrEmpty(currentEpisode))
				{
					eventParameters.Add("currentEpisode", currentEpisode);
				}
				eventParameters.Add("liveEventId", arenaEventInfo.id);
				eventParameters.Add("liveEventName", arenaEventInfo.name);
				eventParameters.Add("numberOfHeroes", selectedHeroesCodes.Length);
				Dictionary<string, string> heroParameters = new Dictionary<string, string>();
				for (int i = 0; i < chars.Count; i++)
				{
					heroParameters.Add("name_" + chars[i].id, chars[i].name);
					heroParameters.Add("level_" + chars[i].id, chars[i].Level.ToString());
					// A hero counts as having dice when its treasure chest list is non-empty.
					if (chars[i].tresureChest != null && chars[i].tresureChest.Count > 0)
					{

						heroParameters.Add("diceAssignedStatus_" + chars[i].id, "1");
						diceAssignedCount++;
					}
					else
					{
						heroParameters.Add("diceAssignedStatus_" + chars[i].id, "0");
					}
				}


				eventParameters.Add("currentPlayerLevel", playerLevel.ToString());
				eventParameters.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString());
				eventParameters.Add("playerPowerValue", heroesPower.ToString());
				// An empty battle id is reported as an attack, any other value as revenge.
				if (String.IsNullOrEmpty(UILocalStatus.GetBattleId())) {
					eventParameters.Add ("drivenType", "PvPAttack");
				} else {
					eventParameters.Add ("drivenType", "PvPRevange");
				}
				if (SessionDb.DB != null)
				{
					eventParameters.Add("bucketName", SessionDb.DB.userInfo.bucketName);
					eventParameters.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
				}

				AnalyticsManager.FireAnalyticsEvent ("PvP_Live_Battle_Start", eventParameters);
			} 
		else
		{
			int moreCoins = arenaEventInfo.entryCost - SessionDb.DB.currency.Get(CurrencyType.Coins);
				GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, moreCoins);
		}
		} 
		else 
		{
			// Without a connection the HUD goes back two steps before the no-internet alert.
			if(UIManager.Instance.HudControllerInstance != null)
			{
				UIManager.Instance.HudControllerInstance.BackClick();
				UIManager.Instance.HudControllerInstance.BackClick();
			}
			GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
		}
	}


	void SaveCharacters()
	{
		// Keeps only non-empty slot codes, in slot order, in the arena's live event list.
		arenaEventInfo.liveEventCharList.Clear ();
		for (int i = 0; i < selectedHeroesCodes.Length; i++) {
			if (!string.IsNullOrEmpty (selectedHeroesCodes [i])) {

				arenaEventInfo.liveEventCharList.Add (selectedHeroesCodes [i].ToString ());
			}
		}
	}

	public void CalculatePower()
	{
		CharacterInfo[]  ci = new CharacterInfo[selectedHeroesCodes.Length];

		heroesPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++) 
        {
            // Empty slots are skipped; every non-empty code must resolve to a character, as its
            // Power is read without a null check.
            if(!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                ci[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                heroesPower += ci[i].Power;
            }
        }	
		// Shows the sum, for example 300 and 120 with two empty slots gives 420.
		PowerUpText.text = heroesPower.ToString ();
	}

	PVPSearchAPIModel GetMatchUserAPIModel() 
	{
		// Called after ContinueButtonClick compacts the array, so this is the number of chosen
		// heroes, for example 3 when one slot was left empty.
		int heroesCount = selectedHeroesCodes.Length; 
        int playerLevel = Utility.GetCharacterLevel("o615", true);

		PVPSearchAPIModel user = new PVPSearchAPIModel ();
		user.udid = SKApiHandler.Instance.Username;

		user.eventScore = GameManager.Instance.pvpUserDetails.eventScore;
		user.eventId = RewardsHandler.Instance.episodeCode;

		//set params from local gameDb
		ArenaInfo tempArenaInfo = GameDb.DB.GetArenaById (RewardsHandler.Instance.episodeCode);
		user.minEventScoreRange = tempArenaInfo.minEventScoreRange;
		user.maxEventScoreRange = tempArenaInfo.maxEventScoreRange;
		user.minPowerRange = tempArenaInfo.minPowerRange;
		user.maxPowerRange = tempArenaInfo.maxPowerRange;
		user.minHealthRange = tempArenaInfo.minHealthRange;
		user.maxHealthRange = tempArenaInfo.maxHealthRange;
		user.minDamageRange = tempArenaInfo.minDamageRange;
		user.maxDamageRange = tempArenaInfo.maxDamageRange;
		user.minPlayerLevelRange = tempArenaInfo.minPlayerLevelRange;
		user.maxPlayerLevelRange = tempArenaInfo.maxPlayerLevelRange;

		user.usersList = 1;
        user.heroesCount = heroesCount;

		// Fills the heroes-count range for the request through ref from the chosen hero count.
		Utility.GetMinAndMaxWizardsCountForBot (heroesCount, ref user.minHeroesCountRange, ref user.maxHeroesCountRange);
		
		user.pvpXP = GameManager.Instance.pvpUserDetails.eventScore;
        user.playerLevel = playerLevel;

		// Power, health and damage of the chosen heroes are summed into the request.
		for (int i = 0; i < heroesCount; i++) 
        {
            if(!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                CharacterInfo char_info = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                user.power += char_info.Power;
                user.health += char_info.Health;
                user.damage += char_info.Damage;
            }

		}
		SessionDb.DB.Heroes = null;
		user.myTeam = Utility.GetTeamProtocol (SessionDb.DB.HeroesInfo (selectedHeroesCodes));

		return user;
	}





    public override void OnHeroSelection(CharacterInfo info)
    {
        // Two passes: first the earliest empty, enabled slot whose required type equals the
        // hero's, then, only if none matched, the earliest empty Any slot, so typed slots fill
        // before Any slots.
        bool cellfound = false;
        for (int i = 0; i < heroSquadCells.Length; i++) 
		{
            if(!heroSquadCells[i].isDisabled && !heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == info.characterType)
            {
				heroSquadCells[i].InIt(info.id, info, this, true, false);
				heroSquadCells[i].slotFilled = true;
				heroSquadCells[i].GetComponent<Button>().interactable = true;
                // The hero leaves the available list before the rebuild; passing info.id to
                // LoadAvailableCharacters also keeps it out.
                availableCharactersInfo.Remove(info);
                for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                {
                    Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                }

                int index = heroSquadCells[i].transform.GetSiblingIndex();
                selectedHeroesCodes[index - 1] = info.id;
                string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
                LoadAvailableCharacters(selectedCustomCharactercode, info.id);
                cellfound = true;
                break;
            }
        }


        if (!cellfound)
        {
            for (int i = 0; i < heroSquadCells.Length; i++)
            {
                if (!heroSquadCells[i].isDisabled && !heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == WizardController.CharacterType.Any)
                {
                    heroSquadCells[i].InIt(info.id, info, this, true, false);
                    heroSquadCells[i].slotFilled = true;
                    heroSquadCells[i].GetComponent<Button>().interactable = true;
                    availableCharactersInfo.Remove(info);
                    for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                    {
                        Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                    }

                    int index = heroSquadCells[i].transform.GetSiblingIndex();
                    selectedHeroesCodes[index - 1] = info.id;
                    string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
                    LoadAvailableCharacters(selectedCustomCharactercode, info.id);
                    break;
                }
            }
        }
       
     

        // Runs even when no slot was free, in which case the selection is left unchanged.
        CheckForBattleButton();

        CalculatePower();
    }

    public override void OnHeroDeselection(CharacterInfo info)
    {
        if (info != null)
        {
            // The hero returns to the list; LoadAvailableCharacters resorts it into power order.
            availableCharactersInfo.Add(info);
            for (int i = 0; i < heroSquadCells.Length; i++)
            {
                if (heroSquadCells[i].CharacterCode == info.id)
                {
                    CSCharacterCell selectedCell = heroSquadCells[i];
                    selectedCell.slotFilled = false;
                    // Uses the slot's index i against the requirements array, which matches
                    // because slots were created in requirement order.
                    if(arenaEventInfo.liveEventsheroesRequirements[i] == WizardController.CharacterType.Any)
					{
                        selectedCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell");
					}
					else
					{
                        // Reads the slot's characterType before it is reset to None two lines
                        // below, so this order must be kept.
                        selectedCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell_" + (int)selectedCell.characterType);
					}
                    selectedCell.CharacterCode = "";
					selectedCell.characterType = WizardController.CharacterType.None;
                    selectedCell.isCharacterSelectedCell = false;
					selectedCell.rankText.transform.parent.gameObject.SetActive(false);
					selectedCell.bgLevelIcon.gameObject.SetActive(false);
					selectedCell.CharacterIcon.gameObject.SetActive(false);
					selectedCell.crownImage.gameObject.SetActive(false);
					selectedCell.dragText.transform.parent.gameObject.SetActive(false);
					selectedCell.GetComponent<Button>().interactable = false;
					selectedCell.name = "EnabledCell";
					int index = selectedCell.transform.GetSiblingIndex();
                    // Clears the matching selection entry, leaving a null that the power and
                    // button checks skip.
                    selectedHeroesCodes[index - 1] = null;

					for (int j = 0; j < selectedCell.starImages.Length; j++)
					{
						selectedCell.starImages [j].transform.parent.gameObject.SetActive (false);
					}

                    break;
                }
            }
            // Destroys every available cell but the last child, the template, before rebuilding.
            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
            {
                Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);
            }
            string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();

           

            LoadAvailableCharacters(selectedCustomCharactercode);
            CheckForBattleButton();
            CalculatePower();
        }
    }

    public override void LoadAvailableCharacters(string SelectedCustomCharactercode, string CurrentCharacterCode = null)
    {
        
		
		// Resorts by descending power because heroes may have been added back in any order.
		availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));
		foreach (var charInfo in availableCharactersInfo)
        {
            string charcode = charInfo.id;
            if (charInfo.id == "o615")
            {
                charcode = SelectedCustomCharactercode;
            }

            // Skips the entry shown under the active custom code and the hero just placed in a
            // slot.
            if (charcode == SelectedCustomCharactercode || (CurrentCharacterCode != null && charcode == CurrentCharacterCode))
                continue;

            CSCharacterCell arenaCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            arenaCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
			arenaCharacterCell.InIt(charInfo.id, charInfo, this, false, false);
			// Clones of the template are made after it was hidden, so they start inactive and must
			// be switched on.
			arenaCharacterCell.gameObject.SetActive(true);

        }

        AvailableCharacterCellCache.SetActive(false);
        // Moving the template last keeps the childCount - 1 destroy loops from removing it.
        AvailableCharacterCellCache.transform.SetAsLastSibling();

      
    }

    /// <summary>
    /// Same two-step check as at the end of SetSelectedHero: the length test may enable the button,
    /// and the type test then sets its final interactable state.
    /// </summary>
    void CheckForBattleButton()
    {
        //Check heroes Count
        if (arenaEventInfo.liveEventsheroesRequirements.Length == selectedHeroesCodes.Length)
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }

        //Check Herostype
        int removeAnyTypeReqs = arenaEventInfo.liveEventsheroesRequirements.Count(entity => entity != WizardController.CharacterType.Any);
        // When every requirement is Any, Find returns the enum's default and the needed count is
        // 0, so one selected hero suffices.
        WizardController.CharacterType reqType = (arenaEventInfo.liveEventsheroesRequirements.ToList().Find(obj => obj != WizardController.CharacterType.Any));
        List<CharacterInfo> charInfo = new List<CharacterInfo>();
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
            charInfo.Add(SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]));
        charInfo = charInfo.FindAll(obj => obj != null);
        if (charInfo.Count > 0 && charInfo.FindAll(obj => obj.characterType == reqType).Count >= removeAnyTypeReqs)
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");

        }
        else
        {
            BattleButton.interactable = false;
        }
    }
}
