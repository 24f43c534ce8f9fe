/*
 * Turns DateTime values and TimeSpan durations into display strings. The fixed-pattern methods all
 * go through Format, which passes the value through ConvertForDisplay and then calls
 * DateTime.ToString with a custom pattern. The relative-duration methods test thresholds from the
 * largest unit down, truncate to whole numbers, and append unit text fetched from TextHelper by
 * numeric id. ToYMD_MDHM also reads NowJst from the DateTimeManager singleton, so that instance
 * must exist when it is called.
 */
using System;
using UnityEngine;

/// <summary>
/// 日付に関する処理をまとめたHelper
/// </summary>
public class DateTimeFormatHelper
{
    /// <summary>
    /// Returns its input unchanged, so every fixed-pattern string shows dt exactly as given, with
    /// no time-zone or Kind conversion; it is the single step all of them share.
    /// </summary>
    private static DateTime ConvertForDisplay(DateTime dt)
    {
        return dt;
    }

    private static string Format(DateTime dt, string format)
    {
        // In a .NET custom format string, '/' and ':' are replaced by the current culture's date
        // and time separators, so the output is not always literally slash- and colon-separated.
        return ConvertForDisplay(dt).ToString(format);
    }

    //-----------------------------------------
    // MM/dd HH:mm:ss
    //-----------------------------------------
    public static string ToMDHMS(DateTime dt)
    {
        return Format(dt, "MM/dd HH:mm:ss");
    }

    //-----------------------------------------
    // MM/dd HH:mm
    //-----------------------------------------
    public static string ToMDHM(DateTime dt)
    {
        return Format(dt, "MM/dd HH:mm");
    }

    //-----------------------------------------
    // yyyy/MM/dd HH:mm:ss
    //-----------------------------------------
    public static string ToYMDHMS(DateTime dt)
    {
        return Format(dt, "yyyy/MM/dd HH:mm:ss");
    }

    //-----------------------------------------
    // yyyy/MM/dd HH:mm
    //-----------------------------------------
    public static string ToYMDHM(DateTime dt)
    {
        return Format(dt, "yyyy/MM/dd HH:mm");
    }

    //-----------------------------------------
    // yyyy/MM/dd
    //-----------------------------------------
    public static string ToYMD(DateTime dt)
    {
        return Format(dt, "yyyy/MM/dd");
    }

    //-----------------------------------------
    // if(within 365 days) [MM/dd HH:mm] else [yyyy/MM/dd]
    //-----------------------------------------
    public static string ToYMD_MDHM(DateTime dt)
    {
        //年が違う場合
        TimeSpan diff = dt - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
        // TimeSpan.Days is truncated whole days and is negative for dates before now, so Mathf.Abs
        // applies the cut in both directions: a date 400 days ago gives yyyy/MM/dd, and one 364
        // days ahead gives MM/dd HH:mm.
        if (365 <= Mathf.Abs(diff.Days))
        {
            return ToYMD(dt);
        }
        else
        {
            return ToMDHM(dt);
        }
    }

    //-----------------------------------------
    // if over2d return [xd] if over1d return [xd xh] if over2h return [xh] if over1h [xh xm] if over1m [xm] else [xs]
    //-----------------------------------------
    public static string ToAutoDHMS(TimeSpan ts)
    {
        // The first matching branch wins and every int cast truncates toward zero, so 2.9 days
        // shows as 2 with no hour part.
        if (2.0 <= ts.TotalDays)
        {
            int val = (int)ts.TotalDays;
            return val.ToString() + TextHelper.Get(10003);
        }
        else if (1.0 <= ts.TotalDays)
        {
            string ret;
            // ts.Hours is the 0–23 hour component left after whole days: 1 day 5 hours gives "1",
            // the day-count text, "5" and the hour text, while exactly 1 day 0 hours omits the
            // hour part.
            if (ts.Hours == 0)
            {
                //切り捨て
                int val2 = (int)ts.TotalDays;
                ret = val2.ToString() + TextHelper.Get(10003);
            }
            else
            {
                ret = ((int)ts.TotalDays).ToString() + TextHelper.Get(10003) + ts.Hours.ToString() + TextHelper.Get(10004);
            }
            return ret;
        }
        else if (2.0 <= ts.TotalHours)
        {
            // From 2 up to 24 hours only whole hours are shown, so 5h40m displays as 5 plus the
            // hour text.
            int val3 = (int)ts.TotalHours;
            return val3.ToString() + TextHelper.Get(10004);
        }
        else if (1.0 <= ts.TotalHours)
        {
            string ret;
            // ts.Minutes is the 0–59 minute component: 1h30m shows both parts, and 1h00m shows
            // only the hour.
            if (ts.Minutes == 0)
            {
                //切り捨て
                int val4 = (int)ts.TotalHours;
                ret = val4.ToString() + TextHelper.Get(10004);
            }
            else
            {
                ret = ((int)ts.TotalHours).ToString() + TextHelper.Get(10004) + ts.Minutes.ToString() + TextHelper.Get(10005);
            }
            return ret;
        }
        else if (1.0 <= ts.TotalMinutes)
        {
            int val5 = (int)ts.TotalMinutes;
            return val5.ToString() + TextHelper.Get(10005);
        }
        else
        {
            // Reached for anything under one minute, including zero and negative spans, which show
            // their truncated (possibly negative) second count.
            return ((int)ts.TotalSeconds).ToString() + TextHelper.Get(10006);
        }
    }

