/// <summary>
/// Holds a unit's eight star fusion slots. GetFusionUnit maps a slot constant to its stored unit id
/// and returns INVALID_UNIT_ID for any other slot. A positive id means the slot holds a unit, a
/// negative one marks the slot invalid, and zero is neither. GetMaxFusion passes each value from 1
/// to FUSION_UNIT_CNT_MAX as a slot and counts those holding a unit.
/// </summary>
public class UnitStarFusionMasterModel : UnitStarFusionMasterBaseModel
{
	public UnitStarFusionMasterModel() : base()
	{
		// none
	}

	public UnitStarFusionMasterModel(UnitStarFusionMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}

	public int GetMaxFusion()
	{
		int count = 0;
		for (int i = 1; i <= GlobalVariables.SubstitutionSlotCnt.FUSION_UNIT_CNT_MAX; ++i)
		{
			if (HasFusionUnit(i))
			{
				++count;
			}
		}
		return count;
	}

	public int GetFusionUnit(int slot)
	{
		switch (slot)
		{
			case Constants.UnitFusionSlotIndex.SLOT1: return fusionUnit1;
			case Constants.UnitFusionSlotIndex.SLOT2: return fusionUnit2;
			case Constants.UnitFusionSlotIndex.SLOT3: return fusionUnit3;
			case Constants.UnitFusionSlotIndex.SLOT4: return fusionUnit4;
			case Constants.UnitFusionSlotIndex.SLOT5: return fusionUnit5;
			case Constants.UnitFusionSlotIndex.SLOT6: return fusionUnit6;
			case Constants.UnitFusionSlotIndex.SLOT7: return fusionUnit7;
			case Constants.UnitFusionSlotIndex.SLOT8: return fusionUnit8;
			default: return Constants.INVALID_UNIT_ID;
		}
	}

	// スロットにユニットを抱えているかどうか
	public bool HasFusionUnit(int slot)
	{
		return 0 < GetFusionUnit(slot);
	}

	// 開放可能かどうか
	public bool IsInvalidSlot(int slot)
	{
		return GetFusionUnit(slot) < 0;
	}
}
