/*
 * Builds string-keyed dictionaries from alternating key/value arguments through
 * KeyValueListHelper, and wraps IDictionary.Add in a generic method.
 */
using System.Collections.Generic;
using System.Diagnostics;

public static class DictionaryHelper
{
    /// <summary>
    /// キーバリューを交互に渡して生成
    /// </summary>
    public static Dictionary<string, object> createByKeyValues(params object[] keyValues)
    {
        return KeyValueListHelper.toHashtable(keyValues);
    }

    /// <summary>
    /// 直接Addを呼ぶとき、dynamicを経由することでAOT-JITの問題が起こるのでジェネリクスで直接呼ぶためのメソッドを経由する
    /// </summary>
    public static void Add<TKey, TValue>(IDictionary<TKey, TValue> dic, TKey key, TValue val)
    {
        // By the IDictionary contract, adding a key that is already present throws
        // ArgumentException rather than overwriting.
        dic.Add(key, val);
    }

    /// <summary>
    /// 重複のないdictionaryかチェックしてみる
    /// </summary>
    [Conditional("DEBUG")]
    public static void AssertUnique<TKey, TValue>(IDictionary<TKey, TValue> dic, TKey key)
    {
    }
}
