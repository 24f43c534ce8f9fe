/// <summary>
/// Holds one percent per element type in a five-slot array at index elemType - 1, so types 1 to 5
/// fill slots 0 to 4; Add writes straight to that slot. FromCsv loads values only when the csv
/// parses to exactly five ints, and otherwise returns an all-zero map. Load copies values, not the
/// array.
/// </summary>
public class UnitElemDamageRevMap
{
	readonly int[] elemPercents = new int[5];

	public UnitElemDamageRevMap()
	{
	}

	public void Add(Types.ElementType elemType, int value)
	{
		var index = (int)elemType - 1;
		this.elemPercents[index] =
			this.GetPercent(elemType) + value;
	}
	
	public int GetPercent(Types.ElementType elemType)
	{
		return this.elemPercents.GetOrWithAssert(
			(int)elemType - 1, defaultValue: 0);
	}

	void Load(int[] percents)
	{
		for (var index = 0; index < this.elemPercents.Length; ++index)
		{
			this.elemPercents[index] = percents[index];
		}
	}

	public void Load(UnitElemDamageRevMap other)
	{
		this.Load(other.elemPercents);
	}

	public static UnitElemDamageRevMap FromCsv(string csv)
	{
		var map = new UnitElemDamageRevMap();
		var array = csv.GetIntArrayOr();
		if (array == null || array.Length != map.elemPercents.Length)
		{
			return map;
		}
		map.Load(array);
		return map;
	}
}
