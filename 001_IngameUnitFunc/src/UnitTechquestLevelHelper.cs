using UnityEngine;

/// <summary>
/// Levels of units during a tech quest, where they start at level 1 and grow by the tech quest
/// level table (MasterManager.UnitTechquestLevelMasters).
/// </summary>
public static class UnitTechquestLevelHelper
{
	static System.Collections.Generic.IDictionary<int, System.Collections.Generic.IList<int>> Table
	{
		get { return SingletonMonoBehaviour<MasterManager>.Instance.UnitTechquestLevelMasters; }
	}

	public static int GetLevelByExp(int exp, int expType, int lvMax)
	{
		return UnitLevelHelper.GetTableLevel(Table, exp, expType, lvMax);
	}

	/// <summary>The experience from the level before to this level.</summary>
	public static int GetNecessaryExpOfLevel(int level, int expType)
	{
		return Mathf.Max(0, UnitLevelHelper.GetTableExp(Table, level, expType) - UnitLevelHelper.GetTableExp(Table, level - 1, expType));
	}

	/// <summary>The unit's experience gained within its current level.</summary>
	public static int GetExpInLevel(PlayerUnitModel unit)
	{
		return Mathf.Max(0, unit.exp - UnitLevelHelper.GetTableExp(Table, unit.level, unit.Master.expType));
	}
}
