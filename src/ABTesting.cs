/*
 * Panel that registers itself with MainCanvas on wake, then on submit saves the entered code to
 * GameManager and PlayerPrefs and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ABTesting : MonoBehaviour
{
    public Text text;
    public Button btn;

    void Awake() { MainCanvas.abTestingPanel = gameObject; }

    public void Submit()
    {
        btn.interactable = false;
        GameManager.Instance.ABGameCode = text.text;
        PlayerPrefs.SetString("ABGAMECODE", GameManager.Instance.ABGameCode);
        MainCanvas.abTestingPanel.SetActive(false);
        Destroy(gameObject);
    }
}
