/*
 * Confirmation popup for a live event. In reset mode, Yes replaces the player's saved copy of the
 * event with the passed info and goes back. Otherwise it points RewardsHandler at the event and
 * opens character selection. Both buttons destroy the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetLiveEvent : MonoBehaviour
{
    private LiveEventsInfo eventInfo;
    private bool isReset;
    public Text descriptionText;

    void Start()
    {
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ko" || LocalizationManager.Instance.GetCurrentLanguage() == "ja")
        {
            descriptionText.lineSpacing = 1.2f;
        }
    }

    public void OnNoClick()
    {
        Destroy(gameObject);
    }

    public void SetData(LiveEventsInfo info, bool isChange = false)
    {
        eventInfo = info;
        isReset = isChange;
    }

    public void OnYesButtonClick()
    {
        if (isReset)
        {
            // Removing and then re-adding the entry under the same id replaces the saved progress
            // with the passed event info.
            SessionDb.DB.RemoveLiveEventById(eventInfo.id);
            SessionDb.DB.AddLiveEventInfoForCharacter(eventInfo, eventInfo.id);
            UIManager.Instance.HudControllerInstance.BackClick();
        }
        else
        {
            RewardsHandler.Instance.episodeCode =eventInfo.id;
            RewardsHandler.Instance.battleCode = string.Empty;
            RewardsHandler.Instance.isBattleSelection = true;
            UIManager.Instance.CreateScreen("LiveEvents/NewLiveEvent/LiveEventCharacterSelection", true, true);
        }
        Destroy(gameObject);
    }
}
