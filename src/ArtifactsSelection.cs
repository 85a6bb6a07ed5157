/*
 * Runs the panel where a character's artifacts or tricks are chosen. Init sets the localized title
 * and builds the inventory list from the availableItem template. Each cell's state depends on the
 * character's equipped artifacts, matched by name. The template is deactivated after cloning. The
 * ArtifactsItem cells call back into this class. AddArtifactToCharacter and
 * RemoveArtifactFromCharacter edit characterInfo.artifacts and keep filled entries at the front.
 * OnArtifactSelect and OnCloseClick then set which sibling cells can be picked. Drops onto slots
 * go through SetSelectedArifacts, an optional confirm alert, and setSelectedArtifactsInItem, which
 * records codes by slot position.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactsSelection: MonoBehaviour {
    public GameObject selectedItem;
    public GameObject availableItem;
    public GameObject lockedItem;
    public Text NoArtifactsText;
    public Text title;
    private CharacterInfo characterInfo;
    private Action characterInfoUI;
    /// <summary>
    /// Holds the equipped item id for each slot, up to four slots. The index comes from a slot
    /// cell's sibling index minus one.
    /// </summary>
    private string[] selectedArtifactsCodes = new string[4];
    private List<ArtifactsItem> selectedArtifactsItem = new List<ArtifactsItem>();
    /// <summary>
    /// The drop target and dragged cell are kept in fields so the alert callback can finish the
    /// assignment after the player confirms.
    /// </summary>
    private ArtifactsItem currentlyDetectedItem;
    private ArtifactsItem currentlyDragedItem;
    private AlertView alertView;
    private CharacterInfo.AbilityType slotType;

    /// <summary>
    /// infoUI is called when the panel is dismissed with OK. slotType decides whether artifacts or
    /// tricks are listed. Any other type keeps its enum name as the title.
    /// </summary>
    public void Init(CharacterInfo characterData, Action infoUI, CharacterInfo.AbilityType slotType) {
        characterInfo = characterData;
        characterInfoUI = infoUI;
        this.slotType = slotType;
        string slotName = slotType.ToString();
        switch (slotType) {
            case CharacterInfo.AbilityType.Artifacts:
                slotName = LocalizationManager.Instance.GetText("artifacts");
                break;
            case CharacterInfo.AbilityType.Tricks:
                slotName = LocalizationManager.Instance.GetText("trick");
                break;
        }
        title.text = slotName;
        if (Utility.GetFont() != null) {
            title.font = Utility.GetFont();
            NoArtifactsText.font = Utility.GetFont();
        }
        setUI();
        ShowHand();
    }

    /// <summary>
    /// Builds the slot cells. One locked placeholder is cloned for each artifact entry beyond the
    /// unlocked slot count; with 4 entries and 2 unlocked slots, 2 clones are made. The lockedItem
    /// template itself stays visible only at Level 1.
    /// </summary>
    private void InitSelectedArtifact() {
        ArtifactsItem artifactItem;
        GameObject lockedObject = null;
        CharacterInfo.AbilityType[] currentSlots = characterInfo.Slots(characterInfo.level);
        for (int i = 0; i < characterInfo.artifacts.Length - currentSlots.Length; i++) {
            lockedObject = Instantiate(lockedItem);
            lockedObject.transform.SetParent(lockedItem.transform.parent, false);
        }
        if (characterInfo.Level != 1) {
            lockedItem.SetActive(false);
        } else {
            lockedItem.SetActive(true);
        }
        // One slot cell is made per unlocked slot. Cells for slots of a different type are hidden,
        // and filled slots of this type record their item id at the same index in
        // selectedArtifactsCodes.
        for (int i = 0; i < currentSlots.Length; i++) {
            artifactItem = Instantiate(selectedItem).GetComponent<ArtifactsItem>();
            artifactItem.transform.SetParent(selectedItem.transform.parent, false);
            if (currentSlots[i] == this.slotType) {
                if (slotType == CharacterInfo.AbilityType.Artifacts) {
                    if (characterInfo.artifacts.Length > i && characterInfo.artifacts[i] != null) {
                        artifactItem.Init(characterInfo.artifacts[i], this);
                        selectedArtifactsCodes[i] = characterInfo.artifacts[i].id;
                        selectedArtifactsItem.Add(artifactItem);
                    }
                } else if (slotType == CharacterInfo.AbilityType.Tricks) {
                    if (characterInfo.tricks.Length > i && characterInfo.tricks[i] != null) {
                        artifactItem.Init(characterInfo.tricks[i], this);
                        selectedArtifactsCodes[i] = characterInfo.tricks[i].id;
                        selectedArtifactsItem.Add(artifactItem);
                    }
                } else {
                    selectedArtifactsCodes[i] = null;
                }
            } else {
                artifactItem.gameObject.SetActive(false);
            }
        }
        selectedItem.SetActive(false);
    }

    /// <summary>
    /// Lists every owned artifact or trick. If a slot cell already holds an item with the same id,
    /// it is linked back to this inventory cell, and the cell is dimmed so the item can't be
    /// equipped twice.
    /// </summary>
    private void ShowAllConsumables() {
        AbilitiesModel[] consumables = null;
        switch (slotType) {
            case CharacterInfo.AbilityType.Artifacts:
                consumables = SessionDb.DB.GetAllArtifacts();
                break;
            
            case CharacterInfo.AbilityType.Tricks:
                consumables = SessionDb.DB.GetAllTricks();
                break;
        }
        if (consumables == null || consumables.Length == 0) {
            switch (slotType) {
                case CharacterInfo.AbilityType.Artifacts:
                    NoArtifactsText.text = LocalizationManager.Instance.GetText("noArtifacts");
                    break;
                case CharacterInfo.AbilityType.Tricks:
                    NoArtifactsText.text = LocalizationManager.Instance.GetText("notricks");
                    break;
            }
            NoArtifactsText.gameObject.SetActive(true);
        } else {
            ArtifactsItem artifactItem;
            foreach (AbilitiesModel reward in consumables) {
                artifactItem = Instantiate(availableItem).GetComponent<ArtifactsItem>();
                artifactItem.transform.SetParent(availableItem.transform.parent, false);
                artifactItem.Init(reward, this);
                ArtifactsItem selectedItem = selectedArtifactsItem.Where(entity => entity._info.id == reward.id).FirstOrDefault();
                if (selectedItem != null) {
                    selectedItem.setGetPreviousAvailableTrick(artifactItem);
                    artifactItem.DisableItem();
                }
                artifactItem.transform.SetAsLastSibling();
            }
        }
        availableItem.SetActive(false);
    }

    private void setUI() {
        ShowSelectedArtifacts();
    }

    /// <summary>
    /// Only artifacts are loaded. For tricks the array stays null, so the branch below shows the
    /// "notricks" message.
    /// </summary>
    private void ShowSelectedArtifacts() {
        ArtifactInfo[] consumables = null;
        switch (slotType) {
            case CharacterInfo.AbilityType.Artifacts:
                consumables = SessionDb.DB.GetAllArtifacts();
                break;
            case CharacterInfo.AbilityType.Tricks:
                break;
        }
        if (consumables == null || consumables.Length == 0) {
            switch (slotType) {
                case CharacterInfo.AbilityType.Artifacts:
                    NoArtifactsText.text = LocalizationManager.Instance.GetText("noArtifacts");
                    break;
                case CharacterInfo.AbilityType.Tricks:
                    NoArtifactsText.text = LocalizationManager.Instance.GetText("notricks");
                    break;
            }
            NoArtifactsText.gameObject.SetActive(true);
        } else {
            ArtifactsItem artifactItem;
            List<ArtifactInfo> artifacts = new List<ArtifactInfo>();
            // Gathers the character's equipped artifacts whose names match an owned artifact.
            // Entries that are null, or whose first effect is null, are skipped.
            for (int i = 0; i < consumables.Length; i++) {
                for (int j = 0; j < characterInfo.artifacts.Length; j++) {
                    if (consumables[i] != null && consumables[i].artifactDamages[0] != null) {
                        if (characterInfo != null && characterInfo.artifacts[j] != null ) {
                            if (consumables[i].name == characterInfo.artifacts[j].name) {
                                artifacts.Add(characterInfo.artifacts[j]);
                            }
                        }
                    }
                }
            }
            if (artifacts != null && artifacts.Count > 0) {
                CharacterInfo.AbilityType[] currentSlots = characterInfo.Slots(characterInfo.Level);
                // Equipped items start as enable. If the equipped count equals the unlocked slot
                // count, every other item starts disabled. Otherwise they start normal, and Init
                // still disables any with zero stock. For example, with 2 slots: 2 equipped means
                // the rest are disabled, 1 equipped means the rest stay pickable.
                foreach (ArtifactInfo reward in consumables) {
                    artifactItem = Instantiate(availableItem).GetComponent<ArtifactsItem>();
                    artifactItem.transform.SetParent(availableItem.transform.parent, false);
                    ArtifactInfo currentArtifact = artifacts.Find(t => { return t.name == reward.name; });
                    if (currentArtifact != null) {
                        artifactItem.Init(reward, this, ArtifactCellStates.enable);
                    } else {
                        if (currentSlots.Length == artifacts.Count) {
                            artifactItem.Init(reward, this, ArtifactCellStates.disable);
                        } else {
                            artifactItem.Init(reward, this);
                        }
                    }
                }
            } else {
                foreach (AbilitiesModel reward in consumables) {
                    artifactItem = Instantiate(availableItem).GetComponent<ArtifactsItem>();
                    artifactItem.transform.SetParent(availableItem.transform.parent, false);
                    artifactItem.Init(reward, this);
                }
            }
        }
        availableItem.SetActive(false);
    }

    public void SetSelectedArifacts(AbilitiesModel info, ArtifactsItem draggedItem, GameObject detectedObject) {
        // An artifact is rejected if its id is already in a slot, which stops duplicates. Any
        // non-artifact item is always accepted.
        bool isCoin = (Array.IndexOf(selectedArtifactsCodes, info.id) == -1);
        if (info.slotType != CharacterInfo.AbilityType.Artifacts) {
            isCoin = true;
        } else {
            isCoin = (selectedArtifactsCodes.Contains(info.id)) ? false : true;
        }
        if (isCoin) {
            currentlyDragedItem = draggedItem;
            currentlyDetectedItem = detectedObject.GetComponent<ArtifactsItem>();
            // If the target slot holds a partly used item (remainingUsage below MaxUsage),
            // replacing it needs an OK/Cancel alert, and the result arrives through
            // AlertDismissAction. An empty slot or a full-usage item is replaced at once.
            if (currentlyDetectedItem._info != null && !string.IsNullOrEmpty(currentlyDetectedItem._info.id)) {
                if (currentlyDetectedItem._info.remainingUsage < currentlyDetectedItem._info.MaxUsage) {
                    GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("alertTitle"), LocalizationManager.Instance.GetText("artifactReplaceDescription"), AlertType.NormalOkCancelAlert);
                    alertView = GameManager.Instance.alertController.CurrentAlert.GetComponent<AlertView>();
                    alertView.AlertDismissAction += setSelectedArtifactsInItem;
                } else {
                    setSelectedArtifactsInItem(true);
                }
            } else {
                setSelectedArtifactsInItem(true);
            }
        }
    }

    /// <summary>
    /// isSuccess is false when the alert is cancelled. In that case nothing changes, but the
    /// handler is still unsubscribed.
    /// </summary>
    private void setSelectedArtifactsInItem(bool isSuccess) {
        if (isSuccess) {
            bool updateReward = true;
            if (currentlyDetectedItem._info != null && !string.IsNullOrEmpty(currentlyDetectedItem._info.id)) {
                if (currentlyDetectedItem._info.remainingUsage < currentlyDetectedItem._info.MaxUsage) {
                    updateReward = false;
                }
            }
            // Slot position is the target cell's sibling index minus one, so sibling 3 writes slot
            // 2. This relies on the slot cells' order under their parent.
            int siblingIndex = currentlyDetectedItem.transform.GetSiblingIndex();
            selectedArtifactsCodes[siblingIndex - 1] = currentlyDragedItem._info.id;
            currentlyDragedItem.OnSuccessfullyDrag();
        }
        if (alertView != null) {
            // Unsubscribing prevents a later alert from running this assignment again with stale
            // state.
            alertView.AlertDismissAction -= setSelectedArtifactsInItem;
        }
    }

    /// <summary>
    /// Only acts when the slot was linked to an inventory cell. It clears the slot code, then
    /// returns one unit to that cell's stock and redraws it.
    /// </summary>
    public void RemoveSelectedItem(ArtifactsItem previousItem, ArtifactsItem selectedItem) {
        if (previousItem != null) {
            int indexVal = selectedItem.transform.GetSiblingIndex();
            selectedArtifactsCodes[indexVal - 1] = null;
            previousItem.UpdateAfterReplecement(true);
        }
    }

    /// <summary>
    /// While a dynamic tutorial runs, the tap sound plays but the panel stays open.
    /// </summary>
    public void OkButtonClick() {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
        if (TutorialController.Instance.IsDynamicTutorialRunning) {
            return;
        }

        // Triggers the panel's SlideBack animation and notifies the callback passed to Init.
        GetComponent<Animator>().SetTrigger("SlideBack");
        if (characterInfoUI != null) {
            characterInfoUI();
        }

        Utility.RemoveTutorialDialogue();
    }

    private void Remove() {
        Destroy(gameObject);
    }

    private void ShowHand() {
        if (TutorialController.Instance.IsDynamicTutorialRunning) {
            return;
        }
    }

    /// <summary>
    /// Acts only once the count of non-null equipped artifacts is at least the unlocked slot count,
    /// e.g. 3 of 3. Then every sibling cell without a visible close button is disabled. Every child
    /// under the list parent must have an ArtifactsItem, including the inactive template.
    /// </summary>
    public void OnArtifactSelect() {
        CharacterInfo.AbilityType[] currentSlots = characterInfo.Slots(characterInfo.level);
        ArtifactInfo[] currentEntities =  Array.FindAll<ArtifactInfo>(characterInfo.artifacts, t => t != null);
        if (currentEntities.Length < currentSlots.Length) {
            return;
        }
        int childCount = availableItem.transform.parent.transform.childCount;
        GameObject availableParentItem = availableItem.transform.parent.gameObject;
        for (int i = 0; i < childCount; i++) {
            bool closeButton = availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().closeButton.activeSelf;
            if (closeButton == false) {
                availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().DisableCell();
            }
        }
    }

    /// <summary>
    /// Re-enables every cell that isn't equipped and whose count label isn't "0", at full opacity
    /// and with a working button.
    /// </summary>
    public void OnCloseClick() {
        int childCount = availableItem.transform.parent.transform.childCount;
        GameObject availableParentItem = availableItem.transform.parent.gameObject;
        for (int i = 0; i < childCount; i++) {
            bool closeButton = availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().closeButton.activeSelf;
            if (closeButton == false && availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().itemCount.text != "0") {
                availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().artifactButton.GetComponent<Button>().interactable = true;
                availableParentItem.transform.GetChild(i).GetComponent<ArtifactsItem>().GetComponent<CanvasGroup>().alpha = 1;
            }
        }
    }

    /// <summary>
    /// Equips a copy of the catalog artifact, not the catalog entry itself. If the session copy has
    /// usage left, that count carries over as remainingUsage. It goes into the first empty entry
    /// among the unlocked slots; if none is empty, nothing is equipped.
    /// </summary>
    public void AddArtifactToCharacter(string artifactCode) {
        CharacterInfo.AbilityType[] currentSlots = characterInfo.Slots(characterInfo.Level);
        ArtifactInfo artifact = (ArtifactInfo)GameDb.DB.GetArtifactById(artifactCode).Duplicate();
        ArtifactInfo sessionArtifact = SessionDb.DB.GetArtifact(artifactCode, 1) as ArtifactInfo;
        if (sessionArtifact != null && sessionArtifact.usageCount > 0) {
            artifact.remainingUsage = sessionArtifact.usageCount;
        }
        if (artifact != null) {
            for (int i = 0; i < currentSlots.Length; i++) {
                if (characterInfo.artifacts[i] == null) {
                    characterInfo.artifacts[i] = artifact;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Before removing, the first entry with this id saves its remaining usage back to the session
    /// copy, so re-equipping later restores it.
    /// </summary>
    public void RemoveArtifactFromCharacter(string artifactCode) {
        ArtifactInfo sessionArtifact = SessionDb.DB.GetArtifact(artifactCode, 1) as ArtifactInfo;
        int i = 0;
        for (i = 0; i < characterInfo.artifacts.Length; i++) {
            if (characterInfo.artifacts[i] != null && characterInfo.artifacts[i].id == artifactCode) {
                if (sessionArtifact != null && characterInfo.artifacts[i].remainingUsage > 0) {
                    sessionArtifact.usageCount = characterInfo.artifacts[i].remainingUsage;
                }
                characterInfo.artifacts[i] = null;
                break;
            }
        }
        // Packs the remaining entries to the front and nulls the tail, so AddArtifactToCharacter
        // can fill the first gap. For example, [A, B, C, null] minus B gives [A, C, null, null].
        ArtifactInfo[] artifacts = Array.FindAll<ArtifactInfo>(characterInfo.artifacts, t => t != null);
        for (i = 0; i < characterInfo.artifacts.Length; i++) {
            if (i < artifacts.Length && artifacts[i] != null) {
                characterInfo.artifacts[i] = artifacts[i];
            } else {
                characterInfo.artifacts[i] = null;
            }
        }
    }
}
