/*
 * Describes a reward dropped during combat, tied to an enemy and a health-percentage trigger, with
 * a category, id, level, count and chest index. Duplicate copies all seven fields to a new
 * instance.
 */
using UnityEngine;
using System;

[Serializable]
public class InGameReward
{
    public string collectableEnemy;
    public int triggerAtHealthPercentage;
    public string categoryCode;
    public string id;
    public int rewardLevel;
    public int rewardCount;
    public int chestIndex;

    public InGameReward()
    {
    }

    public InGameReward Duplicate()
    {
        InGameReward model = new InGameReward();
        model.collectableEnemy = this.collectableEnemy;
        model.triggerAtHealthPercentage = this.triggerAtHealthPercentage;
        model.categoryCode = categoryCode;
        model.id = id;
        model.rewardLevel = rewardLevel;
        model.rewardCount = rewardCount;
        model.chestIndex = chestIndex;
        return model;
    }
}
