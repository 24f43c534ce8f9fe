/*
 * Holds growth rates indexed by grow type, level and parameter id, and scales a base parameter by
 * them. Import builds nested sorted dictionaries from the master rows. CalcParam looks up a rate,
 * uses One whenever the grow type, level or parameter id is missing, and returns paramMin times
 * the rate divided by One. Import must run before CalcParam.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// マスターデータのマネージャ.
/// </summary>
public class UnitGrowMasterManager
{
	public static UnitGrowMasterManager Instance { get { return SingletonMonoBehaviour<MasterManager>.Instance.UnitGrowMasterManager; } }

	/// <summary>
	/// Fixed-point scale: a stored rate of 10000 means 1.0.
	/// </summary>
	const int One = 10000;

	// [growType][level] = Dict<ParamId, Rate>

	IDictionary<int, IDictionary<int, IDictionary<int, int>>> dict1;
	
	/// <summary>
	/// インポート
	/// </summary>
	public void Import(UnitGrowMasterBaseModel[] models) {
		dict1 = new SortedDictionary<int, IDictionary<int, IDictionary<int, int>>>();
		Func<int, IDictionary<int, IDictionary<int, int>>> createLevelDict = lv => new SortedDictionary<int, IDictionary<int, int>>();
		foreach (var model in models) {
			// Parameter ids 1 to 5 map to hp, ap, atk, dfs and avoidProb; for example, id 4 is
			// growDfs.
			var dict2 = new SortedDictionary<int, int>();
			dict2[1] = model.growHp;
			dict2[2] = model.growAp;
			dict2[3] = model.growAtk;
			dict2[5] = model.growAvoidProb;
			dict2[4] = model.growDfs;

			var dict3 = dict1.GetOrSetGet(model.growType, createLevelDict);
			// A second row with the same grow type and level replaces the first.
			dict3[model.level] = dict2;
		}
	}

	private int GetParamRate(int growType, int lv, int unitGrowParamId) {
		var dict2 = dict1.GetOrNullWithAssert(growType, "m_unit_grows.grow_type");
		if (dict2 == null) {
			return UnitGrowMasterManager.One;
		}
		var dict3 = dict2.GetOrNullWithAssert(lv, "m_unit_grows.level");
		if (dict3 == null) {
			return UnitGrowMasterManager.One;
		}
		return dict3.GetOrWithAssert(unitGrowParamId, UnitGrowMasterManager.One, "unitGrowParamId");
	}

	public int CalcParam(int growType, int lv, int unitGrowParamId, int paramMin) {
		var paramRate = GetParamRate(growType, lv, unitGrowParamId);
		// Example: paramMin 250 at rate 12000 gives 250 * 12000 / 10000 = 300; integer division
		// drops any remainder.
		return paramMin * paramRate / One;
	}
}
