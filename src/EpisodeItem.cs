/*
 * Drives one episode card on the story-mode map. SetData fills in its art, titles and star totals,
 * then uses Unity Invoke timers to schedule either the unlock animation or the opening of the
 * episode stored as current. Tapping the card's toggle calls SelectView. When expanding, it builds
 * a part (chapter) list or a level list from the EpisodeInfo and slides the parent container so
 * the card is in view. From the level list, ShowBattleDetail and SwitchPanel play any map-screen
 * dialogues and then open character selection, with currentPanel recording which view is showing.
 * While the tutorial session is incomplete, tutorial helpers lock scrolling and toggles and place
 * a hand pointer.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Events;

public partial class EpisodeItem:MonoBehaviour
{
    /// <summary>
    /// Holds the level buttons built by InitializeLevels; its MapBG and ScrollPanel children are
    /// kept when the list is rebuilt.
    /// </summary>
    public Transform levelPanelTrans;
    /// <summary>
    /// Holds the chapter items built by InitializeChapters; it is shown only when the episode has
    /// more than one chapter.
    /// </summary>
    public Transform partPanelTrans;
    public Transform episodeMain;
    public GameObject smoke;
    public GameObject backButton;
    public GameObject returnToChapterButton;
    public Transform rotationalPanel;
    public Text episodeTitle;
    public Text episodeNameText;
    public Text frameTopTitleText;
    public Text earnedStars;
    public Image mapImage;
    public Image episodeImage;
    public Image episodeMainFrameImage;
    public GameObject adIcon;

    /// <summary>
    /// One-based chapter index set by ShowLevels and passed on to each NewLevelItem; it stays 0
    /// until ShowLevels runs.
    /// </summary>
    private int _chapterNumber;
    /// <summary>
    /// Once set by BackToChapterButtonAction, this keeps ShowLevels from showing the ad icon again.
    /// </summary>
    private bool isOneTimeShow;
    private Animator animator;
    private GameObject levelItem;
    private GameObject chapterItem;
    public GameObject newLevelItem;
    private bool _isLocked;
    private string _selectedLevelCode = string.Empty;
    private string _episodeCode;
    private EpisodeInfo _episodeLevels;
    /// <summary>
    /// Target local x for the parent container; ExpandEnd recomputes it from this card's sibling
    /// index, overriding the value given to SetData.
    /// </summary>
    private int _expandPosX;
    private List<Vector2> levelPointsList;
    /// <summary>
    /// earnStarsCount and totalStarsCount are added up by SetStarData and shown as "earned/total"
    /// in earnedStars.
    /// </summary>
    private int earnStarsCount;
    private int totalStarsCount;
    /// <summary>
    /// Tracks which view the card shows, so SwitchPanel and BackToChapterButtonAction know what to
    /// do next.
    /// </summary>
    private Panel currentPanel;
    private enum Panel
    {
        PartSelection,
        LevelSelection,
        BattleInfo,
        CharacterSelection
    }

    /// <summary>
    /// Raised with this card as its argument at the end of OnExpandAnimationCompleted.
    /// </summary>
    public Action<EpisodeItem> OnExpandAnimationCompletedEvent;
    /// <summary>
    /// Episode number passed to SetData; it is used in Resources image paths and compared to the
    /// current episode index in ExpandEnd.
    /// </summary>
    int count;
    private AlertView alert;
    
    private void OnEnable()
    {
        // Every enable starts with the back, return-to-chapter and smoke objects hidden; later
        // steps turn them on as needed.
        smoke.SetActive(false);
        backButton.SetActive(false);
        returnToChapterButton.SetActive(false);
        // Both prefabs are loaded here and later instantiated for each level and chapter, so they
        // must be loaded before Initialize runs.
        levelItem = Resources.Load("Prefabs/UI/StoryModes/NewLevelItem") as GameObject;
        chapterItem = Resources.Load("Prefabs/UI/StoryModes/ChapterItem") as GameObject;
        animator = this.GetComponent<Animator>();
        Toggle btn = episodeMain.GetComponent<Toggle>();
        if (btn != null)
        {
            // The listener reads btn.isOn rather than its argument, and passes it to SelectView:
            // on expands the card, off collapses it.
            btn.onValueChanged.AddListener((bool a) =>
            {
                bool toggleValue = btn.isOn;
                SelectView(toggleValue);
            });
        }

        if (Globals.Instance != null)
            Globals.Instance.AdPanelCharacterSelection = true;
        
    }
    public void SetData(EpisodeInfo episodeLevels, string episodeCode, int episodeCount, bool isLocked,int xPos)
    {
        // In episode 1, FinishedLevelMapInEpisode is 2 when one level is finished (1 + 1); in that
        // case horizontal scrolling of the ScrollRect two levels up is switched off.
        int currentEPisodeNumber = SessionDb.DB.GetCurrentEpisodeIndex();
        int FinishedLevelMapInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(currentEPisodeNumber-1)+1;
        if(currentEPisodeNumber == 1 && FinishedLevelMapInEpisode == 2)
        {
            if(levelPanelTrans.parent != null && levelPanelTrans.parent.parent != null && levelPanelTrans.parent.parent.GetComponent<ScrollRect>() != null)
            {
                levelPanelTrans.parent.parent.GetComponent<ScrollRect>().horizontal = false;
            }
        }
        _isLocked = isLocked;
        _episodeCode = episodeCode;
        _expandPosX = xPos;
        _episodeLevels = episodeLevels;
        count = episodeCount;
        
        // Bundle art is used only when the bundle is both cached and loaded. Otherwise, or when
        // the code is empty, the default sprites from Resources are used.
        if (string.IsNullOrEmpty(_episodeCode) == false)
        {
            if (Assets.Instance.IsBundleCached(_episodeCode))
            {
                // Suffix _2 is the map art, _1 the unlocked card art and _4 the locked card art;
                // setImages matches the textures by these names.
                string[] textureNames = new string[3] {
                    _episodeCode + "_1",
                    _episodeCode + "_2",
                    _episodeCode +"_4"
                };
                if (Assets.Instance.IsBundleLoaded(_episodeCode))
                {
                    GetAssets(textureNames, _episodeCode);
                }
                else
                {
                      setDefaultTexturesToMap();
                }
                
                
           }
           else
           {
                setDefaultTexturesToMap();
           }
        }
                 
        else
        {
              setDefaultTexturesToMap();
        }           

        
        partPanelTrans.gameObject.SetActive(false);
        // Builds the title from the localized "episodeTitle" text and the episode number, for
        // example "<episodeTitle> 3".
        episodeTitle.text = LocalizationManager.Instance.GetText("episodeTitle") + " " + episodeCount;

        episodeNameText.text = _episodeLevels.name;
        // Line spacing is tuned per language code: ru and tr use 0.7, ko and ja use 1.0 with
        // alignByGeometry, and all others use 0.6.
        if(LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            episodeNameText.lineSpacing = 0.7f;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" ||
        LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            episodeNameText.lineSpacing = 1.0f;
            episodeNameText.alignByGeometry = true;
        }
        else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            episodeNameText.lineSpacing = 0.7f;
        }
        else
        {
            episodeNameText.lineSpacing = 0.6f;
        }
        if (Utility.GetFont() != null)
        {
            episodeTitle.font = Utility.GetFont();
            episodeNameText.font = Utility.GetFont();
            frameTopTitleText.font = Utility.GetFont();
        }
        
        // Invoke calls methods by name, so renaming ExpandEnd, UnlockEpisode or OpenCurrentEpisode
        // silently stops these timers. For a freshly unlocked episode, the card expands at 0.95 s
        // and plays the unlock at 2 s, and UnlockEpisode then opens it 3.3 s later (about 5.3 s in
        // all).
        if (!string.IsNullOrEmpty(SessionDb.DB.unlockedEpisodeCode) &&  SessionDb.DB.unlockedEpisodeCode == _episodeCode)
        {
            Invoke("ExpandEnd", 0.95f);
            Invoke("UnlockEpisode", 2f);
        }
        else
        {
            Invoke("OpenCurrentEpisode", 1.8f);
        }
        if (IsTutorialEnabled())
        {
            TutorialBlocking();
        }
        // Totals are added onto the fields, starting from their current values.
        SetStarData();
        
    }


    private void setDefaultTexturesToMap()
    {
        
        // The map always falls back to Episode_1 art, while the card art path uses the episode
        // number, for example "Images/Episode/Episode_3/o962_1".
        mapImage.sprite = Resources.Load<Sprite>("Images/Episode/Episode_1/o962_2");

        // An episode waiting for its unlock animation is drawn with the locked frame and art, just
        // like a locked one, until UnlockEpisode clears unlockedEpisodeCode.
        if (_isLocked || (!string.IsNullOrEmpty(SessionDb.DB.unlockedEpisodeCode) && SessionDb.DB.unlockedEpisodeCode == _episodeCode))
        {
            episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_2");

            episodeImage.sprite = Resources.Load<Sprite>("Images/Episode/Episode_" + count + "/o962_4");
        }
        else
        {
            episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_1");

            episodeImage.sprite = Resources.Load<Sprite>("Images/Episode/Episode_" + count + "/o962_1");
        }
        
        
    }

    private void GetAssets(string[] assetNames, string code)
    {
        if (assetNames != null && assetNames.Length > 0)
        {
            // The array keeps the order of assetNames; entries whose asset is missing or not a
            // Texture2D stay null.
            Texture2D[] asset = new Texture2D[assetNames.Length];
            for (int i = 0; i < assetNames.Length; i++)
            {
                asset[i] = Assets.Instance.GetAssetFromBundle(code, assetNames[i]) as Texture2D;
            }
            setImages(asset, code);
        }
    }


    private void setImages(Texture2D[] tex, string code)
    {
        if (tex != null && tex.Length > 0)
        {
            // Each texture is matched by name, so array order does not matter. A null entry at any
            // index calls setDefaultTexturesToMap, which replaces the map, frame and card sprites
            // set by earlier iterations.
            for (int i = 0; i < tex.Length; i++)
            {
                if (tex[i] != null)
                {
                    if (tex[i].name == code + "_2")
                    {
                        // The sprite covers the whole texture, with a centred pivot and 100 pixels
                        // per unit, like the other Sprite.Create calls here.
                        mapImage.sprite = Sprite.Create(tex[i], new Rect(0f, 0f, tex[i].width, tex[i].height), Vector2.one * 0.5f, 100f);
                    }
                    if (_isLocked || (!string.IsNullOrEmpty(SessionDb.DB.unlockedEpisodeCode) && SessionDb.DB.unlockedEpisodeCode == _episodeCode))
                    {
                        episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_2");
                        if (tex[i].name == code + "_4")
                        {
                            episodeImage.sprite = Sprite.Create(tex[i], new Rect(0f, 0f, tex[i].width, tex[i].height), Vector2.one * 0.5f, 100f);
                        }
                    }
                    else
                    {
                        episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_1");
                        if (tex[i].name == code + "_1")
                        {
                            episodeImage.sprite = Sprite.Create(tex[i], new Rect(0f, 0f, tex[i].width, tex[i].height), Vector2.one * 0.5f, 100f);
                        }
                    }

                }
                else
                {
                    setDefaultTexturesToMap();
                }
            }
        }

    }





    private void OnDestroy()
    {
   
    }


    private void Initialize()
    {
        // With more than one chapter the part list is shown first; with exactly one, its levels
        // are built right away from chapterStatsList[0].
        int chaptersCount = _episodeLevels.chapterStatsList.Count;
        if (chaptersCount > 1)
        {
            currentPanel = Panel.PartSelection;
            frameTopTitleText.text = LocalizationManager.Instance.GetText("partTitle");
            levelPanelTrans.gameObject.SetActive(false);
            partPanelTrans.gameObject.SetActive(true);
            //Tint animation fix, if user clicked on Hero but comes back, Part screen still visible after animation as no scroll animation happens
            Invoke("SetDelay", 0.2f);
        }
        else
        {
            currentPanel = Panel.LevelSelection;
            levelPanelTrans.gameObject.SetActive(true);
            partPanelTrans.gameObject.SetActive(false);
            levelPointsList = Utility.SetLevelPointsList(_episodeLevels.chapterStatsList[0].chapterBattlesList.Count);
            InitializeLevels(_episodeLevels.chapterStatsList[0].chapterBattlesList, _episodeCode);
            frameTopTitleText.text = LocalizationManager.Instance.GetText("battles");
        }
    }

    void SetDelay()
    {
        // StartCoroutine cannot run on an inactive GameObject, so the build is skipped if the card
        // was hidden during the delay.
        if(gameObject.activeSelf)StartCoroutine(InitializeChapters(_episodeLevels.chapterStatsList));
    }



    private void UnlockEpisode()
        { //Analytics event "Episode Start"
            // The analytics payload holds the current episode code, the level of the "o615"
            // character and the user's bucket name and code.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("episodeCode", UILocalStatus.GetCurrentEpisodeCode());
            dict.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615",true));
            dict.Add("bucketName", SessionDb.DB.userInfo.bucketName);
            dict.Add("bucketCode", SessionDb.DB.userInfo.bucketCode);
            AnalyticsManager.FireAnalyticsEvent("Episode_Start", dict);
        
        // Clearing the code makes later SetData, setDefaultTexturesToMap and setImages calls treat
        // this episode as unlocked instead of pending.
        SessionDb.DB.unlockedEpisodeCode = string.Empty;
        animator.Play("EpisodeUnlock");
        Invoke("OpenCurrentEpisode", 3.3f);
    }

    public void ChangeImages()
    {
        // Switches the card to the unlocked frame and the _1 art. If the bundle is not cached,
        // only the frame changes.
        episodeMainFrameImage.sprite = Resources.Load<Sprite>("Images/Episode/Common/Frame_1");
        Texture2D asset = null;
        if (Assets.Instance.IsBundleCached(_episodeCode))
        {
            if (Assets.Instance.IsBundleLoaded(_episodeCode))
            {
                asset = Assets.Instance.GetAssetFromBundle(_episodeCode, _episodeCode + "_1") as Texture2D;
            }
            else
            {
                // The loaded texture is assigned to asset only inside the callback, so the image
                // is applied there once the bundle has loaded.
                StartCoroutine(Assets.Instance.LoadBundle(_episodeCode,()=> { 
                    asset = Assets.Instance.GetAssetFromBundle(_episodeCode, _episodeCode + "_1") as Texture2D; 
                    if (asset != null)
                    {
                        episodeImage.sprite = Sprite.Create(asset, new Rect(0f, 0f, asset.width, asset.height), Vector2.one * 0.5f, 100f);
                    }
                }));
            }
        }
        if (asset != null)
        {
            episodeImage.sprite = Sprite.Create(asset, new Rect(0f, 0f, asset.width, asset.height), Vector2.one * 0.5f, 100f);
        }
    }


    private void OpenCurrentEpisode()
    {
        string currEpCode = UILocalStatus.GetCurrentEpisodeCode();
        int eNo = GameDb.DB.GetEpisodeNo(_episodeCode);
        // Only the card whose code matches the stored current episode opens itself. Setting isOn
        // also raises onValueChanged when the value changes, which reaches SelectView through the
        // listener added in OnEnable.
        if (currEpCode != string.Empty && currEpCode == _episodeCode)
        {
            episodeMain.GetComponent<Toggle>().isOn = true;
            SelectView(true);
        }
    }
    public void PopAnimation(float time)
    {
        
        // Animate activates the card and plays the scale-up after the given delay, so the card can
        // stay hidden until then.
        Invoke("Animate", time);
    }

    private void Animate()
    {
        gameObject.SetActive(true);
        animator.Play("Episode_ScaleUp");
    }

    private void SelectView(bool toExpand)
    {
        try
        {
            // A locked card ignores taps completely, with no sound and no HUD change.
            if (_isLocked)
            {
                return;
            }

            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Episode_Open_Effect);

            if ((UIManager.Instance != null) && (UIManager.Instance.HudControllerInstance != null))
            {
                UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
            }

            if (animator != null)
            {
                if (toExpand)
                {
                    // Initialize must build the panels before the expand animation starts, and
                    // SetCurrentEpisode makes this card the one OpenCurrentEpisode will reopen.
                    Initialize();
                    UILocalStatus.SetCurrentEpisode(_episodeCode);
                    animator.Play("Episode_Expand_Tap");

                    // ToggleTouch(true) here is paired with ToggleTouch(false) at the start of
                    // ExpandEnd, which runs 0.3 s later.
                    GetComponentInParent<EpisodesContent>().ToggleTouch(true);
                    Invoke("ExpandEnd", 0.3f);
                }
                else
                {
                    adIcon.SetActive(false);
                    // Refreshes the star text while the card is closed, because the text is not
                    // updated while it is expanded.
                    earnedStars.text = earnStarsCount + "/" + totalStarsCount;
                    animator.Play("Episode_Close_Tap");
                    UILocalStatus.SetCurrentEpisode(string.Empty);
                    // Removes a PopUp instance left under Mask/EpisodeSub so it does not reappear
                    // on the next expand.
                    if (transform.Find("Mask/EpisodeSub/PopUp(Clone)") != null)
                    {
                        Destroy(transform.Find("Mask/EpisodeSub/PopUp(Clone)").gameObject);
                    }
                }
            }
        }
        catch (Exception)
        {
            //Do nothing. This is not bug, when tutorial dialogue is closed the screen is refreshed, thus Null exception.
        }
    }

    public void ExpandEnd()
    {
        GetComponentInParent<EpisodesContent>().ToggleTouch(false);
        // The 4:3 (tablet) layout needs a larger base offset, as in EpisodesContent.
        int x = -1024;
        if (Utility.AspectRatio == EAspectRatio.IPad)
        {
            x = -1180;
        }
        // Counts the siblings before this card to get its index in the container.
        int index = 0;
        foreach (Transform episodeTrans in transform.parent)
        {
            if (episodeTrans == transform)
            {
                break;
            }
            index += 1;
        }
        // Each card is 702 units wide. For example, the third card (index 2) on a non-iPad layout
        // gives -1024 - 2 * 702 = -2428.
        _expandPosX = x - (index * 702);
        if (transform.parent.childCount == index)
        {
            _expandPosX += 351;
        }

        // iTween moves the whole container of cards, not this card, over 0.25 s in local space.
        iTween.MoveTo(transform.parent.gameObject,
                    iTween.Hash("time", 0.25f,
                    "islocal", true,
                    "x", _expandPosX,
                    "easetype", iTween.EaseType.linear));
               int episodeNo = SessionDb.DB.GetCurrentEpisodeIndex();
        bool isCompleted = Utility.IsEpisodeCompleted(_episodeCode);
        // If this is the current episode and it is not finished, the level strip scrolls to the
        // current battle. With levelIndx 3, the x becomes 3 * -850 = -2550. Each level slot is 850
        // units wide.
        if (episodeNo == count && !isCompleted)
        {
            string chapterCode = SessionDb.DB.GetCurrentBattleCode();

            int levelIndx = SessionDb.DB.GetCurrentBattleIndex(_episodeCode, chapterCode);
            
            levelPanelTrans.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((levelIndx * -850), levelPanelTrans.position.y, levelPanelTrans.position.z);
               

        }
        else if (isCompleted)
        {
            EpisodeInfo episodeInfo = GameDb.DB.GetEpisodeById(_episodeCode);

            // A finished episode scrolls to its last battle; any other episode starts at x 0.
            int lvlIndx = episodeInfo.battles.Length - 1;
            levelPanelTrans.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((lvlIndx * -850), levelPanelTrans.position.y, levelPanelTrans.position.z);
        }
        else
        {
            levelPanelTrans.gameObject.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, levelPanelTrans.position.y, levelPanelTrans.position.z);
        }

    }

    private IEnumerator InitializeChapters(List<ChapterStat> chapters)
    {
        // Destroy is deferred to the end of the frame, so the old chapter items are still children
        // while the new ones are added.
        foreach (Transform chapter in partPanelTrans)
        {
            Destroy(chapter.gameObject);
        }
        // The first chapter is always passed as unlocked. Each later chapter is locked once any
        // battle in an earlier chapter is not completed, because the flag is updated only after
        // SetData.
        bool isChapterLocked = false;
        for (int i = 0; i < chapters.Count; i++)
        {
            GameObject item = Instantiate(chapterItem);
            item.transform.SetParent(partPanelTrans, false);
            item.transform.localScale = Vector3.one;
            item.GetComponent<ChapterItem>().SetData(_episodeCode, chapters[i].chapterName, this, isChapterLocked, count);
            foreach (string chapterName in chapters[i].chapterBattlesList)
            {
                if (!Utility.IsStoryModeBattleCompleted(_episodeCode,chapterName))
                {
                    isChapterLocked = true;
                }
            }
        }
        // All of the work happens before this single yield, so the coroutine finishes in its first
        // step.
        yield return null;
    }

    private void InitializeLevels(List<string> levels, string episodeCode)
    {
        foreach (Transform item in levelPanelTrans)
        {
            // The map background and scroll panel are permanent children; only level items are
            // cleared.
            if (item.name != "MapBG" && item.name != "ScrollPanel")
            {
                Destroy(item.gameObject);
            }
        }
        
        bool canPlay = true;

        EpisodeInfo episode = SessionDb.DB.GetEpisode(episodeCode);
        if(episode != null)
        {
            string parenCode = episode.parentCode;
            // A parentCode of "0" or an empty one means no prerequisite. Otherwise it is prefixed
            // with "o" (for example "12" becomes "o12"), and every level stays unplayable until
            // that parent episode is completed.
            if(!string.IsNullOrEmpty(parenCode) && !parenCode.Equals("0"))
            {
                parenCode = "o" + parenCode;

                bool isParentEpisodeCompleted = Utility.IsEpisodeCompleted(parenCode);
                if (isParentEpisodeCompleted)
                {
                    canPlay = true;
                }
                else
                {
                    canPlay = false;
                }
            }
        }
        
        if (levels != null)
        {
            int levelsCount = levels.Count;
            // At most 10 level items are built, but the full list count is still passed to each
            // item as LevelsCount.
            if(levelsCount > 10)
            {
                levelsCount = 10;
            }
            for (int i = 0; i < levelsCount; i++)
            {
                string levelCode = levels[i];
                // Here isLocked means "not completed". After the first battle that is not
                // completed, canPlay turns false. For battles A done, B and C not done, the items
                // get A(false, true), B(true, true), C(true, false), so only B is the next
                // playable one.
                bool isLocked = true;
              
                if (Utility.IsStoryModeBattleCompleted(episodeCode,levelCode))
                {
                    isLocked = false;
                    
                }
                InitializeNewItem(episodeCode,levelCode, i,isLocked, canPlay, levels.Count);
                if (isLocked)
                {
                    canPlay = false;
                }
            }
        }
    }

    private void InitializeNewItem(string episodeCode,string objCode, int index, bool isLocked = true, bool canPlay = true, int LevelsCount = 0)
    {
        GameObject item = Instantiate(levelItem);
        item.transform.SetParent(levelPanelTrans, false);
        item.transform.localScale = Vector3.one;
        int stars = Utility.GetStoryModeBattleStar(episodeCode,objCode);
        int hardStars = Utility.GetStoryModeBattleHardStar(episodeCode, objCode);
        bool isNormalChestGiven = SessionDb.DB.GetChestGivenInBattle(episodeCode, objCode);
        bool isEliteChestGiven = SessionDb.DB.GetHardChestGivenInBattle(episodeCode,objCode);
        // A locked episode makes every level unplayable, whatever canPlay the caller passed.
        if (_isLocked)
        {
            canPlay = false;
        }
        item.GetComponent<NewLevelItem>().SetData(isLocked, canPlay, stars, this, objCode, episodeCode, isNormalChestGiven, isEliteChestGiven, hardStars, _episodeLevels, _chapterNumber, index,LevelsCount);

    }

    public void ShowBattleDetail(string levelCode)
    {
        // The code is stored before SwitchPanel so the dialogue lookup and loadHeroselection use
        // the chosen battle.
        _selectedLevelCode = levelCode;
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Select_Squad_Effect);
        SwitchPanel();
    }

    public void BackToMapButtonAction()
    {
        // Back actions are ignored while a dynamic tutorial runs, so the player cannot leave the
        // guided screen.
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
        animator.Play("BattleInfo Flip Reverse");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    public void BackToChapterButtonAction()
    {
        if (TutorialController.Instance.IsDynamicTutorialRunning)
        {
            return;
        }
       
        // The chapter list is rebuilt only when leaving the level list; from any other view, only
        // the buttons and ad icon are reset.
        if (currentPanel == Panel.LevelSelection)
        {
            currentPanel = Panel.PartSelection;
            frameTopTitleText.text = LocalizationManager.Instance.GetText("partTitle");
            StartCoroutine(InitializeChapters(_episodeLevels.chapterStatsList));
            levelPanelTrans.gameObject.SetActive(false);
            partPanelTrans.gameObject.SetActive(true);
            
        }
        isOneTimeShow = true;
        adIcon.SetActive(false);
        returnToChapterButton.SetActive(false);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    public void OnFinishedDialogues()
    {
        if (UIManager.Instance != null)
        {
            if (UIManager.Instance.DialogueControllerInstance != null)
            {
                if (UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved != null)
                {
                    // Unsubscribing here means each ShowDialogue subscription triggers this
                    // handler only once.
                    UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved -= OnFinishedDialogues;
                }
            }

            UIManager.Instance.SceneLoading(true);
        }
        

        // The loading screen is shown first, and the character selection screen is created 1 s
        // later through Invoke by name.
        Invoke("loadHeroselection", 1f);
    }

    void loadHeroselection()
    {
        // RewardsHandler must hold the battle and episode codes before the CharacterSelection
        // screen is created.
        RewardsHandler.Instance.battleCode = _selectedLevelCode;
        RewardsHandler.Instance.episodeCode = _episodeCode;
        UIManager.Instance.CreateScreen("CharacterSelection/CharacterSelection-New_V2", true, true);

        // Marking CharacterSelection lets the next SwitchPanel call restore the level list.
        currentPanel = Panel.CharacterSelection;
    }

    public void SwitchPanel()
    {
        // The dialogue controller is told the current battle before the panel-specific branch, for
        // every panel.
        UIManager.Instance.DialogueControllerInstance.CurrentDialogueBattle(_episodeCode, _selectedLevelCode);
        switch (currentPanel)
        {
            case Panel.LevelSelection:
                // If dialogues are queued for the map screen, they are shown after 0.31 s; when
                // the last one is removed, OnFinishedDialogues opens character selection. Without
                // any dialogues it opens at once.
                List<DialogueData> data = Utility.IsDialogueAvailable(_episodeCode, _selectedLevelCode, DialogueData.DialogueTime.MapScreen);
                if (data != null && data.Count > 0)
                {
                    UIManager.Instance.DialogueControllerInstance.AddDialougedata(data);
                    Invoke("ShowDialogue", 0.31f);
                }
                else
                {
                    OnFinishedDialogues();
                }

                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                break;
            case Panel.CharacterSelection:
                currentPanel = Panel.LevelSelection;
                levelPanelTrans.gameObject.SetActive(true);
                backButton.SetActive(false);
                UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
                frameTopTitleText.text = LocalizationManager.Instance.GetText("battles");
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                int partCnt = _episodeLevels.chapterStatsList.Count;
                // The return-to-chapter button is offered only when the episode has more than one
                // part.
                if (partCnt > 1)
                {
                    returnToChapterButton.SetActive(true);
                }
                break;
            case Panel.BattleInfo:
                currentPanel = Panel.LevelSelection;
                levelPanelTrans.gameObject.SetActive(true);
                backButton.SetActive(false);
                UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
                frameTopTitleText.text = LocalizationManager.Instance.GetText("battles");
                UIManager.Instance.HudControllerInstance.BackButton.SetActive(true);
                GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Map_Flip_Effect);
                break;
        }
        // During the unfinished tutorial the card's back button stays hidden, whichever branch
        // ran.
        if (!SessionDb.DB.GetTutorialSession().IsTutorialCompleted)
        {
            backButton.SetActive(false);
        }
    }

    public void ShowLevels(int chapterNumber)
    {
        currentPanel = Panel.LevelSelection;
        // chapterNumber is one-based; chapter 1 reads chapterStatsList[0].
        levelPointsList = Utility.SetLevelPointsList(_episodeLevels.chapterStatsList[chapterNumber - 1].chapterBattlesList.Count);
        frameTopTitleText.text = LocalizationManager.Instance.GetText("battles");
        levelPanelTrans.gameObject.SetActive(true);
        partPanelTrans.gameObject.SetActive(false);
        returnToChapterButton.SetActive(true);
        _chapterNumber = chapterNumber;
        InitializeLevels(_episodeLevels.chapterStatsList[chapterNumber - 1].chapterBattlesList, _episodeCode);
        bool showad = IsAdsEnable();
        // The ad icon appears only if IsAdsEnable is true and the player has not yet gone back to
        // the chapter list.
        adIcon.SetActive((showad && (!isOneTimeShow)));
    }

    private void ShowDialogue()
    {
        // Subscribing before showing ensures OnFinishedDialogues runs when the dialogue controller
        // removes the last dialogue.
        UIManager.Instance.DialogueControllerInstance.LastDialogueRemoved += OnFinishedDialogues;
        UIManager.Instance.DialogueControllerInstance.ShowDialogue();
    }

    private void CheckTutorial()
    {
        int currentEPisodeNumber = SessionDb.DB.GetCurrentEpisodeIndex();
        int FinishedLevelMapInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(currentEPisodeNumber-1)+1;
        int TutorialCurrentStepCnt = TutorialController.Instance.GetTutorialCurrentStep();
        int TutorialCurrentGrpCnt = TutorialController.Instance.GetTutorialCurrentGroup();
        // Only tutorial groups 3, 4 and 5 at step 2 on episode "o962" get the map hand. Group 3
        // also opens TutorialDialogueView4, while groups 4 and 5 mark the step completed.
        if (TutorialCurrentGrpCnt == 3 || TutorialCurrentGrpCnt == 4 || TutorialCurrentGrpCnt == 5)
        {
            if (TutorialCurrentStepCnt == 2 && _episodeCode == "o962")
            {

                //Holder selection for tutorial
                Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
                TutorialStep tutorialstep = TutorialController.Instance.GetStep();
                if (TutorialCurrentGrpCnt == 3)
                {
                    GameObject dialogueobj = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialDialogueView4")) as GameObject;
                    dialogueobj.transform.SetParent(canvas.transform, false);
                    dialogueobj.transform.SetAsLastSibling();
                    dialogueobj.transform.GetComponent<TutorialDialogueView>().SetData(tutorialstep, false, false, true);
                }
                else
                {
                    TutorialController.Instance.SetTutorialStepCompleted();
                }


            // A new hand is created from Resources only when Globals holds none.
            GameObject tutorailHand = Globals.Instance.tutorialHandObject;
            if (tutorailHand == null)
            {
                tutorailHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            tutorailHand.SetActive(true);
                // The hand is placed on the button of the child at index FinishedLevelMapInEpisode
                // - 1 of levelPanelTrans; that child must have a NewLevelItem, or this line
                // throws.
                tutorailHand.transform.SetParent(levelPanelTrans.GetChild(FinishedLevelMapInEpisode-1).GetComponent<NewLevelItem>().ClickButton.gameObject.transform,false);
                tutorailHand.transform.SetAsLastSibling();
                TutorialStep tut = TutorialController.Instance.GetStep();
            Vector2 newPos = Utility.GetPositionForPoints(tut.position);
                // The hand sits at a fixed offset of (75, -75) on the button, scaled to 0.7, and
                // plays its Tap animation.
                tutorailHand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(75,-75);
                tutorailHand.transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 0.7f);
                tutorailHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
            }
        }
    }

    public void TutorialBlocking()
    {
        // Switches off horizontal scrolling two levels up and disables the toggle on every sibling
        // card. Each sibling needs an "EpisodeMain" child with a Toggle.
        transform.parent.parent.GetComponent<ScrollRect>().horizontal = false;
        Transform episodesPanelContainer = transform.parent;
        for(int i=0;i<episodesPanelContainer.childCount;i++)
        {
            Transform episodePanelitem = episodesPanelContainer.GetChild(i);
            episodePanelitem.Find("EpisodeMain").GetComponent<Toggle>().enabled = false;
        }
    }
       
    public void TutorialUnblocking()
    {  
        // Reverses TutorialBlocking for every sibling card and turns scrolling back on.
        transform.parent.parent.GetComponent<ScrollRect>().horizontal = true;
        Transform episodesPanelContainer = transform.parent;
        for (int i = 0; i < episodesPanelContainer.childCount; i++)
        {
            Transform episodePanelitem = episodesPanelContainer.GetChild(i);
            episodePanelitem.Find("EpisodeMain").GetComponent<Toggle>().enabled = true;
        }
    }

    private bool IsTutorialEnabled()
    {
        TutorialController tutorialController = TutorialController.Instance;
        // Returns true while the tutorial session is not completed.
        if (!tutorialController.sessionInfo.IsTutorialCompleted)
        {
            return true;
        }
        return false;
    }

    private void ShowHandTutorial()
    {
        GameObject tutorailHand = Globals.Instance.tutorialHandObject;
        if (tutorailHand == null)
        {
            tutorailHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }
        tutorailHand.SetActive(true);

        Canvas canvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        tutorailHand.transform.SetParent(canvas.transform, false);
        tutorailHand.transform.SetAsLastSibling();
        TutorialStep tut = TutorialController.Instance.GetStep();
        Vector2 newPos = Utility.GetPositionForPoints(tut.position);
        // Unlike CheckTutorial, the hand is placed on the HUD canvas at the step's position and
        // plays its Moving animation.
        tutorailHand.transform.GetComponent<RectTransform>().anchoredPosition = newPos;
        tutorailHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
    }

    private void SetStarData()
    {

        // Collects the battle codes of all chapters into one list before adding up stars.
        List<string> temp = new List<string>();

        int lenChapeters = _episodeLevels.chapterStatsList.Count;
        for (int i=0; i<lenChapeters; i++)
        {
            List<string> itemList = _episodeLevels.chapterStatsList[i].chapterBattlesList;
            for (int j=0; j< itemList.Count; j++)
            {
                temp.Add(itemList[j]);
            }
        }

        if (temp != null)
        {
            // This local count hides the count field inside this block. The loop runs backwards,
            // but the sums do not depend on order.
            int count = temp.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                string levelCode = temp[i];
                int stars = Utility.GetStoryModeBattleStar(_episodeCode, levelCode);
                int hardStars = Utility.GetStoryModeBattleHardStar(_episodeCode, levelCode);
                CombatInfo info = GameDb.DB.GetCombatById(levelCode);
                // Battles with a hard-mode star requirement can give 4 stars and others 3. For one
                // hard battle with 3 + 1 stars and one normal battle with 2 stars, the text shows
                // "6/7".
                if (info.hardModeStarRequirement != 0)
                {
                    totalStarsCount = totalStarsCount + 4;
                }
                else
                {
                    totalStarsCount = totalStarsCount + 3;
                }
                // Stars are added only when the normal star value is zero or more, and the hard
                // stars are added alongside them.
                if (stars >= 0)
                {
                    earnStarsCount = earnStarsCount + stars + hardStars;
                }
            }
        }
        // Negative totals are shown as 0.
        if (earnStarsCount < 0)
        {
            earnStarsCount = 0;
        }

        earnedStars.text = earnStarsCount + "/" + totalStarsCount;

    }
    public void OnExpandAnimationCompleted()
    {
        // Tutorial placement runs first, then listeners are told that the expand has finished.
        if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
        {
            CheckTutorial();
        }
        if(OnExpandAnimationCompletedEvent != null)
        {
            OnExpandAnimationCompletedEvent(this);
        }
    }
    public void LevelMapRewards()
    {
        GameObject levelMapAlert = Resources.Load("Prefabs/UI/Alerts/AdRewardAlertPanel") as GameObject;
        GameObject canvasOb = Instantiate<GameObject>(levelMapAlert);
        // If the canvas has children, the alert goes under its "Level" child, which is then
        // brought to the front; that child must exist or Find returns null and this throws.
        if (UIManager.Instance.CanvasInstance.transform.childCount > 0)
        {
            GameObject tutorialobj = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
            canvasOb.transform.SetParent(tutorialobj.transform, false);
            tutorialobj.transform.SetAsLastSibling();
        }
        else
        {
            canvasOb.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
        }
        canvasOb.transform.localScale = Vector3.one;
        canvasOb.transform.localPosition = Vector3.zero;
    }

    private void DismissAction(bool isdismiss)
    {
        if (alert != null)
        {
            // Unsubscribes and drops the alert reference, so the handler is not called again for
            // this alert.
            alert.AlertDismissAction -= DismissAction;
            alert = null;
        }
    }

   

    public bool IsAdsEnable()
    {
        int resetAfterValue = GameDb.DB.masterValues.adsResartAfterIap;
        int adsStartEpisode = GameDb.DB.masterValues.adsStartEpisode;
        int adsStartLevel = GameDb.DB.masterValues.adsStartLevel;
        // Ads are off unless both the start episode and the start level are positive.
        bool aBool = (adsStartEpisode > 0) && (adsStartLevel > 0);
        if(aBool)
        {
            SessionDb sdb = SessionDb.DB;
            int currentEPisodeNumber = sdb.GetCurrentEpisodeIndex();
            int FinishedLevelMapInEpisode = sdb.GetFinishedLevelsInEpisode(currentEPisodeNumber - 1) + 1;
            // Ads show past the start episode, or in the start episode once the next level index
            // reaches adsStartLevel and isAdsEnabled is set; in either case only if no ad has been
            // watched. For example, with start episode 2 and start level 3, episode 2 with 2
            // levels finished gives 2 + 1 = 3, which is at least 3.
            aBool = ((currentEPisodeNumber > adsStartEpisode) || (currentEPisodeNumber == adsStartEpisode && (FinishedLevelMapInEpisode >= adsStartLevel) && sdb.isAdsEnabled)) && !sdb.isAdwatch;
            return aBool;
        }
        return aBool;
    }

    private bool CheckDiceClaimTutorial()
    {
        // Returns false in every case.
        return false;
    }

    private void CheckMapScreenTutorial()
    {
        int currentEPisodeNumber = SessionDb.DB.GetCurrentEpisodeIndex();
        int FinishedLevelMapInEpisode = SessionDb.DB.GetFinishedLevelsInEpisode(currentEPisodeNumber-1)+1;
        // Applies in episode 1 only while fewer than two levels are finished
        // (FinishedLevelMapInEpisode below 3). The hand is placed the same way as in
        // CheckTutorial.
        if (currentEPisodeNumber == 1 && FinishedLevelMapInEpisode < 3)
        {
            GameObject tutorailHand = Globals.Instance.tutorialHandObject;
            if (tutorailHand == null)
            {
                tutorailHand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
            }
            tutorailHand.SetActive(true);
            tutorailHand.transform.SetParent(levelPanelTrans.GetChild(FinishedLevelMapInEpisode-1).GetComponent<NewLevelItem>().ClickButton.gameObject.transform,false);
            tutorailHand.transform.SetAsLastSibling();
                tutorailHand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(75,-75);
                tutorailHand.transform.GetComponent<RectTransform>().localScale = new Vector3(0.7f, 0.7f, 0.7f);
                tutorailHand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Tap");
        }
    }

    private void OnDicePanelDismiss()
    {
        // Closing the dice panel runs the map-screen tutorial check.
        CheckMapScreenTutorial();
    }
}
