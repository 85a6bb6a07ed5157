/*
 * Works out the daily-reward state for the current day and keeps the session's day list in step
 * with it. GetTodayStatus builds a fresh list when none exists or the stored month no longer
 * matches. Otherwise it advances the day once more than a day of server time has passed, marks an
 * unclaimed previous day Missed and opens today's slot. SetTodayStatusClaimed marks today's slot
 * Claimed and restarts the timer, so it relies on GetTodayStatus having filled the list first.
 */
using UnityEngine;
using System;
using System.Linq;

public class DailyRewardCalculation
{
    /// <summary>
    /// Fetch Today Status
    /// </summary>
    /// <returns>Daily Reward Status</returns>
    public static DailyRewardItem.DailyRewardStatus GetTodayStatus()
    {
        const int firstDayIndex = 1;
        const int oneDayInSeconds = 86400;

        // While the first-rewards flag is set, a fixed 30-day cycle is used; otherwise the length
        // of the real current month, e.g. 28 in a non-leap February.
        var totalDayInMonth = (SessionDb.DB != null && SessionDb.DB.isFirstDailyRewards) ? 30 : DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month);
        // 13 matches no real calendar month, so a list stored during the first cycle keeps
        // matching while the flag is set and is rebuilt on the first call after it clears.
        var getCurrentMonth = (SessionDb.DB != null && SessionDb.DB.isFirstDailyRewards) ? 13 : DateTime.Now.Month;
        var dailyRewardStatus = DailyRewardItem.DailyRewardStatus.NotClaimed;
        // Any exception in this block is swallowed, and the method returns whatever status was
        // assigned before it, NotClaimed if nothing was.
        try
        {
            
            var getTimeSpan = ServerTimer.Instance.ServerTimeStamp;

            var dailyRewardSession = SessionDb.DB.GetDailyRewardInfo();

            if (dailyRewardSession.dayStatusList.Count == 0)
            {
                // Entries are named Day1 to DayN; the first day gets code 2 and the rest code 1,
                // ints that are later cast to DailyRewardStatus.
                for (var i = 1; i <= totalDayInMonth; i += 1)
                {
                    var dayStatus = new DayStatus();
                    var thisDayStatus = 1;
                    if (i == firstDayIndex)
                    {
                        thisDayStatus = 2;
                    }
                    dayStatus.day = "Day" + i;
                    dayStatus.status = thisDayStatus;
                    dailyRewardSession.dayStatusList.Add(dayStatus);
                }
                

                dailyRewardSession.currentMonth = getCurrentMonth;
                dailyRewardSession.startTime = getTimeSpan;
                dailyRewardSession.today = firstDayIndex;

                dailyRewardStatus = DailyRewardItem.DailyRewardStatus.ReadyToClaim;
            }
            else
            {
                var currentMonthFromSession = dailyRewardSession.currentMonth;
                if (currentMonthFromSession != getCurrentMonth)
                {
                    // Every generated entry's name contains "Day", so this clears the whole
                    // previous cycle before it is rebuilt.
                    dailyRewardSession.dayStatusList.RemoveAll(obj => obj.day.Contains("Day"));
                    for (var i = 1; i <= totalDayInMonth; i += 1)
                    {
                        var dayStatus = new DayStatus();
                        var thisDayStatus = 1;
                        if (i == firstDayIndex)
                        {
                            thisDayStatus = 2;
                        }
                        dayStatus.day = "Day" + i;
                        dayStatus.status = thisDayStatus;
                        dailyRewardSession.dayStatusList.Add(dayStatus);
                    }

                    dailyRewardSession.currentMonth = getCurrentMonth;
                    dailyRewardSession.startTime = getTimeSpan;
                    dailyRewardSession.today = firstDayIndex;

                    dailyRewardStatus = DailyRewardItem.DailyRewardStatus.ReadyToClaim;
                }
                else
                {
                    var dailyRewardStartTime = dailyRewardSession.startTime;

                    var totalToday = ServerTimer.Instance.ServerTimeStamp;
                    var timeBetweenCurrentAndDailyRewardStartTime = totalToday - dailyRewardStartTime; 

                    // The comparison is strict: with startTime 1000, a timestamp of 87400 does not
                    // advance the day but 87401 does. Only one day is added per call however long
                    // the gap, and the timer restarts from now.
                    if(timeBetweenCurrentAndDailyRewardStartTime > oneDayInSeconds)
                    {
                        dailyRewardSession.today++;
                        dailyRewardSession.startTime = totalToday;
                    }

                    dailyRewardSession.dayStatusList.RemoveAll(obj=> { return obj == null;  });
                    // today is 1-based; if it has run past the list length this index throws and
                    // the catch returns NotClaimed.
                    dailyRewardStatus = (DailyRewardItem.DailyRewardStatus)dailyRewardSession.dayStatusList[dailyRewardSession.today-1].status;
                    // For today 3 this is index 1, the Day2 entry.
                    var previousDayIndex = dailyRewardSession.today - 2;
                    if (previousDayIndex >= 0)
                    {
                        var previousDayRewardStatus = (DailyRewardItem.DailyRewardStatus)dailyRewardSession.dayStatusList[previousDayIndex].status;
                        // Any earlier day left unclaimed is marked Missed once the next day
                        // begins.
                        if (previousDayRewardStatus != DailyRewardItem.DailyRewardStatus.Claimed)
                        {
                            dailyRewardSession.dayStatusList[previousDayIndex].status = (int)(DailyRewardItem.DailyRewardStatus.Missed);
                        }

                    }

                    // A day reached for the first time is promoted to ReadyToClaim in both the
                    // list and the returned status.
                    if (dailyRewardStatus == DailyRewardItem.DailyRewardStatus.NotClaimed)
                    {
                        dailyRewardSession.dayStatusList[dailyRewardSession.today - 1].status = (int)DailyRewardItem.DailyRewardStatus.ReadyToClaim;
                        dailyRewardStatus = DailyRewardItem.DailyRewardStatus.ReadyToClaim;
                    }
                }
            }

        }
        catch (Exception)
        {

        }

        return dailyRewardStatus;
    }

    public static void SetTodayStatusClaimed()
    {
        var dailyRewardSession = SessionDb.DB.GetDailyRewardInfo();

        // Resetting startTime to the claim moment means the next day begins a full 86400 seconds
        // after claiming. Nothing here catches an out-of-range index.
        dailyRewardSession.dayStatusList[dailyRewardSession.today - 1].status = (int)DailyRewardItem.DailyRewardStatus.Claimed;
        dailyRewardSession.startTime = ServerTimer.Instance.ServerTimeStamp; 
    }
}
