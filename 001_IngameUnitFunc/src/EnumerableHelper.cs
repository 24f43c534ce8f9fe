/*
 * Collects helpers over IEnumerable: joining items into a string, walking two sequences in step, a
 * foreach that can stop early, finding the first match, element-wise equality, grouping into a
 * sorted dictionary of lists, and running items one at a time through a callback that continues to
 * the next.
 */
using System;
using System.Collections.Generic;
using System.Text;

public static class EnumerableHelper
{
    public static string MkString<T>(this IEnumerable<T> e)
    {
        return MkString(e, string.Empty, string.Empty, string.Empty);
    }

    public static string MkString<T>(this IEnumerable<T> e, string sep)
    {
        return MkString(e, string.Empty, sep, string.Empty);
    }

    public static string MkString<T>(this IEnumerable<T> e, string left, string sep, string right)
    {
        // A separator is appended before every item, and the leading one is removed afterwards.
        // For example, with left "[", sep "," and right "]", items 1 and 2 build "[,1,2", then
        // "[,1,2]", and then removing one character at index 1 gives "[1,2]".
        StringBuilder sb = new StringBuilder(left);
        bool hasItem = false;

        foreach (T item in e)
        {
            sb.Append(sep);
            sb.Append(item);
            hasItem = true;
        }

        // For an empty sequence, a non-empty left gives left plus right, but an empty left gives
        // "" with right omitted.
        if (0 < sb.Length)
        {
            sb.Append(right);
            if (hasItem)
            {
                sb.Remove(left.Length, sep.Length);
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// 2つのリストの要素を先頭から順に組にして act を実行する
    /// 短い方のリストが終わった時点で終了する
    /// </summary>
    public static void ApplyList<T1, T2>(IEnumerable<T1> list1, IEnumerable<T2> list2, Action<T1, T2> act)
    {
        if (null == act)
        {
            return;
        }
        var ite1 = list1.GetEnumerator();
        var ite2 = list2.GetEnumerator();
        // Because && short-circuits, list2 is not advanced once list1 ends, and extra items in
        // either sequence are ignored.
        while (ite1.MoveNext() && ite2.MoveNext())
        {
            act(ite1.Current, ite2.Current);
        }
    }

    /// <summary>
    /// List.ForEach 的な拡張メソッド
    /// </summary>
    public static void Foreach<T>(this IEnumerable<T> e, Action<T> func)
    {
        // A null sequence or a null action does nothing.
        if (e == null)
        {
            return;
        }

        if (func == null)
        {
            return;
        }

        foreach (var item in e)
        {
            func(item);
        }
    }

    /// <summary>
    /// 中断付き
    /// 中断したい場合は、メソッド内でfalseを返す
    /// </summary>
    public static void Foreach<T>(this IEnumerable<T> e, Predicate<T> func)
    {
        // Only func is null-checked here; e is not.
        if (func == null)
        {
            return;
        }

        foreach (var item in e)
        {
            if (!func(item))
            {
                break;
            }
        }
    }

    public static T FindFirst<T>(this IEnumerable<T> e, Predicate<T> pred) where T : class
    {
        // Null is returned both for a null predicate and for no match, so a matching null element
        // cannot be told apart from no match.
        if (pred == null)
        {
            return null;
        }

        foreach (var item in e)
        {
            if (pred(item))
            {
                return item;
            }
        }

        return null;
    }

    public static bool SequenceEqual<T>(IEnumerable<T> x, IEnumerable<T> y)
    {
        // The same reference, or both null, counts as equal without enumerating.
        if (x == y)
        {
            return true;
        }

        if (x == null || y == null)
        {
            return false;
        }

        var iteY = y.GetEnumerator();
        foreach (var xValue in x)
        {
            if (!iteY.MoveNext())
            {
                return false;
            }

            var yValue = iteY.Current;
            // Elements are compared with the x element's Equals, and any length difference,
            // checked on both sides, gives false.
            if (!xValue.Equals(yValue))
            {
                return false;
            }
        }

        if (iteY.MoveNext())
        {
            return false;
        }

        return true;
    }

    public static SortedDictionary<K, IList<V>> ToGroupingSortedDictionary<K, V>(this IEnumerable<V> self, Func<V, K> getKey)
    {
        var dict = new SortedDictionary<K, IList<V>>();
        foreach (var val in self)
        {
            var key = getKey(val);

            var l = DictionaryExtentions.getOrNull(dict, key);
            // A null from getOrNull is treated as a missing key: a new list is created and stored
            // under that key before the value is added.
            if (null == l)
            {
                // キーがまだ登録されていないので新しいlist生成
                l = new List<V>();
                dict[key] = l;
            }
            l.Add(val);
        }
        return dict;
    }

    public static void RepeatDo<T>(this IEnumerable<T> x, Action<T, Action> act, Action onCompleted)
    {
        // attempt is declared before it is assigned so the delegate can pass itself to act as the
        // continuation. Each call to that continuation moves to the next item, and onCompleted
        // runs once the enumerator is exhausted. If act never calls it, onCompleted never runs; if
        // act calls it synchronously, the recursion deepens by one per item.
        Action attempt = null;
        var ite = x.GetEnumerator();

        attempt = delegate ()
        {
            if (!ite.MoveNext())
            {
                Util.Invoke(onCompleted);
                return;
            }

            act(ite.Current, attempt);
        };

        attempt();
    }
}