    //-----------------------------------------
    // if over12M [x年前] if over1M [xヶ月] if over1d [xd] if over1h [xh] else [xm]
    //-----------------------------------------

    public static string ToAutoYMDHM(TimeSpan ts)
    {
        // A month is taken as 30 days and a year as 12 such months (360 days). For example, 400
        // days gives val 13.3, which shows 1 with the year text, and 45 days gives val 1.5, which
        // shows 1 with the month text.
        double val = ts.TotalDays / 30.0;
        if (12.0 <= val)
        {
            double over12M = val / 12.0;
            int val2 = (int)over12M;
            return val2.ToString() + TextHelper.Get(10024);
        }
        else if (1.0 <= val)
        {
            int val3 = (int)val;
            return val3.ToString() + TextHelper.Get(10023);
        }
        else if (1.0 <= ts.TotalDays)
        {
            int val4 = (int)ts.TotalDays;
            return val4.ToString() + TextHelper.Get(10003);
        }
        else if (1.0 <= ts.TotalHours)
        {
            int val5 = (int)ts.TotalHours;
            return val5.ToString() + TextHelper.Get(10004);
        }
        else
        {
            // Spans under an hour show whole minutes, so anything under a minute shows 0.
            return ((int)ts.TotalMinutes).ToString() + TextHelper.Get(10005);
        }
    }

    //-----------------------------------------
    // if over1d return [xd] if over1h [xh] else [xm]
    //-----------------------------------------
    public static string ToAutoDHM(TimeSpan ts)
    {
        // Only the single largest unit is kept: 1.9 days shows 1 with the day text, and 90 minutes
        // shows 1 with the hour text.
        if (1.0 <= ts.TotalDays)
        {
            int val = (int)ts.TotalDays;
            return val.ToString() + TextHelper.Get(10003);
        }
        else if (1.0 <= ts.TotalHours)
        {
            int val2 = (int)ts.TotalHours;
            return val2.ToString() + TextHelper.Get(10004);
        }
        else
        {
            return ((int)ts.TotalMinutes).ToString() + TextHelper.Get(10005);
        }
    }

    // ToAutoを切り分けて要素の配列にして返す
    public static string[] ToAutoDHMPartition(TimeSpan ts)
    {
        // Holds the same value as ToAutoDHM split into the number in [0] and the unit text in [1];
        // slot [2] is never assigned and stays null.
        string[] array = new string[3];
        if (1.0 <= ts.TotalDays)
        {
            array[0] = ((int)ts.TotalDays).ToString();
            array[1] = TextHelper.Get(10003);
        }
        else if (1.0 <= ts.TotalHours)
        {
            array[0] = ((int)ts.TotalHours).ToString();
            array[1] = TextHelper.Get(10004);
        }
        else
        {
            array[0] = ((int)ts.TotalMinutes).ToString();
            array[1] = TextHelper.Get(10005);
        }
        return array;
    }

    public static string ToColonHMS(TimeSpan ts)
    {
        // Hours is only the 0–23 component, so whole days are folded back in. For example, 1 day
        // 2h 3m 4s gives "26:03:04"; minutes and seconds are padded to two digits, but hours are
        // not padded and can exceed 24.
        int num = ts.Hours + ts.Days * 24;
        return string.Format("{0}:{1:00}:{2:00}", num, ts.Minutes, ts.Seconds);
    }
}
