/*
 * Runs a squad-selection screen for live-event battles. It loads the battle record and the hero
 * pool, builds a scrolling list of available hero cells and a row of squad slots, and moves heroes
 * between them as the player picks, drops or removes them. Start calls Init, which runs setData
 * and then setUI once. setData fixes the slot count, tallies per-type slot requirements and chains
 * the dialogue, dice-panel and tutorial-hand prompts through event callbacks and delayed Invoke
 * calls. The slot-indexed selectedHeroesCodes array, availableCharactersInfo and heroSquadCells
 * are shared by selection, deselection and the battle button. BattleButtonClick spends lives,
 * stores the squad in the session, fires analytics and starts the combat scene after a short
 * delay.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class LiveCharacterSelectionNewV2 : MonoBehaviour
{
	//NEW LIVE CHARACTER SELCTION: ThirdWave
	[Serializable]
	public class Vector2List
	{
	}

	private enum Tabs
	{
		Characters = 0,
		Tricks = 1,
	}

	/// <summary>
	/// Template for available-hero cells. Every rebuild hides it and moves it to the last sibling.
	/// The loops that run to childCount - 1 rely on that, so they destroy or visit every cell
	/// except this template.
	/// </summary>
	public GameObject AvailableCharacterCellCache;
	/// <summary>
	/// Template for squad-slot cells. setCharactersUI clones it once per slot into the same parent
	/// and then hides it.
	/// </summary>
	public GameObject SelectedHeroCellCache;
	public Button BattleButton;
	public Button cheatButton;
	public ScrollRect scrollRect;

	public Text RewardTitleText;

	public bool isCustomCharacterByDefault = false;
	public int selectedHeroCount = 1;
	/// <summary>
	/// One entry per squad slot, indexed by the slot's sibling index minus one. A null or empty
	/// entry is an open slot. Init only builds the screen while this is null or has no entries.
	/// </summary>
	public string[] selectedHeroesCodes = null;

	/// <summary>
	/// Heroes not currently placed in a squad slot, kept sorted by Power from highest to lowest.
	/// setData calls Clear on it, so it must already be a non-null list when the screen starts.
	/// </summary>
	public List<CharacterInfo> availableCharactersInfo = null;
	public CombatInfo battleInfo = null;
	/// <summary>
	/// setData adds each enemy's Power to this through calculateEnemiesAvgPower.
	/// calculateDifficultyPercentage then compares the squad's per-slot power against it.
	/// </summary>
	public float enemiesAvgPower = 0f;
	public List<CombatCharacterInfo> enemiesInfo = new List<CombatCharacterInfo>();
	private Dictionary<CSEnemyCell, int> enemiesObjects = new Dictionary<CSEnemyCell, int>();

	public bool isReadyToclaim = false;
	public bool setDescription = false;
	/// <summary>
	/// Fetched from GameDb in OnEnable. Selection and deselection write the current squad into its
	/// heroTeam.
	/// </summary>
	LiveEventsInfo liveEventInfo = null;
	private List<CombatReward> battleRewards;
	/// <summary>
	/// Per-type counts of the battle's slot requirements, filled by SetCharacterTypeCount.
	/// CheckTotalRequiredSlots compares them with how many heroes of each type the player owns.
	/// </summary>
	private int mightChar = 0;
	private int magicChar = 0;
	private int darkChar = 0;
	private int scienceChar = 0;
	private int fireChar = 0;
	private int anyChar = 0;
	/// <summary>
	/// Number of slots the player can actually fill, given the heroes they own. SetSelectedHero
	/// enables the battle button once the filled-slot count equals this value.
	/// </summary>
	private int requireSlots = 0;
	public List<Vector2List> cellPosition = new List<Vector2List>();

	private string _episodeCode, _levelCode;
	/// <summary>
	/// True until the first round of select-squad dialogues ends. OnFinishedDialogues uses it to
	/// choose between the dice-panel check and the drag-tutorial check.
	/// </summary>
	private bool isBeforeDiceDialoguesEnabled = true;
	/// <summary>
	/// Squad-slot cells in slot order, built by setCharactersUI. OnHeroSelection and
	/// OnHeroDeselection search it instead of walking the hierarchy.
	/// </summary>
	private LiveEventCSCharacterCell[] heroSquadCells;
	public Image rewardIcon;

	void Awake()
	{
		// The cheat button is hidden from the start. SetSelectedHero can still make it
		// interactable, but that does not make it visible again.
		if (cheatButton != null)
			cheatButton.gameObject.SetActive(false);
	}
	private void OnEnable()
	{
		// Plays the animator state that matches the button's current interactable flag, so the
		// button looks right each time the screen is re-enabled.
		if (BattleButton.interactable)
		{
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
		}
		// OnEnable runs before Start, so liveEventInfo is already set when Init and the selection
		// handlers use it.
		liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
	}
	private void Start()
	{
		// Both subscriptions are removed in OnDestroy. AddUnlockedCharacter rebuilds the list when
		// a hero is unlocked, and the drag-tutorial event re-enters the after-dice dialogue chain.
		SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
		SessionDb.DB.CheckDragTutorial += CheckDialoguesAfterDiceScreen;
		Init(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
	}

	void OnDestroy()
	{
		// Checks for null before unsubscribing, so teardown does not throw if the database
		// singleton is already gone.
		if (SessionDb.DB != null)
		{
			SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
			SessionDb.DB.CheckDragTutorial -= CheckDialoguesAfterDiceScreen;
		}
		// ShowDialogues may have left this handler attached if the dialogues never finished, so it
		// is removed here as well.
		if (UIManager.Instance != null && UIManager.Instance.DialogueControllerInstance != null)
			UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
	}
	private bool isLevelCheckCompleted = false;
	private bool isLevelUpTutorialEnabled = false;

	private void Init(string episodeCode, string levelCode)
	{
		_episodeCode = episodeCode;
		_levelCode = levelCode;

		// Forced to true before the UI is built. setCharactersUI and LoadAvailableCharacters then
		// always skip the active custom character's entry.
		isCustomCharacterByDefault = true;
		// setData assigns a fresh array of selectedHeroCount entries, so any later call to Init
		// skips both setup steps. SceneLoading(false) still runs either way.
		if (selectedHeroesCodes == null || selectedHeroesCodes.Count() == 0)
		{
			setData();
			setUI();
		}
		UIManager.Instance.SceneLoading(false);
	}
	
	#region Set Live Event data
	private void setData()
	{
		if (!string.IsNullOrEmpty(_levelCode))
		{
			// Works on the result of Duplicate() rather than the record GetCombatById returns.
			// calculateEnemiesAvgPower later writes waveNumber into this object's enemies.
			battleInfo = GameDb.DB.GetCombatById(_levelCode).Duplicate() as CombatInfo;
		}
		// Uses the battle's noOfHeroes when it is positive. Otherwise, including when there is no
		// battle code, the squad has 4 slots.
		if (battleInfo != null && battleInfo.noOfHeroes > 0)
		{
			selectedHeroCount = battleInfo.noOfHeroes;
		}
		else
		{
			selectedHeroCount = 4;
		}
		RewardsHandler.Instance.noHeros = selectedHeroCount;
		selectedHeroesCodes = new string[selectedHeroCount];
		availableCharactersInfo.Clear();
		LiveEventsInfo liveEvent = SessionDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);
		// Outside battle-selection mode, a live event with a saved heroTeam limits the pool to
		// those heroes, and IDs that no longer resolve are dropped. Otherwise the pool is every
		// character the session has.
		if (liveEvent != null && liveEvent.heroTeam.Count > 0 && !RewardsHandler.Instance.isBattleSelection)
		{
			for (int i = 0; i < liveEvent.heroTeam.Count; i++)
			{
				CharacterInfo infoo = SessionDb.DB.GetCharacterById(liveEvent.heroTeam[i]);
				if (infoo != null)
				{
					availableCharactersInfo.Add(infoo);
				}
			}
		}
		else
		{
			availableCharactersInfo = SessionDb.DB.GetAllCharacters().ToList();
		}
		SetCharacterTypeCount();
		// Orders by Power from highest to lowest, because the comparison is y against x. For
		// example, powers 100, 300, 200 become 300, 200, 100.
		availableCharactersInfo.Sort((CharacterInfo x, CharacterInfo y) => y.Power.CompareTo(x.Power));
		var dialogueDatas = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.SelectSquad);

		// With at most one non-custom hero owned, the tutorial controller is asked to unlock its
		// tutorial character before any prompts run.
		if (SessionDb.DB.GetAllNonCustomCharacters().Count <= 1)
		{
			TutorialController.Instance.UnlockTutorialCharacter();
		}
		// When select-squad dialogues exist, they are queued and shown after half a second if the
		// door transition is already open. Otherwise they wait for the door's full-open event. The
		// dice-panel check then runs from OnFinishedDialogues instead of the delayed Invoke below.
		if (isBeforeDiceDialoguesEnabled && dialogueDatas != null && dialogueDatas.Count > 0)
		{
			UIManager.Instance.DialogueControllerInstance.AddDialougedata(dialogueDatas);
			if (UIManager.Instance.DoorManagerInstance.IsDoorOpened)
			{
				Invoke("ShowDialogues", 0.5f);
			}
			else
			{
				UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += OnFullDoorOpened;
			}
		}
		else
		{
			// Clearing the flag here means OnFinishedDialogues later goes to the drag-tutorial
			// branch instead of rechecking the dice panel.
			isBeforeDiceDialoguesEnabled = false;
			// A true result means a level-up or rank-up popup was shown and scheduled its own
			// follow-up, so the hand tutorial and dice check are skipped.
			if (!CheckLevelUpDialogueTutorial())
			{
				//#Tutorial changes
				//#Tutorial changes
                int index = TutorialController.Instance.GetTutorialCurrentGroup();
                if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
                {
					if ((index == 3 || index == 4))
					{
						ShowHandTutorial();
					}
                }
				// Invoke finds the method by its name string after 1 second. Renaming
				// CheckDicePanelCondition would stop this call with no compile error.
				base.Invoke ("CheckDicePanelCondition", 1f);
			}
		}
		if (battleInfo != null) calculateEnemiesAvgPower();
		// A hard-mode star requirement of 0 sets setDescription. The flag is only stored here.
		if (battleInfo != null && battleInfo.hardModeStarRequirement == 0)
		{
			setDescription = true;
		}
		addEnemies();
	}

	private void addEnemies()
	{
		// Needs an AsyncPVPController on the GameManager object. A non-null revangeUser switches
		// this screen to that user's team as the enemy side.
		AsyncPVPController controller = GameManager.Instance.GetComponent<AsyncPVPController>();

		PVPUser revange = controller.revangeUser;

		if (revange != null)
		{
			if (revange.myTeam == null) 
			{
				// Random.Range with int arguments excludes the upper bound, so result is 1 to 99.
				// Values 1–10 give 1 enemy, 11–30 give 2, and 31–99 give 3, which is 10, 20 and 69
				// of the 99 outcomes.
				int result = UnityEngine.Random.Range(1,100);
				
				if(result <= 10)
				{
					result = 1;
				}
				else if(result <= 30)
				{
					result = 2;
				}
				else
				{
					result = 3;
				}
			 	SessionDb.DB.enemies = Utility.GetRandomCharactersForLiveEvent(result);
				revange.myTeam = new string[SessionDb.DB.enemies.Length];

				for (int j = 0; j < SessionDb.DB.enemies.Length; j++)
				{
					// Encodes each generated enemy as "id|Level", for example "abc|3". The entries
					// are joined with commas and parsed back by GetTeamFromProtocol, so myTeamInfo
					// comes from the same text format as a stored team.
					revange.myTeam[j] = SessionDb.DB.enemies[j].id + "|" + SessionDb.DB.enemies[j].Level;
				}
				revange.myTeamInfo = Utility.GetTeamFromProtocol(String.Join(",",revange.myTeam));
			}
			else
			{
				// Only this branch, where the team already existed, appends to enemiesInfo. Null
				// entries in myTeamInfo are skipped.
				SessionDb.DB.enemies = revange.myTeamInfo;
				for (int i = 0; i < revange.myTeamInfo.Length; i++)
				{
					CharacterInfo enemy = revange.myTeamInfo[i];

					if (enemy != null)
					{
						CombatCharacterInfo combatInfo = new CombatCharacterInfo
						{
							id           = enemy.id,
							level        = enemy.level,
							characterLevel        = enemy.level,
							rank         = enemy.rank,
							artifacts    = enemy.artifacts.Map(ar => new CombatArtifactInfo() { id = ar.id }),
							tricks       = enemy.tricks.Map(tr => new CombatArtifactInfo() { id = tr.id }),
						};
						enemiesInfo.Add(combatInfo);
					}



				}

			}
           
			
		}
		
	}
	private void SetCharacterTypeCount()
	{
		// Counts how many squad slots demand each type. For example, requirements [Might, Any,
		// Might] give mightChar 2 and anyChar 1. Types outside the five listed, including Any, go
		// to anyChar.
		WizardController.CharacterType charType = WizardController.CharacterType.Any;
		if (battleInfo != null)
		{
			for (int i = 0; i < battleInfo.heroesRequirements.Length; i++)
			{
				charType = battleInfo.heroesRequirements[i];
				switch (charType)
				{
					case WizardController.CharacterType.Might:
						mightChar++;
						break;
					case WizardController.CharacterType.Magic:
						magicChar++;
						break;
					case WizardController.CharacterType.Science:
						scienceChar++;
						break;
					case WizardController.CharacterType.Dark:
						darkChar++;
						break;
					case WizardController.CharacterType.Fire:
						fireChar++;
						break;
					default:
						anyChar++;
						break;
				}
			}

			// Only runs when a battle record exists. Without one, requireSlots keeps its previous
			// value.
			CheckTotalRequiredSlots();
		}
	}

	private void OnFullDoorOpened(Scenes sceneId)
	{
		// Unsubscribes before showing, so a later door-open event does not show the dialogues
		// again.
		UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= OnFullDoorOpened;
		ShowDialogues();
	}

	private void ShowDialogues()
	{
		// Subscribing before ShowDialogue makes sure the end-of-dialogue callback is attached
		// before the queue can empty.
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedDialogues;
		UIManager.Instance.DialogueControllerInstance.ShowDialogue();
	}

	/// <summary>
	/// Continues the prompt chain when the queued dialogues end. The first time it goes to the
	/// dice-panel check. After that it goes to the drag-tutorial check. During tutorial groups 3
	/// and 4 it also shows the hand.
	/// </summary>
	private void OnFinishedDialogues()
	{
		//#Tutorial changes
		//#Tutorial changes
		int index = TutorialController.Instance.GetTutorialCurrentGroup();
        if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
        {
			if ((index == 3 || index == 4))
			{
				ShowHandTutorial();
			}
        }
		// Detaches itself so each ShowDialogues call gets exactly one completion callback.
		UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
		if (isBeforeDiceDialoguesEnabled)
		{
			isBeforeDiceDialoguesEnabled = false;
			CheckDicePanelCondition();
		}
		else
		{
			CheckDragTutorial();
		}
	}

	private void CheckDicePanelCondition()
	{
		CheckDialoguesAfterDiceScreen();
	}

	/// <summary>
	/// IsBeforeDiceTutsEnabled is true once the tutorial is completed or the group index is 5 or
	/// higher. The panel opens only if none is tagged in the scene, a reward is claimable, and the
	/// HardModeEnable tutorial is not running. Otherwise the after-dice dialogue check runs
	/// directly.
	/// </summary>
	private void ShowDiceCharacterPanel()
	{
		bool IsBeforeDiceTutsEnabled = TutorialController.Instance.sessionInfo.IsTutorialCompleted || !(TutorialController.Instance.GetTutorialCurrentGroup() < 5);
		if (GameObject.FindWithTag("DicePanel") == null &&  isReadyToclaim && IsBeforeDiceTutsEnabled && TutorialController.Instance.DynamicTutorialName != "HardModeEnable")
		{
			GameObject dicePanel = Globals.Instance.dicePanelObject;
			// Reuses the shared panel from Globals when there is one, and only loads the prefab
			// when there is not.
			if (dicePanel == null)
				dicePanel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
			dicePanel.SetActive(true);
			dicePanel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
			dicePanel.GetComponent<DicePanel>().SetData("Select_Squad");
		}
		else
		{
			CheckDialoguesAfterDiceScreen();
		}
	}

	/// <summary>
	/// Also runs when SessionDb raises CheckDragTutorial. If after-dice dialogues exist they are
	/// shown, and their end returns to CheckDragTutorial through OnFinishedDialogues. Otherwise the
	/// level-up check runs, and the drag check follows when it shows nothing.
	/// </summary>
	private void CheckDialoguesAfterDiceScreen()
	{
		List<DialogueData> dialogueDatas = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.SelectSquadAfterDiceScreen);
		bool IsAfterDiceTutsEnabled = true;
		if (IsAfterDiceTutsEnabled && dialogueDatas != null && dialogueDatas.Count > 0)
		{
			UIManager.Instance.DialogueControllerInstance.AddDialougedata(dialogueDatas);
			ShowDialogues();
		}
		//#Tutorial changes
		//#Tutorial changes
		else if (!CheckLevelUpDialogueTutorial())
		{
			CheckDragTutorial();
		}
	}

	private void CheckDragTutorial()
	{
		int index = TutorialController.Instance.GetTutorialCurrentGroup();
		// && binds tighter than ||, so this reads as: tutorial not completed and group 4 or 5, or
		// the HardModeEnable dynamic tutorial is running.
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (index == 4 || index == 5) || TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
		{
			ShowHandTutorial();
		}
		else
		{
			CheckCharacterUpgradeTutorial();
		}
	}
	private void ShowDragHandTutorial()
	{
		if (GameObject.FindGameObjectWithTag("TutorialHand") == null)
		{
			// Marks a dynamic tutorial named CharacterDrag as running. SetSelectedHero and
			// OnHeroSelection look for that name to remove the hand and complete the step.
			TutorialController.Instance.IsDynamicTutorialRunning = true;
			TutorialController.Instance.DynamicTutorialName = "CharacterDrag";

			GameObject hand = Globals.Instance.tutorialHandObject;
			if (hand == null)
				hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			hand.SetActive(true);
			Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
			hand.transform.SetParent(canvas.transform, false);
			hand.transform.SetAsLastSibling();
			Vector2 position = new Vector2(-300, 200);
			hand.transform.GetComponent<RectTransform>().anchoredPosition = position;
			// Counts the siblings before the first active child whose name contains
			// selectedCharacterCell. With 0 the hand plays Moving, otherwise MovingNextSlot.
			int previousInactiveCharacterCells = 0;
			foreach (Transform transform in SelectedHeroCellCache.transform.parent)
			{
				if (transform.gameObject.name.Contains("selectedCharacterCell"))
				{
					if (transform.gameObject.activeSelf)
						break;
				}
				previousInactiveCharacterCells++;
			}

			if (previousInactiveCharacterCells == 0)
			{
				hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
			}
			else
			{
				hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("MovingNextSlot");
			}
		}
	}
	private void ShowHandTutorial()
	{
		// Only one tutorial hand may exist. Returning early keeps repeated calls from re-parenting
		// or restarting it.
		if (GameObject.FindGameObjectWithTag("TutorialHand") != null)
			return;
		GameObject hand = Globals.Instance.tutorialHandObject;
		if (hand == null)
			hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
		hand.SetActive(true);
		Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
		hand.transform.SetParent(canvas.transform, false);
		hand.transform.SetAsLastSibling();
		Vector2 position = new Vector2(-300, 200);
		hand.transform.GetComponent<RectTransform>().anchoredPosition = position;
		// Same sibling count as in ShowDragHandTutorial. Children whose names lack
		// selectedCharacterCell are counted too, until an active matching cell stops the loop.
		int tempIndex = 0;
		foreach (Transform transform in SelectedHeroCellCache.transform.parent)
		{
			if (transform.gameObject.name.Contains("selectedCharacterCell"))
			{
				if (transform.gameObject.activeSelf)
					break;
			}
			tempIndex++;
		}
		if (tempIndex == 0)
		{
			hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
		}
		else
		{
			hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("MovingNextSlot");
		}
	}
	#endregion
	#region Set UI
	private void setUI()
	{
		Debug.Log("inside the Set UI");
		string temp = Utility.GetActiveCustomCharacter();//NEW
		setCharactersUI(temp);
		SetEnemyAndRewardsUI();
		// With fewer than 3 available heroes, vertical scrolling is turned off.
		if (availableCharactersInfo.Count < 3)
		{
			scrollRect.vertical = false;
		}
	}
	private void setCharactersUI(string selectedCustomCharactercode)
	{
		foreach (CharacterInfo info in availableCharactersInfo)//availableCharactersInfo contains custom character as well
		{
			string characterCode = info.id;
			// The entry with ID "o615" is compared using the active custom character's code, so
			// that entry is skipped while isCustomCharacterByDefault is set. The cell is still
			// initialised with info.id.
			if (info.id == "o615")
				characterCode = selectedCustomCharactercode;//NEW
			if (isCustomCharacterByDefault)
			{
				if (characterCode == selectedCustomCharactercode)
					continue;
			}
			LiveEventCSCharacterCell lvCSCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
			lvCSCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
			lvCSCharacterCell.InIt(info.id, info, this,false);
		}
		AvailableCharacterCellCache.SetActive(false);
		// Keeping the hidden template as the last child is what lets later rebuilds delete
		// children 0 to childCount - 2 without touching it.
		AvailableCharacterCellCache.transform.SetAsLastSibling();

		// This local shadows the battleInfo field and is read straight from GameDb, without the
		// Duplicate() used in setData.
		CombatInfo battleInfo = GameDb.DB.GetCombatById(_levelCode);
		heroSquadCells = new LiveEventCSCharacterCell[selectedHeroCount];
		for (int index = 0; index < selectedHeroCount; index++)
		{
			LiveEventCSCharacterCell lvCSCharacterCell = Instantiate(SelectedHeroCellCache).GetComponent<LiveEventCSCharacterCell>();
			lvCSCharacterCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);
			heroSquadCells[index] = lvCSCharacterCell;
			lvCSCharacterCell.HeroSquadCell = true;
			// Slots are drawn at 70% scale when there are exactly 5 of them.
			if (selectedHeroCount == 5)
			{
				lvCSCharacterCell.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 1f);
			}

			// Slot i takes the battle's i-th type requirement. Slots beyond the requirement array,
			// or all slots when there is no battle record, accept Any.
			if (battleInfo != null && index < battleInfo.heroesRequirements.Length)
			{
				lvCSCharacterCell.sCharacterType = battleInfo.heroesRequirements[index];
				lvCSCharacterCell.characterType = battleInfo.heroesRequirements[index];
			}
			else
			{
				lvCSCharacterCell.sCharacterType = WizardController.CharacterType.Any;
				lvCSCharacterCell.characterType = WizardController.CharacterType.Any;
			}

			if (lvCSCharacterCell.sCharacterType != WizardController.CharacterType.Any && lvCSCharacterCell.bgCard != null)
			{
				// Typed slots get a background sprite whose file name ends with the type's integer
				// value. Any slots keep the template's background.
				lvCSCharacterCell.bgCard.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)(lvCSCharacterCell.sCharacterType));
			}
		}
		SelectedHeroCellCache.SetActive(false);
	}
	private void AddUnlockedCharacter(string code)
	{
		CharacterInfo info = SessionDb.DB.GetCharacterById(code);
		if (info != null && AvailableCharacterCellCache != null)
		{
			availableCharactersInfo.Add(info);
			// The new hero is inserted into the pool, which is re-sorted by Power before the list
			// is rebuilt.
			availableCharactersInfo.Sort((CharacterInfo x, CharacterInfo y) => y.Power.CompareTo(x.Power));
			// Destroy takes effect at the end of the frame, so the old cells still exist while
			// LoadAvailableCharacters adds new ones. The loop bound is read before any new cell is
			// added.
			for (int index = 0; index < AvailableCharacterCellCache.transform.parent.childCount - 1; index++)
			{
				Destroy(AvailableCharacterCellCache.transform.parent.GetChild(index).gameObject);
			}
			string temp = Utility.GetActiveCustomCharacter();//NEW CUSTOM CHARACTER
			LoadAvailableCharacters(temp);
		}
		// Recomputed on every unlock, because owning another hero of a required type can raise the
		// number of fillable slots.
		CheckTotalRequiredSlots();
	}

	private void SetEnemyAndRewardsUI()
	{
	}
	#endregion

	#region Set data on char selection
	private void CheckTotalRequiredSlots()
	{
		// requireSlots starts at 4 and loses one per required slot of a type the player does not
		// own enough of. For example, magicChar 2 with 1 magic hero owned gives 4 - 1 = 3.
		// darkChar 1 with 0 owned then gives 2. When none are owned, the inner else gives the same
		// result as subtracting the shortfall.
		int dark = SessionDb.DB.GetCharactersByType(WizardController.CharacterType.Dark).Count;
		int fire = SessionDb.DB.GetCharactersByType(WizardController.CharacterType.Fire).Count;
		int magic = SessionDb.DB.GetCharactersByType(WizardController.CharacterType.Magic).Count;
		int might = SessionDb.DB.GetCharactersByType(WizardController.CharacterType.Might).Count;
		int science = SessionDb.DB.GetCharactersByType(WizardController.CharacterType.Science).Count;
		requireSlots = 4;
		if (magicChar > 0)
		{
			if (magicChar > magic)
			{
				if (magic > 0)
				{
					requireSlots -= (magicChar - magic);
				}
				else
				{
					requireSlots -= magicChar;
				}
			}
		}
		if (darkChar > 0)
		{
			if (darkChar > dark)
			{
				if (dark > 0)
				{
					requireSlots -= (darkChar - dark);
				}
				else
				{
					requireSlots -= darkChar;
				}

			}
		}
		if (mightChar > 0)
		{
			if (mightChar > might)
			{
				if (might > 0)
				{
					requireSlots -= (mightChar - might);
				}
				else
				{
					requireSlots -= mightChar;
				}
			}

		}
		if (fireChar > 0)
		{
			if (fireChar > fire)
			{
				if (fire > 0)
				{
					requireSlots -= (fireChar - fire);
				}
				else
				{
					requireSlots -= fireChar;
				}
			}

		}
		if (scienceChar > 0)
		{
			if (scienceChar > science)
			{
				if (science > 0)
				{
					requireSlots -= (scienceChar - science);
				}
				else
				{
					requireSlots -= scienceChar;
				}
			}

		}
	}

	/// <summary>
	/// A hero dropped on a squad slot leaves the available list, and the hero it replaces, if
	/// any, returns to it.
	/// </summary>
	protected void SwapDroppedHeroInAvailable(CharacterInfo dropped, CharacterInfo replaced)
	{
		availableCharactersInfo.Remove(dropped);
		// The replaced hero is returned only if it exists, is not the dropped hero itself, and is
		// not already in the list, so the pool never holds the same entry twice.
		if (replaced != null && replaced != dropped && !availableCharactersInfo.Contains(replaced))
			availableCharactersInfo.Add(replaced);
	}

	/// <summary>
	/// Handles a hero dropped onto detectedObject. The drop succeeds if the slot accepts Any or the
	/// hero's own type. It then fills the slot, swaps the pool entries, shows the cell the slot
	/// held before and hides the dragged cell. A type mismatch produces a "Drag and drop" message
	/// instead. In either case it then re-evaluates the battle button and tutorial state.
	/// </summary>
	public virtual void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, LiveEventCSCharacterCell newCharacterCell)
	{
		LiveEventCSCharacterCell cell = detectedObject.GetComponent<LiveEventCSCharacterCell>();
		LiveEventCSCharacterCell previousCell = null;

		if (cell != null)
		{
			if (cell.sCharacterType == WizardController.CharacterType.Any || cell.sCharacterType == data.characterType)
			{
				// The slot's old code is read before InIt overwrites it, so the replaced hero can
				// be returned to the pool.
				string previousCode = cell.CharacterCode;
				cell.InIt(characterCode, data, this, true);
				cell.slotFilled = true;
				SwapDroppedHeroInAvailable(data, SessionDb.DB.GetCharacterById(previousCode));
				int siblingIndex = cell.transform.GetSiblingIndex();
				// The slot's array index is its sibling index minus one, so the slot parent's
				// child at index 0 is not a slot. For example, sibling 1 writes entry 0.
				selectedHeroesCodes[siblingIndex - 1] = characterCode;
				previousCell = cell.setGetPreviousAvailableCharacter(newCharacterCell);
				if (previousCell != null)
				{
					previousCell.gameObject.SetActive(true);
					previousCell.transform.localScale = Vector3.one;
				}

				if (newCharacterCell.gameObject.activeSelf)
				{
					newCharacterCell.gameObject.SetActive(false);
				}

			}
			else
			{
				StartCoroutine(GenerateGameText("Drag and drop " + cell.characterType + " type", Vector3.zero, Color.white, 0.1f));
			}
		}
		// The number of heroes needed is capped by the characters the player owns, minus one. For
		// example, noOfHeroes 4 with 3 characters gives min(4, 2) = 2. This line dereferences the
		// battleInfo field, so a battle record must exist.
		int reqHeros = Mathf.Min(battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length - 1);

		// Enables the button when the filled count reaches either reqHeros or requireSlots. This
		// method only turns the button on.
		if (Array.FindAll(selectedHeroesCodes, s => s != null).Length == reqHeros || requireSlots == Array.FindAll(selectedHeroesCodes, s => s != null).Length)
		{
			BattleButton.interactable = true;
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");

			if (cheatButton != null)
			{
				cheatButton.interactable = true;
				cheatButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
			}
		}

		calculateDifficultyPercentage();
		//#Tutorial changes
		//#Tutorial changes
		int tempCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
		if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
		{
			if ((tempCurrentGroup == 3 || tempCurrentGroup == 4 || tempCurrentGroup == 5))
			{
				// During tutorial groups 3 to 5, the step counts as completed only when the drop
				// went to an empty slot, meaning no previous cell came back.
				if (previousCell == null)
					TutorialController.Instance.SetTutorialStepCompleted();
				TutorialController.Instance.RemoveUIHand();
			}
			else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
			{
				TutorialController.Instance.RemoveUIHand();
				TutorialController.Instance.SetTutorialStepCompleted();
			}
			else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
			{
				TutorialController.Instance.RemoveUIHand();
			}
		}
		else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
		{
			TutorialController.Instance.RemoveUIHand();
			TutorialController.Instance.SetTutorialStepCompleted();
		}
		// For showing dialogue before HardModeEnable starts running
		else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
		{
			TutorialController.Instance.RemoveUIHand();
		}

		ShowDailogue();
		ShowBattleHand();
	}
	private void LiveEventAnalytics()
	{
		Dictionary<string, object> analyticsParams = new Dictionary<string, object>();

		// Reads the squad from SessionDb.DB.SelectedHeroesCodes, so BattleButtonClick must store
		// the squad there before calling this.
		List<CharacterInfo> charInfos = SessionDb.DB.GetAllCharacters().ToList();

		string[] squadCodes = SessionDb.DB.SelectedHeroesCodes;

		// Get selected Heroes ingo
		List<CharacterInfo> selectedInfos = charInfos.Where(info => squadCodes.Contains(info.id)).ToList();

		int __playerLevel = Utility.GetCharacterLevel("o615", true);
		int neededXP = Utility.GetCharacterLevelXp(__playerLevel + 1) - Utility.GetCharacterXp("o615", true);

		// A negative remaining XP is reported as 1.
		if (neededXP < 0)
		{
			neededXP = 1;
		}

		// Get available dice
		int availableDice = SessionDb.DB.GetAllTreasureDice().Count();

		Dictionary<string, string> character_dictionary = new Dictionary<string, string>();
		for (int i = 0; i < selectedInfos.Count; i++)
		{
			character_dictionary.Add("name_" + selectedInfos[i].id, selectedInfos[i].name);
			character_dictionary.Add("level_" + selectedInfos[i].id, selectedInfos[i].Level.ToString());

			if (selectedInfos[i].tresureChest != null && selectedInfos[i].tresureChest.Count > 0)
			{
				character_dictionary.Add("diceAssignedStatus_" + selectedInfos[i].id, "1");
				availableDice++;
			}
			else
			{
				character_dictionary.Add("diceAssignedStatus_" + selectedInfos[i].id, "0");
			}
		}

		// This local shadows the field and is read from GameDb. Its name and dates are read
		// without a null check, so the event must exist there.
		LiveEventsInfo liveEventInfo = GameDb.DB.GetLiveEventById(RewardsHandler.Instance.episodeCode);

		CharacterInfo[] characters = new CharacterInfo[squadCodes.Length];
		int currentEpisode = SessionDb.DB.GetCurrentEpisodeIndex();
		// The node number is the finished-level count from
		// GetFinishedLevelsInEpisode(currentEpisode - 1) plus one.
		int currentNode = (SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisode - 1)) + 1;

		float totalHeroesPower = 0;
		for (int i = 0; i < squadCodes.Length; i++)
		{
			if (!string.IsNullOrEmpty(squadCodes[i]))
			{
				characters[i] = SessionDb.DB.GetCharacterById(squadCodes[i]);
				totalHeroesPower += characters[i].Power;
			}
		}

		analyticsParams.Add("currentPlayerLevel", __playerLevel.ToString());
		analyticsParams.Add("liveEventName", liveEventInfo.name);
		analyticsParams.Add("liveEventChapterName", _levelCode);
		analyticsParams.Add("liveEventChapterNode", SessionDb.DB.liveEventBattleNode.ToString());
		analyticsParams.Add("startDuration", liveEventInfo.eventStartDate);
		analyticsParams.Add("eventDuration", liveEventInfo.timeForEvent);
		analyticsParams.Add("currentEpisodeName", currentEpisode.ToString());
		analyticsParams.Add("currentNode", currentNode.ToString());
		analyticsParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
		analyticsParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
		AnalyticsManager.FireAnalyticsEvent("Live_Episode_Battle_Start", analyticsParams);
	}
	#endregion

	#region BattleButtonClick
	/// <summary>
	/// Without internet access it goes back through the HUD and shows the no-connection alert. With
	/// access it either starts the battle or shows how many more lives are needed. Either way, the
	/// tutorial steps below are then marked completed.
	/// </summary>
	public void BattleButtonClick(bool isCheating)
	{
		if (Utility.IsInternetAvailable())
		{
			GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
			// Battle needs at least its cost in lives, which it takes, as the story squad does; otherwise an alert
			// shows the shortfall.
			if (SessionDb.DB.currency.Get(CurrencyType.Lives) >= battleInfo.cost)
			{
				SessionDb.DB.currency.Deduct(CurrencyType.Lives, battleInfo.cost, "Live");
				// Drops the open slots, so the session receives only the chosen codes, packed
				// together. For example, [a, null, b, null] becomes [a, b].
				selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
				SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;
				// Get selected Heroes info
				bool allHeroesCompleteDice = false;
				// Stops at the first hero with an empty treasure chest, leaving the flag false. It
				// ends true only if every resolved hero has a non-empty chest.
				for (int i = 0; i < selectedHeroesCodes.Length; i++)
				{
					CharacterInfo info = null;
					info = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
					if (info != null)
					{
						if (info.tresureChest.Count == 0)
						{
							allHeroesCompleteDice = false;
							break;
						}
						else
						{
							allHeroesCompleteDice = true;
						}
					}
				}

				GameManager.Instance.combatMode = CombatMode.NormalMode;
				TutorialController.Instance.CheckAndSetUpGestureList(selectedHeroesCodes);
				TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);

				// Writes the screen's episode and battle codes back to RewardsHandler, so the
				// combat scene reads the codes this screen was built for.
				RewardsHandler.Instance.battleCode = _levelCode;
				RewardsHandler.Instance.episodeCode = _episodeCode;

				Dictionary<string, object> analyticsParams = new Dictionary<string, object>();
				analyticsParams.Add("episodeCode", RewardsHandler.Instance.episodeCode);
				analyticsParams.Add("episodeNode", RewardsHandler.Instance.battleCode);

				int tempCharLevel = Utility.GetCharacterLevel("o615", true);
				analyticsParams.Add("currentPlayerLevel", tempCharLevel.ToString());
				analyticsParams.Add("numberOfHeroes", SessionDb.DB.SelectedHeroesCodes.Length);

				// Replay means this story battle is already completed. The choice between the two
				// analytics events depends on that.
				bool IsReplayMode = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
				analyticsParams.Add("isReplayMode", IsReplayMode == true ? 1 : 0);

				analyticsParams.Add("difficulty", GameManager.Instance.combatDifficulty == CombatDifficulty.Hard ? "hard" : "easy");
				analyticsParams.Add("bucketName", SessionDb.DB.userInfo.bucketName);
				analyticsParams.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);

				if (IsReplayMode)
				{
					AnalyticsManager.FireAnalyticsEvent("Story_Battle_Replay", analyticsParams);
				}
				else
				{
					AnalyticsManager.FireAnalyticsEvent("Story_Battle_Start", analyticsParams);
				}

				if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
				{
					AnalyticsManager.FireAnalyticsEvent("Battle_Difficulty_Hard", analyticsParams);
				}
				else
				{
					AnalyticsManager.FireAnalyticsEvent("Battle_Difficulty_Easy", analyticsParams);
				}

				/*LiveEventAnalytics*/
				LiveEventAnalytics();

				// The coroutine delays the scene change, so the button sound and the alerts or
				// analytics above run first.
				StartCoroutine(InvokeCombat(isCheating));
			}
			else
			{
				int needed = battleInfo.cost - SessionDb.DB.currency.Get(CurrencyType.Lives);
				GameManager.Instance.alertController.ShowCurrencyAlert(LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreEnergy"), AlertType.NotEnough, CurrencyType.Lives, needed);
			}
			Utility.RemoveTutorialDialogue();
			//#Tutorial changes
			//#Tutorial changes
			int tempCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
			if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
			{
				if ((tempCurrentGroup == 3 || tempCurrentGroup == 4 || tempCurrentGroup == 5))
				{
					TutorialController.Instance.SetTutorialStepCompleted();
				}
			}
			if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable") // This If conditions is for, when user clicks on hard mode button or tricks tab button and play is clicked
			{
				TutorialController.Instance.SetTutorialStepCompleted();
			}
		}
		else
		{
			if (UIManager.Instance.HudControllerInstance != null)
			{
				UIManager.Instance.HudControllerInstance.BackClick();
			}
			GameManager.Instance.alertController.ShowNoInternetConnectionAlert();
		}
	}

	/// <summary>
	/// After 0.6 seconds it starts the loader. In the normal path, LoadCombat runs synchronously up
	/// to its first yield. CombatType is set next, before the scene loads on the following frame.
	/// </summary>
	private IEnumerator InvokeCombat(bool isCheating)
	{
		yield return new WaitForSeconds(.6f);

		if (isCheating)
		{
			StartCoroutine(LoadCheat());
		}
		else
		{
			StartCoroutine(LoadCombat());
			GameManager.Instance.CombatType = CombatGamePlayType.LiveEventCombat;
		}
		yield return null;
	}

	void ShowCoinsAnimation(int count)
	{
		GameObject obj = Instantiate(Resources.Load("Prefabs/UI/DailyReward/MovableReward")) as GameObject;
		// The reward sprite goes under the HUD's TopHUD child when a HUD exists. Otherwise it goes
		// under a canvas child named Level, which is then brought to the front, when the canvas
		// has any children. Otherwise it goes directly under the canvas.
		if (UIManager.Instance.HudControllerInstance != null)
		{
			obj.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform, false);
		}
		else if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
		{
			GameObject tempLevelObj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
			obj.transform.SetParent(tempLevelObj.transform, false);
			tempLevelObj.transform.SetAsLastSibling();
		}
		else
		{
			obj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
		}
		// Placed first among its siblings and reset to unit scale at the parent's origin before
		// the curve animation starts.
		obj.transform.SetAsFirstSibling();
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		// Sprite sprite,GameObject sourceBtn, Destination destination, int rewardCount,Action callBack, bool hasParentCanvas
		obj.GetComponent<MoveRewardsOnCurve>().Init(rewardIcon.sprite,
													rewardIcon.gameObject,
													Destination.Lives,
													count);
	}
	/// <summary>
	/// Clears any tutorial hand and dialogue, then always opens the dice panel.
	/// ShowDiceCharacterPanel, by contrast, first checks tags, claim state and tutorial progress.
	/// </summary>
	public void ShowWarningDice()
	{
		TutorialController.Instance.RemoveUIHand();
		Utility.RemoveTutorialDialogue();
		GameObject dicePanel = Globals.Instance.dicePanelObject;
		if (dicePanel == null)
			dicePanel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
		dicePanel.SetActive(true);
		dicePanel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
		dicePanel.GetComponent<DicePanel>().SetData("Select_Squad");
	}
    
	private IEnumerator LoadCombat()
	{

		// When the dice tutorial applies to this battle at the current difficulty, its completed
		// flag is cleared, so combat can run it again.
		if (TutorialController.Instance.IsDiceTutorialEnabled(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, GameManager.Instance.combatDifficulty == CombatDifficulty.Hard))
		{
			TutorialController.Instance.sessionInfo.isDiceTutorialCompleted = false;
		}

		// Waits one frame before tearing down the menu and loading the combat scene.
		yield return null;

		UIManager.Instance.HomeClick();

		UIManager.Instance.CreateScreen("BattleScreen/CombatScene", true, true);

		GameManager.Instance.LoadCharacterAssets();
		GameManager.Instance.LoadScene(Scenes.Combat);

		// Runs after the scene load request to release assets that nothing references any more.
		Resources.UnloadUnusedAssets();
	}

	private IEnumerator LoadCheat()
	{
		yield return null;
	}

	#endregion

	#region additional functionalites
	private void calculateEnemiesAvgPower()
	{
		int enemiesCount = 0;
		string language = LocalizationManager.Instance.GetCurrentLanguage();
		// Walks every wave and every character in it. Each one's Power is added to
		// enemiesAvgPower, its waveNumber is set to its 1-based wave, and it is appended to
		// enemiesInfo. For example, waves [100, 200] and [300] give 600, with wave numbers 1, 1
		// and 2.
		for (int i = 0; i < battleInfo.enemies.Length; i++)
		{
			enemiesCount += battleInfo.enemies[i].characters.Length;
			for (int j = 0; j < battleInfo.enemies[i].characters.Length; j++)
			{
				// Looks up each enemy in GameDb by ID. An ID missing there would fail on the Power
				// read.
				enemiesAvgPower += GameDb.DB.GetCharacterById(battleInfo.enemies[i].characters[j].id).Power;
				battleInfo.enemies[i].characters[j].waveNumber = i + 1;
				enemiesInfo.Add(battleInfo.enemies[i].characters[j]);
			}

		}
	}

	public void calculateDifficultyPercentage()
	{
		float totalPercentage = 15;
		float setError = 20;
		float setCorrect = 25;
		float heroCount = 1;

		// Averages squad power over every slot, empty ones included. For example, 4 slots holding
		// 300 and 100 give 400 / 4 = 100. Against enemiesAvgPower 50 that is (100 - 50) / 100 *
		// 100 = 50 percent, and setCorrect rises by 50 / 3 to about 41.7.
		CharacterInfo[] characters = new CharacterInfo[selectedHeroesCodes.Length];
		float totalHeroesPower = 0;
		for (int i = 0; i < selectedHeroesCodes.Length; i++)
		{
			if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
			{
				characters[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
				totalHeroesPower += characters[i].Power;
				bool isDamageOnlyCooldown = false;
				// The flag is overwritten for each attack, so the last entry in baseAttackInfo
				// decides it. It is true when every damage in that attack is Stun or Cooldown.
				for (int j = 0; j < characters[i].baseAttackInfo.Length; j++)
				{
					AttackDamage[] attackDamage = characters[i].baseAttackInfo[j].Damages;
					isDamageOnlyCooldown = Array.TrueForAll(attackDamage, value => value.damageType == AttackDamage.DamageType.Stun || value.damageType == AttackDamage.DamageType.Cooldown);
				}
				if (isDamageOnlyCooldown)
				{
					totalPercentage += 2;
					setCorrect -= 2;
				}
			}
		}
		totalHeroesPower /= selectedHeroesCodes.Length;
		if (totalHeroesPower >= enemiesAvgPower)
		{
			float totalPercentage1 = (totalHeroesPower - enemiesAvgPower) / totalHeroesPower * 100;
			setCorrect += totalPercentage1 / 3;
		}
		else
		{
			float totalPercentage1 = (enemiesAvgPower - totalHeroesPower) / enemiesAvgPower * 100;
			setCorrect -= totalPercentage1 / 3;
		}
	}
	IEnumerator SetWinChances(float totalPercentage)
	{
		yield return null;
	}

	public void TutorialStepOver()
	{
		// Skips the template kept as the last child of the available-hero parent; every other child
		// must carry a LiveEventCSCharacterCell or GetComponent returns null here.
		for (int index = 0; index < AvailableCharacterCellCache.transform.parent.childCount - 1; index++)
		{
			AvailableCharacterCellCache.transform.parent.GetChild(index).GetComponent<LiveEventCSCharacterCell>().EnableDrag();
		}
	}

	//#Tutorial changes
	//#Tutorial changes
	private void ShowBattleHand()
	{
		TutorialController tutorialController = TutorialController.Instance;
		int currentStep = tutorialController.GetTutorialCurrentStep();
		int currentGroup = tutorialController.GetTutorialCurrentGroup();
		int reqHeros = Mathf.Min(battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length - 1);
		int filledHeros = Array.FindAll(selectedHeroesCodes, s => s != null).Length;
		bool isHardTutorial = tutorialController.DynamicTutorialName == "HardModeEnable" && filledHeros == reqHeros;
		// The Battle button hand appears at group 3 step 6, group 4 step 7 or group 5 step 7, or
		// during HardModeEnable once every required slot is filled. In that last case the step is
		// also completed here.
		if ((currentGroup == 3 && currentStep == 6) || (currentGroup == 4 && currentStep == 7) || (currentGroup == 5 && currentStep == 7) || isHardTutorial)
		{
			GameObject hand = Globals.Instance.tutorialHandObject;
			if (hand == null)
				hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
			hand.SetActive(true);
			Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
			hand.transform.SetParent(canvas.transform, false);
			hand.transform.SetAsFirstSibling();
			if (isHardTutorial)
			{
				tutorialController.SetTutorialStepCompleted();
			}

			// Converts the button's world position into root space and offsets it by (125, -25) so
			// the tapping hand sits beside the button.
			Vector2 position = (Vector2)(BattleButton.transform.root.InverseTransformPoint(BattleButton.transform.position) + new Vector3(125, -25, 0));
			hand.transform.GetComponent<RectTransform>().anchoredPosition = position;
			hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
		}
		else if ((currentGroup == 4 && currentStep == 5) || tutorialController.DynamicTutorialName == "HardModeEnable")
		{
			ShowHandTutorial();
		}
	}

	private void ShowDailogue()
	{
		int currentStep = TutorialController.Instance.GetTutorialCurrentStep();
		int currentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
		// Group 3 step 5 shows the step's localized hint bottom-left, completes the step and
		// brings the popup to the front. Groups 4 and 5 at step 6 only complete the step.
		if (currentGroup == 3 && currentStep == 5)
		{
			TutorialStep info = TutorialController.Instance.GetStep();
			HintPopUp tempPopUp = TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.BottomLeft, LocalizationManager.Instance.GetText(info.localizationKey));
			TutorialController.Instance.SetTutorialStepCompleted();
			tempPopUp.transform.SetAsLastSibling();
		}
		else if ((currentGroup == 4 && currentStep == 6) || (currentGroup == 5 && currentStep == 6))
		{
			TutorialController.Instance.SetTutorialStepCompleted();
		}
	}

	public IEnumerator GenerateGameText(string type, Vector3 position, Color color, float delay = 0)
	{
		yield return new WaitForSeconds(delay);
	}

	public void WaveTabClick(Toggle toggle)
	{
		if (toggle.isOn)
		{
			// The toggle's GameObject name must be an integer wave number. int.Parse throws
			// FormatException otherwise.
			int buttonId = int.Parse(toggle.gameObject.name);
			// Shows only the enemy cells mapped to the chosen wave and hides all others.
			foreach (KeyValuePair<CSEnemyCell, int> entry in enemiesObjects)
			{
				if (entry.Value == buttonId)
				{
					entry.Key.gameObject.SetActive(true);
				}
				else
				{
					entry.Key.gameObject.SetActive(false);
				}
			}
		}
	}
	private void CheckCharacterUpgradeTutorial()
	{
	}
	private bool CheckLevelUpDialogueTutorial()
	{
		// The checks below run once per screen instance. Every later call returns false, so
		// callers go straight on to their drag or hand prompts.
		if (isLevelCheckCompleted)
		{
			return false;
		}
		isLevelCheckCompleted = true;


		TutorialController tutorialController = TutorialController.Instance;

		if (tutorialController.sessionInfo.IsTutorialCompleted && !tutorialController.sessionInfo.IsCharacterUpgradeTutorialCompleted)
		{
			int currentEpisode = SessionDb.DB.GetCurrentEpisodeIndex();
			int currentBattle = SessionDb.DB.GetCurrentBattleIndex(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
			// Applies from episode 2 on, or in episode 1 from battle index 4. A battle index of -1
			// also qualifies.
			if (currentEpisode > 1 || (currentEpisode == 1 && (currentBattle >= 4 || currentBattle == -1)))
			{
				foreach (CharacterInfo theCharacter in SessionDb.DB.GetAllCharacters())
				{
					if (theCharacter == null || theCharacter.IsCustomCharacter)
						continue;
					int tokenCount = SessionDb.DB.GetTokenCount(theCharacter.GetTokenID());
					// LevelTokenMaxCount of -1 means there is no cap to check. The first
					// non-custom hero with enough tokens triggers the popup, schedules the upgrade
					// check by name after 0.5 seconds, and returns true.
					if (theCharacter.LevelTokenMaxCount != -1 && tokenCount >= theCharacter.LevelTokenMaxCount)
					{
						isLevelUpTutorialEnabled = true;
						TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("heroTrainReady"), false, false, true, false, false, 0f, 2f);
						Invoke("CheckCharacterUpgradeTutorial", 0.5f);
						return true;
					}
				}
			}
		}

		if (TutorialController.Instance.sessionInfo.IsTutorialCompleted && !TutorialController.Instance.IsDynamicTutorialRunning && !TutorialController.Instance.sessionInfo.isCharacterRankUpTutorialCompleted)
		{
			int currentEpisode = SessionDb.DB.GetCurrentEpisodeIndex();
			int currentBattle = SessionDb.DB.GetCurrentBattleIndex(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
			// The rank-up prompt uses the same episode gate with battle index 5, and also requires
			// that no dynamic tutorial is running.
			if (currentEpisode > 1 || (currentEpisode == 1 && (currentBattle >= 5 || currentBattle == -1)))
			{
				foreach (CharacterInfo theCharacter in SessionDb.DB.GetAllCharacters())
				{
					if (theCharacter == null)
					{
						continue;
					}
					if (theCharacter.IsCustomCharacter)
					{
						continue;
					}
					int tokenCount = SessionDb.DB.GetTokenCount(theCharacter.GetTokenID());
					// Takes the part of the tier string after its first hyphen as the tier ID. For
					// example, "a-b" gives "b". A tier string with no hyphen would throw here.
					TierInfo tierInfo = GameDb.DB.GetTierById(theCharacter.tier.Split('-')[1]);
					if (theCharacter.rank <= tierInfo.ranksRequirements.Count)
					{
						int requiredTokens = tierInfo.RankRequirements(theCharacter.rank).tokenCount;
						int maxRank = tierInfo.ranksRequirements.Count + 1;
						// Needs enough tokens and cards for the hero's current rank, at least the
						// master rank-up level, and a rank below the tier's requirement count plus
						// one.
						if (tokenCount >= requiredTokens && theCharacter.collectedCardCount >= tierInfo.RankRequirements(theCharacter.rank).cardCount && theCharacter.level >= GameDb.DB.masterValues.rankUpEnableLevel && theCharacter.rank < maxRank)
						{
							isLevelUpTutorialEnabled = true;

							// Puts the hero's name in place of the placeholder token in the
							// localized rank-up text.
							string levelUpGirlAvailable = LocalizationManager.Instance.GetText("rankUpUpgrade").Replace("<<FINN>>", theCharacter.name);
							TutorialController.Instance.ShowTutorialPopUp(HintPopUpType.TopLeft, levelUpGirlAvailable, false, false, true, false, false, 0f, 2f);

							Invoke("CheckCharacterUpgradeTutorial", 0.5f);
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	#endregion

	#region Character selection screen redesign (no drag)
	/// <summary>
	/// Tap-to-select path. A hero goes into the first open, enabled slot that requires its own
	/// type. Failing that, the second pass uses the first open Any slot. Each pass fills at most
	/// one slot and then rebuilds the available list. If no slot qualifies, nothing changes.
	/// </summary>
	public virtual void OnHeroSelection(CharacterInfo info)
	{
		bool characterEnabled = false;
		for (int i = 0; i < heroSquadCells.Length; i++)
		{
			if (heroSquadCells != null && !heroSquadCells[i].isDisabled)
			{
				// This test requires an exact type match. Any slots are left for the second pass,
				// so typed slots fill first.
				if (!heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == info.characterType)
				{
					//#Tutorial changes
					//#Tutorial changes
					int tempCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
					if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
					{
						if ((tempCurrentGroup == 3 || tempCurrentGroup == 4 || tempCurrentGroup == 5))
						{
							if (!heroSquadCells[i].slotFilled)
								TutorialController.Instance.SetTutorialStepCompleted();
							TutorialController.Instance.RemoveUIHand();
						}
						else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
						{
							TutorialController.Instance.RemoveUIHand();
							TutorialController.Instance.SetTutorialStepCompleted();
						}
						else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
						{
							TutorialController.Instance.RemoveUIHand();
						}
					}
					else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
					{
						TutorialController.Instance.RemoveUIHand();
						TutorialController.Instance.SetTutorialStepCompleted();
					}
					// For showing dialogue before HardModeEnable starts running
					else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
					{
						TutorialController.Instance.RemoveUIHand();
					}

					CharacterInfo info1 = info;
					heroSquadCells[i].InIt(info1.id, info1, this, true);
					heroSquadCells[i].slotFilled = true;
					heroSquadCells[i].GetComponent<Button>().interactable = true;
					availableCharactersInfo.Remove(info);
					int siblingIndex = heroSquadCells[i].transform.GetSiblingIndex();
					selectedHeroesCodes[siblingIndex - 1] = info1.id;
					if (liveEventInfo != null)
					{
						// Mirrors the slot array, open entries included, into the live event's
						// heroTeam. setData uses a stored heroTeam to limit the pool the next time
						// the screen opens.
						liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
					}

					for (int index = 0; index < AvailableCharacterCellCache.transform.parent.childCount - 1; index++)
					{
						Destroy(AvailableCharacterCellCache.transform.parent.GetChild(index).gameObject);
					}
					string temp = Utility.GetActiveCustomCharacter();//NEW custom character
					// Passing the just-placed ID makes the rebuild skip it, even though Destroy
					// has not yet removed the old cell for it this frame.
					LoadAvailableCharacters(temp, info1.id);//displaying all playable characters
					characterEnabled = true;
					break;
				}
			}



		}
		if (!characterEnabled)
		{
			for (int i = 0; i < heroSquadCells.Length; i++)
			{
				if (heroSquadCells != null && !heroSquadCells[i].isDisabled)
				{
					if (!heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == WizardController.CharacterType.Any)
					{
						//#Tutorial changes
						//#Tutorial changes
						int tempCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
						if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
						{
							if ((tempCurrentGroup == 3 || tempCurrentGroup == 4 || tempCurrentGroup == 5))
							{
								if (!heroSquadCells[i].slotFilled)
									TutorialController.Instance.SetTutorialStepCompleted();
								TutorialController.Instance.RemoveUIHand();
							}
							else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
							{
								TutorialController.Instance.RemoveUIHand();
								TutorialController.Instance.SetTutorialStepCompleted();
							}
							else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
							{
								TutorialController.Instance.RemoveUIHand();
							}
						}
						else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
						{
							TutorialController.Instance.RemoveUIHand();
							TutorialController.Instance.SetTutorialStepCompleted();
						}
						// For showing dialogue before HardModeEnable starts running
						else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
						{
							TutorialController.Instance.RemoveUIHand();
						}

						CharacterInfo info1 = info;
						heroSquadCells[i].InIt(info1.id, info1, this, true);
						heroSquadCells[i].slotFilled = true;
						heroSquadCells[i].GetComponent<Button>().interactable = true;
						availableCharactersInfo.Remove(info);
						int siblingIndex = heroSquadCells[i].transform.GetSiblingIndex();
						selectedHeroesCodes[siblingIndex - 1] = info1.id;
						if (liveEventInfo != null)
						{
							liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
						}
						for (int index = 0; index < AvailableCharacterCellCache.transform.parent.childCount - 1; index++)
						{
							Destroy(AvailableCharacterCellCache.transform.parent.GetChild(index).gameObject);
						}
						string temp = Utility.GetActiveCustomCharacter();//NEW CUSTOM CHRACTER
						LoadAvailableCharacters(temp, info1.id);//displaying all playable characters
						break;

					}

				}
			}
		}
	}

	/// <summary>
	/// Returns the hero to the pool, resets the first slot holding its code to an empty,
	/// non-interactable cell, clears that slot's array entry, and rebuilds the list. A null hero is
	/// ignored.
	/// </summary>
	public virtual void OnHeroDeselection(CharacterInfo info)
	{
		if (info != null)
		{
			availableCharactersInfo.Add(info);
			for (int i = 0; i < heroSquadCells.Length; i++)
			{
				if (heroSquadCells[i].CharacterCode == info.id)
				{
					LiveEventCSCharacterCell cell = heroSquadCells[i];
					cell.slotFilled = false;
					// Empty slots get the plain enabled-cell background and lose their type,
					// icons, rank, crown and stars. The typed background set by setCharactersUI is
					// not restored here.
					cell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell");
					cell.CharacterCode = string.Empty;
					cell.characterType = WizardController.CharacterType.None;
					cell.isCharacterSelectedCell = false;
					cell.rankText.transform.parent.gameObject.SetActive(false);
					cell.bgLevelIcon.gameObject.SetActive(false);
					cell.CharacterIcon.gameObject.SetActive(false);
					cell.crownImage.gameObject.SetActive(false);
					cell.GetComponent<Button>().interactable = false;
					cell.name = "EnabledCell";

					//sELECTED CHARACTERS
					int siblingIndex = cell.transform.GetSiblingIndex();
					// Same sibling-index-minus-one mapping used when the slot was filled.
					selectedHeroesCodes[siblingIndex - 1] = null;
					if (liveEventInfo != null)
					{
						liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
					}
					for (int j = 0; j < cell.starImages.Length; j++)
					{
						cell.starImages[j].transform.parent.gameObject.SetActive(false);
					}

					break;
				}
			}
			for (int index = 0; index < AvailableCharacterCellCache.transform.parent.childCount - 1; index++)
			{
				Destroy(AvailableCharacterCellCache.transform.parent.GetChild(index).gameObject);
			}
			string temp = Utility.GetActiveCustomCharacter();//NEW custom character
			LoadAvailableCharacters(temp); //displaying all playable characters
		}
	}

	/// <summary>
	/// Rebuilds the available list from availableCharactersInfo after re-sorting it by Power,
	/// highest first. Callers destroy the old cells first. While isCustomCharacterByDefault is set,
	/// the active custom character and CurrentCharacterCode are skipped.
	/// </summary>
	public virtual void LoadAvailableCharacters(string SelectedCustomCharactercode, string CurrentCharacterCode = null)//NEW custom character
	{
		availableCharactersInfo.Sort((CharacterInfo x, CharacterInfo y) => y.Power.CompareTo(x.Power));
		foreach (CharacterInfo info in availableCharactersInfo)//availableCharactersInfo contains custom character as well
		{
			string characterCode = info.id;
			if (info.id == "o615")
				characterCode = SelectedCustomCharactercode;
			if (isCustomCharacterByDefault)
			{
				if (characterCode == SelectedCustomCharactercode || (CurrentCharacterCode != null && characterCode == CurrentCharacterCode))
				{
					continue;
				}
			}

			LiveEventCSCharacterCell lvCSCharacterCell = Instantiate(AvailableCharacterCellCache).GetComponent<LiveEventCSCharacterCell>();
			lvCSCharacterCell.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
			lvCSCharacterCell.InIt(info.id, info, this,false);
			// Clones of the hidden template start inactive, so each one is switched on explicitly.
			lvCSCharacterCell.gameObject.SetActive(true);

		}
		AvailableCharacterCellCache.SetActive(false);
		AvailableCharacterCellCache.transform.SetAsLastSibling();
	}
	public virtual void CheckToEnableBattleButton()
	{
		// One chosen hero is enough to enable the button. With none, it is disabled, but no
		// Disabled trigger is sent here.
		if (selectedHeroesCodes.Any(entity => !string.IsNullOrEmpty(entity)))
		{
			BattleButton.interactable = true;
			BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
		}
		else
		{
			BattleButton.interactable = false;
		}
		// In battle-selection mode the current slot array is written to liveEventInfo, which must
		// be non-null at this point.
		if (RewardsHandler.Instance.isBattleSelection)
		{
			liveEventInfo.heroTeam = selectedHeroesCodes.ToList();
		}
	}
	#endregion
}
