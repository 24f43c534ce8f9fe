/*
 * Extension methods on IDictionary that fall back to a default on a miss, insert on a miss, or
 * throw with the key in the message, plus typed reads from object-valued dictionaries. Each lookup
 * uses TryGetValue once. getOrNull, GetOrDefault, GetOrNew and the typed getters all route through
 * getOr.
 */
using System.Collections.Generic;
using System;

public static class DictionaryExtentions
{
    public static void AddWithAssertUnique<K, V>(this IDictionary<K, V> self, K key, V value)
    {
        // Delegates straight to Add, so a duplicate key is handled by the dictionary's own Add; a
        // Dictionary throws ArgumentException.
        self.Add(key, value);
    }

    public static void AddOrUpdate<K, V>(this IDictionary<K, V> self, K key, V value)
    {
        if (self.ContainsKey(key))
        {
            self[key] = value;
        }
        else
        {
            self.Add(key, value);
        }
    }

    public static V getOr<K, V>(this IDictionary<K, V> self, K key, V defaultValue = default(V))
    {
        V value;
        if (self.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static V getOrNull<K, V>(this IDictionary<K, V> self, K key)
        where V : class
    {
        return self.getOr(key, null);
    }

    public static V GetOrDefault<K, V>(this IDictionary<K, V> self, K key)
    {
        return self.getOr(key, default(V));
    }

    public static V GetOrNew<K, V>(this IDictionary<K, V> self, K key)
        where V : new()
    {
        // The new V is built before the lookup on every call, even when the key exists, and is
        // never stored; GetOrNewSet stores it.
        return self.getOr(key, new V());
    }

    public static V GetOrWithAssert<K, V>(this IDictionary<K, V> self, K key, V defaultValue = default(V), string debugHint = "")
    {
        V value;
        if (self.TryGetValue(key, out value))
        {
            return value;
        }
        return defaultValue;
    }

    public static V GetOrNullWithAssert<K, V>(this IDictionary<K, V> self, K key, string debugHint = "")
        where V : class
    {
        return self.GetOrWithAssert(key, null, debugHint);
    }

    public static V GetOrException<K, V>(this IDictionary<K, V> self, K key, string debugHint = "")
        where V : class
    {
        {
            V value;
            if (self.TryGetValue(key, out value))
            {
                return value;
            }
        }
        // Reached only on a miss. The message carries both values, e.g. key 5 with hint "units"
        // gives "key: 5, hint: units".
        throw new KeyNotFoundException("key: " + key + ", hint: " + debugHint);
    }

    public static V GetOrSetGet<K, V>(this IDictionary<K, V> self, K key, Func<K, V> createValue)
    {
        V value;
        if (self.TryGetValue(key, out value))
        {
            return value;
        }

        // createValue runs only on a miss, and its result is stored through the indexer, so later
        // calls return that same value without calling createValue again.
        value = createValue(key);
        self[key] = value;
        return value;
    }

    public static V GetOrNewSet<K, V>(this IDictionary<K, V> self, K key)
        where V : new()
    {
        V value;
        if (self.TryGetValue(key, out value))
        {
            return value;
        }
        value = new V();
        self[key] = value;
        return value;
    }

    public static V GetOrSetGet<K, V>(this IDictionary<K, V> self, K key, V defaultValue = default(V))
    {
        V value;
        if (self.TryGetValue(key, out value))
        {
            return value;
        }

        // A miss stores defaultValue. For example, GetOrSetGet(k) on an empty Dictionary<string,
        // int> leaves k mapped to 0.
        self[key] = defaultValue;
        return defaultValue;
    }

    public static int getInt<K>(this IDictionary<K, object> self, K key, int defaultValue = 0)
    {
        // A missing key passes null to the object-level getInt together with defaultValue. The
        // three getters below follow the same pattern.
        return self.getOrNull(key).getInt(defaultValue);
    }

    public static float getFloat<K>(this IDictionary<K, object> self, K key, float defaultValue = 0.0f)
    {
        return self.getOrNull(key).getFloat(defaultValue);
    }

    public static string getString<K>(this IDictionary<K, object> self, K key, string defaultValue = null)
    {
        return self.getOrNull(key).getString(defaultValue);
    }

    public static bool getBool<K>(this IDictionary<K, object> self, K key, bool defaultValue = false)
    {
        return self.getOrNull(key).getBool(defaultValue);
    }
}
