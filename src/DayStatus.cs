using System;

/// <summary>
/// One day of the daily reward calendar: its name ("Day1" ...) and its DailyRewardItem.DailyRewardStatus as an int.
/// </summary>
[Serializable]
public class DayStatus
{
	public string day;
	public int status;

	public JSONObject ToJsonObject()
	{
		JSONObject obj = new JSONObject(JSONObject.Type.OBJECT);
		obj.AddField("day", day);
		obj.AddField("status", status);
		return obj;
	}

	public void FromJsonObject(JSONObject jsonObj)
	{
		day = jsonObj["day"].str;
		status = (int)jsonObj["status"].i;
	}
}
