using System;

/// <summary>
/// Number helpers: ranges, safe division, percent and per-mille products, eased interpolation.
/// </summary>
public static class MathHelper
{
	/// <summary>True when min &lt;= value &lt;= max.</summary>
	public static bool IsInRange(this int value, int min, int max)
	{
		return min <= value && value <= max;
	}

	/// <summary>The value wrapped into min..max (both included), e.g. max + 1 becomes min.</summary>
	public static int RotationInRange(int value, int min, int max)
	{
		int size = max - min + 1;
		if (size <= 0)
		{
			return min;
		}
		int offset = (value - min) % size;
		if (offset < 0)
		{
			offset += size;
		}
		return min + offset;
	}

	/// <summary>a / b, or valueIfZero when b is 0.</summary>
	public static float DivSafe(float a, float b, float valueIfZero)
	{
		return b == 0f ? valueIfZero : a / b;
	}

	/// <summary>a / b (integer division), or valueIfZero when b is 0.</summary>
	public static int DivSafe(int a, int b, int valueIfZero = 0)
	{
		return b == 0 ? valueIfZero : a / b;
	}

	/// <summary>baseValue × percent / 100, told to log (when given) with the hint.</summary>
	public static float MulPercent(float baseValue, int percent, string debugHint, Action<string> log)
	{
		var result = baseValue * percent / 100f;
		if (log != null)
		{
			log(debugHint + ": " + baseValue + " x " + percent + "% = " + result);
		}
		return result;
	}

	/// <summary>baseValue × permil / 1000, told to log (when given) with the hint.</summary>
	public static float MulPermil(float baseValue, int permil, string debugHint, Action<string> log)
	{
		var result = baseValue * permil / 1000f;
		if (log != null)
		{
			log(debugHint + ": " + baseValue + " x " + permil + "/1000 = " + result);
		}
		return result;
	}

	/// <summary>From start to end at t (0 to 1) along the easing.</summary>
	public static float Lerp(float start, float end, float t, EasingFuncs.EasingFunc easing)
	{
		return easing(start, end, t);
	}
}
