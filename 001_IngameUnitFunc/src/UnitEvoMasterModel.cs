/// <summary>
/// Reports the evolution material slots of a row, each an id with a count.
/// </summary>
public class UnitEvoMasterModel : UnitEvoMasterBaseModel
{
	public UnitEvoMasterModel()
	{
	}

	public UnitEvoMasterModel(UnitEvoMasterBaseModel baseModel) : base(baseModel)
	{
	}

	public int EvoMaterialCount
	{
		get
		{
			// Counts slots from the first until one has a zero count or id, so a gap in slot 2
			// gives 1 even when slots 3 and 4 are filled.
			if (this.evoMaterialCount1 == 0 || this.evoMaterial1 == 0)
			{
				return 0;
			}
			if (this.evoMaterialCount2 == 0 || this.evoMaterial2 == 0)
			{
				return 1;
			}
			if (this.evoMaterialCount3 == 0 || this.evoMaterial3 == 0)
			{
				return 2;
			}
			if (this.evoMaterialCount4 == 0 || this.evoMaterial4 == 0)
			{
				return 3;
			}
			return 4;
		}
	}

	public int GetEvoMaterial(int index)
	{
		switch (index)
		{
		case 0:
			// A slot with a count of zero or less reads as id 0, and so does any index outside 0
			// to 3.
			return (0 >= this.evoMaterialCount1) ? 0 : this.evoMaterial1;
		case 1:
			return (0 >= this.evoMaterialCount2) ? 0 : this.evoMaterial2;
		case 2:
			return (0 >= this.evoMaterialCount3) ? 0 : this.evoMaterial3;
		case 3:
			return (0 >= this.evoMaterialCount4) ? 0 : this.evoMaterial4;
		default:
			return 0;
		}
	}

	public bool HasEvoMaterial(int index)
	{
		return 0 < this.GetEvoMaterial(index);
	}
}
