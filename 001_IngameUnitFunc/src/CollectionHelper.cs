using System.Collections.Generic;

/// <summary>
/// Helpers for collections without LINQ.
/// </summary>
public static class CollectionHelper
{
	public static List<T> ToList<T>(IEnumerable<T> source)
	{
		return source == null ? new List<T>() : new List<T>(source);
	}

	public static T[] ToArray<T>(IEnumerable<T> source)
	{
		return ToList(source).ToArray();
	}

	/// <summary>True when the collection is null or holds nothing.</summary>
	public static bool IsEmpty<T>(IEnumerable<T> collection)
	{
		if (collection == null)
		{
			return true;
		}
		using (var e = collection.GetEnumerator())
		{
			return !e.MoveNext();
		}
	}
}
