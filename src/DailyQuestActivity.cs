/*
 * Holds one daily quest activity: its target count, current progress, rewards and completion
 * flags. Progress changes only through AddCount, which caps it at activityCount, or SetCount,
 * which resets it to zero. Save data carries only identity and progress fields. FromJsonObject
 * therefore expects an instance already filled from game data, such as a Duplicate of the
 * game-data entry, and lays the saved state over it.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class DailyQuestActivity : ATBaseModel
{
    public QuestActivity questActivity;
    public string questObjectCategory;
    public string questObjectId;
    public int activityCount;
    public string title;
    public int itemCount;
    public bool isRewardCollected;
    public List<CombatReward> rewards = new List<CombatReward>();
    public bool isCompleted;
    public int supplementaryType;



    public DailyQuestActivity()
    {
    }

    public void AddCount(int count)
    {
        // Caps progress at the target. With activityCount 5 and itemCount 4, AddCount(3) gives 7,
        // which is clamped to 5. Only the upper bound is checked.
        itemCount += count;
        if (itemCount > activityCount)
        {
            itemCount = activityCount;
        }
    }
    public void SetCount()
    {
        itemCount = 0;
    }
    public void RewardCollected()
    {
        isRewardCollected = true;
    }


    public override void FromJsonObject(JSONObject jsonObj)
    {
        base.FromJsonObject(jsonObj);
        // itemCount and isRewardCollected are read without a presence check. supplementaryType and
        // isCompleted keep their current values when their keys are absent.
        itemCount = (int)jsonObj["itemCount"].i;
        if (jsonObj["supplementaryType"] != null)
        {
            supplementaryType = (int)jsonObj["supplementaryType"].i;
        }
        isRewardCollected = jsonObj["isRewardCollected"].b;

        if (jsonObj["isCompleted"] != null)
        {
            isCompleted = jsonObj["isCompleted"].b;
        }
    }

    public override JSONObject ToJsonObject()
    {
        // Writes identity and progress only. Title, rewards, activityCount and the quest target
        // fields come back from game data on load.
        var jsonObj = new JSONObject(JSONObject.Type.OBJECT);
        jsonObj.AddField("id", id);
        jsonObj.AddField("categoryCode", categoryCode);
        jsonObj.AddField("supplementaryType", supplementaryType);
        jsonObj.AddField("level", level);
        jsonObj.AddField("itemCount", itemCount);
        jsonObj.AddField("isRewardCollected", isRewardCollected);
        jsonObj.AddField("isCompleted", isCompleted);

        return jsonObj;
    }

    public override ATBaseModel Duplicate()
    {
        DailyQuestActivity newActivity = new DailyQuestActivity();
        newActivity.categoryCode = this.categoryCode;
        newActivity.id = this.id;
        newActivity.name = this.name;
        newActivity.description = this.description;
        newActivity.questActivity = this.questActivity;
        newActivity.questObjectCategory = this.questObjectCategory;
        newActivity.questObjectId = this.questObjectId;
        newActivity.activityCount = this.activityCount;
        newActivity.title = this.title;
        newActivity.itemCount = this.itemCount;
        newActivity.isRewardCollected = this.isRewardCollected;
        // The rewards list is shared by reference, so both instances see changes to the same list.
        newActivity.rewards = this.rewards;
        newActivity.isCompleted = this.isCompleted;
        newActivity.supplementaryType = this.supplementaryType;
        return newActivity;
    }
}
