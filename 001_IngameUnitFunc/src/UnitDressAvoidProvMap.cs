/*
 * Keeps a running int total per dress type, sorted by key. Add sums onto the current total, and
 * Load clears the map and then copies another map's entries.
 */
using System.Collections.Generic;


public class UnitDressAvoidProvMap
{
	public UnitDressAvoidProvMap()
	{
		this.Dict = new SortedDictionary<int, int>();
	}

	public SortedDictionary<int, int> Dict { get; set; }
	
	public void Add(int dressType, int value)
	{
		this.Dict[dressType]
			= this.Dict.getOr(dressType, 0) + value;
	}

	public void Load(UnitDressAvoidProvMap other)
	{
		this.Dict.Clear();
		foreach (var pair in other.Dict)
		{
			this.Dict[pair.Key] = pair.Value;
		}
	}

	public void Clear()
	{
		this.Dict.Clear();
	}
}
