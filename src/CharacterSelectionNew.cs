/*
 * Drives a pre-battle squad screen: it lists the player's characters, lets them be dropped into
 * hero slots for one combat, shows the enemies and rewards, and estimates a win chance. Init calls
 * setData and then setUI; setData must run first, because it loads the combat, sets the slot count
 * and fills enemiesInfo and enemiesAvgPower, which the UI building and the difficulty estimate
 * read. Cells are cloned from inactive-after-use template objects that stay as the first child of
 * their parent, so slot and loop indices are offset by one. selectedHeroesCodes holds one code per
 * hero slot, is filled by SetSelectedHero and is compacted by BattleButtonClick.
 * DestroyCharacterSelection removes the clones and resets the shared state so Init can build the
 * screen again.
 */
using Game.Database;
using P31.ResourceLoader;
using P31RestKit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.Platform;
using GameConfigs;
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

public class CharacterSelectionNew : MonoBehaviour
{
    public GameObject AvailableCharacterCellCache;
    public GameObject SelectedHeroCellCache;
    public GameObject EnemyCellCache;
    public GameObject RewardCellCache;

    public GameObject content;
    public Button BattleButton;
    public ScrollRect scrollRect;

    public GameObject AvailableCharactersTab;
    public Image CharacterTabImg;  
    public Sprite SelectedCharacterTabImg;
    public Sprite UnSelectedCharacterTabImg;
    public Animator heroScrollAnimator;    
    public Text DifficultyText;
    public Image NobeObject;

    public bool isCustomCharacterByDefault;
    /// <summary>
    /// Replaced in setData by the combat's noOfHeroes, so the heroCount passed to Init does not
    /// survive into the built screen.
    /// </summary>
    public int selectedHeroCount = 1;

    /// <summary>
    /// One entry per hero slot, null until a character is dropped there; a null or empty array is
    /// also what lets Init rebuild the screen.
    /// </summary>
    public string[] selectedHeroesCodes;

    public List<CharacterInfo> availableCharactersInfo;
    public List<CombatCharacterInfo> enemiesInfo = new List<CombatCharacterInfo>();

    public CombatInfo battleInfo;
    /// <summary>
    /// A running sum that calculateEnemiesAvgPower turns into an average, so it must start at zero;
    /// DestroyCharacterSelection restores that.
    /// </summary>
    public float enemiesAvgPower;
    /// <summary>
    /// Shared between CheckDicePanelCondition, which sets it, and ShowDiceCharacterPanel, which can
    /// also run later from the dialogue-removed event.
    /// </summary>
    private bool _isReadyToclaim;

    private string _episodeCode;
    private string _levelCode;
    public EpisodeItem episodeItem;

    /// <summary>
    /// Wraps a list so that a list of lists can be edited and serialized from the Inspector.
    /// </summary>
    [Serializable]
    public class Vector2List
    {
        public List<Vector2> position;
    }

    private enum Tabs
    {
        Characters = 0,
        Tricks = 1,
    }

    /// <summary>
    /// Indexed by slot count minus one: with 3 hero slots, entry 2 supplies the positions, and it
    /// needs at least 3 of them.
    /// </summary>
    public List<Vector2List> cellPosition = new List<Vector2List>();
    
    /// <summary>
    /// Runs on every enable. The tab sprite is captured here so DestroyCharacterSelection can
    /// restore it. The scroll animator plays for two seconds and is then switched off by a call
    /// made by method name.
    /// </summary>
    void OnEnable() {
        UnSelectedCharacterTabImg = CharacterTabImg.sprite;
        heroScrollAnimator.enabled = true;
        // Invoke finds the method by its string name, so renaming disableScrollAnimator stops this
        // call without any compile error.
        Invoke("disableScrollAnimator", 2f);
        if (BattleButton.interactable)
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else 
        {
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        }
    }
    // Use this for initialization
    void Start()
    {
        // These subscriptions are made once per component lifetime; OnDestroy removes them so the
        // shared database and dialogue controller keep no reference to a destroyed screen.
        SessionDb.DB.OnCharacterUnlock += AddUnlockedCharacter;
        SessionDb.DB.CheckDragTutorial += CheckDragTutorial;
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += ShowDiceCharacterPanel;
    }

