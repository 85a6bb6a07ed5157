using UnityEngine.Analytics;
using UnityEngine;

/// <summary>
/// Class keeps track of the update alert for the game.
/// </summary>
public class UpdateAlert : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        // The slide-in animation is optional; the pop-up sound plays either way.
        if (GetComponent<Animator>() != null)
        GetComponent<Animator>().SetTrigger("Slide");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
    }

    public void OnUpdateButtonClicked()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        // Opens the store link held in the game's master values and leaves this alert open.
        Application.OpenURL(GameDb.DB.masterValues.storeRedirectLink);
    }

    public void OnLaterButtonClicked()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        // Choosing "later" removes the alert for now; nothing here stops it from being shown
        // again.
        Destroy(gameObject);
    }
}
