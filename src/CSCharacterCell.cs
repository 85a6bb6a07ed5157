/*
 * Drives one hero card in the squad selection screen: it shows a character's icon, level, rank,
 * tier stars and upgrade pop-up, and turns drags, taps and long presses into squad changes. InIt
 * must run first, because it stores the CharacterInfo, the owning CharacterSelectionNewV2 and the
 * selected-cell flag that Start, setUI and every handler read. Start subscribes the cell to the
 * Dragable drop events and to SessionDb.DB notifications, and OnDestroy removes those same
 * subscriptions. A drop reaches SetSelectedHero on the selection screen, a short tap reaches
 * OnHeroSelection or OnHeroDeselection, and a long press opens the character info panel.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CSCharacterCell : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
{
    public Image CharacterIcon;
    public Image bgCard;
    public Image bgLevelIcon, crownImage;
    public Text rankText, levelText;
    public string CharacterCode = string.Empty;
    public bool isCharacterSelectedCell;
    public GameObject DragAndDropPanel;
    public GameObject diceObject;
    public GameObject BgImage;
    public GameObject arrowObject, frameObject, rankUpgradeObject;
    public Image[] starImages;
    public bool HeroSquadCell = false;
    /// <summary>
    /// Owning selection screen, set by InIt; the drop, tap and level-up paths only call into it
    /// when it is not null.
    /// </summary>
    CharacterSelectionNewV2 characterSelection;
    /// <summary>
    /// Card data from InIt; setUI and OnLevelUpdate do nothing while this is null, which also
    /// covers a squad cell after OnCharacterCellClick clears it.
    /// </summary>
    CharacterInfo characterData;
    Dragable dragComponent;
    public Transform ArtifactTrans;
    public UpgradePopUp upgradePopUp;
    TierInfo tierInfo;
    /// <summary>
    /// Two-step history kept by setGetPreviousAvailableCharacter.
    /// </summary>
    CSCharacterCell previousAvailableCharacterCell, currentAvailableCharacterCell;
    public WizardController.CharacterType characterType = WizardController.CharacterType.Any;
    public WizardController.CharacterType sCharacterType = WizardController.CharacterType.Any;
    public Image diceIcon;
    public Text dragText;
    public bool slotFilled = false;
    public bool isDisabled = false;

    /// <summary>
    /// Press time and position from OnPointerDown, compared on release to tell a tap from a long
    /// press or a swipe.
    /// </summary>
    float pressedTime;
    Vector2 pressedPosition = new Vector2();
    bool _isdebug;

    /// <summary>
    /// Only cells in the pickable list get drag wiring, because selected-squad cells have no
    /// Dragable behaviour here; isCharacterSelectedCell is read here, so InIt has to run before
    /// Start, as it does when called right after instantiation.
    /// </summary>
    void Start()
    {
        if (!isCharacterSelectedCell)
        {
            dragComponent = GetComponent<Dragable>();
            dragComponent.OnobjectDetected += OnobjectDetected;
            dragComponent.OnObjectUnDetected += OnObjectUnDetected;
            // The HUD controller's parent transform is handed to the drag component as its
            // ParentTransform.
            dragComponent.ParentTransform = UIManager.Instance.HudControllerInstance.transform.parent;
        }
        // Every cell subscribes to the shared session events, so a level, rank, dice or artifact
        // change anywhere refreshes all visible cards; OnDestroy must undo each of these.
        SessionDb.DB.OnCharacterLevelUp += OnLevelUpdate;
        SessionDb.DB.OnCharacterRankUp += OnRankUpdate;
        SessionDb.DB.OnDiceClaimed += OnDiceClaimed;
        SessionDb.DB.OnArtifactAssign += OnArtifactAssign;
        SessionDb.DB.EnableDrag += this.EnableDragable;
        SessionDb.DB.SetArtifact += this.SetArtifactData;
        SessionDb.DB.updateHeroUI += this.setUI;
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        pressedTime = 0f;
        pressedTime = Time.time;
        pressedPosition = eventData.position;

    }

    /// <summary>
    /// A release counts only if the pointer moved 10 units or less from the press point, so swipes
    /// and scrolls are ignored; the hold time then picks the action.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {

        Vector2 endPosition = eventData.position;
        float swipeMagnitudeSquared = (endPosition - pressedPosition).magnitude;
        if (swipeMagnitudeSquared > 10f) return;

        float releasedTime = 0f;
        releasedTime = Time.time;
        float clickDuration = releasedTime - pressedTime;
        // Guards against a release time earlier than the stored press time.
        if (clickDuration < 0) return;
        // Example: pressed at 2.0 s and released at 2.3 s gives 0.3 s, which is a tap; released at
        // 3.0 s gives 1.0 s, which opens the info panel for this CharacterCode.
        if (clickDuration >= 0f && clickDuration <= 0.5f)
        {
            OnCharacterCellClick();
        }
        else if (clickDuration > 0.5f && !string.IsNullOrEmpty(CharacterCode))
        {
            UIManager.Instance.NavigationControllerInstance.CharacterInfoCode = CharacterCode;
            UIManager.Instance.NavigationControllerInstance.CharacterInfoDrivenType = "Select_Squad";
            // The info panel reads the code and the "Select_Squad" source from the navigation
            // controller set just above, so those two assignments must come before this
            // instantiation.
            GameObject infoPanelInstance = Instantiate(Resources.Load("Prefabs/UI/Characters/CharacterInfoNew")) as GameObject;
            infoPanelInstance.transform.SetParent(UIManager.Instance.HudControllerInstance.transform, false);
            infoPanelInstance.transform.localScale = Vector3.one;
            infoPanelInstance.transform.localPosition = Vector3.zero;
            infoPanelInstance.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -80f);
            infoPanelInstance.GetComponent<CharacterInformationNew>().AddAnalytics("Select_Squad");
            // Hides the current screen while the info panel is shown over the HUD.
            UIManager.Instance.EnableCurrentScreen(false);
        }

    }

    /// <summary>
    /// Binds the card to a character: data must be a CharacterInfo, or the characterType read that
    /// follows fails on a null reference.
    /// </summary>
    public void InIt(string code, object data, CharacterSelectionNewV2 selection, bool selectedCell = false, bool isdebugmode = false)
    {
        characterData = data as CharacterInfo;
        CharacterCode = code;
        characterType = characterData.characterType;
        // Renames the GameObject to the character code, so the object can be found by its code in
        // the hierarchy.
        name = code;
        isCharacterSelectedCell = selectedCell;
        characterSelection = selection;
        _isdebug = isdebugmode;
        setUI();
        // for tutorial
        string tutName = TutorialController.Instance.DynamicTutorialName;
        // During a dynamic tutorial, dragging is switched off unless the tutorial is one of the
        // five names listed; the level, rank, artifact and EnableDrag handlers switch it back on.
        if (TutorialController.Instance.IsDynamicTutorialRunning && tutName != "DiceReward" && tutName != "HardModeEnable" && tutName != "CharacterUpgrade" && tutName != "CharacterRankUp" && tutName != "Artifacts" && GetComponent<Dragable>() != null)
        {
            GetComponent<Dragable>().enabled = false;
        }
        SetArtifactData();
    }

    public void EnableDrag()
    {
        GetComponent<Dragable>().enabled = true;
    }

    /// <summary>
    /// Rebuilds the whole card from characterData and session state; InIt, updateHeroUI and a
    /// claimed dice for this character all call it.
    /// </summary>
    void setUI()
    {
        if (characterData != null)
        {
            // character icon               
            CharacterIcon.sprite = Utility.GetImageFromPath("UI/Icons/" + CharacterCode + "_1");

            levelText.text = Utility.GetCharacterLevel(CharacterCode, false).ToString();
            levelText.transform.parent.gameObject.SetActive(true);

            rankText.text = Utility.GetCharacterRank(CharacterCode).ToString();
            rankText.transform.parent.gameObject.SetActive(true);

            if (upgradePopUp != null) EnableUpgradePopUp(false);
            if (rankUpgradeObject != null) rankUpgradeObject.SetActive(false);

            if (arrowObject != null && arrowObject.activeSelf) arrowObject.SetActive(false);

            // The tier id is the second dash-separated part of characterData.tier, so a tier
            // string without a dash throws here.
            TierInfo currentTier = GameDb.DB.GetTierById((characterData.tier.Split('-'))[1]);
            int levelToken = characterData.LevelTokenMaxCount;
            int tokenCount = SessionDb.DB.GetTokenCount(characterData.GetTokenID());
            int maxAllowedCharacterLevel = Utility.GetCharacterLevel("o615", true);
            // Level-up is offered when the level-token cost is set, the owned tokens cover it, and
            // the level is below both the tier's level count and the cap from
            // Utility.GetCharacterLevel. Example: cost 20, owned 25, level 4 with 10 tier levels
            // and a higher cap gives the level-up state.
            if (levelToken > 0 && tokenCount >= levelToken && characterData.level < currentTier.levelsRequirements.Count && characterData.level < maxAllowedCharacterLevel)
            {
                if (arrowObject != null) arrowObject.SetActive(false);
                TutorialController _tutController = TutorialController.Instance;
                // The pop-up state is only set after the main tutorial is done, the third battle
                // is over and no dynamic tutorial is running.
                if (upgradePopUp != null && _tutController.sessionInfo.IsTutorialCompleted && SessionDb.DB.IsThirdBattleOver && !_tutController.IsDynamicTutorialRunning)
                {
                    // Applied half a second later through GameManager.GetDelayed, not at once.
                    GameManager.Instance.GetDelayed(0.5f, () => { EnableUpgradePopUp(true); upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.LevelUp; });
                }
            }
            else
            {
                // The rank-up check runs only when level-up did not qualify; it needs the rank
                // token cost to be set and met, plus the collected cards to reach
                // RankCardMaxCount.
                if (characterData.RankTokenMaxCount > 0 && tokenCount >= characterData.RankTokenMaxCount && characterData.collectedCardCount >= characterData.RankCardMaxCount)
                {
                    TutorialController _tutController = TutorialController.Instance;
                    if (upgradePopUp != null && _tutController.sessionInfo.IsTutorialCompleted && SessionDb.DB.IsThirdBattleOver && !_tutController.IsDynamicTutorialRunning)
                    {
                        GameManager.Instance.GetDelayed(0.5f, () => { EnableUpgradePopUp(true); upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.RankUp; });
                    }
                }
            }

            if (characterData.collectedCardCount >= characterData.RankCardMaxCount && characterData.Rank < characterData.maxrank && rankUpgradeObject != null)
            {
                rankUpgradeObject.SetActive(false);
            }

            // Selected-squad cells always show the rank badge, icon and frame and hide the
            // drag-and-drop panel.
            if (isCharacterSelectedCell)
            {
                rankText.transform.parent.gameObject.SetActive(true);
                CharacterIcon.gameObject.SetActive(true);
                if (DragAndDropPanel != null)
                {
                    DragAndDropPanel.SetActive(false);
                }
                if (frameObject != null) frameObject.SetActive(true);
            }

            if (bgCard != null)
            {
                // The card background sprite is chosen by the numeric value of the character type;
                // debug mode draws it at half opacity.
                bgCard.sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/CS_card_" + (int)characterData.characterType);
                if (_isdebug)
                {
                    bgCard.color = new Color(1f, 1f, 1f, 0.5f);
                }
            }

            string tierId = characterData.tier.Split('-')[1];
            // set star image
            int tierValue = 0;
            if (!string.IsNullOrEmpty(tierId))
            {
                // Known tier ids map to 1 through 5 stars and any other id gives 0.
                switch (tierId)
                {
                    case "o1012": tierValue = 1; break;
                    case "o1013": tierValue = 2; break;
                    case "o1014": tierValue = 3; break;
                    case "o1015": tierValue = 4; break;
                    case "o2321": tierValue = 5; break;
                    default: tierValue = 0; break;
                }
                // Each star gets the enabled sprite when its index is below tierValue, so
                // tierValue 3 on five images gives three lit stars and two unlit ones; the loop is
                // skipped entirely for disabled cells.
                if (!isDisabled && starImages != null && starImages.Length > 0)
                {
                    for (int i = 0; i < starImages.Length; i++)
                    {
                        //set star images
                        if (starImages[i] != null && i < tierValue)
                        {
                            starImages[i].sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/StarEnable");
                        }
                        else
                        {
                            starImages[i].sprite = Resources.Load<Sprite>("Images/NewCharacterSelectionUi/MyHeros/StarDisable");
                        }
                        starImages[i].gameObject.SetActive(true);
                        starImages[i].transform.parent.gameObject.SetActive(true);
                    }
                }

            }

            if (bgLevelIcon != null)
            {
                bgLevelIcon.GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/Characters Gallary/levelbedge_" + (int)characterData.characterType);
            }
            // The pop-up is filled with characterData half a second later, and only if it is
            // active at that moment.
            GameManager.Instance.GetDelayed(0.5f, () =>
            {
                if (upgradePopUp != null && upgradePopUp.gameObject.activeSelf) upgradePopUp.Init(characterData);

            });
        }
    }

    /// <summary>
    /// Shifts the stored current cell into previous and returns it. Example: calling with A and
    /// then with B returns the earlier current value first, then A.
    /// </summary>
    public CSCharacterCell setGetPreviousAvailableCharacter(CSCharacterCell newCharacterCell)
    {
        previousAvailableCharacterCell = currentAvailableCharacterCell;
        currentAvailableCharacterCell = newCharacterCell;
        if (BgImage != null) BgImage.SetActive(true);
        return previousAvailableCharacterCell;
    }

    /// <summary>
    /// Runs when a drag ends without a drop target, and may show a tutorial hand pointing back at
    /// the squad slots.
    /// </summary>
    public void OnObjectUnDetected(bool isUndetected)
    {
        try
        {
            // Example: three hero slots and five characters give min(3, 4) = 3, so no hint is
            // shown once three codes are filled.
            int maxAvailableSlots = Mathf.Min(characterSelection.battleInfo.noOfHeroes, SessionDb.DB.GetAllCharacters().Length - 1);
            int filledSlots = Array.FindAll(characterSelection.selectedHeroesCodes, s => s != null).Length;
            if (filledSlots == maxAvailableSlots) return;
            // Also stops when the filled count equals the screen's requireSlots.
            if (characterSelection.requireSlots == filledSlots) return;
            // Before the main tutorial is complete the step-driven hand is shown only in groups 3
            // to 5; afterwards the fixed-position drag hand is shown while characterTutorialCount
            // is below 2. Any exception in these checks is caught and nothing is shown.
            if (TutorialController.Instance != null)
            {
                int presentGroup = TutorialController.Instance.GetTutorialCurrentGroup();
                if (!TutorialController.Instance.sessionInfo.IsTutorialCompleted)
                {
                    if (presentGroup == 3 || presentGroup == 4 || presentGroup == 5)
                    {
                        ShowHandTutorial();
                    }
                }
                else if (TutorialController.Instance.sessionInfo.IsTutorialCompleted && TutorialController.Instance.sessionInfo.characterTutorialCount < 2)
                {
                    ShowDragHandTutorial();
                }
            }
        }
        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Reuses the global tutorial hand when one exists and otherwise instantiates the prefab, then
    /// places it on top of HudCanvas.
    /// </summary>
    private void ShowHandTutorial()
    {
        GameObject instance = Globals.Instance.tutorialHandObject;
        if (instance == null) instance = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        instance.SetActive(true);
        Canvas tutorialCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        instance.transform.SetParent(tutorialCanvas.transform, false);
        // Making it the last sibling draws the hand above every other HUD element.
        instance.transform.SetAsLastSibling();
        TutorialStep stepData = TutorialController.Instance.GetStep();
        // The step position is a comma-separated pair of integers such as "120,-40"; a missing
        // comma or non-integer text throws from int.Parse.
        Vector2 pos = new Vector2(int.Parse(stepData.position.Split(',')[0]), int.Parse(stepData.position.Split(',')[1]));
        instance.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        instance.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
    }
    /// <summary>
    /// Marks a "CharacterDrag" dynamic tutorial as running before showing the hand at the fixed
    /// point (-300, 200); that flag also keeps setUI from scheduling upgrade pop-ups.
    /// </summary>
    private void ShowDragHandTutorial()
    {
        TutorialController.Instance.IsDynamicTutorialRunning = true;
        TutorialController.Instance.DynamicTutorialName = "CharacterDrag";
        GameObject instance = Globals.Instance.tutorialHandObject;
        if (instance == null) instance = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        instance.SetActive(true);
        Canvas tutorialCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        instance.transform.SetParent(tutorialCanvas.transform, false);
        instance.transform.SetAsLastSibling();
        Vector2 pos = new Vector2(-300, 200);
        instance.transform.GetComponent<RectTransform>().anchoredPosition = pos;
        instance.transform.Find("Parent").GetComponent<Animator>().SetTrigger("Moving");
    }
    /// <summary>
    /// A drop on a target passes the target, code, data and this cell to the selection screen, then
    /// plays the drop sound.
    /// </summary>
    void OnobjectDetected(GameObject detectedObject)
    {
        if (characterSelection != null)
        {
            characterSelection.SetSelectedHero(detectedObject, CharacterCode, characterData, this);
            GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Item_Drop_Effect);
        }
    }

    /// <summary>
    /// Removes every subscription made in Start, so session events stop calling into a destroyed
    /// card.
    /// </summary>
    void OnDestroy()
    {
        if (dragComponent != null)
        {
            dragComponent.OnobjectDetected -= OnobjectDetected;
            dragComponent.OnObjectUnDetected -= OnObjectUnDetected;
        }
        if (SessionDb.DB != null)
        {
            SessionDb.DB.OnCharacterLevelUp -= OnLevelUpdate;
            SessionDb.DB.OnCharacterRankUp -= OnRankUpdate;
            SessionDb.DB.OnDiceClaimed -= OnDiceClaimed;
            SessionDb.DB.OnArtifactAssign -= OnArtifactAssign;
            SessionDb.DB.SetArtifact -= this.SetArtifactData;
            SessionDb.DB.updateHeroUI -= this.setUI;
            SessionDb.DB.EnableDrag -= this.EnableDragable;
        }

    }

    /// <summary>
    /// Updates the level label only for the matching character id; for a selected cell it
    /// recomputes power on live-event or arena screens, and the difficulty percentage on any other
    /// screen.
    /// </summary>
    void OnLevelUpdate(string code, int count)
    {
        if (characterData != null && arrowObject != null)
        {
            //set level count
            if (characterData.id == code && levelText != null)
            {
                levelText.text = count.ToString();
                if (isCharacterSelectedCell)
                {
                    if (characterSelection is CharacterSelectionLiveEvent)
                    {
                        ((CharacterSelectionLiveEvent)characterSelection).CalculatePower();
                    }
                    else if (characterSelection is CharacterSelectionArena)
                    {
                        ((CharacterSelectionArena)characterSelection).CalculatePower();
                    }
                    else characterSelection.calculateDifficultyPercentage();
                }
            }

            //set level upgrade arrow
            tierInfo = GameDb.DB.GetTierById((characterData.tier.Split('-'))[1]);
            int levelToken = characterData.LevelTokenMaxCount;
            int tokenCount = SessionDb.DB.GetTokenCount(characterData.GetTokenID());
            int maxAllowedCharacterLevel = Utility.GetCharacterLevel("o615", true);
            if (levelToken > 0 && tokenCount >= levelToken && characterData.level <= tierInfo.levelsRequirements.Count && characterData.level < maxAllowedCharacterLevel)
            {
                arrowObject.SetActive(false);
            }
            else
            {
                arrowObject.SetActive(false);
            }

        }
        // for tutorial
        if (dragComponent != null)
        {
            // Turns dragging back on after the tutorial lock from InIt; OnRankUpdate,
            // OnArtifactAssign and EnableDragable do the same.
            if (!dragComponent.isActiveAndEnabled)
                dragComponent.enabled = true;
        }
    }

    /// <summary>
    /// Updates the rank label only when the id matches; rankUpgradeObject must be assigned once
    /// characterData is set, since its activeSelf is read without a null check.
    /// </summary>
    void OnRankUpdate(string code, int count)
    {
        //set rank count
        if (characterData != null && characterData.id == code && rankText != null)
        {
            rankText.text = count.ToString();
        }
        if (characterData != null && rankUpgradeObject.activeSelf)
        {
            int tokenCount = SessionDb.DB.GetTokenCount(characterData.GetTokenID());
            if (characterData.collectedCardCount >= characterData.RankCardMaxCount && characterData.Rank < characterData.maxrank)
            {
                rankUpgradeObject.SetActive(false);
            }
            else
            {
                rankUpgradeObject.SetActive(false);
            }
        }

        // for tutorial
        if (dragComponent != null)
        {
            if (!dragComponent.isActiveAndEnabled)
                dragComponent.enabled = true;
        }
    }

    public void OnArtifactAssign(AbilitiesModel artifactInfo)
    {
        // for tutorial
        if (dragComponent != null)
        {
            if (!dragComponent.isActiveAndEnabled)
                dragComponent.enabled = true;
        }
    }

    public void EnableDragable()
    {
        // for tutorial
        if (dragComponent != null)
        {
            if (!dragComponent.isActiveAndEnabled)
                dragComponent.enabled = true;
        }
    }

    /// <summary>
    /// Only the card whose code matches the claimed dice redraws, and it clears a pending DiceClaim
    /// pop-up state.
    /// </summary>
    void OnDiceClaimed(string code)
    {
        if (!string.IsNullOrEmpty(CharacterCode) && characterData != null && CharacterCode.Equals(code))
        {
            setUI();
            if (upgradePopUp != null && upgradePopUp.popUpState == UpgradePopUp.CharacterCellPopUpState.DiceClaim)
            {
                upgradePopUp.popUpState = UpgradePopUp.CharacterCellPopUpState.None;
            }
        }
    }

    /// <summary>
    /// A squad cell removes its hero and then forgets its data, so a second tap deselects a null
    /// character; a list cell asks the screen to add its hero.
    /// </summary>
    public void OnCharacterCellClick()
    {
        if (HeroSquadCell)
        {
            if (characterSelection != null) characterSelection.OnHeroDeselection(characterData);
            characterData = null;
        }
        else
        {
            if (characterSelection != null) characterSelection.OnHeroSelection(characterData);
        }
    }

    public void OnClick()
    {

    }

    public void OnArtifactsClick()
    {

    }
    void SetArtifactData()
    {
    }

    void EnableUpgradePopUp(bool isEnable)
    {
        upgradePopUp.transform.gameObject.SetActive(false);
    }
}
