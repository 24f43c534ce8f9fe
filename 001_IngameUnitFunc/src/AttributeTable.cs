using System;
using System.Collections.Generic;

/// <summary>
/// A table of values by attribute (e.g. by Types.ElementType).
/// </summary>
public class AttributeTable<T> where T : struct
{
	readonly Dictionary<T, int> values = new Dictionary<T, int>();

	/// <summary>The value of an attribute, 0 when it has none.</summary>
	public int this[T attribute]
	{
		get
		{
			int v;
			return values.TryGetValue(attribute, out v) ? v : 0;
		}
		set { values[attribute] = value; }
	}
}
