/*
 * Shows a short-lived quest progress notification. SetData fills the title, count, icon and
 * completion mark from a DailyQuestActivity and schedules the animator's end trigger after five
 * seconds. StartProgressBar then tweens the bar to the stored progress, and RemoveNotification
 * destroys the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestItemNotification : MonoBehaviour
{
    public Text titleText;
    public Text completedQuest;
    public Image icon;
    public Transform progressBar;
    public GameObject completeObj;
    private DailyQuestActivity thisInfo;

    public void SetData(DailyQuestActivity info)
    {
        titleText.text = info.title;
        // Korean titles use a smaller best-fit range and geometry alignment; other languages use a
        // range of 1 to 140.
        if (LocalizationManager.Instance.GetCurrentLanguage() == "ko")
        {
            titleText.resizeTextMaxSize = 100;
            titleText.resizeTextMinSize = 10;
            titleText.fontSize = 100;
            titleText.alignByGeometry = true;
        }
        else
        {
            titleText.resizeTextMaxSize = 140;
            titleText.resizeTextMinSize = 1;
            titleText.fontSize = 140;
            titleText.alignByGeometry = false;
        }

        if (Utility.GetFont() != null)
        {
            titleText.font = Utility.GetFont();
        }

        thisInfo = info;
        completedQuest.text = info.itemCount + "/" + info.activityCount;
        // Icons are loaded by the activity's numeric enum value, with icon 3 used when none is
        // found.
        icon.sprite = Resources.Load<Sprite>("UI/Icons/QuestIcon/" + (int)info.questActivity);
        if (icon.sprite == null)
        {
            icon.sprite = Resources.Load<Sprite>("UI/Icons/QuestIcon/3");
        }

        completeObj.SetActive(false);
        // The completion mark shows once the count reaches or passes the target.
        if (info.itemCount >= info.activityCount)
        {
            completeObj.SetActive(true);
        }

        Invoke("EndAnimation", 5f);
    }

    IEnumerator SetProgeressBar(int count, int totalCount)
    {
        float percent = count / (float)totalCount;
        // Progress maps onto x from -600 (empty) to 0 (full); 3 of 4 gives -150.
        float xPos = -600 + percent * 600;
        iTween.MoveTo(progressBar.gameObject, iTween.Hash("time", 0.2f, "islocal", true, "x", xPos, "easetype", iTween.EaseType.linear));
        yield return null;
    }

    private void EndAnimation()
    {
        GetComponent<Animator>().SetTrigger("end");
    }

    public void RemoveNotification()
    {
        Destroy(gameObject);
    }

    public void StartProgressBar()
    {
        StartCoroutine(SetProgeressBar(thisInfo.itemCount,thisInfo.activityCount));
    }
}
