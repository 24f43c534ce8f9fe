using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player levels by the player level table (MasterManager.PlayerLevelMasters: the total experience
/// at which each level is reached, and its stamina maximum).
/// </summary>
public static class LevelHelper
{
	static IDictionary<int, PlayerLevelMasterBaseModel> Table
	{
		get { return SingletonMonoBehaviour<MasterManager>.Instance.PlayerLevelMasters; }
	}

	static int LevelMax
	{
		get
		{
			int max = 1;
			foreach (var level in Table.Keys)
			{
				max = Mathf.Max(max, level);
			}
			return max;
		}
	}

	/// <summary>The experience of the highest level; experience is not counted beyond it.</summary>
	public static int ExpMax
	{
		get { return GetExpByLevel(LevelMax); }
	}

	/// <summary>The total experience at which the level is reached (0 for level 1 or an unknown level).</summary>
	public static int GetExpByLevel(int level)
	{
		PlayerLevelMasterBaseModel m;
		if (level <= 1 || !Table.TryGetValue(level, out m))
		{
			return 0;
		}
		return (int)m.exp;
	}

	public static int GetLevelByExp(long exp)
	{
		int level = 1;
		foreach (var m in Table.Values)
		{
			if (m.level > level && m.exp <= exp)
			{
				level = m.level;
			}
		}
		return level;
	}

	public static bool IsLevelMax(int level)
	{
		return level >= LevelMax;
	}

	/// <summary>How far the experience is through its level, 0 to 1 (1 at the maximum level).</summary>
	public static float GetExpProgressOfLevel(long exp)
	{
		int level = GetLevelByExp(exp);
		if (IsLevelMax(level))
		{
			return 1f;
		}
		int start = GetExpByLevel(level);
		int next = GetExpByLevel(level + 1);
		return next > start ? Mathf.Clamp01((float)(exp - start) / (next - start)) : 1f;
	}

	/// <summary>The experience still needed for the next level (0 at the maximum level).</summary>
	public static int GetExpRemains(long exp)
	{
		int level = GetLevelByExp(exp);
		if (IsLevelMax(level))
		{
			return 0;
		}
		return (int)Mathf.Max(0, GetExpByLevel(level + 1) - exp);
	}

	/// <summary>The stamina maximum of the level (that of the nearest lower level in the table).</summary>
	public static int GetStaminaMax(int level)
	{
		int stamina = 0;
		int best = 0;
		foreach (var m in Table.Values)
		{
			if (m.level <= level && m.level >= best)
			{
				best = m.level;
				stamina = m.stamina;
			}
		}
		return stamina;
	}
}
