/*
 * Immutable pair of optional start and end times. FromStartAt builds a range from a start time
 * plus a duration, and IsInRange delegates the bounds test to DateTimeHelper.
 */
using System;

public struct DateTimeRange
{
	public readonly DateTime? startAt;
	public readonly DateTime? endAt;

	public DateTimeRange( DateTime? _startAt, DateTime? _endAt )
	{
		startAt = _startAt;
		endAt = _endAt;
	}

	public static DateTimeRange FromStartAt(DateTime startAt, TimeSpan ts)
	{
		return new DateTimeRange(startAt, startAt.Add(ts));
	}

	public bool IsInRange(DateTime dt)
	{
		return DateTimeHelper.IsInRange( dt, startAt, endAt );
	}
}
