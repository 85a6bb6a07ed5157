/*
 * Builds and filters a hero gallery. On start it reads the unseen-character codes and badges them
 * per type, then splits the game database's heroes against the player's unlocked ones. It creates
 * one cell per hero and files each cell into per-type, locked, unlocked, level-up and rank-up
 * collections. The coverflow is fed from the level-keyed dictionary of all cells, sorted by level
 * with new heroes placed first. Each tab button shows only its own collection's cells and hides
 * every other cell. The selected tab lives in UILocalStatus.galleryTab, so it survives re-enabling
 * and lets a running dynamic tutorial pin the gallery to one tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class CharacterGallery : MonoBehaviour
{
    #region Public Variables

    /// <summary>
    /// Highlight per tab. Indices 0 to 9 are All, Might, Magic, Science, Fire, Dark, Locked,
    /// Unlocked, Level and Rank, and each tab method turns all of them off before lighting its own.
    /// </summary>
    public GameObject[]    glowObjects;
    /// <summary>
    /// Unseen-hero badges, where 0 to 4 are Might, Magic, Science, Fire and Dark; RefreshCounters
    /// always hides 5 and 6. Each badge needs a child named Text holding a Text component.
    /// </summary>
    public GameObject[]    countObjects;
    /// <summary>
    /// Training badges: 0 to 4 per type (Might, Magic, Science, Fire, Dark), 5 the sum of those
    /// five, and 6 the rank-up count. Each needs a child named Text holding a Text component.
    /// </summary>
    public GameObject[]    trainCountObjects;
    /// <summary>
    /// Bottom tab animators, ordered differently from glowObjects: All 0, Science 1, Fire 2, Dark
    /// 3, Might 4, Magic 5, Locked 6, Unlocked 7, Level 8, Rank 9.
    /// </summary>
    public Animator[]      TabsAnimator;
    public Transform       tabPanel;
    public Transform       content;
    /// <summary>
    /// Hidden in Start and handed to every cell through CharacterItem.SetData.
    /// </summary>
    public GameObject      touchObject;
    public CoverFlow 	   coverFlow;
    public Text 		   noCharacters;

    public bool isTrained;

    #endregion Public Variables

    #region Private Variables

    /// <summary>
    /// Cell prefab loaded from Resources in Start; SetCellForData instantiates one copy per listed
    /// hero.
    /// </summary>
    private GameObject        cellItem;
    /// <summary>
    /// Every non-custom, non-summon, non-treasure-chest hero from GameDb; this list decides which
    /// cells exist.
    /// </summary>
    private List< CharacterInfo > allCharactersList = new List<CharacterInfo>();
    /// <summary>
    /// The player's unlocked heroes of the same kinds from SessionDb. A cell counts as unlocked
    /// when its id is found here, and this copy supplies the level, rank and card counts.
    /// </summary>
    private List< CharacterInfo > allUnlockCharactersList = new List<CharacterInfo>();
    /// <summary>
    /// Every cell mapped to its hero level, or 0 when locked. Its key order is the coverflow order,
    /// and the filtered tab methods hide all its keys before showing their subset.
    /// </summary>
    private Dictionary< GameObject , int> allCharactersObjects = new Dictionary< GameObject, int>();
    private List<GameObject> mightCharactersObjects = new List<GameObject>();
    private List<GameObject> magicCharactersObjects = new List<GameObject>();
    private List<GameObject> scienceCharactersObjects = new List<GameObject>();
    private List<GameObject> fireCharactersObjects = new List<GameObject>();
    private List<GameObject> darkCharactersObjects = new List<GameObject>();
    private List<GameObject> lockedCharactersObjects = new List<GameObject>();
    private List<GameObject> unLockedCharactersObjects = new List<GameObject>();
    /// <summary>
    /// Unlocked cells with enough tokens to level up, valued by level and sorted descending once
    /// SetCellForData finishes.
    /// </summary>
    private Dictionary<GameObject, int> levelCharactersObjects = new Dictionary<GameObject, int>();
    /// <summary>
    /// Unlocked cells with enough cards to rank up, valued by rank and sorted descending;
    /// upgradeCharCount mirrors its size for badge 6.
    /// </summary>
    private Dictionary<GameObject, int> rankCharactersObjects = new Dictionary<GameObject, int>();

    /// <summary>
    /// Unseen-character codes per type from UnseenRewardSession; any of them may be null, and every
    /// use checks for that.
    /// </summary>
    private List< string > mightNewCharacterCodes, magicNewCharacterCodes, scienceNewCharacterCodes, fireNewCharacterCodes, darkNewCharacterCodes;

    /// <summary>
    /// Per-type training counts start at 0 and change only through RefreshTrainCounter, which
    /// clamps them at 0.
    /// </summary>
    private int magicTrainCount;
    private int darkTrainCount;
    private int mightTrainCount;
    private int scienceTrainCount;
    private int fireTrainCount;
    private HudController hudController;
    private int upgradeCharCount;
    #endregion Private Variables
    /// <summary>
    /// In Unity the first OnEnable runs before Start, when no cells exist yet, so that call only
    /// sets glows, animators and the empty-state label. Later re-enables reapply the saved tab to
    /// the built cells. Every call also plays the tab tap sound.
    /// </summary>
    private void OnEnable()
    {
        EnableDefaultTab();
    }

    // Start is called before the first frame update
    void Start()
    {
         // Kept so OnDestroy can restore the normal HUD; it stays null if Start never ran.
         hudController = UIManager.Instance.HudControllerInstance;
        touchObject.SetActive(false);

        cellItem = Resources.Load("Prefabs/UI/CharacterGallery/CharacterItem") as GameObject;

        if ( Utility.AspectRatio == EAspectRatio.IPad )
        {
            tabPanel.localScale = new Vector3(0.9f,0.9f,0.9f);
        }

        // The order matters: RefreshCounters loads the unseen codes that SetCellForData uses to
        // flag new heroes, and FilterCharacters fills both hero lists that SetCellForData and the
        // tutorial check read. The coverflow rebuild inside RefreshCounters finds no cells yet, so
        // at this point it only clears the coverflow.
        RefreshCounters();
        FilterCharacters();
        CheckCharacterUpgradeTutorial();

        // Runs after CheckCharacterUpgradeTutorial and before EnableDefaultTab. Each tab method
        // refuses to switch away from the saved tab while a dynamic tutorial runs, so setting the
        // saved tab here is what lets only the tutorial's tab open.
        if (TutorialController.Instance.IsDynamicTutorialRunning){
            if (TutorialController.Instance.DynamicTutorialName == "CharacterRankUp"){
                UILocalStatus.galleryTab = CharacterGalleryTab.Rank;
            }
            if (TutorialController.Instance.DynamicTutorialName == "CharacterUpgrade"){
                UILocalStatus.galleryTab = CharacterGalleryTab.Level;
            }
        }

        if (Utility.GetFont() != null)noCharacters.font = Utility.GetFont();

        // Cells are built only here, once per Start, so later re-enables reuse the same
        // collections.
        SetCellForData(allCharactersList);
        EnableDefaultTab();
        // The token HUD and the end of the loading screen come only after the gallery is built and
        // its tab applied.
        UIManager.Instance.HudControllerInstance.ChangeHud(HudType.tokenHud);
        UIManager.Instance.SceneLoading(false);

    }
    /// <summary>
    /// Sends the saved tab to its tab method; a value with no case falls back to All.
    /// </summary>
    void EnableDefaultTab(){
        switch (UILocalStatus.galleryTab){
            case CharacterGalleryTab.All: AllCharactersTab();break;
            case CharacterGalleryTab.Dark: DarkCharactersTab();break;
            case CharacterGalleryTab.Fire: FireCharactersTab();break;
            case CharacterGalleryTab.Level: LevelCharactersTab();break;
            case CharacterGalleryTab.Rank: RankCharactersTab();break;
            case CharacterGalleryTab.Lock: LockedCharactersTab();break;
            case CharacterGalleryTab.Unlock: UnLockedCharactersTab();break;
            case CharacterGalleryTab.Magic: MagicCharactersTab();break;
            case CharacterGalleryTab.Might: MightCharactersTab();break;
            case CharacterGalleryTab.Science: ScienceCharactersTab();break;
            default: AllCharactersTab();break;
        }
    }
    /// <summary>
    /// Removes a cell from the rank-up set and lowers the count shown on badge 6, hiding the badge
    /// once the count is 0 or below.
    /// </summary>
    public void RemoveRankupDectionary(GameObject rankupObject){
        rankCharactersObjects.Remove(rankupObject);
        upgradeCharCount--;
        if (upgradeCharCount>0){
            trainCountObjects[6].transform.Find("Text").GetComponent<Text>().text = upgradeCharCount.ToString();
            trainCountObjects[6].SetActive(true);
        }else{
            trainCountObjects[6].SetActive(false);
        }
    }

    /// <summary>
    /// Adds number, which is negative when a hero has been trained, to that type's training count
    /// and redraws its badge and the total badge. Example: a dark count of 2 with number -1 leaves
    /// 1, so badge 4 shows 1. From 1, number -3 gives -2, which is reset to 0 and hides badge 4. It
    /// then re-sorts the coverflow and switches to the All tab.
    /// </summary>
    public void RefreshTrainCounter(WizardController.CharacterType raceType, int number, GameObject trainedCharacter = null)
    {
        // A negative change with a cell means that hero no longer qualifies for the Level tab.
        if(number < 0 && trainedCharacter != null)
        { 
            levelCharactersObjects.Remove(trainedCharacter);
        }

        switch(raceType)
        {
            case WizardController.CharacterType.Dark:
            {
                darkTrainCount+= number;
                if(darkTrainCount > 0)
                {
                    trainCountObjects[4].gameObject.SetActive(true);
                    trainCountObjects[4].transform.Find("Text").GetComponent<Text>().text = "" + darkTrainCount;
                }
                else
                {
                    darkTrainCount = 0;
                    trainCountObjects[4].gameObject.SetActive(false);
                }
                break;
            }
            case WizardController.CharacterType.Fire:
            {
                fireTrainCount+= number;
                if(fireTrainCount > 0)
                {
                    trainCountObjects[3].gameObject.SetActive(true);
                    trainCountObjects[3].transform.Find("Text").GetComponent<Text>().text = "" + fireTrainCount;
                }
                else
                {
                    fireTrainCount = 0;
                    trainCountObjects[3].gameObject.SetActive(false);
                }
                break;
            }
            case WizardController.CharacterType.Magic:
            {
                magicTrainCount+= number;
                if(magicTrainCount > 0)
                {
                    trainCountObjects[1].gameObject.SetActive(true);
                    trainCountObjects[1].transform.Find("Text").GetComponent<Text>().text = "" + magicTrainCount;
                }
                else
                {
                    magicTrainCount = 0;
                    trainCountObjects[1].gameObject.SetActive(false);
                }
                break;
            }
            case WizardController.CharacterType.Might:
            {
                mightTrainCount+= number;
                if(mightTrainCount > 0)
                {
                    trainCountObjects[0].gameObject.SetActive(true);
                    trainCountObjects[0].transform.Find("Text").GetComponent<Text>().text = "" + mightTrainCount;
                }
                else
                {
                    mightTrainCount = 0;
                    trainCountObjects[0].gameObject.SetActive(false);
                }
                break;
            }
            case WizardController.CharacterType.Science:
            {
                scienceTrainCount+= number;
                if(scienceTrainCount > 0)
                {
                    trainCountObjects[2].gameObject.SetActive(true);
                    trainCountObjects[2].transform.Find("Text").GetComponent<Text>().text = "" + scienceTrainCount;
                }
                else
                {
                    scienceTrainCount = 0;
                    trainCountObjects[2].gameObject.SetActive(false);
                }
                break;
            }
        }

        // The sum is taken after clamping, so no type count can pull it below the others.
        int totalNumber = darkTrainCount + fireTrainCount + magicTrainCount + mightTrainCount + scienceTrainCount;
        if (totalNumber > 0)
            {
                trainCountObjects[5].gameObject.SetActive(true);
                trainCountObjects[5].transform.Find("Text").GetComponent<Text>().text = "" + totalNumber;
            }
            else
            {
                trainCountObjects[5].gameObject.SetActive(false);
            }
        // AllCharactersTab plays the tap sound and, while a dynamic tutorial holds another tab,
        // returns without switching.
        updateCoverflow(trainedCharacter, number, totalNumber);
        AllCharactersTab();
    }
    /// <summary>
    /// On a negative change the trained cell's stored level goes up by one and the coverflow is
    /// rebuilt, so the hero moves to its new sort position. The cell must then be a key of
    /// allCharactersObjects: a missing key throws KeyNotFoundException and a null one throws
    /// ArgumentNullException.
    /// </summary>
    void updateCoverflow(GameObject trainedCharacter, int number, int totalNumber){
            if (number < 0) {
                var charInfo = allCharactersObjects[trainedCharacter];
                charInfo += 1;
                allCharactersObjects[trainedCharacter] = charInfo;
                addSortedItemInCoverFlow();
            }
    }
    public void RefreshCounters()
    {
        // The numeric enum values, as strings, are the keys under which UnseenRewardSession
        // returns unseen characters.
        string int_dark           = ((int)WizardController.CharacterType.Dark).ToString();
        string int_fire           = ((int)WizardController.CharacterType.Fire).ToString();
        string int_science        = ((int)WizardController.CharacterType.Science).ToString();
        string int_magic          = ((int)WizardController.CharacterType.Magic).ToString();
        string int_might          = ((int)WizardController.CharacterType.Might).ToString();


        mightNewCharacterCodes = UnseenRewardSession.Instance.GetUnseenCharacters(int_might);
        magicNewCharacterCodes = UnseenRewardSession.Instance.GetUnseenCharacters(int_magic);
        darkNewCharacterCodes  = UnseenRewardSession.Instance.GetUnseenCharacters(int_dark);
        scienceNewCharacterCodes = UnseenRewardSession.Instance.GetUnseenCharacters(int_science);
        fireNewCharacterCodes  = UnseenRewardSession.Instance.GetUnseenCharacters(int_fire);

        bool anyCount = false;

        // Each type's badge shows its unseen count when the list is non-null and non-empty, and is
        // hidden otherwise.
        if(mightNewCharacterCodes != null && mightNewCharacterCodes.Count > 0)
        {
            countObjects[0].gameObject.SetActive(true);
            countObjects[0].transform.Find("Text").GetComponent<Text>().text = string.Empty + mightNewCharacterCodes.Count;
            anyCount = true;
        }
        else
        {
            countObjects[0].gameObject.SetActive(false);
        }
        if(magicNewCharacterCodes != null && magicNewCharacterCodes.Count > 0)
        {
            countObjects[1].gameObject.SetActive(true);
            countObjects[1].transform.Find("Text").GetComponent<Text>().text = string.Empty + magicNewCharacterCodes.Count;
            anyCount = true;
        }
        else
        {
            countObjects[1].gameObject.SetActive(false);
        }
        if(scienceNewCharacterCodes != null && scienceNewCharacterCodes.Count > 0)
        {
            countObjects[2].gameObject.SetActive(true);
            countObjects[2].transform.Find("Text").GetComponent<Text>().text = string.Empty + scienceNewCharacterCodes.Count;
            anyCount = true;
        }
        else
        {
            countObjects[2].gameObject.SetActive(false);
        }
        if(fireNewCharacterCodes != null && fireNewCharacterCodes.Count > 0)
        {
            countObjects[3].gameObject.SetActive(true);
            countObjects[3].transform.Find("Text").GetComponent<Text>().text = string.Empty + fireNewCharacterCodes.Count;
            anyCount = true;
        }
        else
        {
            countObjects[3].gameObject.SetActive(false);
        }
        if(darkNewCharacterCodes != null && darkNewCharacterCodes.Count > 0)
        {
            countObjects[4].gameObject.SetActive(true);
            countObjects[4].transform.Find("Text").GetComponent<Text>().text = string.Empty + darkNewCharacterCodes.Count;
            anyCount = true;
        }
        else
        {
            countObjects[4].gameObject.SetActive(false);
        }


        // This method never shows badges 5 and 6.
        countObjects[5].gameObject.SetActive(false);
        countObjects[6].gameObject.SetActive(false);

        addSortedItemInCoverFlow();
    }
    /// <summary>
    /// Clears the coverflow and refills it. allCharactersObjects is rebuilt in descending level
    /// order, then new heroes go in first and every other cell after, each group keeping that
    /// order. Example: A is level 5 and new, B is level 7, and C is locked (0) and new. They sort
    /// to B, A, C, so the coverflow gets A, C, B. The order depends on the rebuilt dictionaries
    /// enumerating in the order their entries were added.
    /// </summary>
    void addSortedItemInCoverFlow(){
        coverFlow.RemoveAllItems();
        allCharactersObjects = allCharactersObjects
            .OrderByDescending(pair => pair.Value)
            .ToDictionary(pair => pair.Key, pair => pair.Value);
        // The new flag is read from each cell's CharacterItem, so every key must carry that
        // component.
        Dictionary<GameObject, int> newDictionary = allCharactersObjects
            .Where(pair => pair.Key.GetComponent<CharacterItem>().isNewCharacter)
            .ToDictionary(pair => pair.Key, pair => pair.Value);
        if (newDictionary != null && newDictionary.Count > 0)
        {
            foreach(var item in newDictionary)
            {
                coverFlow.AddItem(item.Key);
            }
        }
        foreach (var item in allCharactersObjects)
        {
            if (!newDictionary.ContainsKey(item.Key))
            {
                coverFlow.AddItem(item.Key);
            }
        }
    }
    /// <summary>
    /// Shows every cell without hiding any first. Like every tab method, it resets the coverflow
    /// scroll offset to 1 and sets the coverflow's character count to the number of cells shown.
    /// </summary>
    public void AllCharactersTab()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        // While a dynamic tutorial runs, only the tab already saved can be reselected; the tap
        // sound still plays before this check.
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.All)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.All;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[0].SetActive(true);

        coverFlow.ScrollOffset = 1;

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(true));
        coverFlow.characterCount = allCharactersObjects.Count();
        NoCharactersTextEnable(allCharactersObjects);

        AnimateBottomTabs(0);
    }

    /// <summary>
    /// Type tabs hide every cell, then show the cells filed under that type in SetCellForData. This
    /// one lights glow 1 but animates tab 4, because the two arrays are ordered differently.
    /// </summary>
    public void MightCharactersTab()
    {
        var totalCount = SessionDb.DB.GetCharacterTypeCount(WizardController.CharacterType.Might);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Might)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Might;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[1].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));

        coverFlow.ScrollOffset = 1;

        mightCharactersObjects.ForEach(obj => obj.SetActive(true));
        coverFlow.characterCount = mightCharactersObjects.Count();
        NoCharactersTextEnable(mightCharactersObjects);

        AnimateBottomTabs(4);
    }

    /// <summary>
    /// Same pattern as MightCharactersTab, with glow 2 and animator 5.
    /// </summary>
    public void MagicCharactersTab()
    {
        var totalCount = SessionDb.DB.GetCharacterTypeCount(WizardController.CharacterType.Magic);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Magic)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Magic;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[2].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        magicCharactersObjects.ForEach(obj => obj.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = magicCharactersObjects.Count();
        NoCharactersTextEnable(magicCharactersObjects);

        AnimateBottomTabs(5);
    }

    /// <summary>
    /// Same pattern as the other type tabs, with glow 3 and animator 1.
    /// </summary>
    public void ScienceCharactersTab()
    {
        var totalCount = SessionDb.DB.GetCharacterTypeCount(WizardController.CharacterType.Science);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Science)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Science;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[3].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        scienceCharactersObjects.ForEach(obj => obj.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = scienceCharactersObjects.Count();
        NoCharactersTextEnable(scienceCharactersObjects);

        AnimateBottomTabs(1);
    }

    /// <summary>
    /// Same pattern as the other type tabs, with glow 4 and animator 2.
    /// </summary>
    public void FireCharactersTab()
    {
        var totalCount =  SessionDb.DB.GetCharacterTypeCount(WizardController.CharacterType.Fire);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Fire)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Fire;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[4].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        fireCharactersObjects.ForEach(obj => obj.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = fireCharactersObjects.Count();
        NoCharactersTextEnable(fireCharactersObjects);

        AnimateBottomTabs(2);
    }

    /// <summary>
    /// Same pattern as the other type tabs, with glow 5 and animator 3.
    /// </summary>
    public void DarkCharactersTab()
    {
        var totalCount = SessionDb.DB.GetCharacterTypeCount(WizardController.CharacterType.Dark);

        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);

        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Dark)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Dark;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[5].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        darkCharactersObjects.ForEach(obj => obj.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = darkCharactersObjects.Count();
        NoCharactersTextEnable(darkCharactersObjects);

        AnimateBottomTabs(3);
    }

    /// <summary>
    /// Shows the heroes not found in the player's unlocked list; when there are none, the label
    /// shows the localized noUnlockedHeroes text.
    /// </summary>
    public void LockedCharactersTab()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Lock)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Lock;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[6].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        lockedCharactersObjects.ForEach(obj => obj.SetActive(true));


        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = lockedCharactersObjects.Count();
        NoCharactersTextEnable(lockedCharactersObjects, LocalizationManager.Instance.GetText("noUnlockedHeroes"));

        AnimateBottomTabs(6);
    }

    /// <summary>
    /// Shows heroes found in the unlocked list. No description is passed, so an empty tab shows the
    /// label with the default argument.
    /// </summary>
    public void UnLockedCharactersTab()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Unlock)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Unlock;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[7].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        unLockedCharactersObjects.ForEach(obj => obj.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = unLockedCharactersObjects.Count();
        NoCharactersTextEnable(unLockedCharactersObjects);

        AnimateBottomTabs(7);
    }

    /// <summary>
    /// Shows the level-up cells highest level first, following the sort in SetCellForData. Cells
    /// removed by RefreshTrainCounter are no longer shown, and an empty set shows the
    /// noHeroesToTrain text.
    /// </summary>
    public void LevelCharactersTab()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Level)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Level;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[8].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        levelCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = levelCharactersObjects.Count();
        NoCharactersTextEnable(levelCharactersObjects, LocalizationManager.Instance.GetText("noHeroesToTrain"));

        AnimateBottomTabs(8);
    }

    /// <summary>
    /// Shows the rank-up cells highest rank first. Cells removed through RemoveRankupDectionary
    /// stay hidden here, and an empty set shows the noHeroesToupgrade text.
    /// </summary>
    public void RankCharactersTab()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning && UILocalStatus.galleryTab != CharacterGalleryTab.Rank)return;
        UILocalStatus.galleryTab = CharacterGalleryTab.Rank;

        Array.ForEach(glowObjects, obj => obj.SetActive(false));
        glowObjects[9].SetActive(true);

        allCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(false));
        rankCharactersObjects.ToList().ForEach(obj => obj.Key.SetActive(true));

        coverFlow.ScrollOffset = 1;

        coverFlow.characterCount = rankCharactersObjects.Count();
        NoCharactersTextEnable(rankCharactersObjects, LocalizationManager.Instance.GetText("noHeroesToupgrade"));

        AnimateBottomTabs(9);
    }

    /// <summary>
    /// Builds one cell per hero in charactersInfo and files it into the tab collections. It then
    /// sets the rank-up badge, sorts the level and rank sets and fills the coverflow. Hero entries
    /// with an empty tier get no cell. Duplicate heroes each get their own cell, because cells, not
    /// ids, are the dictionary keys.
    /// </summary>
    void SetCellForData( List<CharacterInfo> charactersInfo)
    {
        for (int i = 0; i < charactersInfo.Count; i++)
        {
            CharacterInfo item = charactersInfo[i];

            if (string.IsNullOrEmpty(item.tier)) continue;

            WizardController.CharacterType raceType = item.characterType;
            string characterCode =  item.id;

            //Check New Character;

            bool isNewCharacter = false;
            switch (raceType)
            {
                case WizardController.CharacterType.Dark:
                    // A hero is new when any unseen code contains its id as a substring, not only
                    // when the code equals the id.
                    if (darkNewCharacterCodes != null && darkNewCharacterCodes.Any(str => str.Contains(characterCode)))
                        isNewCharacter = true;
                    break;
                case WizardController.CharacterType.Fire:
                    if (fireNewCharacterCodes != null && fireNewCharacterCodes.Any(str => str.Contains(characterCode)))
                        isNewCharacter = true;
                    break;
                case WizardController.CharacterType.Magic:
                    if (magicNewCharacterCodes != null && magicNewCharacterCodes.Any(str => str.Contains(characterCode)))
                        isNewCharacter = true;
                    break;
                case WizardController.CharacterType.Might:
                    if (mightNewCharacterCodes != null && mightNewCharacterCodes.Any(str => str.Contains(characterCode)))
                        isNewCharacter = true;
                    break;
                case WizardController.CharacterType.Science:
                    if (scienceNewCharacterCodes != null && scienceNewCharacterCodes.Any(str => str.Contains(characterCode)))
                        isNewCharacter = true;
                    break;
            }
            // The prefab copy gets no parent here; the coverflow receives it in
            // addSortedItemInCoverFlow.
            GameObject cell = Instantiate(cellItem);
            cell.GetComponent<CharacterItem>().SetData(item, allUnlockCharactersList, touchObject, isNewCharacter, this);
            switch (raceType)
            {
                case WizardController.CharacterType.Dark: darkCharactersObjects.Add(cell);
                    break;

                case WizardController.CharacterType.Fire: fireCharactersObjects.Add(cell);
                    break;

                case WizardController.CharacterType.Magic: magicCharactersObjects.Add(cell);
                    break;

                case WizardController.CharacterType.Might: mightCharactersObjects.Add(cell);
                    break;

                case WizardController.CharacterType.Science: scienceCharactersObjects.Add(cell);
                    break;
            }

            // With Start's call, charactersInfo is allCharactersList, so this holds on every pass
            // of the loop.
            if(allCharactersList != null && allCharactersList.Count > 0)
            {
                // The session copy of the hero, not item, supplies the level, rank, tier and card
                // counts below; no match means the hero is locked.
                CharacterInfo charInfo = allUnlockCharactersList.Where(entity => entity.id == characterCode).FirstOrDefault();
                if(charInfo != null)
                {
                    unLockedCharactersObjects.Add(cell);

                    var tokenCount = SessionDb.DB.GetTokenCount(charInfo.GetTokenID());
                    // The tier id is the second hyphen-separated part of the tier string, so that
                    // string must contain a hyphen; a tier of the form x-y looks up y.
                    var tierInfo = GameDb.DB.GetTierById(charInfo.tier.Split('-')[1]);
                    // Rank-up applies only while the rank is within the tier's rank requirements,
                    // and the collected card count must reach that rank's card requirement.
                    if (charInfo.rank <= tierInfo.ranksRequirements.Count){
                        var requiredTokenCount = tierInfo.RankRequirements(charInfo.rank).tokenCount;
                        var rankAttainLimit = tierInfo.ranksRequirements.Count+1;
                        if(charInfo.collectedCardCount >= tierInfo.RankRequirements(charInfo.rank).cardCount  && charInfo.rank < rankAttainLimit)
                        {
                            rankCharactersObjects.Add(cell, charInfo.rank);
                            upgradeCharCount++;
                        }

                    }

                    // Unlocked cells are ordered in the coverflow by this level.
                    allCharactersObjects.Add(cell, charInfo.Level);

                    //check for uprgade
                    var customCharacterLevel = Utility.GetCustomCharacterLevel();
                    // Level-up needs a positive token target, at least that many tokens, and a
                    // level below both the custom cap and one more than the tier's
                    // level-requirement count. Example: a target of 50, 60 tokens, level 3, a cap
                    // of 10 and 9 requirements qualify, since 3 is below both 10 and 10.
                    if (charInfo.LevelTokenMaxCount > 0 && tokenCount >= charInfo.LevelTokenMaxCount && charInfo.Level < customCharacterLevel && tierInfo != null && charInfo.Level < tierInfo.levelsRequirements.Count + 1)
                    {
                        levelCharactersObjects.Add(cell, charInfo.level);
                    }
                }
                else
                {
                    lockedCharactersObjects.Add(cell);
                    // Locked cells carry level 0, so they sort after any unlocked cell with a
                    // positive level.
                    allCharactersObjects.Add(cell, 0);
                }
            }
        }
        // Badge 6 is set once from the rank-up count; RemoveRankupDectionary keeps it current
        // afterwards.
        if (upgradeCharCount>0){
            trainCountObjects[6].transform.Find("Text").GetComponent<Text>().text = upgradeCharCount.ToString();
            trainCountObjects[6].SetActive(true);
        }else{
            trainCountObjects[6].SetActive(false);
        }
        // Both sets are rebuilt in descending value order, so the Level and Rank tabs list their
        // highest entries first.
        levelCharactersObjects = levelCharactersObjects.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);
        rankCharactersObjects = rankCharactersObjects.OrderByDescending(pair => pair.Value).ToDictionary(pair => pair.Key, pair => pair.Value);

        addSortedItemInCoverFlow();
    }

    /// <summary>
    /// Fills both hero lists, dropping custom, summon and treasure-chest entries; the session list
    /// also drops heroes that are not unlocked. Entries are appended without clearing either list
    /// first.
    /// </summary>
    void FilterCharacters()
    {
        var list = SessionDb.DB.GetAllCharacters().ToList();
        var listGameDb = GameDb.DB.GetAllCharacters().ToList();
        for (int i = 0; i < list.Count; i++)
        {
            CharacterInfo item = list[i];
            if(item.isUnlocked && !item.IsCustomCharacter && !item.IsSummon() && !item.IsTreasureChest())
            allUnlockCharactersList.Add(item);
        }
        for (int i = 0; i < listGameDb.Count; i++)
        {
            CharacterInfo item = listGameDb[i];
            if(!item.IsCustomCharacter && !item.IsSummon() && !item.IsTreasureChest())
            allCharactersList.Add(item);
        }
    }

    /// <summary>
    /// Plays the selected state on the animator at index and the unselected state on all the
    /// others. An index outside the array leaves every tab unselected, and each animator needs both
    /// states.
    /// </summary>
    void AnimateBottomTabs(int index)
    {
        for (int i = 0; i < TabsAnimator.Length; i++)
        {
            if(i == index)
            {
                TabsAnimator[i].Play("SelectBottomHUD");
            }
            else
            {
                TabsAnimator[i].Play("UnSelectBottomHUD");
            }
        }
    }


    /// <summary>
    /// Starts the upgrade tutorial only after the main tutorial is complete and while the upgrade
    /// tutorial is not. Each unlocked hero is re-read from SessionDb by id, and missing records and
    /// custom heroes are skipped.
    /// </summary>
    void CheckCharacterUpgradeTutorial(){
        if(TutorialController.Instance.sessionInfo.IsTutorialCompleted)
        {
            if(!TutorialController.Instance.sessionInfo.IsCharacterUpgradeTutorialCompleted)
            {
                for (int i = 0; i < allUnlockCharactersList.Count; i++)
                {
                    CharacterInfo allUnlockCharacterCollection = SessionDb.DB.GetCharacterById(allUnlockCharactersList[i].id);
                    if (allUnlockCharacterCollection == null) continue;

                    if (allUnlockCharacterCollection.IsCustomCharacter) continue;

                    var tokenCount = SessionDb.DB.GetTokenCount(allUnlockCharacterCollection.GetTokenID());
                    // The first unlocked hero that the Level tab lists (enough tokens, below the
                    // player's level) starts the upgrade tutorial and forces that tab. This happens
                    // only once the main tutorial is done and this one is not.
                    if (allUnlockCharacterCollection.LevelTokenMaxCount > 0 && tokenCount >= allUnlockCharacterCollection.LevelTokenMaxCount && allUnlockCharacterCollection.Level < Utility.GetCustomCharacterLevel())
                    {
                        TutorialController.Instance.DynamicTutorialName = "CharacterUpgrade";

                        TutorialController.Instance.IsDynamicTutorialRunning = true;
                        UILocalStatus.galleryTab = CharacterGalleryTab.Level;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows the empty-state label with the given text when the list holds no cells, and hides it
    /// otherwise.
    /// </summary>
    void NoCharactersTextEnable(List<GameObject>lst, string description = "")
    {
        if (lst.Count == 0)
        {
            noCharacters.gameObject.SetActive(true);
            noCharacters.text = description;
        }
        else
        {
            noCharacters.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Dictionary overload used by the All, Level and Rank tabs, with the same rule.
    /// </summary>
    void NoCharactersTextEnable(Dictionary<GameObject, int> lst, string description = "")
    {
        if (lst.Count == 0)
        {
            noCharacters.gameObject.SetActive(true);
            noCharacters.text = description;
        }
        else
        {
            noCharacters.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Restores the normal HUD that Start replaced with the token HUD.
    /// </summary>
    void OnDestroy(){
        if(hudController != null)hudController.ChangeHud(HudType.normalHud);
    }
}
