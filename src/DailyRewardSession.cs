using System;
using System.Collections.Generic;

/// <summary>
/// The player's daily reward calendar, kept by DailyRewardCalculation: the status of each day, the month it was built
/// for (13 in the first cycle), the 1-based current day and the server time that day started.
/// </summary>
[Serializable]
public class DailyRewardSession
{
	public List<DayStatus> dayStatusList = new List<DayStatus>();
	public int currentMonth;
	public int startTime;
	public int today;

	public JSONObject ToJsonObject()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		JSONObject days = new JSONObject(JSONObject.Type.ARRAY);
		dayStatusList.ForEach(day => days.Add(day.ToJsonObject()));
		obj.AddField("days", days);
		obj.AddField("currentMonth", currentMonth);
		obj.AddField("startTime", startTime);
		obj.AddField("today", today);
		return obj;
	}

	public void FromJsonObject(JSONObject jsonObj)
	{
		dayStatusList.Clear();
		foreach (JSONObject dayObj in jsonObj["days"].list)
		{
			DayStatus day = new DayStatus();
			day.FromJsonObject(dayObj);
			dayStatusList.Add(day);
		}
		currentMonth = (int)jsonObj["currentMonth"].i;
		startTime = (int)jsonObj["startTime"].i;
		today = (int)jsonObj["today"].i;
	}
}
