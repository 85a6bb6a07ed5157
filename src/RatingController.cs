/*
 * Runs a rating popup in which the star buttons either close it, showing the offer banner again,
 * or open the store rating link, while a feedback form sends a support mail. OnValueChange enables
 * Send only while both fields hold text. OnClickSend checks the email, shows a waiting panel and
 * calls the mail API, whose callback removes that panel and then either closes the popup or
 * reports a server error.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RatingController : MonoBehaviour
{
    public Text _emailText;
    public Text _commentText;
    public GameObject _MainPanel;
    public Button sendButton;
    void Start()
    {
     
    }

    public void OnClickSend()
    {     
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Button_Tap_Effect);
        // Underage users skip the email check, so any email text is accepted for them. For
        // everyone else, text without an '@' stops here with an alert before any panel is shown or
        // request is made.
        if (!SessionDb.DB.underAge && !_emailText.text.Contains("@") && _emailText.text != null)
        {
            GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("error"), LocalizationManager.Instance.GetText("validEmail"), AlertType.NormalOkAlert);
            return;
        }
        var newItem = Instantiate(Resources.Load("Prefabs/UI/Alerts/SendEmailPanel")) as GameObject;
        newItem.transform.SetParent(UIManager.Instance.HudControllerInstance.transform.parent, false);

        GameManager.Instance.skAPIHandler.SendSupportMail(_emailText.text, "ATSupport", _commentText.text, 0, (bool isSucess) =>
        {
            if(isSucess)
            {
                // Each Text is the label of an InputField on its parent, so the fields are cleared
                // through that component.
                _emailText.transform.parent.GetComponent<InputField>().text = string.Empty;
                _commentText.transform.parent.GetComponent<InputField>().text = string.Empty;
                Destroy(newItem);
                Destroy(this.gameObject);
                GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("supportMailTitle"), LocalizationManager.Instance.GetText("requestSent"), AlertType.NormalOkAlert);
            }
            else
            {
                // On failure only the waiting panel is removed, and the popup keeps its text so
                // the user can send again.
                Destroy(newItem);
                GameManager.Instance.alertController.ShowCommonAlert(LocalizationManager.Instance.GetText("sorryTitle"), LocalizationManager.Instance.GetText("serverConnectionDescription"), AlertType.NormalOkAlert);
            }
        }
        );

        // These run as soon as the request starts, before the callback, so the rating is marked
        // done whether or not the mail succeeds.
        SessionDb.DB.isRate = true;
        SessionDb.DB.rateLevel = 0;
    }

    public void OnValueChange()
    {
        if (_commentText.text.Length > 0 && _emailText.text.Length > 0)
        {
            sendButton.interactable = true;
            sendButton.gameObject.GetComponent<Animator>().SetTrigger("Normal");
        }
        else
        {
            sendButton.interactable = false;
            sendButton.gameObject.GetComponent<Animator>().SetTrigger("Disabled");
        }
    }

    public void OnclickStarRating()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        if (SessionDb.DB.ShowOfferBanner != null)
        {
            SessionDb.DB.ShowOfferBanner(true);
        }
        Destroy(gameObject);
    }

    public void OnclickFiveStarRating()
    {
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Green_Button_Effect);
        Application.OpenURL(GameDb.DB.masterValues.rateLink);
        SessionDb.DB.isRate = true;
        SessionDb.DB.rateLevel = 0;
        Destroy(this.gameObject);
    }

    public void BackButton()
    {
        if (SessionDb.DB.ShowOfferBanner != null)
        {
            SessionDb.DB.ShowOfferBanner(true);
        }
        Destroy(gameObject);
    }
}
