/*
 * Drives the live-event squad screen: it builds the lists of eligible heroes and squad slots,
 * tracks which hero fills each slot, and starts the PvP fight after checking the coin entry cost.
 * Init must run first: setData filters characters, loads the event, prepares the opponent team and
 * schedules the dice check, and only then does setUI clone the template cells. Slot choices live
 * in selectedHeroesCodes, shared by SetSelectedHero, CalculatePower, SaveCharacters,
 * GetMatchUserAPIModel and ContinueButtonClick. DestroyCharacterSelection removes the clones and
 * re-enables the templates so Init can run again.
 */
using DG.Tweening;
using Facebook.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionLiveEvent : CharacterSelectionNewV2
{
	private enum Tabs { Characters, Tricks };
	/// <summary>
	/// Inclusive rank bounds from RewardsHandler; setData turns a max of 0 into 100.
	/// </summary>
	private int rank_Min;
	private int rank_Max;
	private WizardController.CharacterType selectedRace;

	public Animator m_ptrheroScrollAnimator;
	public GameObject PowerUpObject;
	private Text PowerUpText;
	/// <summary>
	/// Event data for RewardsHandler.Instance.episodeCode, set at the end of setData. setUI,
	/// setCharactersUI and the entry-cost checks read it, so setData must run before them.
	/// </summary>
	LiveEventsInfo liveEventInfo;
	private List<CharacterInfo> allCharacterInfo;
	/// <summary>
	/// Sum of Power over the filled slots, rebuilt by CalculatePower and sent in the battle-start
	/// analytics.
	/// </summary>
	public float heroesPower;

	private void OnEnable()
	{
		// The scroll animator runs for 1.5 seconds after each enable, then disableScrollAnimator
		// turns it off again.
		m_ptrheroScrollAnimator.enabled = true;
		Invoke("disableScrollAnimator", 1.5f);
		// Resyncs the button animation with its interactable state, because the animator state may
		// not match after the object was disabled.
		if (BattleButton.interactable)
		{
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
		}

		PowerUpText = PowerUpObject.transform.Find("Text").GetComponent<Text>();
		// The power readout is only shown in asynchronous PvP. PowerUpText is still looked up in
		// every mode, because CalculatePower and DestroyCharacterSelection write to it.
		if (GameManager.Instance.CombatType == CombatGamePlayType.AsynchronousPVP)
		{
			PowerUpObject.SetActive(true);
		}
		else
		{
			PowerUpObject.SetActive(false);
		}
	}

	private void disableScrollAnimator()
	{
		m_ptrheroScrollAnimator.enabled = false;
	}

	/// <summary>
	/// Removes the two handlers that Init subscribed. Each singleton is checked first because it
	/// may already be gone during teardown.
	/// </summary>
	private void OnDestroy()
	{
		if (SessionDb.DB != null)
			SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;

		if (UIManager.Instance && UIManager.Instance.DialogueControllerInstance != null)
			UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= ShowDiceCharacterPanel;
	}

	/// <summary>
	/// heroCount is only a default: setData replaces it with RewardsHandler.Instance.noHeros when
	/// that is non-zero. Subscriptions come after setUI, so the initial cells are built before any
	/// unlock event can add more.
	/// </summary>
	public void Init(LiveEventItem item, int heroCount = 5)
	{
		selectedHeroCount = heroCount;
		isCustomCharacterByDefault = true;

		setData();
		setUI();

		SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ShowDiceCharacterPanel;

	}

	void setData()
	{
		battleInfo = GameDb.DB.GetCombatById(RewardsHandler.Instance.battleCode);

		// A noHeros of 0 means no override, so the Init argument stays.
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
		// One entry per squad slot. An empty or null entry is an unfilled slot.
		selectedHeroesCodes = new string[selectedHeroCount];
		allCharacterInfo = SessionDb.DB.GetAllCharacters().ToList();

		// Example: min 2, max 0 and race Any gives every character with rank 2 to 100. A specific
		// race also requires characterType to match.
		if (selectedRace != WizardController.CharacterType.Any)
		{
			availableCharactersInfo = allCharacterInfo.Where(info => info.characterType == selectedRace && info.rank >= rank_Min && info.rank <= rank_Max).ToList();
		}
		else
		{
			availableCharactersInfo = allCharacterInfo.Where(info => info.rank >= rank_Min && info.rank <= rank_Max).ToList();
		}



		// With one or no eligible heroes, the character "o1277" is unlocked and added, taking its
		// card count from the locked list if it appears there, so the screen has at least that
		// entry.
		if (availableCharactersInfo == null || availableCharactersInfo.Count <= 1)
		{
			CharacterInfo temInfo = GameDb.DB.GetCharacterById("o1277");

			List<CharacterInfo> lockedCharacterList = SessionDb.DB.GetAllLockedCharacters().ToList();
			if (lockedCharacterList != null && lockedCharacterList.Count > 0)
			{
				CharacterInfo availablechar = lockedCharacterList.Find((CharacterInfo obj) => obj.id == temInfo.id);
				if (availablechar != null)
				{
					temInfo.collectedCardCount = availablechar.collectedCardCount;
					lockedCharacterList.Remove(availablechar);
				}
			}
			Utility.UnlockCharacter(temInfo);
			if (!availableCharactersInfo.Contains(temInfo))
			{
				availableCharactersInfo.Add(temInfo);
			}
		}

		// Enemy data is only prepared when the screen has an enemy template, because setEnemiesUI
		// needs both.
		if (EnemyCellCache != null)
		{
			addEnemies();
		}
		// The dice check is delayed by one second. It needs the parent LiveEventContent and
		// allCharacterInfo, which exist by then.
		Invoke("CheckDicePanelConditionForLiveEvent", 1f);
		liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);

	}
	/// <summary>
	/// Sets isReadyToclaim when the parent allows a dice display and either any treasure dice exist
	/// or some character's chest is about to expire. Example: diceEndTime 1000, server time 900,
	/// difference 100; with a diceClaimTimeOffset of 300 the dice are ready.
	/// </summary>
	private void CheckDicePanelConditionForLiveEvent()
	{
		bool isShow = GetComponentInParent<LiveEventContent>()._isDiceShow;
		isReadyToclaim = false;
		if (isShow)
		{
			List<TreasureDiceInfo> treasureDiceInfoList = SessionDb.DB.GetAllTreasureDice();
			if (treasureDiceInfoList.Count != 0)
				isReadyToclaim = true;

			for (int i = 0; i < allCharacterInfo.Count; i++)
			{
				if (allCharacterInfo[i].tresureChest != null)
				{
					if (allCharacterInfo[i].tresureChest.Count > 0)
					{
						int diceStartEndTimeDifference = int.Parse(allCharacterInfo[i].diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
						if (diceStartEndTimeDifference < GameDb.DB.masterValues.diceClaimTimeOffset)
						{
							isReadyToclaim = true;
							break;
						}
					}
				}
			}

			// While a dialogue is open the panel is not shown now. ShowDiceCharacterPanel,
			// subscribed to LastDialogueRemoved, shows it once the last dialogue closes.
			if (UIManager.Instance.DialogueControllerInstance.dialogueView == null && isReadyToclaim)
				ShowDiceCharacterPanel();
		}
	}
	/// <summary>
	/// Opens at most one panel, since an object tagged DicePanel blocks a second one. It reuses the
	/// global instance when there is one and otherwise loads the prefab. _isDiceShow is cleared
	/// even when nothing is shown, which stops later checks from showing it.
	/// </summary>
	private void ShowDiceCharacterPanel()
	{
		if (GameObject.FindWithTag("DicePanel") == null && isReadyToclaim)
		{
			GameObject dicePanel = Globals.Instance.dicePanelObject;
			if (dicePanel == null)
			{
				dicePanel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
			}
			dicePanel.SetActive(true);
			dicePanel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
			dicePanel.GetComponent<DicePanel>().SetData("PVP_Select_Squad");
		}
		GetComponentInParent<LiveEventContent>()._isDiceShow = false;
	}

	void setUI()
	{
		string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
		setCharactersUI(selectedCustomCharactercode);

		if (EnemyCellCache != null)
		{
			setEnemiesUI();
		}

		// The entry cost scales with the level of "o615". PVPClick and ContinueButtonClick use the
		// same level for their coin checks.
		int characterLevel = Utility.GetCharacterLevel("o615", true);
		if (Utility.GetFont() != null)
		{
			BattleButton.transform.Find("Parent/Text").GetComponent<Text>().font = Utility.GetFont();
		}

		// A positive cost shows the coin icon and the amount. A zero or negative cost shows the
		// localized "battle" label instead.
		if (liveEventInfo.EntryCost(characterLevel) > 0)
		{
			BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(true);
			BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = liveEventInfo.EntryCost(characterLevel).ToString();
		}
		else
		{
			BattleButton.transform.Find("Parent/Icon").gameObject.SetActive(false);
			BattleButton.transform.Find("Parent/Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("battle");
		}
	}

	/// <summary>
	/// Clones one available cell per eligible hero, then one cell per squad slot. Heroes saved in
	/// liveEventCharList are hidden in the available list and placed back into slots in saved
	/// order.
	/// </summary>
	void setCharactersUI(string selectedCustomCharactercode)
	{
		int iconCount = 0;
		List<CSCharacterCell> availableCharacterCell = new List<CSCharacterCell>();
		foreach (CharacterInfo entity in availableCharactersInfo)
		{
			string entityid = entity.id;

			// An "o615" entry is compared under the active custom character code. With
			// isCustomCharacterByDefault set, that entry gets no cell at all.
			if (entity.id == "o615")
			{
				entityid = selectedCustomCharactercode;
			}

			if (isCustomCharacterByDefault && entityid == selectedCustomCharactercode)
			{
				continue;
			}

			CSCharacterCell spawnedCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
			spawnedCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
			spawnedCharacterCell.InIt(entity.id, entity, this, false, false);

			string liveEventElement = liveEventInfo.liveEventCharList.Find((string infoStr) => infoStr == entity.id);
			// Only a hero that appears in the saved list is hidden and remembered, and at most as
			// many as the list holds, so the slot loop can match it back by CharacterCode.
			if (liveEventInfo.liveEventCharList != null && iconCount < liveEventInfo.liveEventCharList.Count && entityid == liveEventElement && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[iconCount].ToString()))
			{
				spawnedCharacterCell.gameObject.SetActive(false);
				availableCharacterCell.Add(spawnedCharacterCell);
				iconCount++;
			}
		}
		AvailableCharacterCellCache.SetActive(false);

		iconCount = 0;
		for (int i = 0; i < selectedHeroCount; i++)
		{
			CSCharacterCell spawnedSelectedCell = Instantiate(SelectedHeroCellCache).GetComponent<CSCharacterCell>();
			spawnedSelectedCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
			spawnedSelectedCell.transform.SetAsLastSibling();

			// Each slot takes the next saved code. When the lookup returns null, iconCount does
			// not advance, so the next slot tries the same code again. Slots beyond the saved
			// codes stay empty.
			if (liveEventInfo.liveEventCharList != null && iconCount < liveEventInfo.liveEventCharList.Count && !string.IsNullOrEmpty(liveEventInfo.liveEventCharList[iconCount].ToString()))
			{
				CharacterInfo info = SessionDb.DB.GetCharacterById(liveEventInfo.liveEventCharList[iconCount].ToString());
				if (info != null)
				{
					CSCharacterCell availableSelectedCell = availableCharacterCell.Find((CSCharacterCell infotemp) => infotemp.CharacterCode == info.id);
					SetSelectedHero(spawnedSelectedCell.gameObject, info.id, info, availableSelectedCell);
					iconCount++;
				}
			}
		}
		SelectedHeroCellCache.SetActive(false);
	}

	/// <summary>
	/// Raised by SessionDb on an unlock. It adds a visible cell for the new hero without the rank
	/// or race filter that setData applies.
	/// </summary>
	private void AddUnlockedCharacter(string code)
	{
		CharacterInfo unlockedCharacter = SessionDb.DB.GetCharacterById(code);

		if(unlockedCharacter != null && AvailableCharacterCellCache != null)
		{
			CSCharacterCell spawnedCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
			spawnedCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
			spawnedCharacterCell.InIt(unlockedCharacter.id, unlockedCharacter, this, false, false);
			spawnedCharacterCell.gameObject.SetActive(true);
		}
	}

	void setEnemiesUI()
	{
		for (int i = 0; i < enemiesInfo.Count; i++)
		{
			CSEnemyCell spawnedEnemyCell = Instantiate(EnemyCellCache).GetComponent<CSEnemyCell>();
			spawnedEnemyCell.transform.SetParent(EnemyCellCache.transform.parent, false);
			spawnedEnemyCell.Init(enemiesInfo[i]);
		}
		EnemyCellCache.SetActive(false);
	}

	/// <summary>
	/// Destroys every cloned slot, available and enemy cell, and re-enables each template so a
	/// later Init can clone it. It also disables battling, clears enemy data and unsubscribes the
	/// unlock handler. The dialogue handler stays until OnDestroy.
	/// </summary>
	public void DestroyCharacterSelection()
	{
		Transform parent = SelectedHeroCellCache.transform.parent;

		foreach (Transform child in parent)
		{
			if (child.gameObject != SelectedHeroCellCache)
			{
				Destroy(child.gameObject);
			}
		}
		SelectedHeroCellCache.gameObject.SetActive(true);

		Transform parentChildAvailable = AvailableCharacterCellCache.transform.parent;

		foreach (Transform child in parentChildAvailable)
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
		enemiesInfo.Clear();
		if (EnemyCellCache != null)
		{
			foreach (Transform child in EnemyCellCache.transform.parent)
			{
				if (child.gameObject != EnemyCellCache)
				{
					Destroy(child.gameObject);
				}
			}
			EnemyCellCache.SetActive(true);
		}
		PowerUpText.text = "0";

		SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
	}

	public override void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, CSCharacterCell newCharacterCell)
	{
		CSCharacterCell selectedCell = detectedObject.GetComponent<CSCharacterCell>();
		if (selectedCell != null)
		{
			// A slot restricted to a type only accepts heroes of that type. Otherwise a floating
			// hint names the required type and the slot stays unchanged.
			if (selectedCell.sCharacterType == WizardController.CharacterType.Any || selectedCell.sCharacterType == data.characterType)
			{
				selectedCell.InIt(characterCode, data, this, true, false);
				int cellIndex = selectedCell.transform.GetSiblingIndex();
				// The sibling index minus one gives the slot index, so exactly one other child
				// must come before the spawned slot cells under this parent.
				selectedHeroesCodes[cellIndex - 1] = characterCode;
				// The hero that was in this slot before gets its available cell shown again, and
				// the newly placed hero's cell is hidden, so each hero appears in one place only.
				CSCharacterCell previouslyAvailableCell = selectedCell.setGetPreviousAvailableCharacter(newCharacterCell);
				if (previouslyAvailableCell != null)
				{
					previouslyAvailableCell.gameObject.SetActive(true);
				}

				if (newCharacterCell != null && newCharacterCell.gameObject.activeSelf)
				{
					newCharacterCell.gameObject.SetActive(false);
				}
			}
			else
			{
				//show text you want to enter, it is not allowed
				StartCoroutine(GenerateGameText("Drag and drop " + selectedCell.characterType + " type", Vector3.zero, Color.white, 0.1f));
			}
		}

		// The button becomes usable once any slot is filled. Nothing here disables it again.
		if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
		{
			BattleButton.interactable = true;
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}

		CalculatePower();
	}

	/// <summary>
	/// Requires liveEventInfo and enough coins; otherwise it shows a shortfall alert, for example a
	/// cost of 50 with 30 coins asks for 20. On a revenge match for this episode it opens the
	/// opponent screen against the stored user; otherwise it starts a matchmaking search.
	/// </summary>
	void PVPClick()
	{
		int characterLevel = Utility.GetCharacterLevel("o615", true);
		if (liveEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(characterLevel))
		{
			if (UILocalStatus.GetRevengeId() == RewardsHandler.Instance.episodeCode)
			{
				AsyncPVPOpponentSelect asyncPVP = ((GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPOpponentSelect"))).GetComponent<AsyncPVPOpponentSelect>();
				asyncPVP.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
				asyncPVP.transform.SetAsLastSibling();

				AsyncPVPController asyncPvpController = GameManager.Instance.GetComponent<AsyncPVPController>();
				PVPUser user = asyncPvpController.revangeUser;
				if (user != null)
				{
					if (user.myTeam == null)
					{
						// Random.Range with ints excludes the upper bound, so values run from 1 to
						// 99: 10 of them give bot level 1, 20 give level 2 and 69 give level 3.
						int randomPercent = UnityEngine.Random.Range(1, 100);
						int botLevel;

						if (randomPercent <= 10)
						{
							botLevel = 1;
						}
						else if (randomPercent <= 30)
						{
							botLevel = 2;
						}
						else
						{
							botLevel = 3;
						}
						SessionDb.DB.enemies = Utility.GetRandomCharactersForLiveEvent(botLevel);
						user.myTeam = new string[SessionDb.DB.enemies.Length];

						for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
						{
							// Each member is encoded as "id|level". The comma-joined string is
							// parsed back by GetTeamFromProtocol.
							user.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;

						}
					}
					user.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", user.myTeam));
					SessionDb.DB.enemies = user.myTeamInfo;
					asyncPVP.Init(user, null, user.myTeam);
					// Unity destroys this object at the end of the frame, so the rest of the
					// method and the caller's analytics code still run.
					Destroy(gameObject);

					asyncPvpController.opponentUdid = user.udid;
				}
			}
			else
			{
				GameObject pvpSearching = (GameObject)Instantiate(Resources.Load("Prefabs/UI/AsyncPVP/PVPSearching"));
				pvpSearching.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);
				pvpSearching.transform.SetAsLastSibling();
				pvpSearching.GetComponent<PVPSearching>().Search(GetMatchUserAPIModel());
			}
		}
		else
		{
			int diffCoins = (liveEventInfo.EntryCost(characterLevel) - SessionDb.DB.currency.Get(CurrencyType.Coins));
			GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, diffCoins, 0);
		}
	}

	/// <summary>
	/// The coin check repeats PVPClick's, so that analytics are only sent for a fight that can
	/// start. Empty slots are removed before the codes are stored, so selectedHeroesCodes becomes
	/// as long as the number of chosen heroes.
	/// </summary>
	public void ContinueButtonClick()
	{
		GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Battle_Effect);

		int characterLevel = Utility.GetCharacterLevel("o615", true);
		if (liveEventInfo != null && SessionDb.DB.currency.Get(CurrencyType.Coins) >= liveEventInfo.EntryCost(characterLevel))
		{
			selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();

			SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;
			TutorialController.Instance.CheckAndSetUpGestureList(SessionDb.DB.SelectedHeroesCodes);
			TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);

			PVPClick();
			Dictionary<string, object> eventParams = new Dictionary<string, object>();


			// Analytics describe only heroes in allCharacterInfo whose id was selected, with name,
			// level and whether a treasure chest is assigned.
			var characterInfo = allCharacterInfo.Where(info => selectedHeroesCodes.Contains(info.id)).ToList();
			int currentLevel = Utility.GetCharacterLevel("o615", true);
			int xpToNextLevel = Utility.GetCharacterLevelXp(currentLevel + 1) - Utility.GetCharacterXp("o615", true);
			if (xpToNextLevel < 0)
			{
				xpToNextLevel = 1;
			}
			int dailDiceCount = SessionDb.DB.GetAllTreasureDice().Count();
			string episodeCode = UILocalStatus.GetCurrentEpisodeCode();

			if (!string.IsNullOrEmpty(episodeCode))
				eventParams.Add("episodeCode", episodeCode);
			eventParams.Add("numberOfHeroes", selectedHeroesCodes.Length);

			Dictionary<string, string> addicionalParam = new Dictionary<string, string>();
			for (int i = 0; i < characterInfo.Count; i++)
			{
				addicionalParam.Add("name_" + characterInfo[i].id, characterInfo[i].name);
				addicionalParam.Add("level_" + characterInfo[i].id, characterInfo[i].Level.ToString());
				if (characterInfo[i].tresureChest != null && characterInfo[i].tresureChest.Count > 0)
				{
					addicionalParam.Add("diceAssignedStatus_" + characterInfo[i].id, "1");
					dailDiceCount++;
				}
				else
				{
					addicionalParam.Add("diceAssignedStatus_" + characterInfo[i].id, "0");
				}
			}

			eventParams.Add("currentPlayerLevel", currentLevel.ToString());
			eventParams.Add("totalNumberOfHeroes", selectedHeroesCodes.Length.ToString());
			eventParams.Add("currentCoins", SessionDb.DB.currency.Get(CurrencyType.Coins).ToString());
			eventParams.Add("pvpID", liveEventInfo.id);
			eventParams.Add("playerPowerValue", heroesPower.ToString());
			eventParams.Add("trophies", GameManager.Instance.pvpUserDetails.eventScore);

			if (SessionDb.DB != null)
			{
				eventParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				eventParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
			}
			AnalyticsManager.FireAnalyticsEvent("PvP_Battle_Start", eventParams);
		}
		else
		{
			int diffCoins = (liveEventInfo.EntryCost(characterLevel) - SessionDb.DB.currency.Get(CurrencyType.Coins));
			GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreCoins"), AlertType.NotEnough, CurrencyType.Coins, diffCoins, 0);
		}
	}

	/// <summary>
	/// Builds enemiesInfo only when a revenge user exists. If that user has no team yet, a random
	/// bot team is generated with the same level odds as PVPClick and stored on the user, so later
	/// calls reuse it.
	/// </summary>
	void addEnemies()
	{
		AsyncPVPController asyncPvpController = GameManager.Instance.GetComponent<AsyncPVPController>();
		PVPUser user = asyncPvpController.revangeUser;
		if (user != null)
		{
			if (user.myTeam == null)
			{
				int randomPercent = UnityEngine.Random.Range(1, 100);
				if (randomPercent <= 10)
				{
					randomPercent = 1;
				}
				else if (randomPercent <= 30)
				{
					randomPercent = 2;
				}
				else
				{
					randomPercent = 3;
				}
				SessionDb.DB.enemies = Utility.GetRandomCharactersForLiveEvent(randomPercent);
				user.myTeam = new string[SessionDb.DB.enemies.Length];

				for (int i = 0; i < SessionDb.DB.enemies.Length; i++)
				{
					user.myTeam[i] = SessionDb.DB.enemies[i].id + "|" + SessionDb.DB.enemies[i].Level;

				}
				user.myTeamInfo = Utility.GetTeamFromProtocol(string.Join(",", user.myTeam));
			}
			SessionDb.DB.enemies = user.myTeamInfo;
			for (int i = 0; i < user.myTeamInfo.Length; i++)
			{
				CharacterInfo teamInfo = user.myTeamInfo[i];
				// Null members of the parsed team are skipped, so enemiesInfo can be shorter than
				// the team.
				if (teamInfo != null)
				{
					CombatCharacterInfo enemy = new CombatCharacterInfo
					{
						id = teamInfo.id,
						level = teamInfo.level,
						characterLevel = teamInfo.level,
						rank = teamInfo.rank,
						artifacts = teamInfo.artifacts.Map(ar => new CombatArtifactInfo { id = ar.id }),
						tricks = teamInfo.tricks.Map(tr => new CombatArtifactInfo { id = tr.id })
					};

					enemiesInfo.Add(enemy);
				}
			}
		}
	}

	/// <summary>
	/// Example: two filled slots with Power 120 and 80 give heroesPower 200. Empty slots add
	/// nothing.
	/// </summary>
	public void CalculatePower()
	{
		CharacterInfo[] selectedHeroes = new CharacterInfo[selectedHeroesCodes.Length];
		heroesPower = 0.0f;
		for (int i = 0; i < selectedHeroesCodes.Length; i++)
		{
			if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
			{
				selectedHeroes[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
				heroesPower += selectedHeroes[i].Power;
			}
		}
		PowerUpText.text = heroesPower.ToString();
	}

	/// <summary>
	/// Replaces the event's saved squad with the filled slot codes in slot order, which
	/// setCharactersUI uses to rebuild the slots next time. It then sends the squad through the
	/// match-user request, whose callback only writes a log line.
	/// </summary>
	public void SaveCharacters()
	{
		liveEventInfo.liveEventCharList.Clear();
		int index;
		for (index = 0; index < selectedHeroesCodes.Length; index++)
		{
			if (!string.IsNullOrEmpty(selectedHeroesCodes[index]))
			{
				liveEventInfo.liveEventCharList.Add(selectedHeroesCodes[index].ToString());
			}
		}

		AsyncPVPController asyncPvpController = GameManager.Instance.AsyncPVPControllerInstance;
		asyncPvpController.StartCoroutine(
			asyncPvpController.GetPvPMatchUser(GetMatchUserAPIModel(), 
				(Action<PVPUser>) (user => {
					if (user == null)
					{
						Debug.Log("***** SAVE SUCCESS");
					}
					else
					{
						Debug.Log("***** SAVE FAILED");
		}
				}))
		);
	}

	/// <summary>
	/// Builds the matchmaking request from the event's score, power, health, damage and level
	/// ranges, plus sums of Power, Health and Damage over the filled slots. The hero-count range
	/// comes from Utility for the current slot count.
	/// </summary>
	private PVPSearchAPIModel GetMatchUserAPIModel()
	{
		var selectedCount = selectedHeroesCodes.Length;
		int characterLevel = Utility.GetCharacterLevel("o615", true);

		PVPSearchAPIModel aPIModel = new PVPSearchAPIModel();
		aPIModel.udid = SKApiHandler.Instance.Username;
		aPIModel.eventScore = GameManager.Instance.pvpUserDetails.eventScore;
		aPIModel.eventId = RewardsHandler.Instance.episodeCode;
		LiveEventsInfo info = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
		aPIModel.minEventScoreRange = info.minEventScoreRange;
		aPIModel.maxEventScoreRange = info.maxEventScoreRange;
		aPIModel.minPowerRange = info.minPowerRange;
		aPIModel.maxPowerRange = info.maxPowerRange;
		aPIModel.minHealthRange = info.minHealthRange;
		aPIModel.maxHealthRange = info.maxHealthRange;
		aPIModel.minDamageRange = info.minDamageRange;
		aPIModel.maxDamageRange = info.maxDamageRange;
		aPIModel.minPlayerLevelRange = info.minPlayerLevelRange;
		aPIModel.maxPlayerLevelRange = info.maxPlayerLevelRange;
		aPIModel.usersList = 1;
		aPIModel.heroesCount = selectedCount;
		Utility.GetMinAndMaxWizardsCountForBot(selectedCount, ref aPIModel.minHeroesCountRange, ref aPIModel.maxHeroesCountRange);
		aPIModel.pvpXP = GameManager.Instance.pvpUserDetails.eventScore;
		aPIModel.playerLevel = characterLevel;
		for (int i = 0; i < selectedCount; i++)
		{
			if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
			{
				CharacterInfo selectedHero = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
				aPIModel.power += selectedHero.Power;
				aPIModel.health += selectedHero.Health;
				aPIModel.damage += selectedHero.Damage;
			}
		}
		SessionDb.DB.Heroes = null;
		aPIModel.myTeam = Utility.GetTeamProtocol(SessionDb.DB.HeroesInfo(selectedHeroesCodes));
		return aPIModel;
	}
}
