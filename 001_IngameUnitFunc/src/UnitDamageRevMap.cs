/*
 * Totals an int per damage shape in a key-sorted dictionary. Add accumulates into the existing
 * value, so Add(s, 10) twice leaves 20. Load replaces all entries with a copy of another map's
 * pairs.
 */
using System.Collections.Generic;

public class UnitDamageRevMap
{
	public UnitDamageRevMap()
	{
		this.Dict = new SortedDictionary<UnitFuncConst.DamageShape, int>();
	}

	public SortedDictionary<UnitFuncConst.DamageShape, int> Dict { get; set; }
	
	public void Add(UnitFuncConst.DamageShape damageType, int value)
	{
		this.Dict[damageType] = this.Dict.getOr(damageType, 0) + value;
	}

	public void Load(UnitDamageRevMap other)
	{
		this.Dict.Clear();
		foreach (var pair in other.Dict)
		{
			this.Dict[pair.Key] = pair.Value;
		}
	}
}
