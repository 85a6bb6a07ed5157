/*
 * Drives a squad-selection screen shown before a story battle. It loads the combat definition and
 * builds draggable cells for owned heroes, squad slots typed by the battle's hero requirements,
 * and per-wave enemy cells and tabs. It starts the combat scene once the player pays the battle's
 * lives cost. Start subscribes to SessionDb events and calls Init, which runs setData (combat
 * data, owned heroes, dialogue queue, enemy list and wave tabs) before setUI (squad and available
 * cells, enemy cells, mode and cost display). Two pieces of state are shared: selectedHeroesCodes,
 * indexed by squad slot, and availableCharactersInfo, sorted by descending Power; each selection,
 * deselection or drop updates both, rebuilds the available cells and rechecks power figures and
 * the battle button. BattleButtonClick saves the squad as a comma-separated hero list in
 * SessionDb, fires analytics and loads the combat or cheat scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static WizardController;

public partial class CharacterSelectionNewV2 : MonoBehaviour
{
    /// <summary>
    /// Template objects: AvailableCharacterCellCache, SelectedHeroCellCache, EnemyCellCache and
    /// waveCache are cloned with Instantiate and parented next to themselves, so each template's
    /// parent holds the generated rows. The cell templates are deactivated after cloning.
    /// </summary>
    public GameObject AvailableCharacterCellCache, SelectedHeroCellCache, EnemyCellCache, RewardCellCache, waveCache, possibleRewardObject, rewardObject;

    /// <summary>
    /// cheatButton may be null, so every use checks it first. Awake hides it, and
    /// CheckToEnableBattleButton and SetSelectedHero only change its interactable state and
    /// animator trigger.
    /// </summary>
    public Button BattleButton, infoButton, cheatButton;

    public ScrollRect scrollRect;

    public GameObject TypeInfoPanel;

    public Animator TypeInfoAnim;

    /// <summary>
    /// Marker that SetWinChances slides along its local x axis to show the win-chance estimate;
    /// calculateDifficultyPercentage skips the estimate entirely when this is null.
    /// </summary>
    public Image NobeObject;

    /// <summary>
    /// CostText, cheatCostText and energyDetuctionText get battleInfo.cost in setUI when the cost
    /// is positive; otherwise the parents of the two cost texts are hidden.
    /// </summary>
    public Text RewardTitleText, CostText, cheatCostText;

    /// <summary>
    /// Used when custom character is being shifted in available character section
    /// False if we have only one custom character in the game other true
    /// </summary>
    public bool isCustomCharacterByDefault = true;

    /// <summary>
    /// Number of squad slots. setData copies it from the duplicated combat's noOfHeroes, and
    /// SetEnemyAndRewardsUI later rewrites it from the stored combat.
    /// </summary>
    [HideInInspector] public int selectedHeroCount = 1;

    /// <summary>
    /// One entry per squad slot, indexed by slot position, with null marking an empty slot. Init
    /// builds the screen only while this is null or empty, and BattleButtonClick compacts it to the
    /// filled codes before saving.
    /// </summary>
    public string[] selectedHeroesCodes;

    /// <summary>
    /// Owned heroes not placed in the squad, kept sorted by descending Power; every rebuild of the
    /// available cells reads it.
    /// </summary>
    public List<CharacterInfo> availableCharactersInfo;

    public CombatInfo battleInfo;
    public List<CombatCharacterInfo> enemiesInfo = new List<CombatCharacterInfo>();
    /// <summary>
    /// Sum of every enemy character's Power divided by the number of enemy characters, set once by
    /// calculateEnemiesAvgPower. calculateDifficultyPercentage compares the squad's summed Power
    /// against it.
    /// </summary>
    public float enemiesAvgPower;

    /// <summary>
    /// Maps each generated enemy cell to its 1-based wave number so that WaveTabClick can show one
    /// wave at a time.
    /// </summary>
    private Dictionary<CSEnemyCell, int> enemiesObjects = new Dictionary<CSEnemyCell, int>();

    public GameObject hardModeLock;
    public Image normalModeImage;
    public Image hardModeImage;
    public GameObject hardParent;
    public GameObject rmHardStar;

    public GameObject gameModeObject, replayModeObject;

    public GameObject gmEasyStarObject;
    public GameObject rmEasyStarObject;

    public Text replayDescription, gameModeDescription, winChaces;
    
    /// <summary>
    /// Must be true, together with the tutorial checks, before ShowDiceCharacterPanel opens the
    /// dice panel.
    /// </summary>
    public bool isReadyToclaim;
    /// <summary>
    /// Set by setData when the battle has no hard-mode star requirement; it then stops setUI from
    /// writing the hard-mode description.
    /// </summary>
    public bool setDescription;
    public GameObject blocker;
    private List<CombatReward> battleRewards;

    //Newly added UI

    public List<SelectedHeroesInfo> sHeroInfo = new List<SelectedHeroesInfo>();

    public Text fireVsdark, scienceVsMagic, darkVsScience, mightVsFire, magicVsMight;

    public CSTricksManager tricksPanel;

    public Text heroPowerValue, enemyPowerValue;

    [HideInInspector] public CharacterInfo upgradeTutorialCharacterInfo;

    /// <summary>
    /// Per-type counts of the battle's hero requirements, filled by SetCharacterTypeCount. anyChar
    /// counts every requirement that is not one of the five named types.
    /// </summary>
    private int mightChar, magicChar, darkChar, scienceChar, fireChar, anyChar;

    /// <summary>
    /// Number of slots the player can actually fill: the requirement count minus each type's
    /// shortage of owned heroes. CheckToEnableBattleButton also treats a squad of this size as
    /// complete.
    /// </summary>
    public int requireSlots;

    public List<Vector2List> cellPosition = new List<Vector2List>();

    /// <summary>
    /// Starts true and is cleared once the select-squad dialogues have run or are found absent.
    /// OnFinishedDialogues uses it to tell the first dialogue batch from later ones.
    /// </summary>
    private bool isBeforeDiceDialoguesEnabled = true;

    /// <summary>
    /// Episode and battle codes captured by Init. Every later lookup and the codes written back to
    /// RewardsHandler on battle start use these.
    /// </summary>
    private string _episodeCode, _levelCode;

    public Button chestFullClaimButton;

    /// <summary>
    /// Choose where ShowHandTutorial places the hand: over the first active available hero cell, or
    /// over the battle button.
    /// </summary>
    private bool handPointerOnCharacterCell, handPointerOnBattleButton;

    /// <summary>
    /// Squad slot cells in requirement order, so heroSquadCells[i] pairs with the requirement at
    /// index i.
    /// </summary>
    private CSCharacterCell[] heroSquadCells;

    public GameObject ShowWarningPopUp, energyDeduction;

    /// <summary>
    /// Makes the full-chest warning stop the battle start once: the first click with the warning
    /// unseen shows it and returns, and the next click proceeds.
    /// </summary>
    private bool isWarningPopUp;

    public Text energyDetuctionText;

    public Image rewardIcon;

    /// <summary>
    /// Used when to enable level up tutorial
    /// </summary>
    private bool isLevelCheckCompleted = false;

    private bool isLevelUpTutorialEnabled = false;

    /// <summary>
    /// Reference resolution that the parent CanvasScaler had before Start switched it for the iPad
    /// aspect ratio; OnDestroy puts it back.
    /// </summary>
    private Vector2 defaultCanvasResolution;

    [Serializable]
    public class Vector2List
    {
    }

    /// <summary>
    /// Hides the cheat button as soon as the component wakes.
    /// </summary>
    private void Awake()
    {
        if (cheatButton != null)
        {
            cheatButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each time the screen becomes active, replays the animator trigger that matches the battle
    /// button's current interactable state, and refreshes the win-chance label text and font.
    /// </summary>
    private void OnEnable()
    {
        if (BattleButton.interactable)
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        }

        winChaces.text = LocalizationManager.Instance.GetText("win_chance");
        if(Utility.GetFont() != null)
        {
            winChaces.font = Utility.GetFont();
        }
    }

    private void Start()
    {
        Font lf = null;
        // These subscriptions are removed in OnDestroy; both handlers rebuild parts of this
        // screen.
        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
        SessionDb.DB.CheckDragTutorial += CheckDialoguesAfterDiceScreen;
        // Init runs after the subscriptions are in place, so a hero unlocked during setup already
        // reaches AddUnlockedCharacter.
        Init(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
        if (Utility.GetFont() != null)
        {
            lf = Utility.GetFont();
            fireVsdark.font = lf;
            scienceVsMagic.font = lf;
            darkVsScience.font = lf;
            mightVsFire.font = lf;
            magicVsMight.font = lf;
        }

        // Each matchup label is built from a localized type name, the localized "vs" and a second
        // type name, joined by single spaces.
        fireVsdark.text = LocalizationManager.Instance.GetText("fire") + " " + LocalizationManager.Instance.GetText("vs") + " " + LocalizationManager.Instance.GetText("dark");
        scienceVsMagic.text = LocalizationManager.Instance.GetText("science") + " " + LocalizationManager.Instance.GetText("vs") + " " + LocalizationManager.Instance.GetText("magic");
        darkVsScience.text = LocalizationManager.Instance.GetText("dark") + " " + LocalizationManager.Instance.GetText("vs") + " " + LocalizationManager.Instance.GetText("science");
        mightVsFire.text = LocalizationManager.Instance.GetText("might") + " " + LocalizationManager.Instance.GetText("vs") + " " + LocalizationManager.Instance.GetText("fire");
        magicVsMight.text = LocalizationManager.Instance.GetText("magic") + " " + LocalizationManager.Instance.GetText("vs") + " " + LocalizationManager.Instance.GetText("might");

        // On the iPad aspect ratio, the parent canvas scaler uses a 2360 x 1560 reference
        // resolution for as long as this screen exists.
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            CanvasScaler cs = gameObject.transform.parent.GetComponent<CanvasScaler>();
            defaultCanvasResolution = cs.referenceResolution;
            if (cs != null)
                cs.referenceResolution = new Vector2(2360, 1560);
        }
    }

    /// <summary>
    /// Undoes what Start and ShowDialogues attached: the canvas resolution, the two SessionDb
    /// handlers and the dialogue-finished handler, checking each singleton for null first.
    /// </summary>
    private void OnDestroy()
    {
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            CanvasScaler cs = gameObject.transform.parent.GetComponent<CanvasScaler>();
            if (cs != null)
                cs.referenceResolution = defaultCanvasResolution;
        }
        if (SessionDb.DB != null)
        {
            SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
            SessionDb.DB.CheckDragTutorial -= CheckDialoguesAfterDiceScreen;
        }

        if (UIManager.Instance != null)
        {
            if (UIManager.Instance.DialogueControllerInstance != null)
            {
                // Removing a handler that was never added leaves a C# event unchanged, so this
                // runs whether or not ShowDialogues subscribed.
                UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
            }
        }
    }

    /// <summary>
    /// Initilisation of battle and common UI
    /// </summary>
    /// <param name="episodeCode"></param>
    /// <param name="levelCode"></param>
    private void Init(string episodeCode, string levelCode)
    {
        _episodeCode = episodeCode;
        _levelCode = levelCode;
        isCustomCharacterByDefault = true;
        // setData allocates selectedHeroesCodes, so a later Init with slots already allocated
        // skips the build and only clears scene loading and rechecks the hand tutorial.
        if (selectedHeroesCodes == null || selectedHeroesCodes.Count() == 0)
        {
            setData();
            setUI();
            // After the lists are built: the unlocked hero joins them through OnCharacterUnlock, once.
            if (SessionDb.DB.GetAllNonCustomCharacters().Count <= 1)
            {
                TutorialController.Instance.UnlockTutorialCharacter();
            }
        }
        UIManager.Instance.SceneLoading(false);
        // Until the character-selection tutorial is complete, the hand points at the first
        // available hero cell.
        if (!CheckCharacterSelectionTutorial())
        {
            handPointerOnCharacterCell = true;
            handPointerOnBattleButton = false;
            ShowHandTutorial();
        }
    }

    /// <summary>
    /// Also returns false when SessionDb.DB is null, so a missing session counts as an unfinished
    /// tutorial.
    /// </summary>
    private bool CheckCharacterSelectionTutorial()
    {
        return SessionDb.DB != null && SessionDb.DB.CharacterSelectionTutorialCompleted;
    }

    /// <summary>
    /// Load all character button and check for current battle node and episode. 
    /// </summary>
    private void setData()
    {
        // battleInfo holds what Duplicate() returns; calculateEnemiesAvgPower later writes
        // waveNumber values through it.
        battleInfo = (CombatInfo)GameDb.DB.GetCombatById(_levelCode).Duplicate();
        selectedHeroCount = battleInfo.noOfHeroes;
        RewardsHandler.Instance.noHeros = selectedHeroCount;
        // Allocating one slot per hero here is what makes Init skip the build on later calls.
        selectedHeroesCodes = new string[selectedHeroCount];

        availableCharactersInfo = SessionDb.DB.GetAllCharacters().ToList();
        // Runs after battleInfo is set, because both it and CheckTotalRequiredSlots read
        // battleInfo. The counters are added to and never reset.
        SetCharacterTypeCount(); 
        // With one owned hero or none, a fixed character is unlocked. If a locked entry for it
        // exists, its collected card count is copied onto the unlocked info first.
        if (availableCharactersInfo == null || availableCharactersInfo.Count <= 1)
        {
            CharacterInfo tempInfo = GameDb.DB.GetCharacterById("o1277");

            List<CharacterInfo> locked = SessionDb.DB.GetAllLockedCharacters().ToList();
            if (locked != null && locked.Count > 0)
            {
                CharacterInfo lockedInfo = locked.Find(obj => obj.id == tempInfo.id);
                if (lockedInfo != null)
                {
                    tempInfo.collectedCardCount = lockedInfo.collectedCardCount;
                    locked.Remove(lockedInfo);
                }
            }
            Utility.UnlockCharacter(tempInfo);
            // Contains prevents a duplicate entry when the list already holds that same object.
            if (!availableCharactersInfo.Contains(tempInfo))
            {
                availableCharactersInfo.Add(tempInfo);
            }
        }
        // Descending order, since y is compared to x: heroes with Power 300 and 500 are ordered
        // 500 first.
        availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));

        List<DialogueData> beforeDiceDialogues = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.SelectSquad);

        // Select-squad dialogues are queued now. They show half a second later if the door is
        // already open, or else when the door finishes opening.
        if (isBeforeDiceDialoguesEnabled && beforeDiceDialogues != null && beforeDiceDialogues.Count > 0)
        {
            UIManager.Instance.DialogueControllerInstance.AddDialougedata(beforeDiceDialogues);
            if (UIManager.Instance.DoorManagerInstance.IsDoorOpened)
            {
                // Invoke looks the method up by its string name, so the target keeps working only
                // while the name ShowDialogues is unchanged.
                Invoke("ShowDialogues", 0.5f);
            }
            else
            {
                // OnFullDoorOpened removes itself, so the dialogues show once, on the first full
                // opening.
                UIManager.Instance.DoorManagerInstance.OnFullDoorOpened += OnFullDoorOpened;
            }
        }
        else
        {
            isBeforeDiceDialoguesEnabled = false;
            // CheckLevelUpDialogueTutorial returns false, so with no dialogues the dice check
            // always runs after one second.
            if (!CheckLevelUpDialogueTutorial())
            {
                Invoke("CheckDicePanelCondition", 1f);
            }
        }
        // Must run before setUI: it fills enemiesInfo and creates the wave tabs named "1", "2" and
        // so on, which SetEnemyAndRewardsUI reads.
        calculateEnemiesAvgPower();

        // Battles without a hard-mode star requirement hide the difficulty selector and clear its
        // description.
        if (battleInfo.hardModeStarRequirement == 0)
        {
            hardParent.SetActive(false);
            gameModeDescription.text = string.Empty;
            setDescription = true;
        }
    }

    /// <summary>
    /// Tallies the battle's requirement types into the per-type counters. Example: requirements
    /// [Fire, Any, Fire] add 2 to fireChar and 1 to anyChar. CheckTotalRequiredSlots then turns
    /// these counts into requireSlots.
    /// </summary>
    private void SetCharacterTypeCount()
    {
        CharacterType type;
        for (int i = 0; i < battleInfo.heroesRequirements.Length; i++)
        {
            type = battleInfo.heroesRequirements[i];
            switch (type)
            {
                case CharacterType.Might:
                    mightChar += 1;
                    break;
                case CharacterType.Magic:
                    magicChar += 1;
                    break;
                case CharacterType.Science:
                    scienceChar += 1;
                    break;
                case CharacterType.Dark:
                    darkChar += 1;
                    break;
                case CharacterType.Fire:
                    fireChar += 1;
                    break;
                default:
                    anyChar += 1;
                    break;
            }
        }
        CheckTotalRequiredSlots();
    }

    /// <summary>
    /// One-shot handler: it removes itself before showing the dialogues, so later door openings do
    /// not show them again.
    /// </summary>
    private void OnFullDoorOpened(Scenes sceneId)
    {
        UIManager.Instance.DoorManagerInstance.OnFullDoorOpened -= OnFullDoorOpened;
        ShowDialogues();
    }

    /// <summary>
    /// Subscribes before showing, so OnFinishedDialogues runs when the last queued dialogue is
    /// removed.
    /// </summary>
    private void ShowDialogues()
    {
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedDialogues;
        UIManager.Instance.DialogueControllerInstance.ShowDialogue();
    }

    /// <summary>
    /// Continues the dialogue chain. The first batch (select-squad dialogues) leads to the dice
    /// panel check; any later batch leads to the drag tutorial check. The handler unsubscribes
    /// itself, so each batch triggers it once.
    /// </summary>
    private void OnFinishedDialogues()
    {
        int tuitionGroup = TutorialController.Instance.GetTutorialCurrentGroup();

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

    /// <summary>
    /// Checks wether to show dice on character select screen
    /// </summary>
    private void CheckDicePanelCondition()
    {
        // Delegates straight to the after-dice dialogue check without opening a dice panel.
        CheckDialoguesAfterDiceScreen();
    }

    /// <summary>
    /// Opens the dice panel only when all of these hold: no object tagged DicePanel exists,
    /// isReadyToclaim is set, the tutorial is finished or at group 5 or later, and the hard-mode
    /// tutorial is not running. Otherwise it moves on to the after-dice dialogues. It reuses the
    /// shared panel from Globals before falling back to loading the prefab.
    /// </summary>
    private void ShowDiceCharacterPanel()
    {
        bool condition = TutorialController.Instance.sessionInfo.IsTutorialCompleted || (TutorialController.Instance.GetTutorialCurrentGroup() >= 5);
        if (GameObject.FindWithTag("DicePanel") == null && isReadyToclaim == true && condition && TutorialController.Instance.DynamicTutorialName != "HardModeEnable")
        {
            GameObject panel = Globals.Instance.dicePanelObject;
            if (panel == null)
            {
                panel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
            }
            panel.SetActive(true);
            panel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
            panel.GetComponent<DicePanel>().SetData("Select_Squad");
        }
        else
        {
            CheckDialoguesAfterDiceScreen();
        }
    }

    /// <summary>
    /// Shows this battle's after-dice dialogues when any exist; their end returns through
    /// OnFinishedDialogues to CheckDragTutorial. With none, it goes to the drag check directly.
    /// Start also attaches this method to SessionDb's CheckDragTutorial event.
    /// </summary>
    private void CheckDialoguesAfterDiceScreen()
    {
        List<DialogueData> afterDiceDialogues = Utility.IsDialogueAvailable(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, DialogueData.DialogueTime.SelectSquadAfterDiceScreen);

        bool isSpecialAvalible = true;

        if ((isSpecialAvalible && afterDiceDialogues != null && afterDiceDialogues.Count > 0))
        {
            UIManager.Instance.DialogueControllerInstance.AddDialougedata(afterDiceDialogues);
            ShowDialogues();
        }
        else
        {
            if (!CheckLevelUpDialogueTutorial())
            {
                CheckDragTutorial();
            }
        }
    }

    private void CheckDragTutorial()
    {
        int tutoruialCurrentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
        // Clears isLevelCheckCompleted before handing over to CheckCharacterUpgradeTutorial.
        isLevelCheckCompleted = false;
        CheckCharacterUpgradeTutorial();
    }

    /// <summary>
    /// Acts only when no object tagged TutorialHand exists. It marks the CharacterDrag dynamic
    /// tutorial as running and reuses the shared hand from Globals before loading a prefab.
    /// </summary>
    private void ShowDragHandTutorial()
    {
        if (GameObject.FindGameObjectWithTag("TutorialHand") == null)
        {
            TutorialController.Instance.IsDynamicTutorialRunning = true;
            TutorialController.Instance.DynamicTutorialName = "CharacterDrag";
            GameObject hand = Globals.Instance.tutorialHandObject;
            if (hand == null)
            {
                hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            hand.SetActive(true);
            Canvas actCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            hand.transform.SetParent(actCanvas.transform, false);
            hand.transform.SetAsLastSibling();
            Vector2 temppos = new Vector2(-300f, 200f);
            hand.transform.GetComponent<RectTransform>().anchoredPosition = temppos;
            // count is the number of siblings, not named as squad cells, that come before the
            // first active squad cell; inactive squad cells are skipped without counting. Example:
            // children [X, active selectedCharacterCell] give count 1 and the MovingNextSlot
            // trigger, while an active squad cell as the first child gives 0 and Moving.
            int count = 0;
            foreach (Transform t in SelectedHeroCellCache.transform.parent)
            {
                if (t.gameObject.name.Contains("selectedCharacterCell"))
                {
                    if (t.gameObject.activeSelf == true)
                        break;
                    continue;
                }
                count++;
            }
            if (count == 0)
            {
                hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
            }
            else
            {
                hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("MovingNextSlot");
            }
        }
    }

    /// <summary>
    /// Puts the shared tutorial hand on the HUD canvas, then moves it under the target chosen by
    /// the handPointer flags. When both flags are true, the battle button wins because it is
    /// applied last.
    /// </summary>
    private void ShowHandTutorial()
    {
        GameObject hand = Globals.Instance.tutorialHandObject;
        if (hand == null)
        {
            hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }
        hand.SetActive(true);
        Canvas actCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        hand.transform.SetParent(actCanvas.transform, false);
        hand.transform.SetAsLastSibling();
        hand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-300f, 200f);

        if (handPointerOnCharacterCell == true)
        {
            // Reparents the hand to each child in turn and stops at the first active one.
            // childCount - 1 skips the template, which is kept as the last child. If no child is
            // active, the hand ends on the last non-template child.
            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
            {
                hand.transform.SetParent(AvailableCharacterCellCache.transform.parent.GetChild(i).transform, false);
                hand.transform.SetAsLastSibling();
                hand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -125f);
                hand.transform.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
                if (AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject.activeSelf == true)
                    break;
            }
        }

        if (handPointerOnBattleButton == true)
        {
            hand.transform.SetParent(BattleButton.gameObject.transform, false);
            hand.transform.SetAsLastSibling();
            hand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(100f, -50f);
            hand.transform.GetComponent<RectTransform>().localScale = new Vector3(0.8f, 0.8f, 0.8f);
        }
    }

    /// <summary>
    /// Common UI initilisation
    /// </summary>
    private void setUI()
    {
        string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
        setCharactersUI(selectedCustomCharactercode);
        SetEnemyAndRewardsUI();
        SetBattleModeUI();
        if (Utility.GetFont() != null)
        {
            gameModeDescription.font = Utility.GetFont();
            // The language codes compared are the first two letters of each enum name in lower
            // case: "ru", "ko" and "ja". Other languages keep the prefab's sizes.
            if (LocalizationManager.Instance.GetCurrentLanguage() == SystemLanguage.Russian.ToString().Substring(0, 2).ToLower())
            {
                gameModeDescription.fontSize = 50;
                gameModeDescription.resizeTextMaxSize = 50;
            }
            else if (LocalizationManager.Instance.GetCurrentLanguage() == SystemLanguage.Korean.ToString().Substring(0, 2).ToLower())
            {
                gameModeDescription.fontSize = 2;
                gameModeDescription.lineSpacing = 1;
                gameModeDescription.resizeTextMaxSize = 2;
            }
            else if (LocalizationManager.Instance.GetCurrentLanguage() == SystemLanguage.Japanese.ToString().Substring(0, 2).ToLower())
            {
                gameModeDescription.fontSize = 100;
                gameModeDescription.resizeTextMaxSize = 100;
            }
        }

        // A positive cost is shown on both buttons and as a negative deduction; a zero or negative
        // cost hides the cost displays.
        if (battleInfo.cost > 0)
        {
            CostText.text = battleInfo.cost.ToString();
            cheatCostText.text = battleInfo.cost.ToString();
            energyDetuctionText.text = "-" + battleInfo.cost.ToString();
        }
        else
        {
            CostText.transform.parent.gameObject.SetActive(false);
            cheatCostText.transform.parent.gameObject.SetActive(false);
        }

        // In hard mode the lock is hidden and the enabled background goes to the hard image.
        // Otherwise the backgrounds swap, and the hard-mode description is shown unless setData
        // cleared it for a battle without hard mode.
        if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
        {
            gameModeDescription.text = string.Empty;
            hardModeLock.SetActive(false);
            hardModeImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/easyHardEnableBG");
            normalModeImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/easyHardDisableBG");
        }
        else
        {
            if (!setDescription)
            {
                gameModeDescription.text = LocalizationManager.Instance.GetText("hardModeDescription");
            }
            hardModeImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/easyHardDisableBG");
            normalModeImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/easyHardEnableBG");
        }
    }

    /// <summary>
    /// Shows earned stars for battles already completed and switches them to the possible-rewards
    /// view. The star count picks which child to enable: for count 2 that is child 1 of
    /// rmEasyStarObject, or child 3 of gmEasyStarObject.
    /// </summary>
    private void SetBattleModeUI()
    {
        if (Utility.IsStoryModeBattleCompleted(_episodeCode, _levelCode))
        {
            int count = Utility.GetStoryModeBattleStar(_episodeCode, _levelCode);
            if (battleInfo.hardModeStarRequirement == 0)
            {
                rmHardStar.SetActive(false);
                if (count > 0)
                {
                    rmEasyStarObject.SetActive(true);
                    rmEasyStarObject.transform.GetChild(count - 1).gameObject.SetActive(true);
                    replayDescription.text = LocalizationManager.Instance.GetText("easyModeOver");
                }
            }
            else
            {
                if (count > 0)
                {
                    gmEasyStarObject.SetActive(true);
                    gmEasyStarObject.transform.GetChild(count + 1).gameObject.SetActive(true);
                }
            }
        }

        // Hard-mode completion shows the hard star and the easy stars and swaps rewardObject for
        // possibleRewardObject. In battles without hard mode, plain completion only swaps the
        // reward objects.
        if (Utility.IsStoryModeBattleHardModeCompleted(_episodeCode, _levelCode))
        {
            rmHardStar.SetActive(true);
            possibleRewardObject.SetActive(true);
            if (rewardObject != null)
            {
                rewardObject.SetActive(false);
            }

            int count = Utility.GetStoryModeBattleStar(_episodeCode, _levelCode);
            rmEasyStarObject.SetActive(true);
            rmEasyStarObject.transform.GetChild(count - 1).gameObject.SetActive(true);
        }
        else if (battleInfo.hardModeStarRequirement == 0 && Utility.IsStoryModeBattleCompleted(_episodeCode, _levelCode))
        {
            possibleRewardObject.SetActive(true);
            if (rewardObject != null)
            {
                rewardObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Sets character section on the top of character select screen
    /// </summary>
    /// <param name="selectedCustomCharactercode"></param>
    private void setCharactersUI(string selectedCustomCharactercode)
    {
        CombatInfo levelInfo;
        List<CSCharacterCell> selectedSorted = new List<CSCharacterCell>();
        string[] heroListArray = new string[0];
        levelInfo = GameDb.DB.GetCombatById(_levelCode);

        if (!string.IsNullOrEmpty(SessionDb.DB.heroList))
        {
            heroListArray = SessionDb.DB.heroList.Split(',');
        }
        ///For selected squad ui
        List<string> updatedSlotCharacter = new List<string>();

        // Sized by selectedHeroCount; the stored combat's heroesRequirements needs at least that
        // many entries, because slot i reads entry i.
        heroSquadCells = new CSCharacterCell[selectedHeroCount];

        // One squad cell per hero the battle asks for.
        for (int i = 0, l = selectedHeroCount; i < l; i++)
        {
            if (i < selectedHeroCount)
            {
                // New squad cells are appended after the template in the same parent. If the
                // template is that parent's first child, slot i sits at sibling index i + 1, which
                // is why later code writes selectedHeroesCodes[val - 1].
                CSCharacterCell squadCell = Instantiate(SelectedHeroCellCache).GetComponent<CSCharacterCell>();
                squadCell.transform.SetParent(SelectedHeroCellCache.transform.parent, false);

                if (i < heroSquadCells.Length)
                {
                    heroSquadCells[i] = squadCell;
                }

                // Five cells are drawn smaller so they fit the squad row.
                if (selectedHeroCount == 5)
                {
                    squadCell.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 1f);
                }
            
                // sCharacterType keeps the slot's required type for matching. characterType is the
                // field that OnHeroDeselection resets to None.
                squadCell.sCharacterType = levelInfo.heroesRequirements[i];
                squadCell.characterType = levelInfo.heroesRequirements[i];
                squadCell.slotFilled = false;
                squadCell.GetComponent<Button>().interactable = false;
            
                // Typed slots load a background sprite whose path ends in the enum's integer
                // value; Any slots keep the prefab sprite.
                if(squadCell.sCharacterType != CharacterType.Any)
                {
                    if (squadCell.bgCard != null)
                        squadCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell_" + ((int)squadCell.sCharacterType));
                }
            
                squadCell.HeroSquadCell = true;
            }
        }

        SelectedHeroCellCache.SetActive(false);

        // Two passes over the saved comma-separated list. First, each hero takes the first free
        // slot of its own type; then leftover heroes take free Any slots, and placed entries are
        // set to null so the second pass skips them. Example: Fire and Any slots with saved "a,b",
        // both Fire heroes: a fills the Fire slot and b fills the Any slot.
        if (!string.IsNullOrEmpty(SessionDb.DB.heroList))
        {
            string[] heroList = SessionDb.DB.heroList.Split(',');

            if (heroList != null && heroList.Length > 0)
            {
                ///Fill specific character in character type slots
                for (int h = 0; h < heroList.Length; h++)
                {
                    string code = heroList[h];
                    CharacterInfo data = SessionDb.DB.GetCharacterById(code);
                    for (int j = 0; j < selectedHeroCount; j++)
                    {
                        if (!heroSquadCells[j].slotFilled)
                        {
                            if (data.characterType == heroSquadCells[j].characterType)
                            {
                                heroSquadCells[j].InIt(data.id, data, this, true);
                                heroSquadCells[j].slotFilled = true;
                                heroSquadCells[j].GetComponent<Button>().interactable = true;
                                availableCharactersInfo.Remove(data);
                                int val = heroSquadCells[j].transform.GetSiblingIndex();
                                // Records the hero's code at the slot's position, taken from its
                                // sibling index, and renames the cell to the hero's id.
                                selectedHeroesCodes[val - 1] = data.id;
                                heroList[h] = null;
                                updatedSlotCharacter.Add(data.id);
                                heroSquadCells[j].name = data.id;
                                break;
                            }
                        }
                    }
                }

                ///Fill remaining characters in available character type slots
                heroList = Array.FindAll(heroList, obj => obj != null);
                for (int h = 0; h < heroList.Length; h++)
                {
                    string code = heroList[h];
                    CharacterInfo data = SessionDb.DB.GetCharacterById(code);
                    for (int j = 0; j < selectedHeroCount; j++)
                    {
                        if (!heroSquadCells[j].slotFilled)
                        {
                            if (heroSquadCells[j].characterType == CharacterType.Any)
                            {
                                heroSquadCells[j].InIt(data.id, data, this, true);
                                heroSquadCells[j].slotFilled = true;
                                heroSquadCells[j].GetComponent<Button>().interactable = true;
                                availableCharactersInfo.Remove(data);
                                int val = heroSquadCells[j].transform.GetSiblingIndex();
                                selectedHeroesCodes[val - 1] = data.id;
                                heroList[h] = null;
                                updatedSlotCharacter.Add(data.id);
                                heroSquadCells[j].name = data.id;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Creates an available cell for each hero still listed. An entry whose id is "o615" is
        // compared using the active custom character code, and while isCustomCharacterByDefault is
        // set, an entry matching that code gets no cell.
        foreach (CharacterInfo info in availableCharactersInfo)
        {
            string id = info.id;
            if (info.id == "o615")
            {
                id = selectedCustomCharactercode;
            }
            if (isCustomCharacterByDefault)
            {
                if (id == selectedCustomCharactercode)
                    continue;
            }

            for (int i = 0; i < updatedSlotCharacter.Count; i++)
            {
                if (updatedSlotCharacter[i] == info.id)
                {
                    CharacterInfo temp = SessionDb.DB.GetCharacterById(info.id);
                    availableCharactersInfo.Remove(temp);
                    continue;
                }
            }
            CSCharacterCell obj = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            obj.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            obj.InIt(info.id, info, this);
            obj.gameObject.SetActive(true);
        }
        // The template is hidden and moved to the end, so loops bounded by childCount - 1 touch
        // only generated cells.
        AvailableCharacterCellCache.SetActive(false);
        AvailableCharacterCellCache.transform.SetAsLastSibling();

        CalculatePowerOfHeroSide();
        CheckToEnableBattleButton();
    }

    /// <summary>
    /// True when sHeroInfo holds an entry with this slot index.
    /// </summary>
    private bool isValidSlot(int index)
    {
        SelectedHeroesInfo data = sHeroInfo.Find(info => info.index == index);
        if (data == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// True when sHeroInfo holds an entry for this hero id.
    /// </summary>
    private bool isSelectedHero(string id)
    {
        SelectedHeroesInfo data = sHeroInfo.Find(info => info.id == id);
        if (data == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Handler for SessionDb's unlock event. It adds the hero, re-sorts by descending Power,
    /// destroys every generated available cell and rebuilds them. The slot and button checks run
    /// even when the lookup fails, so requireSlots follows the new owned counts either way.
    /// </summary>
    private void AddUnlockedCharacter(string code)
    {
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);
        if (info != null && AvailableCharacterCellCache != null)
        {
            availableCharactersInfo.Add(info);
            availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));

            for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
            {
                Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);
            }

            string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
            LoadAvailableCharacters(selectedCustomCharactercode);
        }
        CheckTotalRequiredSlots();
        CheckToEnableBattleButton();
    }

    /// <summary>
    /// Sets enemy players for specific battle node of an episode with star animation based on completion of said battle node.
    /// </summary>
    private void SetEnemyAndRewardsUI()
    {
        CombatInfo info = GameDb.DB.GetCombatById(_levelCode);

        for (int i = 0; i < enemiesInfo.Count; i++)
        {
            if (enemiesInfo[i].isDirect)
                continue;
            CSEnemyCell obj = Instantiate(EnemyCellCache).GetComponent<CSEnemyCell>();
            obj.transform.SetParent(EnemyCellCache.transform.parent, false);
            obj.Init(enemiesInfo[i]);
            enemiesObjects.Add(obj, enemiesInfo[i].waveNumber);
        }

        // Find returns null when no tab is named "1", as with a combat that has no enemy waves;
        // the wave selection is then skipped.
        Transform t = waveCache.transform.parent.Find("1");
        if (t != null)
        {
            t.GetComponent<Toggle>().isOn = true;
            WaveTabClick(t.GetComponent<Toggle>());
        }

        selectedHeroCount = info.noOfHeroes;

        EnemyCellCache.SetActive(false);
        RewardCellCache.SetActive(false);
    }

    /// <summary>
    /// Starts from the requirement count and, for each named type, subtracts how many required
    /// slots exceed the owned heroes of that type. Both branches subtract that shortfall, since
    /// with none owned it equals the whole count. Example: requirements [Magic, Magic, Dark, Any]
    /// with one Magic hero and no Dark hero owned give 4 - 1 - 1 = 2. Any slots never reduce the
    /// total.
    /// </summary>
    private void CheckTotalRequiredSlots()
    {
        int darkChars = SessionDb.DB.GetCharactersByType(CharacterType.Dark).Count;
        int fireChars = SessionDb.DB.GetCharactersByType(CharacterType.Fire).Count;
        int magicChars = SessionDb.DB.GetCharactersByType(CharacterType.Magic).Count;
        int mightChars = SessionDb.DB.GetCharactersByType(CharacterType.Might).Count;
        int scienceChars = SessionDb.DB.GetCharactersByType(CharacterType.Science).Count;
        int totalCLength = battleInfo.heroesRequirements.Length;
        requireSlots = totalCLength;
        if (magicChar > 0 && magicChar > magicChars)
        {
            if (magicChars > 0) { requireSlots -= magicChar - magicChars; } else { requireSlots -= magicChar; }
        }

        if (darkChar > 0 && darkChar > darkChars)
        {
            if (darkChars > 0) { requireSlots -= darkChar - darkChars; } else { requireSlots -= darkChar; }
        }

        if (mightChar > 0 && mightChar > mightChars)
        {
            if (mightChars > 0) { requireSlots -= mightChar - mightChars; } else { requireSlots -= mightChar; }
        }

        if (fireChar > 0 && fireChar > fireChars)
        {
            if (fireChars > 0) { requireSlots -= fireChar - fireChars; } else { requireSlots -= fireChar; }
        }

        if (scienceChar > 0 && scienceChar > scienceChars)
        {
            if (scienceChars > 0) { requireSlots -= scienceChar - scienceChars; } else { requireSlots -= scienceChar; }
        }
    }

    /// <summary>
    /// Puts a tapped hero into the first free, enabled slot of its own type, or failing that, the
    /// first free Any slot; with neither, the squad is unchanged. A placement destroys every
    /// generated available cell and rebuilds them without the placed hero. Power, button and
    /// tutorial prompts are refreshed in every case.
    /// </summary>
    public virtual void OnHeroSelection(CharacterInfo info)
    {
        bool found = false;

        ///	Fill in specific character type slot 
        for (int i = 0; i < heroSquadCells.Length; i++)
        {
            if (!heroSquadCells[i].isDisabled && !heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == info.characterType)
            {
                int tuitionGroup = TutorialController.Instance.GetTutorialCurrentGroup();
                // While the tutorial is unfinished and in groups 3 to 5, a placement completes the
                // current step. The drag dynamic tutorial completes a step while fewer than two
                // character tutorials have been counted. The hard-mode tutorial only removes the
                // hand.
                if (
                (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (tuitionGroup == 3 || tuitionGroup == 4 || tuitionGroup == 5)))
                {
                    if (heroSquadCells[i].slotFilled == false)
                        TutorialController.Instance.SetTutorialStepCompleted();
                    TutorialController.Instance.RemoveUIHand();
                }
                else if ((TutorialController.Instance.DynamicTutorialName == "CharacterDrag") && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
                {
                    TutorialController.Instance.RemoveUIHand();
                    TutorialController.Instance.SetTutorialStepCompleted();
                }
                else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
                {
                    TutorialController.Instance.RemoveUIHand();
                }

                CharacterInfo temp = info;
                heroSquadCells[i].InIt(temp.id, temp, this, true);
                heroSquadCells[i].slotFilled = true;
                heroSquadCells[i].GetComponent<Button>().interactable = true;
                availableCharactersInfo.Remove(info);
                int val = heroSquadCells[i].transform.GetSiblingIndex();
                selectedHeroesCodes[val - 1] = temp.id;
                // childCount - 1 leaves the template, kept last, in place. Unity's Destroy takes
                // effect at the end of the frame, so the old cells still exist while
                // LoadAvailableCharacters adds the new ones.
                for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                {
                    Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                }

                string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();

                // The placed hero's code is passed so that, while isCustomCharacterByDefault is
                // set, it is skipped even if it is still listed.
                LoadAvailableCharacters(selectedCustomCharactercode, temp.id);

                found = true;
                break;
            }
        }

        if (!found)
        {
            // Same placement and tutorial handling as above, for slots that accept any type.
            for (int i = 0; i < heroSquadCells.Length; i++)
            {
                if (!heroSquadCells[i].isDisabled && !heroSquadCells[i].slotFilled && heroSquadCells[i].sCharacterType == CharacterType.Any)
                {
                    int tuitionGroup = TutorialController.Instance.GetTutorialCurrentGroup();
                    if (
                    (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (tuitionGroup == 3 || tuitionGroup == 4 || tuitionGroup == 5)))
                    {
                        if (heroSquadCells[i].slotFilled == false)
                            TutorialController.Instance.SetTutorialStepCompleted();
                        TutorialController.Instance.RemoveUIHand();
                    }
                    else if ((TutorialController.Instance.DynamicTutorialName == "CharacterDrag") && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
                    {
                        TutorialController.Instance.RemoveUIHand();
                        TutorialController.Instance.SetTutorialStepCompleted();
                    }
                    else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
                    {
                        TutorialController.Instance.RemoveUIHand();
                    }

                    CharacterInfo temp = info;
                    heroSquadCells[i].InIt(temp.id, temp, this, true);
                    heroSquadCells[i].slotFilled = true;
                    heroSquadCells[i].GetComponent<Button>().interactable = true;
                    availableCharactersInfo.Remove(info);
                    int val = heroSquadCells[i].transform.GetSiblingIndex();
                    selectedHeroesCodes[val - 1] = temp.id;
                    for (int j = 0; j < AvailableCharacterCellCache.transform.parent.childCount - 1; j++)
                    {
                        Destroy(AvailableCharacterCellCache.transform.parent.GetChild(j).gameObject);
                    }
                    
                    string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();
                    LoadAvailableCharacters(selectedCustomCharactercode, temp.id);
                    break;
                }
            }
        }

        CalculatePowerOfHeroSide();
        CheckToEnableBattleButton();
        ShowDailogue();
        ShowBattleHand();
    }

    /// <summary>
    /// Returns a squad hero to the available list and clears its slot. It does nothing while a
    /// StoreDiceAlert object exists, and also while the tutorial is unfinished or a dynamic
    /// tutorial runs, unless the current screen is the store.
    /// </summary>
    public virtual void OnHeroDeselection(CharacterInfo info)
    {
        if (GameObject.Find("StoreDiceAlert") == null && ((TutorialController.Instance.sessionInfo.IsTutorialCompleted && !TutorialController.Instance.IsDynamicTutorialRunning) || UIManager.Instance.NavigationControllerInstance.GetCurrentScreenName() == "Store/StoreScreen"))
        {
            if (info != null)
            {
                availableCharactersInfo.Add(info);

                for (int j = 0; j < heroSquadCells.Length; j++)
                {
                    // The slot is found by the cell's CharacterCode. Its index j also selects the
                    // slot's requirement type, because cells were created in requirement order.
                    if (heroSquadCells[j].CharacterCode == info.id)
                    {
                        CSCharacterCell deactivateCell = heroSquadCells[j];
                        deactivateCell.slotFilled = false;
                        if (battleInfo.heroesRequirements[j] == CharacterType.Any)
                        {
                            deactivateCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/EnabledCell");
                        }
                        else
                        {
                            // The sprite path uses the cell's characterType, which is read here
                            // before it is reset to None below.
                            deactivateCell.bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/CS_card_" + ((int)deactivateCell.characterType));
                        }
                        deactivateCell.CharacterCode = string.Empty;
                        deactivateCell.characterType = CharacterType.None;
                        deactivateCell.isCharacterSelectedCell = false;
                        deactivateCell.rankText.transform.parent.gameObject.SetActive(false);

                        deactivateCell.bgLevelIcon.gameObject.SetActive(false);
                        deactivateCell.CharacterIcon.gameObject.SetActive(false);
                        deactivateCell.crownImage.gameObject.SetActive(false);
                        deactivateCell.dragText.transform.parent.gameObject.SetActive(false);
                        deactivateCell.GetComponent<Button>().interactable = false;
                        deactivateCell.name = "EnabledCell";
                        int val = deactivateCell.transform.GetSiblingIndex();
                        // null marks the slot empty for every filled-count check that follows.
                        selectedHeroesCodes[val - 1] = null;
                        for (int i = 0; i < deactivateCell.starImages.Length; i++)
                        {
                            deactivateCell.starImages[i].transform.parent.gameObject.SetActive(false);
                        }
                        break;
                    }
                }

                CalculatePowerOfHeroSide();
                CheckToEnableBattleButton();

                // Rebuilds the available cells so the returned hero appears in Power order.
                for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
                {
                    Destroy(AvailableCharacterCellCache.transform.parent.GetChild(i).gameObject);
                }
                string selectedCustomCharactercode = Utility.GetActiveCustomCharacter();

                LoadAvailableCharacters(selectedCustomCharactercode);
            }
        }
    }

    /// <summary>
    /// Re-sorts by descending Power and creates one cell per listed hero. While
    /// isCustomCharacterByDefault is set, it skips the active custom character and
    /// CurrentCharacterCode. Callers destroy the old generated cells first, and the template ends
    /// hidden and last again.
    /// </summary>
    public virtual void LoadAvailableCharacters(string SelectedCustomCharactercode, string CurrentCharacterCode = null)
    {
        availableCharactersInfo.Sort((x, y) => y.Power.CompareTo(x.Power));

        foreach (CharacterInfo info in availableCharactersInfo)
        {
            string id = info.id;
            if (info.id == "o615")
            {
                id = SelectedCustomCharactercode;
            }
            if (isCustomCharacterByDefault)
            {
                if (id == SelectedCustomCharactercode || (CurrentCharacterCode != null && id == CurrentCharacterCode))
                    continue;
            }
            CSCharacterCell obj = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            obj.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            obj.InIt(info.id, info, this);
            obj.gameObject.SetActive(true);
        }
        AvailableCharacterCellCache.SetActive(false);
        AvailableCharacterCellCache.transform.SetAsLastSibling();
    }

    /// <summary>
    /// Calculates average hero power based on available selected hero list
    /// </summary>
    private void CalculatePowerOfHeroSide()
    {
        CharacterInfo[] heroData = new CharacterInfo[selectedHeroesCodes.Length];
        float avgPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                heroData[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                avgPower += heroData[i].Power;
            }
        }
        int power = 0;
        power = (int)avgPower;
        heroPowerValue.text = power.ToString();
    }

    /// <summary>
    /// Calculates average enemy power based on available wave
    /// </summary>
    /// <param name="waveNumber"></param>
    private void CalculatePowerOfEnemyWave(int waveNumber)
    {
        float avgPower = 0;
        for (int i = 0; i < battleInfo.enemies[waveNumber].characters.Length; i++)
        {
            if (battleInfo.enemies[waveNumber].characters[i].isDirect)
            {
                continue;
            }
            else
            {
                avgPower += GameDb.DB.GetCharacterById(battleInfo.enemies[waveNumber].characters[i].id).Power;
            }
        }
        int power = 0;
        power = (int)avgPower;
        enemyPowerValue.text = power.ToString();
    }

    /// <summary>
    /// The squad counts as complete when the filled slots equal either the smaller of the battle's
    /// hero count and the owned hero count minus one, or requireSlots. Example: 3 heroes required,
    /// 6 owned, requireSlots 3: count is min(3, 5) = 3, so the button enables at three filled slots
    /// and disables below that.
    /// </summary>
    private void CheckToEnableBattleButton()
    {
        int count = Mathf.Min(battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length-1);
        int filledCount = Array.FindAll(selectedHeroesCodes, s => s != null).Length;

        if (filledCount == count || requireSlots == filledCount)
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
            if (cheatButton != null)
            {
                cheatButton.interactable = true;
                cheatButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
            }
            if (CheckCharacterSelectionTutorial() == false)
            {
                // Once the squad is complete, the selection-tutorial hand stops targeting hero
                // cells.
                handPointerOnCharacterCell = false;
            }
        }
        else
        {
            BattleButton.interactable = false;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        }
    }

    /// <summary>
    /// A hero dropped on a squad slot leaves the available list, and the hero it replaces, if
    /// any, returns to it.
    /// </summary>
    protected void SwapDroppedHeroInAvailable(CharacterInfo dropped, CharacterInfo replaced)
    {
        // The displaced hero is added back only if it exists, differs from the dropped one and is
        // not already listed, so the list gets no duplicates.
        availableCharactersInfo.Remove(dropped);
        if (replaced != null && replaced != dropped && !availableCharactersInfo.Contains(replaced))
            availableCharactersInfo.Add(replaced);
    }

    /// <summary>
    /// Handles a hero dragged onto detectedObject. The drop counts only on a squad cell whose slot
    /// type is Any or matches the hero's type. The displaced hero returns to the list, the code is
    /// recorded by sibling index, the cell that setGetPreviousAvailableCharacter returns reappears,
    /// and the dragged cell hides. Afterwards the win chance is recomputed and tutorial steps
    /// advance.
    /// </summary>
    public virtual void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data, CSCharacterCell newCharacterCell)
    {
        CSCharacterCell detectedCC = detectedObject.GetComponent<CSCharacterCell>();
        CSCharacterCell caheCharacterCell = null;
        if (detectedCC != null)
        {
            if (detectedCC.sCharacterType == CharacterType.Any || detectedCC.sCharacterType == data.characterType)
            {
                // Read before InIt replaces it, so the hero already in the slot can go back to the
                // available list.
                string previousCode = detectedCC.CharacterCode;
                detectedCC.InIt(characterCode, data, this, true);
                detectedCC.slotFilled = true;
                SwapDroppedHeroInAvailable(data, SessionDb.DB.GetCharacterById(previousCode));
                int val = detectedCC.transform.GetSiblingIndex();
                selectedHeroesCodes[val - 1] = characterCode;
          
                caheCharacterCell = detectedCC.setGetPreviousAvailableCharacter(newCharacterCell);
                if (caheCharacterCell != null)
                {
                    caheCharacterCell.gameObject.SetActive(true);
                    caheCharacterCell.transform.localScale = Vector3.one;
                } 

                if (newCharacterCell != null)
                {
                    if (newCharacterCell.gameObject.activeSelf)
                    {
                        newCharacterCell.gameObject.SetActive(false);
                    }
                }
            }
        }
        // Same completeness test as CheckToEnableBattleButton, but this path only enables the
        // buttons and never disables them.
        int count =  Mathf.Min(battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length-1);
        int filledCount = Array.FindAll(selectedHeroesCodes, s => s != null).Length;
        if (filledCount == count || requireSlots == filledCount)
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

        int tuitionGroup = TutorialController.Instance.GetTutorialCurrentGroup();
        if (
            (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (tuitionGroup == 3 || tuitionGroup == 4 || tuitionGroup == 5)))
        {
            // A tutorial step completes here only when setGetPreviousAvailableCharacter returned
            // no cell.
            if (caheCharacterCell == null)
                TutorialController.Instance.SetTutorialStepCompleted();
            TutorialController.Instance.RemoveUIHand();
        }
        else if ((TutorialController.Instance.DynamicTutorialName == "CharacterDrag") && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
        {
            TutorialController.Instance.RemoveUIHand();
            TutorialController.Instance.SetTutorialStepCompleted();
        }
        else if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
        {
            TutorialController.Instance.RemoveUIHand();
        }

        ShowDailogue();
        ShowBattleHand();
    }

    /// <summary>
    /// Ignored while any dynamic tutorial other than hard mode runs. With enough lives or the lives
    /// offer bought, it charges the cost (unless the offer is bought), may stop once for the chest
    /// warning, saves the squad and starts the scene coroutine. Otherwise it opens the ad energy
    /// panel or a not-enough-energy alert.
    /// </summary>
    public void BattleButtonClick(bool isCheating)
    {
        if ((TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName != "HardModeEnable"))
        { 
            return;
        }

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        if (SessionDb.DB.currency.Get(CurrencyType.Lives) >= battleInfo.cost || SessionDb.DB.isLivesOfferPurchased)
        {
            bool result = false;
            if (!SessionDb.DB.isLivesOfferPurchased)
            {
                SessionDb.DB.currency.Deduct(CurrencyType.Lives, battleInfo.cost, "Live");
            }
            // result ends true only if at least one selected hero is found and none of the found
            // heroes has an empty tresureChest. The first found hero with an empty one sets it
            // false and stops the loop.
            for (int i = 0; i < selectedHeroesCodes.Length; i++)
            {
                if (selectedHeroesCodes[i] != null)
                {
                    CharacterInfo info = null;
                    info = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                    if (info != null)
                    {
                        if (info.tresureChest.Count == 0)
                        {
                            result = false;
                            break;
                        }
                        result = true;
                    }
                }
            }
            // The warning returns before the squad is saved; isWarningPopUp lets the next click go
            // through.
            if (result && isWarningPopUp == false)
            {
                ShowWarningPopUp.SetActive(true);
                isWarningPopUp = true;

                BattleButton.interactable = false;
                ShowChestFullTutorial();
                return;
            }

            // Empty slots are dropped, then the codes are saved comma-joined: ["a", null, "b"]
            // becomes ["a", "b"] and heroList "a,b", which setCharactersUI splits again on the
            // next visit.
            selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();

            SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;
            SessionDb.DB.heroList = null;

            for (int i = 0; i < selectedHeroesCodes.Length; i++)
            {
                if (SessionDb.DB.heroList == null)
                {
                    // heroList is null on the first pass, and null plus a string yields just the
                    // string, so the list gets no leading comma.
                    SessionDb.DB.heroList += selectedHeroesCodes[i];
                }
                else
                {
                    SessionDb.DB.heroList += "," + selectedHeroesCodes[i];
                }
            }

            if (tricksPanel != null)
            {
                // The tricks chosen in the tricks panel are copied into Globals for the battle.
                Globals.Instance.battleTricks = tricksPanel.selectedTricks.ToArray();
            }

            TutorialController.Instance.CheckAndSetUpGestureList(selectedHeroesCodes);
            TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);
            RewardsHandler.Instance.battleCode = _levelCode;
            RewardsHandler.Instance.episodeCode = _episodeCode;
            if (TutorialController.Instance != null)
            {
                TutorialController.Instance.RemoveUIHand();
            }
            // The button and the HUD and screen blockers are disabled or raised here, so no
            // further input reaches the screen while the scene loads.
            BattleButton.interactable = false;

            if (UIManager.Instance.HudControllerInstance != null)
            {
                UIManager.Instance.HudControllerInstance._hudBloker.SetActive(true);
            }

            if (blocker != null)
            {
                blocker.SetActive(true);
            }

            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("episodeCode", RewardsHandler.Instance.episodeCode);
            data.Add("episodeNode", RewardsHandler.Instance.battleCode);

            // The analytics payload carries the episode, node, level of the character "o615",
            // squad size, replay flag, difficulty and bucket info; replay is judged by story-mode
            // completion of this battle.
            int id = Utility.GetCharacterLevel("o615", true);

            data.Add("currentPlayerLevel", id.ToString());
            data.Add("numberOfHeroes", SessionDb.DB.SelectedHeroesCodes.Length);
            bool isReplayMode = Utility.IsStoryModeBattleCompleted(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode);
            data.Add("isReplayMode", isReplayMode ? 1 : 0);

            data.Add("difficulty", GameManager.Instance.combatDifficulty == CombatDifficulty.Hard ? "hard" : "easy");
            data.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            data.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            
            if (isReplayMode)
            {
                AnalyticsManager.FireAnalyticsEvent("Story_Battle_Replay", data);
            }
            else
            {
                AnalyticsManager.FireAnalyticsEvent("Story_Battle_Start", data);
            }
            if (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)
            {
                AnalyticsManager.FireAnalyticsEvent("Battle_Difficulty_Hard", data);
            }
            else
            {
                AnalyticsManager.FireAnalyticsEvent("Battle_Difficulty_Easy", data);
            }
            // Counts battle starts during the selection tutorial; the second start marks the
            // tutorial complete, which stops Init from showing the hand.
            if (!SessionDb.DB.CharacterSelectionTutorialCompleted && SessionDb.DB.CharacterSelectionTutorialCount < 2)
            {
                SessionDb.DB.CharacterSelectionTutorialCount += 1;
                if (SessionDb.DB.CharacterSelectionTutorialCount >= 2)
                {
                    SessionDb.DB.CharacterSelectionTutorialCompleted = true;
                }
            }
            StartCoroutine(InvokeCombat(isCheating));
        }
        else if (Globals.Instance != null && Globals.Instance.AdPanelCharacterSelection && SessionDb.DB.isAdsEnabled)
        {
            // Ads apply only when both master start values are positive and the player has reached
            // that episode and level. finishedLevel is the number of finished levels in the
            // episode at index currentEpisodeIndex - 1, plus one. Example: start episode 2 and
            // level 3, with current index 2 and 2 levels finished, gives 3, so ads show.
            int adsStartCostume = GameDb.DB.masterValues.adsResartAfterIap;
            int adsStartEpisode = GameDb.DB.masterValues.adsStartEpisode;
            int adsStartLevel = GameDb.DB.masterValues.adsStartLevel;
            bool showAds = adsStartEpisode > 0 && adsStartLevel > 0;
            if (showAds)
            {
                int currentEpisodeIndex = SessionDb.DB.GetCurrentEpisodeIndex();
                int finishedLevel = SessionDb.DB.GetFinishedLevelsInEpisode(currentEpisodeIndex - 1) + 1;
                showAds = ((currentEpisodeIndex > adsStartEpisode) || (currentEpisodeIndex == adsStartEpisode && finishedLevel >= adsStartLevel)) && SessionDb.DB.isAdsEnabled;
            }

            if (showAds)
            {
                if (SessionDb.DB.currency.Get(CurrencyType.Lives) < battleInfo.cost && !SessionDb.DB.isLivesOfferPurchased)
                {
                    GameObject p = Resources.Load("Prefabs/UI/Alerts/AdEnergyPanel") as GameObject;
                    p = Instantiate(p);
                    p.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
                    p.GetComponent<EnergyAlertPanel>().Init(battleInfo.cost, this);
                }
            }
            else
            {
                // The alert reports the shortfall: a cost of 5 with 2 lives gives 3.
                int moreCurrencyMsg = battleInfo.cost - SessionDb.DB.currency.Get(CurrencyType.Lives);
                GameManager.Instance.alertController.ShowCurrencyAlert
                (LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreEnergy"),
                    AlertType.NotEnough, CurrencyType.Lives, moreCurrencyMsg);
            }
        }
        else
        {
            int moreCurrencyMsg = battleInfo.cost - SessionDb.DB.currency.Get(CurrencyType.Lives);
            GameManager.Instance.alertController.ShowCurrencyAlert
            (LocalizationManager.Instance.GetText("alertTitle"), string.Empty, LocalizationManager.Instance.GetText("moreEnergy"), 
                AlertType.NotEnough, CurrencyType.Lives, moreCurrencyMsg);
        }
        // These tutorial steps run after the battle start and after either insufficient-lives
        // branch; only the early tutorial return and the chest warning skip them.
        Utility.RemoveTutorialDialogue();

        int tuitionGroup = TutorialController.Instance.GetTutorialCurrentGroup();
        if (
            (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && (tuitionGroup == 3 || tuitionGroup == 4 || tuitionGroup == 5)))
        {
            TutorialController.Instance.SetTutorialStepCompleted();
        }

        if (TutorialController.Instance.DynamicTutorialName == "HardModeEnable")
        {
            TutorialController.Instance.SetTutorialStepCompleted();
        }
    }

    /// <summary>
    /// Waits one yield, then starts the combat or the cheat loader as a separate coroutine on this
    /// component.
    /// </summary>
    private IEnumerator InvokeCombat(bool isCheating)
    {
        yield return new WaitForSeconds(0f);
        if (isCheating)
        {
            StartCoroutine(LoadCheat());
        }
        else
        {
            StartCoroutine(LoadCombat());
        }
        yield return null;
    }

    /// <summary>
    /// Flies count life icons from the HUD lives icon to rewardIcon, each jumping, rotating and
    /// scaling over 0.75 seconds, all joined into one sequence. Icons start hidden, appear when
    /// their tween starts and are destroyed when it ends. On completion the energy deduction shows
    /// (unless the lives offer is bought) and the combat coroutine starts; with the offer bought,
    /// no icons are made.
    /// </summary>
    private void ShowCoinsAnimation(int count, bool isCheating)
    {
        Sequence coinsBounceSequence = DOTween.Sequence();
        if (!SessionDb.DB.isLivesOfferPurchased)
        {
            GameObject live = Resources.Load("Prefabs/UI/Other/Lives") as GameObject;
            Transform canvas = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD").transform;
            Transform start = UIManager.Instance.HudControllerInstance.transform.Find("TopHUD/LivesPanel/Panel/LivesCircle/IconParent/Lives").transform;
            Transform end = rewardIcon.transform;
            if (live != null && canvas != null && start != null && end != null)
            {
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Energy_Used);
                for (int i = 0; i < count; i++)
                {
                    GameObject lifeIcon = Instantiate(live);
                    if (lifeIcon != null)
                    {
                        lifeIcon.transform.SetParent(canvas, false);
                        lifeIcon.transform.SetAsLastSibling();
                        lifeIcon.transform.position = start.position;
                        lifeIcon.transform.rotation = start.rotation;
                        lifeIcon.transform.localScale = start.localScale;
                        lifeIcon.SetActive(false);
                        Sequence s = DOTween.Sequence();
                        s.Join(lifeIcon.transform.DOJump(end.position, -25, 1, 0.75f));
                        s.Join(lifeIcon.transform.DORotateQuaternion(end.rotation, 0.75f));
                        s.Join(lifeIcon.transform.DOScale(end.localScale, 0.75f));
                        s.OnStart(() => { lifeIcon.SetActive(true); });
                        s.OnComplete(() => { if (lifeIcon != null) Destroy(lifeIcon); });
                        coinsBounceSequence.Join(s).SetEase(Ease.Linear).SetDelay(0.125f);
                    }
                }

                coinsBounceSequence.OnStart(() =>
                {
                });
            }
        }

        coinsBounceSequence.OnComplete(() =>
        {
            if (!SessionDb.DB.isLivesOfferPurchased)
            {
                energyDeduction.SetActive(true);
                CostText.transform.gameObject.SetActive(false);
            }
            StartCoroutine(InvokeCombat(isCheating));
        });

        coinsBounceSequence.Play();
    }

    /// <summary>
    /// Closes the chest warning and re-enables the battle button, but only while no dynamic
    /// tutorial runs.
    /// </summary>
    public void RemoveWarning()
    {
        if (!TutorialController.Instance.IsDynamicTutorialRunning)
        {
            ShowWarningPopUp.SetActive(false);
            isWarningPopUp = false;
            BattleButton.interactable = true;
        }
    }

    /// <summary>
    /// Removes tutorial prompts, opens the dice panel (the shared one from Globals, or a new one
    /// from the prefab) and closes the chest warning so the battle button works again.
    /// </summary>
    public void ShowWarningDice()
    {
        TutorialController.Instance.RemoveUIHand();
        Utility.RemoveTutorialDialogue();
        GameObject panel = Globals.Instance.dicePanelObject;
        if (panel == null)
        {
            panel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
        }
        panel.SetActive(true);
        panel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
        panel.GetComponent<DicePanel>().SetData("Select_Squad");
        ShowWarningPopUp.SetActive(false);
        isWarningPopUp = false;
        BattleButton.interactable = true;
    }

    /// <summary>
    /// If this battle and difficulty have a dice tutorial, its completed flag is reset first. After
    /// one frame the UI returns home, the combat screen is created, character assets load, the
    /// combat scene loads, and unused resources are released.
    /// </summary>
    private IEnumerator LoadCombat()
    {
        if (TutorialController.Instance.IsDiceTutorialEnabled(RewardsHandler.Instance.episodeCode, RewardsHandler.Instance.battleCode, (GameManager.Instance.combatDifficulty == CombatDifficulty.Hard)))
        {
            TutorialController.Instance.sessionInfo.isDiceTutorialCompleted = false;
        }

        yield return null;
        UIManager.Instance.HomeClick();
        UIManager.Instance.CreateScreen("BattleScreen/CombatScene", true, true);
        GameManager.Instance.LoadCharacterAssets();
        GameManager.Instance.LoadScene(Scenes.Combat);
        Resources.UnloadUnusedAssets();
    }

    private IEnumerator LoadCheat()
    {
        GameManager.Instance.LoadScene(Scenes.Cheat);
        Resources.UnloadUnusedAssets();
        yield return null;
    }

    /// <summary>
    /// Calculates average enemy power and creates the wave tabs
    /// </summary>
    private void calculateEnemiesAvgPower()
    {
        int totalWaves = 0;
        string currentLanguage = LocalizationManager.Instance.GetCurrentLanguage();
        for (int i = 0; i < battleInfo.enemies.Length; i++)
        {
            totalWaves += battleInfo.enemies[i].characters.Length;
            int length = battleInfo.enemies[i].characters.Length;
            for (int j = 0; j < length; j++)
            {
                enemiesAvgPower += GameDb.DB.GetCharacterById(battleInfo.enemies[i].characters[j].id).Power;
                battleInfo.enemies[i].characters[j].waveNumber = i + 1;
                enemiesInfo.Add(battleInfo.enemies[i].characters[j]);
            }
            GameObject debugCacheObject = Instantiate(waveCache);
            debugCacheObject.transform.SetParent(waveCache.transform.parent, false);
            if (Utility.GetFont() != null)
            {
                debugCacheObject.transform.Find("waveText").GetComponent<Text>().font = Utility.GetFont();
            }
            // A single wave is labelled with the "enemies" text, and several waves with "wave"
            // plus the number. Korean gets a 110 size limit with geometry alignment; other
            // languages get 140.
            if (battleInfo.enemies.Length == 1)
            {
                debugCacheObject.transform.Find("waveText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("enemies");
                if (currentLanguage == SystemLanguage.Korean.ToString().Substring(0, 2).ToLower())
                {
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 110;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 10;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().fontSize = 110;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = true;
                }
                else
                {
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 140;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 1;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().fontSize = 140;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = false;
                }
            }
            else
            {
                debugCacheObject.transform.Find("waveText").GetComponent<Text>().text = LocalizationManager.Instance.GetText("wave") + " " + (i + 1);
                if (currentLanguage == SystemLanguage.Korean.ToString().Substring(0, 2).ToLower())
                {
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 110;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 10;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().fontSize = 110;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = true;
                }
                else
                {
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMaxSize = 140;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().resizeTextMinSize = 1;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().fontSize = 140;
                    debugCacheObject.transform.Find("waveText").GetComponent<Text>().alignByGeometry = false;
                }
            }
            debugCacheObject.name = (i + 1).ToString();
            debugCacheObject.gameObject.SetActive(true);
        }
        enemiesAvgPower /= totalWaves;
    }

    /// <summary>
    /// Estimates a win chance from fixed parts of 15, 20 and 25, which total 60. Each selected hero
    /// whose checked attack deals only stun or cooldown damage moves 2 from the play part to the
    /// enemy part, which leaves the total unchanged. The play part then moves by a third of the
    /// relative gap between the squad's summed Power and enemiesAvgPower.
    /// </summary>
    public void calculateDifficultyPercentage()
    {
        float enemyPercentage = 15f;
        float hardPercentage = 20f;
        float playPercentage = 25f;
        float totalPercentage = 1f;
        CharacterInfo[] heroData = new CharacterInfo[selectedHeroesCodes.Length];
        float avgPower = 0f;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!string.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                heroData[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                avgPower += heroData[i].Power;
                bool stunnOrCoolDown = false;
                // stunnOrCoolDown is overwritten on each iteration, so only the last attack entry
                // decides. TrueForAll returns true for an empty Damages array, and with no attacks
                // the flag stays false.
                for (int j = 0; j < heroData[i].baseAttackInfo.Length; j++)
                {
                    AttackDamage[] damageTypes = heroData[i].baseAttackInfo[j].Damages;
                    stunnOrCoolDown = Array.TrueForAll(damageTypes, value => (value.damageType == AttackDamage.DamageType.Stun || value.damageType == AttackDamage.DamageType.Cooldown));
                }
                if (stunnOrCoolDown)
                {
                    enemyPercentage += 2f;
                    playPercentage -= 2f;
                }
            }
        }

        // averageEnemyPower is a plain sum over all enemies, including isDirect ones, and only
        // feeds the displayed enemy power.
        float averageEnemyPower = 0;
        for (int i = 0; i < battleInfo.enemies.Length; i++)
        {
            for (int j = 0; j < battleInfo.enemies[i].characters.Length; j++)
            {
                averageEnemyPower += GameDb.DB.GetCharacterById(battleInfo.enemies[i].characters[j].id).Power;
            }
        }
        int power = 0;
        power = (int)avgPower;
        heroPowerValue.text = power.ToString();
        power = (int)averageEnemyPower;
        enemyPowerValue.text = power.ToString();
        // Example: squad Power 1200 against enemiesAvgPower 1000 gives a gap of 200 / 1200 * 100 =
        // 16.67, a play part of 25 + 5.56 and a total of ceil(65.56) = 66. The reverse, 1000
        // against 1200, subtracts 5.56 instead, for ceil(54.44) = 55.
        if (avgPower >= enemiesAvgPower)
        {
            float heroPercentage = (avgPower - enemiesAvgPower) / avgPower * 100;
            playPercentage += heroPercentage / 3;
        }
        else
        {
            float heroPercentage = (enemiesAvgPower - avgPower) / enemiesAvgPower * 100;
            playPercentage -= heroPercentage / 3;
        }

        if(this.NobeObject != null)
        {
            totalPercentage = Mathf.CeilToInt(enemyPercentage + hardPercentage + playPercentage);
            // The coroutine starts only while this object is active, since Unity cannot run
            // coroutines on an inactive GameObject.
            if (gameObject.activeSelf)
            {
                StartCoroutine(SetWinChances(totalPercentage));
            }
        }
    }

    /// <summary>
    /// Maps 0 to 100 percent linearly onto a local x of -200 to 200 (66 gives 64), waits 0.1
    /// seconds, then tweens the marker there over 0.5 seconds with iTween.
    /// </summary>
    private IEnumerator SetWinChances(float totalPercentage)
    {
        winChaces.text = LocalizationManager.Instance.GetText("win_chance");

        float nobePos = -200f + totalPercentage * 400f / 100;
        yield return new WaitForSeconds(.1f);
        iTween.MoveTo(NobeObject.transform.gameObject, iTween.Hash("time", .5f, "islocal", true, "x", nobePos, "easetype", iTween.EaseType.linear));
        yield return null;
    }

    /// <summary>
    /// Enables dragging on every generated available cell; the template, kept last, is skipped.
    /// </summary>
    public void TutorialStepOver()
    {
        for (int i = 0; i < AvailableCharacterCellCache.transform.parent.childCount - 1; i++)
        {
            AvailableCharacterCellCache.transform.parent.GetChild(i).GetComponent<CSCharacterCell>().EnableDrag();
        }
    }

    /// <summary>
    /// Shows the hand tapping the battle button at step 6 of tutorial group 3 or 4, or for the
    /// hard-mode tutorial once the squad is full; the hard-mode case also completes its step.
    /// &amp;&amp; binds tighter than ||, so each group is paired with its own step.
    /// </summary>
    private void ShowBattleHand()
    {
        TutorialController tutorial = TutorialController.Instance;
        int currentStep = tutorial.GetTutorialCurrentStep();
        int tuitionGroup = tutorial.GetTutorialCurrentGroup();

        int count = Mathf.Min(battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length - 1);
        int filledCount = Array.FindAll(selectedHeroesCodes, s => s != null).Length;


        bool hardmodeEnabled = tutorial.DynamicTutorialName == "HardModeEnable" && filledCount == count;
        if (tuitionGroup == 3 && currentStep == 6 || tuitionGroup == 4 && currentStep == 6 || hardmodeEnabled)
        {

            GameObject hand = Globals.Instance.tutorialHandObject;
            if (hand == null)
            {
                hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            hand.SetActive(true);
            Canvas actCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            hand.transform.SetParent(actCanvas.transform, false);
            hand.transform.SetAsFirstSibling();
            if (hardmodeEnabled)
            {
                tutorial.SetTutorialStepCompleted();
            }
            // The button's position, converted into its root's local space and offset by 125, -25,
            // becomes the hand's anchored position.
            Vector2 temppos = BattleButton.transform.root.InverseTransformPoint(BattleButton.transform.position) + new Vector3(125f, -25f, 0f);
            hand.transform.GetComponent<RectTransform>().anchoredPosition = temppos;
            hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");

        }
    }

    /// <summary>
    /// Group 3 at step 5 shows the step's localized hint at the bottom left and completes the step.
    /// Group 4 at step 5 and group 5 at step 6 only complete the step.
    /// </summary>
    private void ShowDailogue()
    {
        TutorialController tutorial = TutorialController.Instance;
        int currentStep = tutorial.GetTutorialCurrentStep();
        int tuitionGroup = tutorial.GetTutorialCurrentGroup();
        if (tuitionGroup == 3 && currentStep == 5)
        {
            TutorialStep step = tutorial.GetStep();

            HintPopUp debugPopUp = tutorial.ShowTutorialPopUp(HintPopUpType.BottomLeft, LocalizationManager.Instance.GetText(step.localizationKey));
            tutorial.SetTutorialStepCompleted();
            debugPopUp.transform.SetAsLastSibling();
        }

        else if ((tuitionGroup == 4 && currentStep == 5) || (tuitionGroup == 5 && currentStep == 6))
        {
            tutorial.SetTutorialStepCompleted();
        }
    }

    public IEnumerator GenerateGameText(string type, Vector3 position, Color color, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
    }

    /// <summary>
    /// The toggle's object name must be the 1-based wave number set by calculateEnemiesAvgPower;
    /// Int32.Parse throws FormatException otherwise. Switching a toggle off changes nothing.
    /// </summary>
    public void WaveTabClick(Toggle toggle)
    {
        if (toggle.isOn)
        {
            int waveNumber = System.Int32.Parse(toggle.gameObject.name);

            foreach (KeyValuePair<CSEnemyCell, int> entry in enemiesObjects)
            {
                if (entry.Value == waveNumber)
                {
                    entry.Key.gameObject.SetActive(true);
                }
                else
                {
                    entry.Key.gameObject.SetActive(false);
                }
            }
            CalculatePowerOfEnemyWave(waveNumber - 1);
        }
    }

    private void CheckCharacterUpgradeTutorial()
    {
    }

    /// <summary>
    /// Returns false, so each caller always continues to its next step.
    /// </summary>
    private bool CheckLevelUpDialogueTutorial()
    {
        return false;
    }

    /// <summary>
    /// Runs once, guarded by the session's full-dice flag. It marks the full-dice tutorial done and
    /// the dice tutorial not done, starts the DiceReward dynamic tutorial and points the hand 75
    /// units right and down from the chest claim button. While that tutorial runs,
    /// BattleButtonClick and RemoveWarning ignore input.
    /// </summary>
    private void ShowChestFullTutorial()
    {
        if (GameObject.FindGameObjectWithTag("TutorialHand") == null && !TutorialController.Instance.sessionInfo.isDiceFullTutorialCompleted)
        {
            TutorialController.Instance.sessionInfo.isDiceFullTutorialCompleted = true;
            TutorialController.Instance.sessionInfo.isDiceTutorialCompleted = false;
            TutorialController.Instance.IsDynamicTutorialRunning = true;
            TutorialController.Instance.DynamicTutorialName = "DiceReward";
            GameObject hand = Globals.Instance.tutorialHandObject;
            if (hand == null)
            {
                hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            hand.SetActive(true);
            Canvas actCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            hand.transform.SetParent(actCanvas.transform, false);
            hand.transform.SetAsLastSibling();
            Vector2 temppos = (Vector2)chestFullClaimButton.transform.root.InverseTransformPoint(chestFullClaimButton.transform.position);
            hand.transform.GetComponent<RectTransform>().anchoredPosition = temppos + new Vector2(75f, -75f);
        }
    }

    /// <summary>
    /// Used to open and reach Type Info Panel
    /// </summary>
    public void OnTypeInfoPanelClick()
    {
        // Opens only after the main tutorial is complete and while no dynamic tutorial runs.
        if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted || TutorialController.Instance.IsDynamicTutorialRunning)
            return;

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_General_Effect);

        TypeInfoPanel.SetActive(true);
    }

    /// <summary>
    /// Used to close Type Info Panel
    /// </summary>
    public void OnCloseButtonClick()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);

        TypeInfoPanel.SetActive(false);
    }

    private enum Tabs
    {
        Characters,
        Tricks
    }

    private void Remove()
    {
    }
}
