using System;

namespace Extensions
{
	/// <summary>
	/// Extension methods on callbacks, dates, exceptions, numbers and strings.
	/// </summary>
	public static class ValueExt
	{
		/// <summary>Calls the callback unless it is null.</summary>
		public static void Call(this Action action)
		{
			Util.Invoke(action);
		}

		public static string ToYMD(this DateTime dt)
		{
			return DateTimeFormatHelper.ToYMD(dt);
		}

		public static string ToYMDHMS(this DateTime dt)
		{
			return DateTimeFormatHelper.ToYMDHMS(dt);
		}

		public static string ToAutoYMDHM(this TimeSpan ts)
		{
			return DateTimeFormatHelper.ToAutoYMDHM(ts);
		}

		/// <summary>Throws the exception unless it is null.</summary>
		public static void ThrowIfNotNull(this Exception ex)
		{
			ExceptionHelper.ThrowIfNotNull(ex);
		}

		public static bool ToBool(this byte value)
		{
			return BoolHelper.ToBool(value);
		}

		public static bool ToBool(this int value)
		{
			return BoolHelper.ToBool(value);
		}

		/// <summary>True when 0 &lt;= value &lt; n (an index of a length n).</summary>
		public static bool IsInRange0ToUnderN(this int value, int n)
		{
			return 0 <= value && value < n;
		}

		public static int getInt(this object value, int defaultValue)
		{
			return ObjectHelper.getInt(value, defaultValue);
		}

		public static float getFloat(this object value, float defaultValue)
		{
			return ObjectHelper.getFloat(value, defaultValue);
		}

		public static string getString(this object value, string defaultValue)
		{
			return ObjectHelper.getString(value, defaultValue);
		}

		public static bool getBool(this object value, bool defaultValue)
		{
			return ObjectHelper.getBool(value, defaultValue);
		}

		public static bool isNullOrEmpty(this string s)
		{
			return string.IsNullOrEmpty(s);
		}

		public static string Commalize(this int value)
		{
			return StringHelper.Commalize(value);
		}

		/// <summary>The item's name with the count, e.g. for a reward (itemId is a master data id).</summary>
		public static string GetNameWithCount(this int itemId, int count)
		{
			return XitemHelper.GetNameWithCount(itemId, count);
		}

		/// <summary>The seconds as a number of fixed-update frames.</summary>
		public static int SecToFxFrame(this float sec)
		{
			return IngameHelper.SecToFxFrame(sec);
		}

		public static string GetStringOr(this string s, string defaultValue)
		{
			return StringHelper.GetStringOr(s, defaultValue);
		}

		public static int GetIntOr(this string s, int defaultValue)
		{
			return StringHelper.GetIntOr(s, defaultValue);
		}

		public static int[] GetIntArrayOr(this string s, int[] defaultValue = null)
		{
			return StringHelper.GetIntArrayOr(s, defaultValue);
		}

		public static string InsertReternForMultiLine(this string s, int lineLength)
		{
			return StringHelper.InsertReternForMultiLine(s, lineLength);
		}

		public static string InsertReternForRichText(this string s, int lineLength)
		{
			return StringHelper.InsertReternForRichText(s, lineLength);
		}

		public static int CountLengthForRichText(this string s)
		{
			return StringHelper.CountLengthForRichText(s);
		}
	}
}
