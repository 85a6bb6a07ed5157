/// <summary>
/// Counts the player's progress toward the achievements: each counted event raises the count of the achievements of
/// that type and subtype, and every milestone the count reaches gives a star (its reward is then claimable).
/// </summary>
public class AchievementsController
{
	static AchievementsController instance;

	public static AchievementsController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AchievementsController();
			}
			return instance;
		}
	}

	/// <summary>
	/// Adds count to the session's achievements of that type and subtype. Example: milestones 5, 20, 50 and a count
	/// going from 4 to 21 give 2 stars.
	/// </summary>
	public void AddCountForType(Achievements_Type type, Achievements_SubType subType, int count)
	{
		foreach (AchievementInfo achievement in SessionDb.DB.GetAllAchievements())
		{
			if (achievement.achievementType != type || achievement.achievementSubType != subType)
			{
				continue;
			}
			achievement.itemCount += count;
			while (achievement.starCollected < achievement.achievementRewardsList.Count && achievement.itemCount >= achievement.achievementRewardsList[achievement.starCollected].achievementMilestones)
			{
				achievement.starCollected++;
			}
		}
	}
}
