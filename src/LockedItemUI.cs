/*
 * Sets up and closes a locked-item panel. Start sets the description's line spacing by language
 * code and applies the shared font when one exists. OclickClose only starts the "BackSlide"
 * animation with a close sound; the object stays until Remove destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class LockedItemUI : MonoBehaviour {
    public Text description, title;
    public Image Icon;
    // Use this for initialization
    void Start () {
        // ko and ja get spacing 1.0 with geometry alignment, ru and tr get 0.7, and any other
        // language gets 0.6.
        string lang = LocalizationManager.Instance.GetCurrentLanguage();
        if (lang == "ru")
        {
            description.lineSpacing = 0.7f;
        }
        else if (lang == "ko" || lang == "ja")
        {
            description.lineSpacing = 1.0f;
            description.alignByGeometry = true;
        }else if (lang == "tr")
        {
            description.lineSpacing = 0.7f;
        }
        else
        {
            description.lineSpacing = 0.6f;
        }
        if (Utility.GetFont() != null)
        {
            description.font = Utility.GetFont();
            title.font = Utility.GetFont();
        }
    }

    public void OclickClose()
    {
        GetComponent<Animator>().SetTrigger("BackSlide");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    public void Remove()
    {
        Destroy(this.gameObject);
    }
}
