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
	/// going from 4 to 21 give 2 stars. Each star adds one to the rewards badge, as claiming one takes one off.
	/// </summary>
	public void AddCountForType(Achievements_Type type, Achievements_SubType subType, int count)
	{
		// Taken first: a tally made after the stars change would count the new ones twice.
		RewardsSession rewardsSession = RewardsSession.Instance;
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
				rewardsSession.AddAchievementCompleted(1);
			}
		}
	}
}
