/*
 * Converts DateTime values to a fixed UTC+9 wall-clock time marked Unspecified, tests whether a
 * time lies in an optionally open range, and floors a time to the start of a day that begins at a
 * given hour.
 */
using System;

public static class DateTimeHelper
{
    private const int JstHourOffset = 9;

    public static DateTime ToJst(DateTime dt)
    {
        // An Unspecified value is taken to be already converted and is returned as is, so calling
        // ToJst on its own output does not add nine hours twice. Local values are converted to UTC
        // by ToUniversalTime first.
        if (dt.Kind == DateTimeKind.Unspecified)
        {
            return dt;
        }
        else
        {
            var utcDateTime = dt.ToUniversalTime();
            var timeSpan = TimeSpan.FromHours(JstHourOffset);

            return DateTime.SpecifyKind(utcDateTime + timeSpan, DateTimeKind.Unspecified);
        }
    }

    public static DateTime GetClientJstNow()
    {
        return DateTimeHelper.ToJst(DateTime.UtcNow);
    }

    /// <summary>
    /// 指定した時間の範囲内かを判定します
    /// </summary>
    public static bool IsInRange(this DateTime self, DateTime startAt, DateTime endAt)
    {
        // The range is half-open: startAt is included and endAt is excluded.
        return startAt <= self && self < endAt;
    }

    public static bool IsInRange(this DateTime self, DateTime? startAt, DateTime? endAt)
    {
        // A null bound leaves that side open, so both null accepts every time.
        if (null == startAt && null == endAt)
        {
            return true;
        }
        else if (null == startAt && null != endAt)
        {
            return endAt != null && self < endAt;
        }
        else if (null != startAt && null == endAt)
        {
            return startAt != null && startAt <= self;
        }
        else
        {
            return startAt != null && startAt <= self && endAt != null && self < endAt;
        }
    }

    /// <summary>
    /// 引数で指定した時間を基準に区切った場合に、指定時刻を渡すとその範囲の最初を返します
    /// </summary>
    public static DateTime FloorByBorderHour(DateTime dt, int borderHour)
    {
        // default(DateTime) is the minimum date at 00:00, so this is the first border on that day.
        // Earlier times return it directly, which keeps AddHours(-borderHour) from going below
        // DateTime.MinValue and throwing.
        var floored = default(DateTime).AddHours(borderHour);
        if (dt < floored)
        {
            return floored;
        }

        // Moving back by borderHour puts times before the border into the previous day's bucket.
        // With borderHour 4, 03:00 floors to 04:00 of the day before and 05:00 floors to 04:00 of
        // the same day. borderHour must be 0–23 for the constructor, and the result Kind is
        // Unspecified.
        var subtracted = dt.AddHours(-borderHour);
        return new DateTime(subtracted.Year, subtracted.Month, subtracted.Day, borderHour, 0, 0);
    }

    public static DateTime DefaultDateTime
    {
        get { return new DateTime(2000, 1, 1, 0, 0, 0); }
    }

}
