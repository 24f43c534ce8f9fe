using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Text helpers: numbers with thousands separators, parsing master and setting values with a
/// fallback, and line breaking that leaves rich-text tags uncounted.
/// </summary>
public static class StringHelper
{
	static readonly Regex RichTagRegex = new Regex("<[^<>]*>");

	public static bool isNullOrEmpty(string s)
	{
		return string.IsNullOrEmpty(s);
	}

	/// <summary>The number with a comma every three digits, e.g. 1234567 as "1,234,567".</summary>
	public static string Commalize(long value)
	{
		return value.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>The text, or defaultValue when it is null or empty.</summary>
	public static string GetStringOr(string s, string defaultValue)
	{
		return string.IsNullOrEmpty(s) ? defaultValue : s;
	}

	public static int GetIntOr(string s, int defaultValue)
	{
		int v;
		return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
	}

	public static long GetLongOr(string s, long defaultValue)
	{
		long v;
		return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
	}

	public static float GetFloatOr(string s, float defaultValue)
	{
		float v;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
	}

	/// <summary>"1" or "true" is true, "0" or "false" is false (any case); defaultValue otherwise.</summary>
	public static bool GetBoolOr(string s, bool defaultValue)
	{
		if (string.IsNullOrEmpty(s))
		{
			return defaultValue;
		}
		var t = s.Trim();
		if (t == "1" || string.Equals(t, "true", StringComparison.OrdinalIgnoreCase))
		{
			return true;
		}
		if (t == "0" || string.Equals(t, "false", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		return defaultValue;
	}

	/// <summary>Comma-separated ints, e.g. "1,2,3"; defaultValue when the text is empty or any part is not an int.</summary>
	public static int[] GetIntArrayOr(string s, int[] defaultValue = null)
	{
		if (string.IsNullOrEmpty(s))
		{
			return defaultValue;
		}
		var parts = s.Split(',');
		var result = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!int.TryParse(parts[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result[i]))
			{
				return defaultValue;
			}
		}
		return result;
	}

	/// <summary>Comma-separated numbers; defaultValue when the text is empty or any part is not a number.</summary>
	public static float[] GetFloatArrayOr(string s, float[] defaultValue = null)
	{
		if (string.IsNullOrEmpty(s))
		{
			return defaultValue;
		}
		var parts = s.Split(',');
		var result = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			if (!float.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]))
			{
				return defaultValue;
			}
		}
		return result;
	}

	/// <summary>The text without its rich-text tags ("&lt;color=red&gt;a&lt;/color&gt;" is "a").</summary>
	public static string RichToPlaneText(string richText)
	{
		return string.IsNullOrEmpty(richText) ? richText : RichTagRegex.Replace(richText, string.Empty);
	}

	/// <summary>The number of characters shown, rich-text tags not counted.</summary>
	public static int CountLengthForRichText(string richText)
	{
		return string.IsNullOrEmpty(richText) ? 0 : RichToPlaneText(richText).Length;
	}

	/// <summary>Breaks every line longer than lineLength characters into lines of lineLength.</summary>
	public static string InsertReternForMultiLine(string text, int lineLength)
	{
		return InsertRetern(text, lineLength, false);
	}

	/// <summary>Like InsertReternForMultiLine, with rich-text tags kept whole and not counted.</summary>
	public static string InsertReternForRichText(string text, int lineLength)
	{
		return InsertRetern(text, lineLength, true);
	}

	static string InsertRetern(string text, int lineLength, bool isRichText)
	{
		if (string.IsNullOrEmpty(text) || lineLength <= 0)
		{
			return text;
		}
		var sb = new StringBuilder(text.Length + text.Length / lineLength + 1);
		int count = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (isRichText && c == '<')
			{
				int end = text.IndexOf('>', i);
				if (end > i)
				{
					sb.Append(text, i, end - i + 1);
					i = end;
					continue;
				}
			}
			if (c == '\n')
			{
				sb.Append(c);
				count = 0;
				continue;
			}
			if (count == lineLength)
			{
				sb.Append('\n');
				count = 0;
			}
			sb.Append(c);
			count++;
		}
		return sb.ToString();
	}
}
