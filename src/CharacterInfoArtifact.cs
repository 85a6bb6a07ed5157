/*
 * Shows one ability slot of a character as an icon and a label. The label names the equipped
 * artifact or trick, prompts for an empty slot, or gives the level at which a locked slot opens.
 * SetData stores the slot type and unlock level, renders through SelectedItem, then sets the
 * label's line spacing and font for the current language. SelectedItem can be called again later
 * to show a different code under the same slot type. IsLocked and SlotType expose the state that
 * this rendering sets.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoArtifact : MonoBehaviour, ISelectionPopUp
{
    public Image icon;
    public GameObject searchIcon;
    public GameObject lockIcon;
    public Text searchText;
    public Outline outLine;

    /// <summary>
    /// Read only when building the locked-slot label.
    /// </summary>
    private int _unlockLevel;

    private string _artifactCode = string.Empty;

    /// <summary>
    /// Decides which branch SelectedItem takes; AbilityType.None marks a locked slot.
    /// </summary>
    private CharacterInfo.AbilityType _slotType;

    /// <summary>
    /// Recomputed on every SelectedItem call and true only for AbilityType.None.
    /// </summary>
    private bool isLocked;

    public bool IsLocked
    {
        get { return isLocked; }
    }

    public CharacterInfo.AbilityType SlotType
    {
        get { return _slotType; }
    }

    public void SetData(CharacterInfo info, string artifactCode, CharacterInfo.AbilityType slotType, int unlockLevel)
    {
        _artifactCode = artifactCode;
        _slotType = slotType;
        _unlockLevel = unlockLevel;

        // SelectedItem reads _slotType and _unlockLevel, so both are assigned before this call.
        SelectedItem(_artifactCode);

        if(LocalizationManager.Instance.GetCurrentLanguage() == "ru")
        {
            searchText.lineSpacing = 0.7f;
        }
        else if(LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            searchText.lineSpacing = 1f;
        }
        else if(LocalizationManager.Instance.GetCurrentLanguage() == "tr")
        {
            searchText.lineSpacing = 0.7f;
        }
        else
        {
            searchText.lineSpacing = 0.6f;
        }

        // Replaces the font only when Utility.GetFont returns one; otherwise the label keeps its
        // current font.
        if(Utility.GetFont() != null)
        {
            searchText.font = Utility.GetFont();
        }
    }

    public void SelectedItem(string code)
    {
        _artifactCode = code;

        // Defaults of white text, brown outline and empty text hold for unlocked slots; only the
        // None case overrides the colors.
        Color color = Color.white;
        Color outLineColor = new Color32(115, 96, 86, 255);
        string text = string.Empty;

        if (code != string.Empty)
        {
            // The sprite name is the code plus "_1", so code "A" loads "A_1".
            icon.sprite = Utility.GetIconsImage(code + "_1");
            icon.gameObject.SetActive(true);

            searchIcon.gameObject.SetActive(false);
            lockIcon.gameObject.SetActive(false);

            switch (_slotType)
            {
                // A None slot counts as locked even with an item code: the icon stays visible, the
                // lock icon is shown, and unlock level 5 gives the localized "unlocksAtLevel" text
                // followed by " 5".
                case CharacterInfo.AbilityType.None:
                    isLocked = true;

                    text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + _unlockLevel;
                    color = new Color32(235, 61, 61, 255);
                    outLineColor = new Color32(150, 0, 12, 255);

                    searchIcon.gameObject.SetActive(false);
                    lockIcon.gameObject.SetActive(true);

                    break;
                case CharacterInfo.AbilityType.Artifacts:
                    isLocked = false;

                    ArtifactInfo artifact_info = GameDb.DB.GetArtifactById(code);

                    // If the lookup finds nothing, the label stays empty.
                    if (artifact_info != null)
                        text = artifact_info.name;
                    break;
                case CharacterInfo.AbilityType.Tricks:
                    isLocked = false;

                    TrickInfo trick_info = GameDb.DB.GetTrickById(code);

                    if (trick_info != null)
                        text = trick_info.name;
                    break;
                default:
                    isLocked = false;
                    break;
            }

        }
        else
        {
            // An empty code means no item is equipped, so the search icon shows and the label
            // becomes a localized category word.
            icon.gameObject.SetActive(false);
            searchIcon.gameObject.SetActive(true);
            lockIcon.gameObject.SetActive(false);

            switch (_slotType)
            {
                case CharacterInfo.AbilityType.None:
                    isLocked = true;

                    text = LocalizationManager.Instance.GetText("unlocksAtLevel") + " " + _unlockLevel;
                    color = new Color32(235, 61, 61, 255);
                    outLineColor = new Color32(150, 0, 12, 255);

                    searchIcon.gameObject.SetActive(false);
                    lockIcon.gameObject.SetActive(true);

                    break;
                case CharacterInfo.AbilityType.Artifacts:
                    isLocked = false;

                    text = LocalizationManager.Instance.GetText("artifact");
                    break;
                case CharacterInfo.AbilityType.Tricks:
                    isLocked = false;

                    text = LocalizationManager.Instance.GetText("trick");
                    break;
                default:
                    isLocked = false;
                    break;
            }
        }

        // Applied once after both branches, so every path sets the label text, the text color and
        // the outline color together.
        searchText.text = text;
        searchText.color = color;
        outLine.effectColor = outLineColor;
    }

    public void OnClick()
    {

    }

    private void OnDestroy()
    {

    }
}
