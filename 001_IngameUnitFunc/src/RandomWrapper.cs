using System;
using System.Collections.Generic;

/// <summary>
/// Random numbers for the game: DefaultInstance for effects and UI, and seeded xorshift generators
/// (CreateXorshift) where the same seed has to give the same floor.
/// </summary>
public class RandomWrapper
{
	/// <summary>
	/// Weight of one list item for GetRandomItem; index is the item's place in the list.
	/// </summary>
	public delegate int GetWeightFromListItem<T>(T item, int index);

	static RandomWrapper defaultInstance;

	/// <summary>A generator seeded from the clock, shared by code that needs no repeatable sequence.</summary>
	public static RandomWrapper DefaultInstance
	{
		get
		{
			if (defaultInstance == null)
			{
				defaultInstance = CreateXorshift(Environment.TickCount);
			}
			return defaultInstance;
		}
	}

	/// <summary>A xorshift128 generator: the same seed always gives the same sequence.</summary>
	public static RandomWrapper CreateXorshift(int seed)
	{
		return new RandomWrapper((uint)seed);
	}

	uint x, y, z, w;

	RandomWrapper(uint seed)
	{
		// The seed is spread over the four words by splitmix-style steps, so that no state is all zero.
		ulong s = seed;
		x = (uint)Mix(ref s);
		y = (uint)Mix(ref s);
		z = (uint)Mix(ref s);
		w = (uint)Mix(ref s);
		if ((x | y | z | w) == 0)
		{
			w = 1;
		}
	}

	static ulong Mix(ref ulong s)
	{
		s += 0x9E3779B97F4A7C15UL;
		ulong r = s;
		r = (r ^ (r >> 30)) * 0xBF58476D1CE4E5B9UL;
		r = (r ^ (r >> 27)) * 0x94D049BB133111EBUL;
		return r ^ (r >> 31);
	}

	/// <summary>The next raw 32-bit value.</summary>
	public uint NextUInt()
	{
		uint t = x ^ (x << 11);
		x = y;
		y = z;
		z = w;
		w = (w ^ (w >> 19)) ^ (t ^ (t >> 8));
		return w;
	}

	/// <summary>0 or more and under n (0 when n is 0 or less).</summary>
	public int Int_0ToUnder(int n)
	{
		if (n <= 0)
		{
			return 0;
		}
		return (int)(NextUInt() % (uint)n);
	}

	/// <summary>min to max, both included (min when max is below min).</summary>
	public int RangeInt(int min, int max)
	{
		if (max <= min)
		{
			return min;
		}
		return min + (int)(NextUInt() % (uint)(max - min + 1));
	}

	/// <summary>min to max.</summary>
	public float RangeFloat(float min, float max)
	{
		return min + (max - min) * (float)(NextUInt() / (double)uint.MaxValue);
	}

	/// <summary>True with the given percentage (0 never, 100 always).</summary>
	public bool Bool_100(int percent)
	{
		return Int_0ToUnder(100) < percent;
	}

	/// <summary>A random index of the list, -1 when it is empty.</summary>
	public int GetRandomIndex<T>(IList<T> list)
	{
		if (list == null || list.Count == 0)
		{
			return -1;
		}
		return Int_0ToUnder(list.Count);
	}

	/// <summary>A random item of the list, default when it is empty.</summary>
	public T GetAtRandom<T>(IList<T> list)
	{
		int index = GetRandomIndex(list);
		return index < 0 ? default(T) : list[index];
	}

	/// <summary>
	/// An item picked by weight (an item of weight 0 or less is never picked); defaultValue when the
	/// list is empty or no item has weight.
	/// </summary>
	public T GetRandomItem<T>(IList<T> list, GetWeightFromListItem<T> getWeight, T defaultValue = default(T))
	{
		if (list == null || list.Count == 0)
		{
			return defaultValue;
		}
		long total = 0;
		for (int i = 0; i < list.Count; i++)
		{
			total += Math.Max(0, getWeight(list[i], i));
		}
		if (total <= 0)
		{
			return defaultValue;
		}
		long pick = (long)(((ulong)NextUInt() << 32 | NextUInt()) % (ulong)total);
		for (int i = 0; i < list.Count; i++)
		{
			int weight = Math.Max(0, getWeight(list[i], i));
			if (pick < weight)
			{
				return list[i];
			}
			pick -= weight;
		}
		return defaultValue;
	}

	/// <summary>Shuffles the list in place (Fisher-Yates).</summary>
	public void ShuffleList<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Int_0ToUnder(i + 1);
			T tmp = list[i];
			list[i] = list[j];
			list[j] = tmp;
		}
	}
}
