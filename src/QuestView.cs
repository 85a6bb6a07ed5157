/*
 * Displays the daily quest list with a countdown taken from QuestController. Start refreshes
 * quests, turns the remaining seconds into an absolute server end time, builds one row per
 * activity and completes the daily-quest tutorial step when that tutorial is running. FixedUpdate
 * recomputes the remaining time from the end time about once a second and removes the view when it
 * reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class QuestView : MonoBehaviour
{
    public Transform contentTrans;
    public Text timerText;
    private float tick;
    private GameObject questItem;
    private int remainingTime;
    private int endTime;
    public GameObject allQuestObj;
    public Transform itemPanel;

    private void Start()
    {
        questItem = Resources.Load("Prefabs/UI/Quest/QuestItem") as GameObject;
        QuestController.Instance.UpdateQuest();
        remainingTime = QuestController.Instance.GetRemainingTime();
        // Keeping an absolute end time lets FixedUpdate recompute the remaining time from the
        // server clock instead of counting frames.
        endTime = remainingTime + ServerTimer.Instance.ServerTimeStamp;
        timerText.text = TimeCalculation.ConvertSecToString(remainingTime);
        SetData();
        GetComponent<Animator>().SetTrigger("Slide");
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Pop_Up_Effect);
        var tutController = TutorialController.Instance;
        // Opening the view marks the daily quest tutorial as done; the dynamic tutorial step
        // advances only when the running one is DailyQuest.
        tutController.sessionInfo.isDailyQuestTutorialCompleted = true;
        if (tutController.IsDynamicTutorialRunning && tutController.DynamicTutorialName == "DailyQuest")
        {
            tutController.SetTutorialStepCompleted();
        }
    }

    private void SetData()
    {
        // Any exception ends the build without an error, and rows added so far stay in place.
        try
        {
            if (SessionDb.DB != null)
            {
                List<DailyQuestActivity> questActivityList =
                    SessionDb.DB.GetDailyQuestInfo().questActivityList;
                questActivityList.RemoveAll(obj => obj == null);
                if (questActivityList != null)
                {
                    // Activities are sorted by completion ratio, highest first. OrderBy is stable,
                    // so ordering by isRewardCollected moves uncollected ones ahead while keeping
                    // the ratio order; ratios 1.0 (collected), 0.5 and 0.2 become 0.5, 0.2, 1.0.
                    questActivityList.Sort((x, y) =>
                        ((float) y.itemCount / (float) y.activityCount).CompareTo(
                            (float) x.itemCount / (float) x.activityCount));
                    questActivityList = questActivityList.OrderBy(x => x.isRewardCollected).ToList();
                    bool hasCompleteItem = false;
                    for (int i = 0; i < questActivityList.Count; i++)
                    {
                        DailyQuestActivity info = questActivityList[i];
                        // The Complete-type activity fills the header object instead of a row. Its
                        // target is every other activity, and its count is the completed ones,
                        // less one when it is itself completed. For example, five activities with
                        // three completed others give 3/4.
                        if (info != null && info.questActivity == QuestActivity.Complete)
                        {
                            allQuestObj.SetActive(true);
                            List<DailyQuestActivity> tempList =
                                questActivityList.FindAll(c => { bool var = true; return c.isCompleted == var; });
                            info.activityCount = questActivityList.Count - 1;
                            info.itemCount = tempList.Count;
                            //if questActivityList() contains complete, remove one from tempList
                            var completeQuest =
                                questActivityList.Find(c =>
                                {
                                    bool var = true;
                                    return c.questActivity == QuestActivity.Complete && c.isCompleted == var;
                                });
                            if (completeQuest != null)
                            {
                                info.itemCount = tempList.Count - 1;
                            }

                            info.title = LocalizationManager.Instance.GetText("complete_quest");
                            allQuestObj.transform.GetComponent<QuestItem>().SetData(info);
                            hasCompleteItem = true;
                        }
                        else
                        {
                            // Every other activity gets a new row from the QuestItem prefab, set
                            // to unit scale and zero position under the content.
                            GameObject item = Instantiate(questItem);
                            item.transform.SetParent(contentTrans);
                            item.transform.localScale = Vector3.one;
                            item.transform.localPosition = Vector3.zero;
                            item.transform.GetComponent<QuestItem>().SetData(info);
                        }
                    }
                    // With the header shown, the item panel moves down and shrinks from 700 to 510
                    // high to make room for it.
                    if (hasCompleteItem)
                    {
                        itemPanel.localPosition = new Vector3(0, -235f, 0);
                        itemPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1279f, 510f);
                    }
                    else
                    {
                        itemPanel.localPosition = new Vector3(0, -82f, 0);
                        itemPanel.GetComponent<RectTransform>().sizeDelta = new Vector2(1279f, 700f);
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void BackButtonAction()
    {
        Utility.RemoveTutorialDialogue();
        // The slide-back animation plays, then Remove destroys the view half a second later.
        GetComponent<Animator>().SetTrigger("SlideBack");
        Invoke("Remove", 0.5f);
        GameManager.Instance.PlaySound.PlaySoundsForType(PlaySoundManager.Sound_Effect.Tap_Close_Effect);
    }

    private void Remove()
    {
        Destroy(gameObject);
    }

    void FixedUpdate()
    {
        tick += Time.deltaTime;
        // The timer updates on the first physics step after more than a second has built up, then
        // the counter restarts.
        if (tick > 1.0f)
        {
            tick = 0;
            remainingTime = endTime - ServerTimer.Instance.ServerTimeStamp;
            timerText.text = TimeCalculation.ConvertSecToString(remainingTime);
            // The view closes when the recomputed remaining time is zero.
            if (remainingTime == 0)
            {
                Destroy(gameObject);
            }
        }

        // Holding the primary mouse button or a touch clears any open tutorial dialogue.
        if (Input.GetMouseButton(0))
        {
            Utility.RemoveTutorialDialogue();
        }
    }
}
