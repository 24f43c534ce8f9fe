/*
 * Scales this row's base drop exp and coin by unit level, using the percent factors from settings.
 * It also returns the drop item id and count for each drop slot.
 */
using UnityEngine;

public class UnitDropMasterModel : UnitDropMasterBaseModel
{
	public UnitDropMasterModel()
	{
	}

	public UnitDropMasterModel(UnitDropMasterBaseModel baseModel) : base(baseModel)
	{
	}

	public int GetDropExpByLv(int lv)
	{
		return UnitDropMasterModel.GetDropExpByLv(this.dropExp, lv, SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DropExpPercent);
	}

	public int GetDropCoinByLv(int lv)
	{
		return UnitDropMasterModel.GetDropCoinByLv(this.dropCoin, lv, SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DropCoinPercent);
	}

	public int GetTechquestExpByLv(int lv)
	{
		// Tech quest exp uses the same exp percent setting as ordinary drop exp.
		return UnitDropMasterModel.GetDropExpByLv(this.techquestExp, lv, SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DropExpPercent);
	}

	public void GetDropItem(int n, ref int dropId, ref int dropCount)
	{
		// Slot numbers other than 1 to 4 leave dropId and dropCount unchanged.
		switch (n)
		{
		case 1:
			dropId = this.drop1UnitId;
			dropCount = this.drop1Count;
			break;
		case 2:
			dropId = this.drop2UnitId;
			dropCount = this.drop2Count;
			break;
		case 3:
			dropId = this.drop3UnitId;
			dropCount = this.drop3Count;
			break;
		case 4:
			dropId = this.drop4UnitId;
			dropCount = this.drop4Count;
			break;
		}
	}

	public void GetTechquestDropItem(ref int dropId, ref int dropCount)
	{
		dropId = this.techquestDropId;
		dropCount = this.techquestDropCount;
	}

	public static int GetDropExpByLv(int baseExp, int lv, int factorPercent)
	{
		// The sum base + base*(lv-1)*percent/100 is computed in integers and truncated, and levels
		// below 2 give the base. With base 100, lv 5 and 10%, it is 100 + 4000/100 = 140.
		float expAmount = (float)(baseExp + baseExp * Mathf.Max(0, lv - 1) * factorPercent / 100);
		return (int)expAmount;
	}

	public static int GetDropCoinByLv(int baseCoin, int lv, int factorPercent)
	{
		float coinAmount = (float)(baseCoin + baseCoin * Mathf.Max(0, lv - 1) * factorPercent / 100);
		return (int)coinAmount;
	}
}
