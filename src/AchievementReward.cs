/*
 * Serializable record of achievement milestone, reward strings and completion XP.
 */
using UnityEngine;

[System.Serializable]
public class AchievementReward{
    public AchievementReward() {}
	public int achievementMilestones;
	public string achievementRewards;
	public string achievementRewardCount;
	public int xpforCompletion;
}
