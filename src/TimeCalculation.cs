/*
 * Static helpers format second counts as clock-style text and measure the seconds left until a
 * target given as text. The two parsers accept either comma-separated date parts or an
 * "hours:minutes" time of day, compare it with the local current time, and return 0 for null or
 * empty input. GetTimerString then turns such a remaining-seconds value into a day count, a padded
 * h:m:s string or "Expired".
 */
using System;


public class TimeCalculation
{
    public TimeCalculation()
    {
    }


    /// <summary>
    /// Hours appear only when minutes exceed 59. For example, 3725 gives 62 minutes and shows
    /// "01:02:05", while 125 shows "02:05".
    /// </summary>
    public static string ConvertSecToString(int timeDuration)
    {
        int min = timeDuration / 60;
        int sec = timeDuration % 60;
        int hours = 0;

        if (min > 59)
        {
            hours = min / 60;
            min = min % 60;
        }

        string output = string.Empty;

        if (hours == 0)
        {
            output = min.ToString("00") + ":" + sec.ToString("00");
        }
        else
        {
            output = hours.ToString("00") + ":" + min.ToString("00") + ":" + sec.ToString("00");
        }

        return output;
    }

    public static double GetTotalRemainingSeconds(string timeForEvent)
    {
        double returnVal = 0.0;
        if (!String.IsNullOrEmpty(timeForEvent))
        {
            string[] dateStrings = timeForEvent.Split(new char[] { ',' });
            DateTime currentTime = System.DateTime.Now;
            // Any comma selects this branch, and the target is midnight at the start of
            // year,month,day. The result turns negative once that moment has passed.
            if (dateStrings.Length >= 2)
            {
                DateTime remainingTime = new DateTime(Int32.Parse(dateStrings[0]), Int32.Parse(dateStrings[1]), Int32.Parse(dateStrings[2]));
                TimeSpan deltaTime = remainingTime.Subtract(currentTime);
                returnVal = deltaTime.TotalSeconds;
            }
            else if (dateStrings.Length <= 1)
            {
                // With no comma, the value is read as hours:minutes for today. For example,
                // "18:30" checked at 18:00:00 gives 1800, and the result is negative once that
                // time has passed.
                string[] days = timeForEvent.Split(new char[] { ':' });
                if (days.Length >= 2)
                {
                    TimeSpan remainingTime = new TimeSpan(Int32.Parse(days[0]), Int32.Parse(days[1]), 0);
                    TimeSpan deltaTime = remainingTime.Subtract(new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second));
                    returnVal = deltaTime.TotalSeconds;
                }
            }
        }

        return returnVal;
    }

    public static double GetTotalRemainingWithTimeSeconds(string timeForEvent)
    {
        double returnVal = 0.0;
        if (!String.IsNullOrEmpty(timeForEvent))
        {
            string[] dateStrings = timeForEvent.Split(new char[] { ',' });
            DateTime currentTime = System.DateTime.Now;
            if (dateStrings.Length >= 2)
            {
                // Same as the date-only parser, but six parts, year,month,day,hour,minute,second,
                // set the exact target moment.
                DateTime remainingTime = new DateTime(Int32.Parse(dateStrings[0]), Int32.Parse(dateStrings[1]), Int32.Parse(dateStrings[2]), Int32.Parse(dateStrings[3]), Int32.Parse(dateStrings[4]), Int32.Parse(dateStrings[5]));
                TimeSpan deltaTime = remainingTime.Subtract(currentTime);
                returnVal = deltaTime.TotalSeconds;
            }
            else if (dateStrings.Length <= 1)
            {
                string[] days = timeForEvent.Split(new char[] { ':' });
                if (days.Length >= 2)
                {
                    TimeSpan remainingTime = new TimeSpan(Int32.Parse(days[0]), Int32.Parse(days[1]), 0);
                    TimeSpan deltaTime = remainingTime.Subtract(new TimeSpan(currentTime.Hour, currentTime.Minute, currentTime.Second));
                    returnVal = deltaTime.TotalSeconds;
                }
            }
        }

        return returnVal;
    }

    public static string GetTimerString(double totalSeconds)
    {
        TimeSpan timeLeft = TimeSpan.FromSeconds(totalSeconds);
        int days;
        days = timeLeft.Days;
        string strhour = "" + timeLeft.Hours;
        string strmin = "" + timeLeft.Minutes;
        string strsec = "" + timeLeft.Seconds;
        string returnTimer = string.Empty;

        // A single-digit component gets a leading zero, so 5 becomes "05".
        if (strhour.Length == 1)
        {
            strhour = "0" + strhour;
        }
        if (strmin.Length == 1)
        {
            strmin = "0" + strmin;
        }
        if (strsec.Length == 1)
        {
            strsec = "0" + strsec;
        }

        // A whole day replaces the clock text. For example, 90000 seconds is 1 day and 1 hour and
        // shows "1 Days".
        if (days > 0)
        {
            returnTimer = days + " Days";
        }
        else
        {
            returnTimer = strhour + ":" + strmin + ":" + strsec;
        }

        // TimeSpan gives negative components for negative input, so any past target shows
        // "Expired" in place of the formatted text.
        if (days < 0 || int.Parse(strhour) < 0 || int.Parse(strmin) < 0 || int.Parse(strsec) < 0)
        {
            returnTimer = "Expired";
        }

        return returnTimer.ToString();
    }
}
