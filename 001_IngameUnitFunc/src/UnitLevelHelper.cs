using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit levels from experience, by the unit level table (MasterManager.UnitLevelMasters: for each
/// level, the total experience at which a unit of each exp type reaches it).
/// </summary>
public static class UnitLevelHelper
{
	static IDictionary<int, IList<int>> Table
	{
		get { return SingletonMonoBehaviour<MasterManager>.Instance.UnitLevelMasters; }
	}

	/// <summary>The total experience at which the level is reached (0 for level 1 or an unknown level).</summary>
	public static int GetExpByLevel(int level, int expType)
	{
		return GetTableExp(Table, level, expType);
	}

	public static int GetLevelByExp(int exp, int expType, int lvMax)
	{
		return GetTableLevel(Table, exp, expType, lvMax);
	}

	public static int GetLevelByExp(int exp, int expType)
	{
		return GetLevelByExp(exp, expType, int.MaxValue);
	}

	/// <summary>The level the unit's experience gives, up to its master's maximum.</summary>
	public static int GetLevelByExp(PlayerUnitModel unit)
	{
		return GetLevelByExp(unit.exp, unit.Master.expType, unit.Master.lvMax);
	}

	/// <summary>How far the unit is through its level, 0 to 1 (1 at the maximum level).</summary>
	public static float GetExpProgressOfLevel(PlayerUnitModel unit)
	{
		if (unit.level >= unit.Master.lvMax)
		{
			return 1f;
		}
		int expType = unit.Master.expType;
		int start = GetExpByLevel(unit.level, expType);
		int next = GetExpByLevel(unit.level + 1, expType);
		return next > start ? Mathf.Clamp01((float)(unit.exp - start) / (next - start)) : 1f;
	}

	/// <summary>The experience still needed for the next level (0 at the maximum level).</summary>
	public static int GetExpRemain(PlayerUnitModel unit)
	{
		if (unit.level >= unit.Master.lvMax)
		{
			return 0;
		}
		return Mathf.Max(0, GetExpByLevel(unit.level + 1, unit.Master.expType) - unit.exp);
	}

	/// <summary>
	/// The experience a unit gives as compound material: its base experience plus, for each level
	/// above 1, the compound setting of its rarity (compound_RankE to compound_RankSS).
	/// </summary>
	public static int GetMaterialExp(int baseExp, int rarity, int level)
	{
		return baseExp + RankValue(rarity) * Mathf.Max(0, level - 1);
	}

	static int RankValue(int rarity)
	{
		var s = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		switch (rarity)
		{
			case 1: return s.compound_RankE;
			case 2: return s.compound_RankD;
			case 3: return s.compound_RankC;
			case 4: return s.compound_RankB;
			case 5: return s.compound_RankA;
			case 6: return s.compound_RankS;
			case 7: return s.compound_RankSS;
			default: return 0;
		}
	}

	#region Level tables

	internal static int GetTableExp(IDictionary<int, IList<int>> table, int level, int expType)
	{
		IList<int> row;
		if (level <= 1 || table == null || !table.TryGetValue(level, out row) || expType < 0 || expType >= row.Count)
		{
			return 0;
		}
		return row[expType];
	}

	/// <summary>In a level table (level to a list by exp type of the total experience reaching it): the highest level up to lvMax whose experience is reached (1 at least).</summary>
	internal static int GetTableLevel(IDictionary<int, IList<int>> table, int exp, int expType, int lvMax)
	{
		int level = 1;
		if (table == null)
		{
			return level;
		}
		foreach (var pair in table)
		{
			if (pair.Key > lvMax)
			{
				break;
			}
			if (pair.Key > level && expType >= 0 && expType < pair.Value.Count && pair.Value[expType] <= exp)
			{
				level = pair.Key;
			}
		}
		return level;
	}

	#endregion
}
