/*
 * Drives one cell of the artifact/trick picker. The same class serves inventory cells
 * (isSelectedCell false, showing name, value and count) and character slot cells (isSelectedCell
 * true, showing usage). Init stores the model, the owning ArtifactsSelection and a cell state,
 * then setUI draws the cell. Button and drag events go back to ArtifactsSelection to change the
 * character's equipment, and they adjust the stock through CollectibleManager.UpdateReward: -1
 * when an item is equipped, +1 when it is returned. currentAvailableCell links a slot cell to the
 * inventory cell its item came from, so removing it can restore that cell.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArtifactsItem : MonoBehaviour {
    public Image icon;
    public Text itemCount;
    public Text usageCount;
    public Text nameText;
    public Text descriptionText;
    public Text valueText;
    public GameObject artifactButton;
    public GameObject dragDropObject;
    public GameObject closeButton;
    public bool isSelectedCell;
    public Dragable dragable;

    /// <summary>
    /// The model shown in this cell. ArtifactsSelection reads its id to match cells against
    /// equipped items.
    /// </summary>
    public AbilitiesModel _info;
    private ArtifactsSelection artifactsSelection;
    /// <summary>
    /// On a slot cell, this is the inventory cell its item came from. It stays null when the slot
    /// is empty or was filled without a link.
    /// </summary>
    private ArtifactsItem currentAvailableCell;
    private GameObject parent;
    private ArtifactCellStates cellState;

    public void Start() {
        parent = gameObject.transform.parent.gameObject;
    }

    private void OnDestroy()
    {
    }

    /// <summary>
    /// state defaults to normal. A normal cell with zero stock is downgraded to disable, so an
    /// empty item can't be picked. A cell passed enable or disable keeps that state whatever its
    /// count.
    /// </summary>
    public void Init(AbilitiesModel info, ArtifactsSelection selection, ArtifactCellStates state = ArtifactCellStates.normal) {
        _info = info;
        artifactsSelection = selection;
        cellState = state;
        if (_info.count == 0 && cellState == ArtifactCellStates.normal) {
            cellState = ArtifactCellStates.disable;
        }

        setUI();
    }

    private void setUI() {
        icon.sprite = Utility.GetIconsImage(_info.id + "_1");
        // Slot cells may have no count label, so it is only set when present.
        if (itemCount != null) {
            itemCount.text = _info.count.ToString();
        }
        if (!isSelectedCell) {
            nameText.text = _info.name;
            // Line spacing is tuned per language code: 0.7 for ru and tr, 1 for ko and ja, and 0.6
            // for the rest.
            if (LocalizationManager.Instance.GetCurrentLanguage() == "ru") {
                nameText.lineSpacing = 0.7f;
            } else if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja") {
                nameText.lineSpacing = 1f;
            } else if (LocalizationManager.Instance.GetCurrentLanguage() == "tr") {
                nameText.lineSpacing = 0.7f;
            } else {
                nameText.lineSpacing = 0.6f;
            }
            if (Utility.GetFont() != null) {
                nameText.font = Utility.GetFont();
                descriptionText.font = Utility.GetFont();
            }
            // The value and description come from the first effect entry. The `as` casts give null
            // if the model's runtime type doesn't match its slotType, so each branch needs the
            // matching subclass.
            switch (_info.slotType) {
                case CharacterInfo.AbilityType.Artifacts:
                    valueText.text = "+" + (_info as ArtifactInfo).artifactDamages[0].value.ToString() + "%";
                    descriptionText.text = LocalizationManager.Instance.GetText((_info as ArtifactInfo).artifactDamages[0].type.ToString().ToLower());
                    break;
                case CharacterInfo.AbilityType.Tricks:
                    valueText.text = "+" + (_info as TrickInfo).Damages[0].damage.ToString() + "%";
                    descriptionText.text = Utility.GetLocalizedDamageType((_info as TrickInfo).Damages[0].damageType);
                    break;
                default:
                    break;
            }
        } else {
            icon.gameObject.SetActive(true);
            dragDropObject.SetActive(false);
            // A slot item with full usage (remainingUsage equals MaxUsage) gets a visible close
            // button here.
            if (_info.remainingUsage == _info.MaxUsage) {
                closeButton.SetActive(true);
            }
            usageCount.transform.parent.gameObject.SetActive(true);
            usageCount.text = _info.remainingUsage.ToString();
        }
        // enable marks an item already equipped on the character: its count is hidden, it can't be
        // picked again, and its close button lets it be unequipped.
        if (cellState == ArtifactCellStates.enable) {
            itemCount.transform.parent.gameObject.SetActive(false);
            artifactButton.GetComponent<Button>().interactable = false;
            closeButton.SetActive(true);
        } else if (cellState == ArtifactCellStates.disable) {
            DisableCell();
        }
    }

    /// <summary>
    /// Dims the cell to half opacity and blocks its button. It requires a CanvasGroup on the same
    /// object.
    /// </summary>
    public void DisableCell() {
        artifactButton.GetComponent<Button>().interactable = false;
        gameObject.GetComponent<CanvasGroup>().alpha = 0.5f;
    }

    /// <summary>
    /// While the "Artifacts" dynamic tutorial runs, losing the drop target shows the guiding hand
    /// again.
    /// </summary>
    private void OnObjectUnDetected(bool isUndetected) {
        if (TutorialController.Instance.IsDynamicTutorialRunning && TutorialController.Instance.DynamicTutorialName == "Artifacts") {
            ShowHand();
        }
    }

    /// <summary>
    /// Reuses the shared tutorial hand if one exists, otherwise it instantiates the prefab. It
    /// needs an object named "HudCanvas" with a Canvas.
    /// </summary>
    private void ShowHand() {
        TutorialController controller = TutorialController.Instance;
        string currentDynamicStepName = controller.DynamicTutorialName;
        GameObject hand = Globals.Instance.tutorialHandObject;
        if (hand == null) {
            hand = Instantiate(Resources.Load("Prefabs/UI/Tutorial/TutorialHand")) as GameObject;
        }
        hand.SetActive(true);
        Canvas hudCanvas = GameObject.Find("HudCanvas").GetComponent<Canvas>();
        hand.transform.SetParent(hudCanvas.transform, false);
        hand.transform.SetAsLastSibling();
        TutorialStep dynamicStep = TutorialController.Instance.GetDynamicStepForName(currentDynamicStepName);
        // The hand is placed 50 units below the current tutorial step's point. On iPad and Android
        // aspect ratios it uses a fixed position instead.
        Vector2 anchoredPosition = Utility.GetPositionForPoints(dynamicStep.position);
        hand.transform.GetComponent<RectTransform>().anchoredPosition = anchoredPosition + new Vector2(0, -50);
        if (Utility.AspectRatio == EAspectRatio.IPad || Utility.AspectRatio == EAspectRatio.Android) {
            hand.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-664.3f, 64);
        }
        hand.transform.Find("Parent").GetComponent<Animator>().SetTrigger("MovingDown");
    }

    /// <summary>
    /// A drop on a slot is passed to ArtifactsSelection to validate and record. During a dynamic
    /// tutorial the step is then completed, the hint is replaced, and OnArtifactAssign listeners
    /// are told which item was assigned.
    /// </summary>
    private void OnObjectDetected(GameObject detectedObject) {
        artifactsSelection.SetSelectedArifacts(_info, this, detectedObject);
        TutorialController controller = TutorialController.Instance;
        if (controller.IsDynamicTutorialRunning) {
            controller.SetTutorialStepCompleted();
            controller.RemoveUIHand();
            Utility.RemoveTutorialDialogue();
            controller.ShowTutorialPopUp(HintPopUpType.TopLeft, LocalizationManager.Instance.GetText("afterAssigningArtifact"), false, false, true, false, false, 0f, 0f);
            if (SessionDb.DB.OnArtifactAssign != null) {
                SessionDb.DB.OnArtifactAssign(_info);
            }
        }
    }

    public void OnSuccessfullyDrag() {
        // A successful drag takes one unit of this item out of the stock.
        CollectibleManager.Instance.UpdateReward(_info.categoryCode, _info.id, _info.level, -1);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Item_Drop_Effect);
    }

    /// <summary>
    /// Only artifacts are dimmed and made non-draggable once equipped. Tricks stay fully usable.
    /// </summary>
    public void DisableItem() {
        if (_info.slotType == CharacterInfo.AbilityType.Artifacts) {
            GetComponent<CanvasGroup>().alpha = 0.5f;
            if (dragable != null) {
                dragable.enabled = false;
            }
        }
    }

    /// <summary>
    /// Restores full opacity and, when asked, returns one unit to the stock. It then calls setUI
    /// again, which reapplies the cell state set by Init.
    /// </summary>
    public void UpdateAfterReplecement(bool increaseCount) {

        GetComponent<CanvasGroup>().alpha = 1f;
        if (increaseCount) {
            CollectibleManager.Instance.UpdateReward(_info.categoryCode, _info.id, _info.level, 1);
        }
        setUI();
    }

    /// <summary>
    /// Stores the new linked cell and returns the one it replaced. ArtifactsSelection uses this
    /// when linking a slot to the inventory cell it came from.
    /// </summary>
    public ArtifactsItem setGetPreviousAvailableTrick(ArtifactsItem newCharacterCell) {
        ArtifactsItem previousAvailableTrick = currentAvailableCell;
        currentAvailableCell = newCharacterCell;
        return previousAvailableTrick;
    }

    public void CloseButtonClick() {
        // RemoveSelectedItem must get the linked cell before it is cleared below, or nothing would
        // be given back to the inventory.
        artifactsSelection.RemoveSelectedItem(currentAvailableCell, this);
        icon.gameObject.SetActive(false);
        dragDropObject.SetActive(true);
        closeButton.SetActive(false);
        usageCount.transform.parent.gameObject.SetActive(false);
        currentAvailableCell = null;
        TutorialController.Instance.SetTutorialStepCompleted();
        TutorialController.Instance.RemoveUIHand();
        Utility.RemoveTutorialDialogue();
    }

    /// <summary>
    /// Steps run in order: equip the item on the character, take one from the stock, then let
    /// OnArtifactSelect check whether every slot is now filled and disable the remaining cells.
    /// </summary>
    public void selectArtifact() {
        itemCount.transform.parent.gameObject.SetActive(false);
        artifactButton.GetComponent<Button>().interactable = false;
        closeButton.SetActive(true);
        artifactsSelection.AddArtifactToCharacter(_info.id);
        CollectibleManager.Instance.UpdateReward(_info.categoryCode, _info.id, _info.level, -1);
        artifactsSelection.OnArtifactSelect();
    }

    /// <summary>
    /// Reverses selectArtifact: the item is unequipped, one unit goes back to the stock, and
    /// OnCloseClick re-enables the other cells that still have stock.
    /// </summary>
    public void closeAction() {
        artifactsSelection.RemoveArtifactFromCharacter(_info.id);
        artifactButton.GetComponent<Button>().interactable = true;
        CollectibleManager.Instance.UpdateReward(_info.categoryCode, _info.id, _info.level, 1);
        artifactsSelection.OnCloseClick();
        itemCount.text = _info.count.ToString();
        itemCount.transform.parent.gameObject.SetActive(true);
        closeButton.SetActive(false);
    }
}
