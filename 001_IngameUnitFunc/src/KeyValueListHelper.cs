using System;
using System.Collections.Generic;

/// <summary>
/// Dictionaries from alternating keys and values.
/// </summary>
public static class KeyValueListHelper
{
	/// <summary>("a", 1, "b", 2) gives { a: 1, b: 2 }; each key is turned into its string.</summary>
	public static Dictionary<string, object> toHashtable(params object[] keyValues)
	{
		if (keyValues.Length % 2 != 0)
		{
			throw new ArgumentException("keys and values must alternate: odd count " + keyValues.Length);
		}
		var dict = new Dictionary<string, object>();
		for (int i = 0; i < keyValues.Length; i += 2)
		{
			dict.Add(keyValues[i].ToString(), keyValues[i + 1]);
		}
		return dict;
	}
}
