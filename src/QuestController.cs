/*
 * Tracks daily and regular quest progress through a lazily created singleton that reads and writes
 * quest state held in SessionDb.DB. Progress calls first roll the daily quest over once 86400
 * seconds of server time have passed since the stored start stamp. They then match activities by
 * type, category and optional object code, add counts, report completion to analytics, and show a
 * notification prefab on the UI canvas. The daily path also credits the Complete activity itself
 * once all but one activity are completed. Regular quests are looked up by code through
 * AddCountForTypeRegular instead of the daily list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QuestController
{
    /// <summary>
    /// Backing field for Instance; stays null until the first access creates the controller.
    /// </summary>
    private static QuestController _questsController;
    /// <summary>
    /// Daily spin record whose dailyQuestStartTimeStamp marks when the current daily quest window
    /// began; it is read and reset by GetRemainingTime and UpdateQuest.
    /// </summary>
    private DailySpinInfo info;

    /// <summary>
    /// Loads the spin record and sets the quest in SessionDb.DB, so SessionDb.DB must be ready
    /// before Instance is first read.
    /// </summary>
    public QuestController ()
    {
        info = SessionDb.DB.GetDailySpinInfo();
        SessionDb.DB.SetQuest();
    }

    public static QuestController Instance {
        get { 
            if (_questsController == null)
                _questsController = new QuestController ();

            return _questsController;
        }
    }

    /// <summary>
    /// Starts a new daily quest when the current window has run out, then restarts the window at
    /// the current server time so the next check counts from zero again.
    /// </summary>
    public void UpdateQuest ()
    {
        if (GetRemainingTime() <= 0) {
            SessionDb.DB.SetQuest();
            info.dailyQuestStartTimeStamp = ServerTimer.Instance.ServerTimeStamp;
        }
    }

    /// <summary>
    /// Returns the seconds left in a 24 hour window, measured from the stored start stamp to
    /// ServerTimer's current stamp. For example, a start 3600 seconds ago gives 86400 - 3600 =
    /// 82800. Past the window the result goes negative, which UpdateQuest treats as expired.
    /// </summary>
    public int GetRemainingTime ()
    {
        int serverTimeStamp = 0;
        // A start stamp of -1 or 0 counts as unset; the window starts now.
        if (info.dailyQuestStartTimeStamp == -1 || info.dailyQuestStartTimeStamp == 0) {
            info.dailyQuestStartTimeStamp = ServerTimer.Instance.ServerTimeStamp;
            // serverTimeStamp is still 0 here, so a fresh window always reports the full 86400
            // seconds.
            return 86400 - serverTimeStamp;
        }
        var serverTimeStampCurrent = ServerTimer.Instance.ServerTimeStamp;
        var serverTimestamp = serverTimeStampCurrent - info.dailyQuestStartTimeStamp;
        return 86400 - serverTimestamp;
       
    }

    public void AddCountForType (QuestActivity type, int count,string objectGroup,string objectCode)
    {
        // Every exception in the update, including the UI work below, is caught and dropped.
        // Changes made before the failure stay applied, and callers get no signal.
        try
        {
        if (SessionDb.DB != null) {
            // Rolls the quest over first, so counts go to the current day's activities.
            UpdateQuest();
            DailyQuestInfo questInfo = SessionDb.DB.GetDailyQuestInfo ();
            DailyQuestActivity activity = null;
            if (questInfo != null) {
                var activityList = questInfo.questActivityList.FindAll (t => t.questActivity == type);
                activityList.RemoveAll (obj => obj == null);
                if (activityList != null && activityList.Count > 0) {
                        for (int i = 0; i < activityList.Count; i++) {
                            DailyQuestActivity qActivity = activityList[i];
                            if (qActivity != null) {
                                // Activities with an object id need both category and id to match
                                // the caller's values; activities without one match on category
                                // alone.
                                if (!string.IsNullOrEmpty(qActivity.questObjectId)) {
                                    if (qActivity.questObjectCategory == objectGroup && qActivity.questObjectId == objectCode) {
                                        qActivity.AddCount(count);
                                        RewardsSession.Instance.AddQuestCompleted();
                                        activity = qActivity;
                                        // Analytics fires on every add that leaves the count at or
                                        // above the target, not only the first time the target is
                                        // reached.
                                        if (qActivity.itemCount >= qActivity.activityCount) {
                                            Dictionary<string, object> eventParams = new Dictionary<string, object>();
                                            eventParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                                            eventParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                                            eventParams.Add("questActivityTitle", qActivity.title);
                                            eventParams.Add("questId", SessionDb.DB.dailyQuest.id);
                                            AnalyticsManager.FireAnalyticsEvent("Quest_Complete", eventParams);
                                        }
                                    }
                                }
                                else if (qActivity != null) {
                                    if (qActivity.questObjectCategory == objectGroup) {
                                        qActivity.AddCount(count);
                                        RewardsSession.Instance.AddQuestCompleted();
                                        activity = qActivity;
                                        if (qActivity.itemCount >= qActivity.activityCount) {
                                            Dictionary<string, object> eventParams = new Dictionary<string, object>();
                                            eventParams.Add("currentEpisode", SessionDb.DB.GetCurrentEpisodeCode());
                                            eventParams.Add("currentPlayerLevel", Utility.GetCharacterLevel("o615", true));
                                            eventParams.Add("questActivityTitle", qActivity.title);
                                            eventParams.Add("questId", SessionDb.DB.dailyQuest.id);
                                            AnalyticsManager.FireAnalyticsEvent("Quest_Complete", eventParams);
                                        }
                                    }
                                }
                            }
                        }
                    }
            }

            // activity is the last activity matched in the loop, so several matches still produce
            // a single notification. It is skipped for activities already completed or already
            // rewarded.
            if (activity != null && activity.isRewardCollected == false && activity.isCompleted == false)
            {
                GameObject questObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Quest/QuestNotification")) as GameObject;
                // When the canvas has children, the notification goes under its "Level" child, and
                // that child is moved to the front; otherwise it sits directly on the canvas.
                if( UIManager.Instance.CanvasInstance.transform.childCount > 0)
                {
                    GameObject _levelPause = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                    questObj.transform.SetParent(_levelPause.transform, false);
                    _levelPause.transform.SetAsLastSibling();   
                }
                else
                {
                    questObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
                }

            questObj.transform.SetAsLastSibling();
            questObj.transform.GetComponent<QuestItemNotification>().SetData(activity);

                // Completion is flagged only when the count equals the target exactly, for example
                // 5 of 5. The notification above has already been given the activity before this
                // flag changes.
                if (activity.itemCount == activity.activityCount)
                {
                    activity.isCompleted = true;
                }
            }

            if (questInfo != null)
            {
                var activityList = questInfo.questActivityList.FindAll(c => c.isCompleted == true);
                DailyQuestActivity activityComplete = questInfo.questActivityList.Find(obj => obj.questActivity == QuestActivity.Complete);
                // The completed total equals the full count minus one when only one activity
                // remains open. With 4 activities and 3 completed, the Complete activity is
                // credited through a nested call with an empty object code, so it only matches if
                // that activity has no object id. Once the nested call flags it completed, the
                // total reaches 4 and this branch stops firing.
                if (activityList != null && activityComplete != null && activityList.Count == (questInfo.questActivityList.Count - 1))
                {
                    AddCountForType(QuestActivity.Complete, 1, activityComplete.questObjectCategory, String.Empty);
                }
            }
        }

        }
        catch (Exception){}
    }
    
    /// <summary>
    /// Looks the activity up by group and id in the session first, and falls back to GameDb when
    /// the session has none. When one is found, the count is stored in the session and added to the
    /// activity, and the same notification as the daily path is shown. Unlike AddCountForType, this
    /// method neither rolls the daily quest over nor catches exceptions.
    /// </summary>
    public void AddCountForTypeRegular(QuestActivity type, int count,string objectGroup,string id)
    {
        DailyQuestActivity activity = SessionDb.DB.GetQuestByCode(objectGroup,id);
        if (activity == null)
        {
            activity = GameDb.DB.GetDailyQuestObjectId(id);
        }
        if (activity != null)
        {
            SessionDb.DB.SetRegularQuestCount(id,count);
            activity.AddCount(count);
            RewardsSession.Instance.AddQuestCompleted();
        }

        if (activity != null && activity.isRewardCollected == false && activity.isCompleted == false)
        {
            GameObject questObj = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Quest/QuestNotification")) as GameObject;
            if( UIManager.Instance.CanvasInstance.transform.childCount > 0)
            {
                GameObject _levelPause = UIManager.Instance.CanvasInstance.transform.Find("Level").gameObject;
                questObj.transform.SetParent(_levelPause.transform, false);
                _levelPause.transform.SetAsLastSibling();   
            }
            else
            {
                questObj.transform.SetParent(UIManager.Instance.CanvasInstance.transform, false);
            }

            questObj.transform.SetAsLastSibling();
            questObj.transform.GetComponent<QuestItemNotification>().SetData(activity);

            if (activity.itemCount == activity.activityCount)
            {
                activity.isCompleted = true;
            }
        }
    }
    
    /// <summary>
    /// Uses the same matching rules as AddCountForType without changing any counts. If several
    /// activities match, the last one decides; the result is true only when it is not yet
    /// completed, and false when nothing matches.
    /// </summary>
    public bool CheckQuestActivity(QuestActivity type,string objectGroup,string objectCode)
    {
        UpdateQuest();
        DailyQuestInfo questInfo = SessionDb.DB.GetDailyQuestInfo();
        DailyQuestActivity activity = null;
        if (questInfo != null) {
            var activityList = questInfo.questActivityList.FindAll(t => t.questActivity == type);
            if (activityList != null && activityList.Count > 0)
            {
                for (int i = 0; i < activityList.Count; i++)
                {
                    DailyQuestActivity qActivity = activityList[i];
                    if (!string.IsNullOrEmpty(qActivity.questObjectId))
                    {
                        if (qActivity.questObjectCategory == objectGroup && qActivity.questObjectId == objectCode)
                        {
                            activity = qActivity;
                        }
                    }
                    else if (qActivity.questObjectCategory == objectGroup)
                    {
                        activity = qActivity;
                    }
                }
            }
        }

        if (activity != null)
        {
            if (activity.isCompleted == false)
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Each session activity whose category is questCode and whose id is questId adds one Use count
    /// through AddCountForTypeRegular. Duplicate entries each add their own count.
    /// </summary>
    public void TriggerQuestById(string questCode, string questId)
    {
        List<DailyQuestActivity> quests = SessionDb.DB.questsActivities;
        if (quests != null)
        {
            List<DailyQuestActivity> getQuests = quests.FindAll(al => al.questObjectCategory == questCode);
            for (int i = 0; i < getQuests.Count; i++)
            {
                DailyQuestActivity quest = getQuests[i];
                var newQuestId = quest.id;
                if (newQuestId == questId)
                {
                    AddCountForTypeRegular(QuestActivity.Use, 1,questCode,questId);
                }
            }
        }
    }
} 
