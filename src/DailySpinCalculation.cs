/*
 * Applies each spin or dice count change to both the session's daily spin record and
 * RewardsSession with the same delta, so the two counts move together.
 */
using UnityEngine;

public class DailySpinCalculation
{
    public DailySpinCalculation()
    {
    }

    public static void DeductRemainingSpinCount()
    {
        var currentDailySpinInfo = SessionDb.DB.GetDailySpinInfo();
        currentDailySpinInfo.freeSpinCount--;
        RewardsSession.Instance.AddDailySpinCount(-1);
    }
    public static void AddRemainingSpinCount(int count)
    {
        var currentDailySpinInfo = SessionDb.DB.GetDailySpinInfo();
        currentDailySpinInfo.freeSpinCount += count;
        RewardsSession.Instance.AddDailySpinCount(count);
    }

    public static void DeductRemainingDiceCount()
    {
        var currentDailySpinInfo = SessionDb.DB.GetDailySpinInfo();
        currentDailySpinInfo.freeDiceCount--;
        // Using a dice also records that the dice reward was given; adding dice leaves this flag
        // as it is.
        currentDailySpinInfo.diceRewardGiven=true;
        RewardsSession.Instance.AddDailyDiceCount(-1);
    }
    public static void AddRemainingDiceCount(int count)
    {
        var currentDailySpinInfo = SessionDb.DB.GetDailySpinInfo();
        currentDailySpinInfo.freeDiceCount += count;
        RewardsSession.Instance.AddDailyDiceCount(count);
    }




}
