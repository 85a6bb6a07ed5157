using System;

/// <summary>
/// The reward of one day of the daily rewards calendar.
/// </summary>
[Serializable]
public class DayReward
{
	public int day;
	public string categoryCode;
	public string id;
	public int count;
}
