using System;
using System.Collections.Generic;
using UnityEngine;

namespace Extensions
{
	/// <summary>
	/// Extension methods on lists, arrays and other collections (without LINQ).
	/// </summary>
	public static class CollectionExt
	{
		/// <summary>A new list of func applied to each item, in order.</summary>
		public static List<TOut> Map<T, TOut>(this IEnumerable<T> source, Func<T, TOut> func)
		{
			return ListHelper.Map(source, func);
		}

		/// <summary>A new list of func's results, leaving out the nulls.</summary>
		public static List<TOut> Collect<T, TOut>(this IEnumerable<T> source, Func<T, TOut> func)
		{
			return ListHelper.Collect(source, func);
		}

		public static List<T> ToList<T>(this ICollection<T> source)
		{
			return new List<T>(source);
		}

		public static T[] ToArray<T>(this ICollection<T> source)
		{
			var array = new T[source.Count];
			source.CopyTo(array, 0);
			return array;
		}

		public static bool IsNullOrEmpty<T>(this ICollection<T> source)
		{
			return ListHelper.IsNullOrEmpty(source);
		}

		public static bool IsEmpty<T>(this ICollection<T> source)
		{
			return source.Count == 0;
		}

		/// <summary>True when the array holds the value.</summary>
		public static bool Contains<T>(this T[] array, T value)
		{
			return ArrayHelper.Contains(array, value);
		}

		/// <summary>A new list of the items for which match is true.</summary>
		public static List<T> FindAll<T>(this IList<T> source, Predicate<T> match)
		{
			var result = new List<T>();
			foreach (var item in source)
			{
				if (match(item))
				{
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>Adds to result the items of the list for which match is true.</summary>
		public static void FindAll<T>(this IList<T> source, List<T> result, Predicate<T> match)
		{
			foreach (var item in source)
			{
				if (match(item))
				{
					result.Add(item);
				}
			}
		}

		/// <summary>Keeps only the items for which match is true (the list itself changes).</summary>
		public static void Filter<T>(this List<T> list, Predicate<T> match)
		{
			ListHelper.Filter(list, match);
		}

		/// <summary>A new list of the items for which match is true.</summary>
		public static List<T> Filter<T>(this IList<T> source, Predicate<T> match)
		{
			return FindAll(source, match);
		}

		public static TKey GetMax<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
		{
			return ListHelper.GetMax(source, key);
		}

		public static TKey GetMin<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key)
		{
			return ListHelper.GetMin(source, key);
		}

		public static T GetMinItem<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key, T defaultValue = default(T))
		{
			return ListHelper.GetMinItem(source, key, defaultValue);
		}

		/// <summary>The item at index; defaultValue when the index is out of range.</summary>
		public static T getOr<T>(this IList<T> list, int index, T defaultValue = default(T))
		{
			return (list != null && 0 <= index && index < list.Count) ? list[index] : defaultValue;
		}

		/// <summary>The item at index; defaultValue, with an error logged, when the index is out of range.</summary>
		public static T GetOrWithAssert<T>(this IList<T> list, int index, T defaultValue = default(T), string debugHint = "")
		{
			return ListHelper.GetOrWithAssert(list, index, defaultValue, debugHint);
		}

		/// <summary>The item at index; null, with an error logged, when the index is out of range.</summary>
		public static T GetOrNullWithAssert<T>(this IList<T> list, int index, string debugHint = "") where T : class
		{
			return ListHelper.GetOrWithAssert(list, index, null, debugHint);
		}

		/// <summary>The item at index; throws when the index is out of range.</summary>
		public static T GetOrException<T>(this IList<T> list, int index, string debugHint = "")
		{
			return ListHelper.GetOrException(list, index, debugHint);
		}

		/// <summary>The item at index, default when the index is out of range.</summary>
		public static T safeGet<T>(this IList<T> list, int index)
		{
			return getOr(list, index);
		}

		/// <summary>Makes the list hold the items of src, in order.</summary>
		public static void CopyFrom<T>(this List<T> list, IEnumerable<T> src)
		{
			ListHelper.CopyFrom(list, src);
		}

		/// <summary>Adds the item unless the list holds it already; true when it was added.</summary>
		public static bool AddIfUnexists<T>(this List<T> list, T item)
		{
			if (list.Contains(item))
			{
				return false;
			}
			list.Add(item);
			return true;
		}

		/// <summary>Adds the item unless the list holds it already (which is logged as an error).</summary>
		public static void AddIfUnexistsWithAssert<T>(this List<T> list, T item)
		{
			ListHelper.AddIfUnexistsWithAssert(list, item);
		}

		/// <summary>Removes the later items whose key an earlier item has.</summary>
		public static void RemoveDuplicateItem<T, TKey>(this List<T> list, Func<T, TKey> key)
		{
			var seen = new HashSet<TKey>();
			list.RemoveAll(item => !seen.Add(key(item)));
		}

		/// <summary>Removes and returns the last item (throws when the list is empty).</summary>
		public static T Pop<T>(this List<T> list)
		{
			if (list.Count == 0)
			{
				throw new InvalidOperationException("Pop on an empty list");
			}
			var item = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
			return item;
		}

		/// <summary>Removes and returns the last item; defaultValue when the list is empty.</summary>
		public static T PopOr<T>(this List<T> list, T defaultValue)
		{
			return list.Count == 0 ? defaultValue : Pop(list);
		}

		/// <summary>
		/// The index of the last item whose key is at most value (the items are in rising order);
		/// -1 when value is below the first.
		/// </summary>
		public static int FloorIndex<T>(this IList<T> list, int value, Func<T, int, int> key)
		{
			int result = -1;
			for (int i = 0; i < list.Count; i++)
			{
				if (key(list[i], i) <= value)
				{
					result = i;
				}
				else
				{
					break;
				}
			}
			return result;
		}
	}
}
