/*
 * Describes one reward entry of a combat: what is given (a category and id at a level), counts, an
 * amount range, chance and trigger values, and integer flags for how the reward is shown or
 * unlocked. Duplicate returns a field-by-field copy as a new object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class CombatReward
{
    public string categoryCode;
    public string id; 
    public int rewardLevel;

    public string collectableEnemy;
    public int triggerAtHealthPercentage;
    public float distributionPercentage;
    public int rewardCount; //Fixed Count for Instant Reward
    public float chancePercentage;
    /// <summary>
    /// Defaults to 1, and the constructor sets rewardLevel to 1, so a reward whose data leaves out
    /// these fields still has level 1 and instantReward 1.
    /// </summary>
    public int instantReward = 1;
    public float minAmount;
    public float maxAmount;
    public string displayPriority;

    public int UnlockStyle;
    public int compulsory;
    public int characterCount;
    public int hardModeReward;
    public int replayReward;
    public int specialReward;
    public int chancePercent;
    public int iconDisplay;
    public int chestindex;

    public CombatReward()
    {
        rewardLevel = 1;
    }

    /// <summary>
    /// Copies every field declared in this class, and they are all strings or value types, so the
    /// copy shares no mutable state with the source.
    /// </summary>
    public CombatReward Duplicate()
    {
        CombatReward model = new CombatReward();

        model.categoryCode = categoryCode;
        model.id = id;
        model.rewardLevel = rewardLevel;
        model.collectableEnemy = collectableEnemy;
        model.triggerAtHealthPercentage = triggerAtHealthPercentage;
        model.distributionPercentage = distributionPercentage;
        model.rewardCount = rewardCount;
        model.chancePercentage = chancePercentage;
        model.instantReward = instantReward;

        model.minAmount = minAmount;
        model.maxAmount = maxAmount;
        model.UnlockStyle = UnlockStyle;
        model.compulsory = compulsory;
        model.characterCount = characterCount;
        model.hardModeReward = hardModeReward;
        model.specialReward = specialReward;
        model.chancePercent = chancePercent;
        model.replayReward = replayReward;
        model.iconDisplay = iconDisplay;
        model.chestindex = chestindex;
        model.displayPriority = displayPriority;

        return model;
    }
}
