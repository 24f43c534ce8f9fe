using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Helpers for lists: mapping, filtering in place, copying, minimum and maximum, and checked index access.
/// </summary>
public static class ListHelper
{
	/// <summary>A new list of func applied to each item, in order.</summary>
	public static List<TOut> Map<TIn, TOut>(IEnumerable<TIn> source, Func<TIn, TOut> func)
	{
		var result = new List<TOut>();
		if (source == null)
		{
			return result;
		}
		foreach (var item in source)
		{
			result.Add(func(item));
		}
		return result;
	}

	/// <summary>A new list of func's results, leaving out the nulls.</summary>
	public static List<TOut> Collect<TIn, TOut>(IEnumerable<TIn> source, Func<TIn, TOut> func)
	{
		var result = new List<TOut>();
		if (source == null)
		{
			return result;
		}
		foreach (var item in source)
		{
			var value = func(item);
			if (value != null)
			{
				result.Add(value);
			}
		}
		return result;
	}

	/// <summary>Keeps only the items for which match is true (the list itself changes).</summary>
	public static void Filter<T>(List<T> list, Predicate<T> match)
	{
		list.RemoveAll(item => !match(item));
	}

	/// <summary>Makes dst hold the items of src, in order.</summary>
	public static void CopyFrom<T>(List<T> dst, IEnumerable<T> src)
	{
		dst.Clear();
		if (src != null)
		{
			dst.AddRange(src);
		}
	}

	/// <summary>Removes and returns the first item; default when the list is empty.</summary>
	public static T Shift<T>(List<T> list)
	{
		if (list.Count == 0)
		{
			return default(T);
		}
		var item = list[0];
		list.RemoveAt(0);
		return item;
	}

	/// <summary>Adds the item unless the list holds it already (which is logged as an error).</summary>
	public static void AddIfUnexistsWithAssert<T>(List<T> list, T item)
	{
		if (list.Contains(item))
		{
			Debug.LogError("AddIfUnexistsWithAssert: already in the list: " + item);
			return;
		}
		list.Add(item);
	}

	public static bool IsNullOrEmpty<T>(ICollection<T> collection)
	{
		return collection == null || collection.Count == 0;
	}

	/// <summary>The item at index; defaultValue, with an error logged, when the index is out of range.</summary>
	public static T GetOrWithAssert<T>(IList<T> list, int index, T defaultValue, string debugHint)
	{
		if (list == null || index < 0 || index >= list.Count)
		{
			Debug.LogError("GetOrWithAssert: index " + index + " out of range: " + debugHint);
			return defaultValue;
		}
		return list[index];
	}

	/// <summary>The item at index; throws when the index is out of range.</summary>
	public static T GetOrException<T>(IList<T> list, int index, string debugHint)
	{
		if (list == null || index < 0 || index >= list.Count)
		{
			throw new ArgumentOutOfRangeException("index", "index " + index + " out of range: " + debugHint);
		}
		return list[index];
	}

	/// <summary>The smallest key of the items; default when there are none.</summary>
	public static TKey GetMin<T, TKey>(IEnumerable<T> source, Func<T, TKey> key)
	{
		var comparer = Comparer<TKey>.Default;
		var found = false;
		var min = default(TKey);
		foreach (var item in source)
		{
			var k = key(item);
			if (!found || comparer.Compare(k, min) < 0)
			{
				min = k;
				found = true;
			}
		}
		return min;
	}

	/// <summary>The largest key of the items; default when there are none.</summary>
	public static TKey GetMax<T, TKey>(IEnumerable<T> source, Func<T, TKey> key)
	{
		var comparer = Comparer<TKey>.Default;
		var found = false;
		var max = default(TKey);
		foreach (var item in source)
		{
			var k = key(item);
			if (!found || comparer.Compare(k, max) > 0)
			{
				max = k;
				found = true;
			}
		}
		return max;
	}

	/// <summary>The (first) item with the smallest key; defaultValue when there are none.</summary>
	public static T GetMinItem<T, TKey>(IEnumerable<T> source, Func<T, TKey> key, T defaultValue = default(T))
	{
		var comparer = Comparer<TKey>.Default;
		var found = false;
		var minKey = default(TKey);
		var minItem = defaultValue;
		foreach (var item in source)
		{
			var k = key(item);
			if (!found || comparer.Compare(k, minKey) < 0)
			{
				minKey = k;
				minItem = item;
				found = true;
			}
		}
		return minItem;
	}
}
