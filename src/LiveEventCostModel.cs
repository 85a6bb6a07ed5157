/*
 * Holds the entry cost plus battle and revenge rewards for one band of player levels.
 */
using UnityEngine;
using System;

[Serializable]
public class LiveEventCostModel{
    public int entryCost;
    public int minPlayerLevel;
    public int maxPlayerLevel;
    public CombatReward[] battleReward;
    public CombatReward[] revengeReward;
}
