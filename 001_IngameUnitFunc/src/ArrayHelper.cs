using System;

/// <summary>
/// Helpers for arrays.
/// </summary>
public static class ArrayHelper
{
	/// <summary>True when the array holds the value (false for a null array).</summary>
	public static bool Contains<T>(T[] array, T value)
	{
		return array != null && Array.IndexOf(array, value) >= 0;
	}
}