    private void OnDestroy()
    {
        // The singletons may already be gone during teardown, so each one is checked before
        // unsubscribing.
        if (SessionDb.DB != null)
        {
            SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
            SessionDb.DB.CheckDragTutorial -= CheckDragTutorial;
        }
        if (UIManager.Instance != null && UIManager.Instance.DialogueControllerInstance != null)
        {
            UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= ShowDiceCharacterPanel;
        }
    }

    /// <summary>
    /// Builds the screen only when no slots exist yet. A second Init without
    /// DestroyCharacterSelection in between keeps the old level codes' cells and only overwrites
    /// the stored codes.
    /// </summary>
    public void Init(EpisodeItem item,string episodeCode , string levelCode , int heroCount = 5)
    {
        _episodeCode = episodeCode;
        _levelCode = levelCode;
        selectedHeroCount = heroCount;
        isCustomCharacterByDefault = true;
        episodeItem = item;

        if (selectedHeroesCodes == null || selectedHeroesCodes.Count() == 0)
        {
            setData();
            setUI();
        }
    }

    /// <summary>
    /// Loads the combat definition, sizes the slot array and collects the player's characters
    /// before any UI is built.
    /// </summary>
    void setData()
    {
        battleInfo = GameDb.DB.GetCombatById(_levelCode).Duplicate();
        selectedHeroCount = battleInfo.noOfHeroes;
        RewardsHandler.Instance.noHeros = selectedHeroCount;
        selectedHeroesCodes = new string[selectedHeroCount];
        availableCharactersInfo = SessionDb.DB.GetAllCharacters().ToList();

        // When the player owns at most one character, a fixed character is unlocked and appended,
        // so the list offers at least one more choice.
        if (availableCharactersInfo == null || availableCharactersInfo.Count <= 1)
        {
            CharacterInfo info = GameDb.DB.GetCharacterById("o1277");
            Utility.UnlockCharacter(info);

            if (!availableCharactersInfo.Contains(info))
            {
                availableCharactersInfo.Add(info);
            }
        }

        // The dice check is delayed by one second and called by its name, so that method must keep
        // its name.
        Invoke("CheckDicePanelCondition", 1f);
        UnSelectedCharacterTabImg = CharacterTabImg.sprite;
        calculateEnemiesAvgPower();
    }
    /// <summary>
    /// Decides, only when the parent episode view asked for dice, whether a dice reward is ready to
    /// claim. It then shows the dice panel or moves on to the drag tutorial.
    /// </summary>
    void CheckDicePanelCondition()
    {
        bool isCalledFromEpisodeViewAnim = transform.GetComponentInParent<EpisodesContent>().isDiceShow;

        _isReadyToclaim = false;
        if (isCalledFromEpisodeViewAnim)
        {
            // Any stored treasure dice counts as claimable, even when no character chest has
            // expired.
            List<TreasureDiceInfo> diceList = SessionDb.DB.GetAllTreasureDice();
            if (diceList.Count != 0)
            {
                _isReadyToclaim = true;
            }
            for (int i = 0; i < availableCharactersInfo.Count; i++)
            {
                if (availableCharactersInfo[i].tresureChest != null && availableCharactersInfo[i].tresureChest.Count > 0)
                {
                    // diceEndTime is parsed as an integer timestamp; a negative remainder against
                    // the server time means the chest timer has run out.
                    int diceTime = int.Parse(availableCharactersInfo[i].diceEndTime) - ServerTimer.Instance.ServerTimeStamp;
                    if (diceTime < 0)
                    {
                        _isReadyToclaim = true;
                        break;
                    }
                }
            }

            // This tutorial state overrides every condition above and suppresses the claim.
            if (TutorialController.Instance.sessionInfo.isDiceTutorialCompleted && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
            {
                _isReadyToclaim = false;
            }

            // When a dialogue is open, nothing happens here; the LastDialogueRemoved subscription
            // calls ShowDiceCharacterPanel once the last dialogue closes.
            if(UIManager.Instance.DialogueControllerInstance.dialogueView == null)
            {
                if (_isReadyToclaim)
                {
                    ShowDiceCharacterPanel();
                }
                else
                {
                    CheckDragTutorial();
                }
            }  
        }
    }
    /// <summary>
    /// Opens the dice panel only when none is tagged in the scene yet and a claim is ready;
    /// otherwise it falls through to the drag tutorial check.
    /// </summary>
    void ShowDiceCharacterPanel()
    {
        if (GameObject.FindWithTag("DicePanel") == null && _isReadyToclaim)
        {          
            GameObject claimDicePanel = Instantiate(Resources.Load("Prefabs/UI/DailyReward/DicePanel")) as GameObject;
            claimDicePanel.transform.SetParent(GameManager.Instance.uiManager.HudControllerInstance.transform, false);
            claimDicePanel.GetComponent<DicePanel>().SetData("Select_Squad");
        }
        else
        {
            CheckDragTutorial();
        }

        // The event can fire after this component is destroyed; Unity's overloaded null check then
        // returns false, and that skips the transform access.
        if (this != null)
        {
            // Clearing the flag stops later calls from treating the screen as having been opened
            // for dice.
            transform.GetComponentInParent<EpisodesContent>().isDiceShow = false; 
        }
    }
    /// <summary>
    /// Runs only after the main tutorial is done and fewer than two character tutorials have been
    /// counted, the same limit SetSelectedHero uses to end this tutorial.
    /// </summary>
    void CheckDragTutorial()
    {
        if (TutorialController.Instance.sessionInfo.IsTutorialCompleted && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
        {
            ShowDragHandTutorial();
        }
    }

    /// <summary>
    /// Blocks the episode item and marks a dynamic tutorial by name; SetSelectedHero checks that
    /// name to remove the hand and unblock the item after the first drop.
    /// </summary>
    void ShowDragHandTutorial()
    {
        episodeItem.TutorialBlocking();

        TutorialController.Instance.IsDynamicTutorialRunning = true;
        TutorialController.Instance.DynamicTutorialName = "CharacterDrag";
        GameObject TutorialHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        Canvas UI = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        TutorialHand.transform.SetParent(UI.transform, false);
        TutorialHand.transform.SetAsLastSibling();

        // The hand is placed at a fixed point string that is converted by Utility, not at a
        // position read from a tutorial step.
        Vector2 pos = Utility.GetPositionForPoints("180,60");
        TutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        TutorialHand.transform.FindChild("Parent").GetComponent<Animator>().SetTrigger("Moving");
    }

    void setUI() {
        string selectedCustomCharacterCode = Utility.GetActiveCustomCharacter();

        setCharactersUI(selectedCustomCharacterCode);
        SetEnemyAndRewardsUI();
        // Below seven characters, vertical scrolling is turned off.
        if (availableCharactersInfo.Count < 7)
        {
            scrollRect.vertical = false;
        }
    }

    /// <summary>
    /// Clones one available-character cell per owned character and one slot cell per hero slot.
    /// Each template is deactivated only after cloning, so clones start active while the templates
    /// stay hidden.
    /// </summary>
    void setCharactersUI(string selectedCustomCharactercode) {

        foreach (CharacterInfo cInfo in availableCharactersInfo) {
            string characterCode = cInfo.id;
            // The character with this id is compared using the active custom character's code, not
            // its own id.
            if (cInfo.id == "o615")
            {
                characterCode = selectedCustomCharactercode;
            }
            {
                // Init sets isCustomCharacterByDefault, so a character whose code matches the
                // active custom code gets no cell in the list.
                if (isCustomCharacterByDefault && characterCode == selectedCustomCharactercode)
                {
                    continue;
                }
                CSCharacterCell charC = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();  
                charC.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
                charC.InIt(cInfo.id, cInfo, this, false);
            }
        }
        AvailableCharacterCellCache.SetActive(false);

        CombatInfo levelInfo = GameDb.DB.GetCombatById(_levelCode);
        for (int i = 0; i < selectedHeroCount; i++)
        {
            CSCharacterCell charC = Instantiate(SelectedHeroCellCache).GetComponent<CSCharacterCell>();
            charC.transform.SetParent(SelectedHeroCellCache.transform.parent, false);

            //Place cells at desired position
            charC.GetComponent<RectTransform>().localPosition = cellPosition[selectedHeroCount - 1].position[i];
            // Five slots are shrunk to 70 percent so they fit; other counts keep the template
            // scale.
            if (selectedHeroCount == 5)
            {
                charC.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 1);
            }

            // Assign the character type from the level info
            charC.characterType = levelInfo.heroesRequirements[i];

            if(charC.characterType != WizardController.CharacterType.Any && charC.bgCard != null)
            {
                // The card image is chosen by the type's numeric enum value appended to the path.
                charC.bgCard.sprite = Resources.Load<Sprite>("Images/Characters Gallary/CS_card_" + (int)charC.characterType);
            }
        }
        SelectedHeroCellCache.SetActive(false);
    }

    /// <summary>
    /// Adds a cell for a character unlocked while the screen is open. The template is usually
    /// inactive by then, and clones copy that state, so the clone is activated explicitly.
    /// </summary>
    void AddUnlockedCharacter(string code)
    {
        CharacterInfo info = SessionDb.DB.GetCharacterById(code);

        if (info != null && AvailableCharacterCellCache != null)
        {
            CSCharacterCell charC = Instantiate(AvailableCharacterCellCache).GetComponent<CSCharacterCell>();
            charC.transform.SetParent(AvailableCharacterCellCache.transform.parent, false);
            charC.InIt(info.id, info, this, false);
            charC.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Relies on enemiesInfo being filled by setData. With 3 enemies and 2 rewards, the count is
    /// max(6, max(4, 5)) = 6: steps 0, 2 and 4 hold enemies, 1 and 3 hold rewards, and step 5 gets
    /// an empty reward placeholder.
    /// </summary>
    void SetEnemyAndRewardsUI()
    {
        CombatInfo levelInfo = GameDb.DB.GetCombatById(_levelCode);

        // The extra 1, and the minimums of twice the reward count and twice the enemy count less
        // one, make sure the loop runs long enough to place every enemy and reward in the
        // alternating layout.
        int avgCount = Mathf.Max(enemiesInfo.Count + levelInfo.rewards.Length + 1, Mathf.Max(2 * levelInfo.rewards.Length, 2 * enemiesInfo.Count - 1));
        int eCount = 0;
        int rCount = 0;
        for (int i = 0; i < avgCount; i++)
        {
            if (i % 2 == 0)
            {
                if (eCount < enemiesInfo.Count)
                {
                    CSEnemyCell enemyUi = Instantiate(EnemyCellCache).GetComponent<CSEnemyCell>();
                    enemyUi.transform.SetParent(EnemyCellCache.transform.parent, false);
                    enemyUi.Init(enemiesInfo[eCount]);
                    eCount++;
                }
                else
                {
                    // Placeholders keep the cell but hide its Parent child, so the alternating
                    // rows stay aligned.
                    CSEnemyCell enemyUi = Instantiate(EnemyCellCache).GetComponent<CSEnemyCell>();
                    enemyUi.transform.SetParent(EnemyCellCache.transform.parent, false);
                    enemyUi.transform.Find("Parent").gameObject.SetActive(false);
                }
            }
            else
            {
                if (rCount < levelInfo.rewards.Length)
                {
                    TSRewardCell rewardUi = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
                    rewardUi.transform.SetParent(RewardCellCache.transform.parent, false);
                    rewardUi.Init(levelInfo.rewards[rCount]);
                    rCount++;
                }
                else
                {
                    TSRewardCell rewardUi = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
                    rewardUi.transform.SetParent(RewardCellCache.transform.parent, false);
                    rewardUi.transform.Find("Parent").gameObject.SetActive(false);
                }
            }
        }

        selectedHeroCount = levelInfo.noOfHeroes;

        EnemyCellCache.SetActive(false);
        RewardCellCache.SetActive(false);
    }

    /// <summary>
    /// Builds one enemy cell per entry without the alternating layout or placeholders.
    /// </summary>
    void setEnemiesUI()
    {
        for (int i = 0; i < enemiesInfo.Count; i++)
        {
            CSEnemyCell enemyUi = Instantiate(EnemyCellCache).GetComponent<CSEnemyCell>();
            enemyUi.transform.SetParent(EnemyCellCache.transform.parent, false);
            enemyUi.Init(enemiesInfo[i]);
           
        }
        
        EnemyCellCache.SetActive(false);
    }

    /// <summary>
    /// Builds reward cells only when the combat is found, and sets the slot count from it as well.
    /// </summary>
    void setRewardsUI()
    {
        CombatInfo levelInfo = GameDb.DB.GetCombatById(_levelCode);

        if (levelInfo != null)
        {
            for (int i = 0; i < levelInfo.rewards.Length; i++)
            {
                TSRewardCell rewardUi = Instantiate(RewardCellCache).GetComponent<TSRewardCell>();
                rewardUi.transform.SetParent(RewardCellCache.transform.parent, false);
                rewardUi.Init(levelInfo.rewards[i]);
            }

            selectedHeroCount = levelInfo.noOfHeroes;
        }
        RewardCellCache.SetActive(false);
    }

    /// <summary>
    /// Tears the screen down to its templates so Init can build it again. Only the templates
    /// survive in each list, and they are reactivated so they can be cloned again.
    /// </summary>
    public void DestroyCharacterSelection()
    {
        Transform table = SelectedHeroCellCache.transform.parent;
        foreach (Transform item in table)
        {
            if (item.gameObject != SelectedHeroCellCache)
                Destroy(item.gameObject);
        }
        SelectedHeroCellCache.gameObject.SetActive(true);
        Transform dlist = AvailableCharacterCellCache.transform.parent;
        foreach (Transform item in dlist)
        {
            if (item.gameObject != AvailableCharacterCellCache)
                Destroy(item.gameObject);
        }
        AvailableCharacterCellCache.SetActive(true);
        CharacterTabImg.sprite = UnSelectedCharacterTabImg;
        BattleButton.interactable = false;
        BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        enemiesAvgPower = 0.0f;
        // Puts the win-chance knob back at its resting position, outside the 200 to -200 range
        // that calculateDifficultyPercentage uses.
        NobeObject.GetComponent<RectTransform>().localPosition = new Vector3(215, -8, 0);

        // Setting this to null re-enables the rebuild guard in Init.
        selectedHeroesCodes = null;
        // The first two children of content are kept; every child after them is destroyed.
        for (int i = 2; i < content.transform.childCount; i++)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
        battleInfo = null;
        enemiesInfo.Clear();
        EnemyCellCache.SetActive(true);
        RewardCellCache.SetActive(true);

        // Start is the only place this handler is subscribed, so unlock events stop adding cells
        // after a teardown until a new component starts.
        SessionDb.DB.OnCharacterUnlock -= AddUnlockedCharacter;
    }

    /// <summary>
    /// Handles a character dropped on a slot. It accepts the drop when the slot's type is Any or
    /// matches the character, records the code, returns any character that was in the slot to the
    /// list, and then refreshes the battle button, the difficulty and the tutorial steps.
    /// </summary>
    public virtual void SetSelectedHero(GameObject detectedObject, string characterCode, CharacterInfo data , CSCharacterCell newCharacterCell)
    {
        CSCharacterCell heroCell = detectedObject.GetComponent<CSCharacterCell>();

        if (heroCell != null)
        {
            if (heroCell.characterType == WizardController.CharacterType.Any || heroCell.characterType == data.characterType)
            {
                heroCell.InIt(characterCode, data, this, true);
                int siblingIndex = heroCell.transform.GetSiblingIndex();
                // The slot template is child 0, so the first slot clone has sibling index 1 and
                // writes array index 0.
                selectedHeroesCodes[siblingIndex - 1] = characterCode;
                // When the slot already held a character, its list cell comes back here and is
                // shown again at normal scale.
                CSCharacterCell charCell = heroCell.setGetPreviousAvailableCharacter(newCharacterCell);
                if (charCell != null)
                {
                    charCell.gameObject.SetActive(true);
                    charCell.transform.localScale = Vector3.one;
                }
                if (newCharacterCell.gameObject.activeSelf)
                {
                    newCharacterCell.gameObject.SetActive(false);
                }
            }
            else
            {
                // A rejected drop records nothing and shows a floating hint naming the required
                // type.
                StartCoroutine(GenerateGameText("Drag and drop " + heroCell.characterType + " type", Vector3.zero, Color.white, .1f));               
            }
        }

        int noOfHeroesAndTrick = battleInfo.noOfHeroes;
        // Slots that must be filled = min(combat heroes, owned characters - 1). With 3 slots and 3
        // owned characters, that is min(3, 2) = 2, so two filled slots enable battle.
        int noHero = Mathf.Min(noOfHeroesAndTrick, SessionDb.DB.GetAllCharacters().Length - 1);
        if (Array.FindAll(selectedHeroesCodes, s => s != (null)).Length == noHero)
        {
            BattleButton.interactable = true;
            BattleButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        calculateDifficultyPercentage();

        // During the main tutorial's group 3, a drop completes the current step. During the
        // dynamic drag tutorial, it removes the hand and unblocks the episode item instead.
        if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted && TutorialController.Instance.GetTutorialCurrentGroup() == 3)
        {
            TutorialController.Instance.SetTutorialStepCompleted();
            if (GameObject.FindGameObjectWithTag("TutorialHand") != null) Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
        }
        else if (TutorialController.Instance.DynamicTutorialName == "CharacterDrag" && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
        {
            if (GameObject.FindGameObjectWithTag("TutorialHand") != null) Destroy(GameObject.FindGameObjectWithTag("TutorialHand"));
            TutorialController.Instance.SetTutorialStepCompleted();
            episodeItem.TutorialUnblocking();
            
        }
        // Both checks read the step after any completion above, so a drop can move the tutorial
        // onto the dialogue or the battle-hand step.
        ShowDailogue();
        ShowBattleHand();
    }

    /// <summary>
    /// Commits the squad. Empty slots are removed before the codes go to the session database and
    /// the gesture setup, so the stored array holds only chosen characters.
    /// </summary>
    public void BattleButtonClick()
    {       
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);

        selectedHeroesCodes = selectedHeroesCodes.Where(x => !string.IsNullOrEmpty(x)).ToArray();
        SessionDb.DB.SelectedHeroesCodes = selectedHeroesCodes;

        TutorialController.Instance.CheckAndSetUpGestureList(selectedHeroesCodes);
        TutorialController.Instance.CheckAndSetUpTrickGesture(SessionDb.DB.SelectedTricksData);

        // Battle and episode codes are written only when an episode item exists; the analytics
        // event reads them either way and reports whatever values RewardsHandler already held.
        if (episodeItem != null)
        {
            RewardsHandler.Instance.battleCode = _levelCode;
            RewardsHandler.Instance.episodeCode = _episodeCode;
            RewardsHandler.Instance.BattleReward = GameDb.DB.GetCombatById(_levelCode).rewards.ToList();

            episodeItem.EnableTrickSelection();
        }

        Dictionary<string, object> analyticsData = new Dictionary<string, object>();
        analyticsData.Add("episodeCode", RewardsHandler.Instance.episodeCode);
        analyticsData.Add("episodeBattle", RewardsHandler.Instance.battleCode);
        AnalyticsManager.FireAnalyticsEvent("Tap_Battle", analyticsData);
    }

    /// <summary>
    /// Waits one frame before closing the current screen, then counts an equip quest step for each
    /// artifact on each selected hero before the combat scene loads. It reads the codes stored by
    /// BattleButtonClick.
    /// </summary>
    IEnumerator LoadCombat() {
        yield return null;
        UIManager.Instance.BackClick();
       
        foreach (string code in SessionDb.DB.SelectedHeroesCodes)
        {
            CharacterInfo info = SessionDb.DB.GetCharacterById(code);
            ArtifactInfo[] assignedArtifacts = info.artifacts;
            //artifacts quest
            for (int i = 0; i < assignedArtifacts.Length; i++)
            {
                QuestController.Instance.AddCountForType(QuestActivity.Equip, 1, "oc52", assignedArtifacts[i].id);
            }
        }

        UIManager.Instance.CreateScreen("BattleScreen/CombatScene", true, true);
        GameManager.Instance.LoadCharacterAssets();
        GameManager.Instance.LoadScene(Scenes.Combat);
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Adds every enemy character to enemiesInfo and averages their Power over all enemy groups.
    /// Calling it twice without a reset would double the list and add to the old sum.
    /// </summary>
    private void calculateEnemiesAvgPower()
    {
        int totalEnemies = 0;
        for (int e = 0; e < battleInfo.enemies.Length; e++)
        {
            totalEnemies += battleInfo.enemies[e].characters.Length;

            for (int c = 0; c < battleInfo.enemies[e].characters.Length; c++)
            {
                enemiesAvgPower += GameDb.DB.GetCharacterById(battleInfo.enemies[e].characters[c].id).Power;
                enemiesInfo.Add(battleInfo.enemies[e].characters[c]);

            }
        }
        enemiesAvgPower = enemiesAvgPower / totalEnemies;
    }
    /// <summary>
    /// Starts from 15 + 20 + 25 = 60 and moves the power share by a third of the percent gap
    /// between the squad's and the enemies' average power. With a squad average of 120 against 100,
    /// the gap is 16.67 percent, adding 5.56, and 65.56 rounds up to 66.
    /// </summary>
    public void calculateDifficultyPercentage()
    {
        float stunPoint = 15;
        float cooldownPoint = 20;
        float maxPowerPoint = 25;
        float difficultyPercent = 1;
        CharacterInfo[] selectedHeroes = new CharacterInfo[selectedHeroesCodes.Length];
        float selectedHeroAvgPower = 0;
        for (int i = 0; i < selectedHeroesCodes.Length; i++)
        {
            if (!String.IsNullOrEmpty(selectedHeroesCodes[i]))
            {
                selectedHeroes[i] = SessionDb.DB.GetCharacterById(selectedHeroesCodes[i]);
                selectedHeroAvgPower += selectedHeroes[i].Power;
                bool isAttackHaveAllElaborations = false;
                // Each base attack overwrites the flag, so only the last attack decides. An attack
                // with no damages also counts as true.
                for (int j = 0; j < selectedHeroes[i].baseAttackInfo.Length; j++)
                {
                    AttackDamage[] attackD = selectedHeroes[i].baseAttackInfo[j].damages;
                    isAttackHaveAllElaborations = Array.TrueForAll(attackD, value => {
                        bool isToRet = (value.damageType == AttackDamage.DamageType.Stun || value.damageType == AttackDamage.DamageType.Cooldown);  
                        return isToRet; });
                }
                if (isAttackHaveAllElaborations)
                {
                    stunPoint += 2;
                    maxPowerPoint -= 2;
                }
            }
        }
        // Empty slots stay in the divisor, so a partly filled squad lowers the average.
        selectedHeroAvgPower /= selectedHeroesCodes.Length;
        if (selectedHeroAvgPower >= enemiesAvgPower)
        {
            float difference = (selectedHeroAvgPower - enemiesAvgPower) / selectedHeroAvgPower * 100;
            maxPowerPoint += difference / 3;
        }
        else
        {
            float difference = (enemiesAvgPower - selectedHeroAvgPower) / enemiesAvgPower * 100;
            maxPowerPoint -= difference / 3;
        }
        difficultyPercent = Mathf.CeilToInt(stunPoint + cooldownPoint + maxPowerPoint);
        DifficultyText.text = "Chances Of Winning " + difficultyPercent.ToString() +" %";
        // Maps 0 to 100 percent onto x = 200 to -200. For 66 percent, the knob sits at 200 - 264 =
        // -64.
        float NobeObjectXEndPos = 200 - difficultyPercent * 400 / 100;
        NobeObject.GetComponent<RectTransform>().localPosition = new Vector3(NobeObjectXEndPos, -8, 0);
    }

    void disableScrollAnimator()
    {
        heroScrollAnimator.enabled = false;
    }

    /// <summary>
    /// Starts at index 1 to skip the template at child 0, and enables dragging on every listed
    /// character cell.
    /// </summary>
    public void TutorialStepOver()
    {
        episodeItem.TutorialUnblocking();
        // enable the drag option in the available characters
        for (int i = 1; i < AvailableCharacterCellCache.transform.parent.childCount; i++)
        {
            AvailableCharacterCellCache.transform.parent.GetChild(i).GetComponent<CSCharacterCell>().EnableDrag();
        }
    }

    /// <summary>
    /// Runs only at tutorial group 3, step 6. The hand is placed at the step's stored position and
    /// sent behind the other HUD children, unlike the drag hand, which goes on top.
    /// </summary>
    void ShowBattleHand()
    {
        int step = TutorialController.Instance.GetTutorialCurrentStep();
        int group = TutorialController.Instance.GetTutorialCurrentGroup();
        if (group == 3 && step == 6)
        {
            GameObject TutorialHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            Canvas UI = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            TutorialHand.transform.SetParent(UI.transform, false);
            TutorialHand.transform.SetAsFirstSibling();

            TutorialStep currentStep = TutorialController.Instance.GetStep();
            Vector2 pos = Utility.GetPositionForPoints(currentStep.position);
            TutorialHand.transform.GetComponent<RectTransform>().anchoredPosition = pos;
            TutorialHand.transform.FindChild("Parent").GetComponent<Animator>().SetTrigger("Tap");
        }
    }

    /// <summary>
    /// Runs only at tutorial group 3, step 5, and opens the step's dialogue on top of the HUD.
    /// </summary>
    void ShowDailogue()
    {
        int step = TutorialController.Instance.GetTutorialCurrentStep();
        int group = TutorialController.Instance.GetTutorialCurrentGroup();
        if (group == 3 && step == 5)
        {
            GameObject TutorialDialog = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialDialogueView4")) as GameObject;
            Canvas UI = GameObject.Find("HudCanvas").GetComponent<Canvas>();
            TutorialDialog.transform.SetParent(UI.transform, false);
            TutorialDialog.transform.SetAsLastSibling();

            TutorialStep currentStep = TutorialController.Instance.GetStep();
            TutorialDialog.transform.GetComponent<TutorialDialogueView>().SetData(currentStep, false, false, true, false, false);
        }
    }

    /// <summary>
    /// Waits for the delay, shows a floating text at the canvas point for the given world position,
    /// and destroys it 1.2 seconds later. Stopping the coroutine early leaves the text in place.
    /// </summary>
    public IEnumerator GenerateGameText(string type , Vector3 position, Color color, float delay = 0)
    {
        yield return new WaitForSeconds(delay);
        GameObject text = Instantiate(Resources.Load("UI/GameText")) as GameObject;
        text.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
        text.SetActive(true);

        RectTransform rect_transform = text.GetComponent<RectTransform>();
        rect_transform.anchoredPosition = CanvasExtensions.WorldToCanvas(UIManager.Instance.HudControllerInstance.transform.parent.GetComponent<Canvas>(), position, null);

        Text textComponent = text.transform.FindChild("Text").GetComponent<Text>();
        textComponent.text = type;
        textComponent.color = color;

        yield return new WaitForSeconds(1.2f);

        Destroy(text);
    }

}
