/*
 * Describes a daily quest and the activities it holds. AddQuestActivities fills questActivityList
 * from questActivityCodes by looking up each code in GameDb. For saving, ToJsonObject writes the
 * quest id and each activity's state. FromJsonObject rebuilds the list by duplicating each
 * activity's game-data entry by id and laying the saved state over it. It keeps null placeholders
 * in their positions, so the list order survives a round trip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



[Serializable]
public class DailyQuestInfo : ATBaseModel
{
    public QuestTrigger questTrigger;
    public int questStartValue;
    public int questEndValue;
    public List<string> questActivityCodes;
    public List<DailyQuestActivity> questActivityList;
    public List<DailyQuestActivity> regularQuestActivityList;



    public DailyQuestInfo()
    {
        questActivityCodes = new List<string>();
        questActivityList = new List<DailyQuestActivity>();
        regularQuestActivityList = new List<DailyQuestActivity>();
    }
    public void AddQuestActivities()
    {
        // Clearing first stops repeated calls from appending duplicates.
        questActivityList.Clear();
        for (int i = 0; i < questActivityCodes.Count; i++)
        {
            // Uses the text after the first hyphen as the id: "dq-7" gives "7", and "a-b-c" gives
            // "b". The GameDb entry is added as is, without duplicating it.
            string code = questActivityCodes[i].Split('-')[1];
            DailyQuestActivity activity = GameDb.DB.GetDailyQuestActivityById(code);
            questActivityList.Add(activity);
        }
    }

    public override ATBaseModel Duplicate()
    {
        DailyQuestInfo newKit = new DailyQuestInfo();
        newKit.categoryCode = this.categoryCode;
        newKit.id = this.id;
        newKit.name = this.name;
        newKit.description = this.description;
        newKit.questTrigger = this.questTrigger;
        newKit.questStartValue = this.questStartValue;
        newKit.questEndValue = this.questEndValue;
        newKit.questActivityCodes = this.questActivityCodes;
        // The lists are shared by reference. regularQuestActivityList stays the new empty list
        // made by the constructor.
        newKit.questActivityList = this.questActivityList;
        return newKit;
    }

    public override void FromJsonObject(JSONObject jsonObj)
    {
        var jsonActivities = jsonObj["activities"];
        // When the save has no activities array, the current list is kept unchanged.
        if (jsonActivities != null)
        {
            var newActivities = new List<DailyQuestActivity>();
            foreach (var jsonActivity in jsonActivities.list)
            {
                DailyQuestActivity newActivity = null;
                // An empty object or missing id yields a null entry, which matches how
                // ToJsonObject writes null activities, so indices stay aligned.
                if (jsonActivity.Count > 0 && !string.IsNullOrEmpty(jsonActivity["id"].str))
                {
                    newActivity = (DailyQuestActivity)GameDb.DB.GetDailyQuestActivityById(jsonActivity["id"].str).Duplicate();
                    newActivity.FromJsonObject(jsonActivity);
                }
                newActivities.Add(newActivity);
            }
            questActivityList = newActivities;
        }
    }

    /// <summary>
    /// Saves only the id and per-activity state; a null entry is saved as an empty object.
    /// </summary>
    public override JSONObject ToJsonObject()
    {
        var jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        jsonObj.AddField("id", id);

        if (questActivityList != null)
        {
            var jsonActivities = new JSONObject(JSONObject.Type.ARRAY);
            for (int i = 0; i < questActivityList.Count; i++)
            {
                DailyQuestActivity activity = questActivityList[i];
                JSONObject jsonActivity = activity != null ? activity.ToJsonObject() : new JSONObject(JSONObject.Type.OBJECT);
                jsonActivities.Add(jsonActivity);
            }
            jsonObj.AddField("activities", jsonActivities);
        }
        return jsonObj;
    }
}
