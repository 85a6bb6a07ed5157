using System;
using System.Collections.Generic;

/// <summary>
/// An achievement: up to three milestones (stars), each with its rewards, and the player's progress toward them.
/// status holds one comma-separated flag a milestone: "1" once its reward is claimed, else "0".
/// </summary>
[Serializable]
public class AchievementInfo : ATBaseModel
{
	/// <summary>
	/// What the achievement counts (AchievementsController.AddCountForType matches both).
	/// </summary>
	public Achievements_Type achievementType;
	public Achievements_SubType achievementSubType;
	public int itemCount;
	public int starCollected;
	public string status;
	public List<AchievementReward> achievementRewardsList = new List<AchievementReward>();

	/// <summary>
	/// Marks the reward of the milestone at index as claimed. Example: "1,0,0" with index 1 gives "1,1,0".
	/// </summary>
	public void RewardCollect(int index)
	{
		string[] flags = status.Split(',');
		flags[index] = "1";
		status = string.Join(",", flags);
	}

	/// <summary>
	/// Progress only (id, count, stars, claim flags); the rest comes from the game info entry.
	/// </summary>
	public override JSONObject ToJsonObject()
	{
		JSONObject obj = base.ToJsonObject();
		obj.AddField("itemCount", itemCount);
		obj.AddField("starCollected", starCollected);
		obj.AddField("status", status);
		return obj;
	}

	public override void FromJsonObject(JSONObject jsonObj)
	{
		base.FromJsonObject(jsonObj);
		itemCount = (int)jsonObj["itemCount"].i;
		starCollected = (int)jsonObj["starCollected"].i;
		status = jsonObj["status"].str;
	}
}
