using System;

/// <summary>
/// Kind of DateTime Month
/// </summary>
public enum Month
{
    /// <summary>
    /// Starts at 1 so values match DateTime.Month; default(Month) is 0 and names no month.
    /// </summary>
    January = 1,
    February   = 2,
    March    = 3,
    April    = 4,
    May      = 5,
    June     = 6,
    July     = 7,
    August   = 8,
    September= 9,
    October  = 10,
    November = 11,
    December = 12,
    Test     = 13,
}
