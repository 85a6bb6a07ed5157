using System;

/// <summary>
/// The player's daily free spin and free die, and the start of the current daily quest day. Once the last free spin
/// (or die) is used, a one-day wait starts; when it ends one is given back. SessionDb refreshes it every frame.
/// </summary>
[Serializable]
public class DailySpinInfo
{
	const int OneDay = 86400;

	public int freeSpinCount = 1;
	public int freeDiceCount = 1;
	/// <summary>
	/// Seconds until the free spin comes back; 0 while no wait is running.
	/// </summary>
	public int spinRemainingTime;
	public int diceRemainingTime;
	/// <summary>
	/// Set when the free die is used; cleared when a new one is given.
	/// </summary>
	public bool diceRewardGiven;
	public int dailyQuestStartTimeStamp;
	int spinEndTime;
	int diceEndTime;

	public void Refresh(int now)
	{
		Wait(ref freeSpinCount, ref spinEndTime, ref spinRemainingTime, now);
		if (Wait(ref freeDiceCount, ref diceEndTime, ref diceRemainingTime, now))
		{
			diceRewardGiven = false;
		}
	}

	/// <summary>
	/// Starts the wait when count is used up and returns true when it ends, with count back to at least 1.
	/// </summary>
	static bool Wait(ref int count, ref int endTime, ref int remaining, int now)
	{
		if (count <= 0 && endTime == 0)
		{
			endTime = now + OneDay;
		}
		bool isOver = endTime != 0 && now >= endTime;
		if (isOver)
		{
			count = Math.Max(count, 1);
			endTime = 0;
		}
		remaining = endTime == 0 ? 0 : endTime - now;
		return isOver;
	}

	public JSONObject ToJsonObject()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		obj.AddField("freeSpinCount", freeSpinCount);
		obj.AddField("freeDiceCount", freeDiceCount);
		obj.AddField("spinEndTime", spinEndTime);
		obj.AddField("diceEndTime", diceEndTime);
		obj.AddField("diceRewardGiven", diceRewardGiven);
		obj.AddField("dailyQuestStartTimeStamp", dailyQuestStartTimeStamp);
		return obj;
	}

	public void FromJsonObject(JSONObject jsonObj)
	{
		freeSpinCount = (int)jsonObj["freeSpinCount"].i;
		freeDiceCount = (int)jsonObj["freeDiceCount"].i;
		spinEndTime = (int)jsonObj["spinEndTime"].i;
		diceEndTime = (int)jsonObj["diceEndTime"].i;
		diceRewardGiven = jsonObj["diceRewardGiven"].b;
		dailyQuestStartTimeStamp = (int)jsonObj["dailyQuestStartTimeStamp"].i;
	}
}
