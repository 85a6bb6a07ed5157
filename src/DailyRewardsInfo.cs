using System;
using System.Collections.Generic;

/// <summary>
/// The daily rewards calendar of one month: one DayReward a day, day 1 first.
/// </summary>
[Serializable]
public class DailyRewardsInfo
{
	public Month month;
	public List<DayReward> dailyRewardsList = new List<DayReward>();
}
