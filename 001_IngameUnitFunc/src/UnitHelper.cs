using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's units and their masters: lookups, decks, and the coin and experience rules of
/// compound, fusion, evolution and selling (by rarity, from the server settings).
/// </summary>
public static class UnitHelper
{
	static UserModel User
	{
		get { return SingletonMonoBehaviour<UserManager>.Instance.User; }
	}

	static SettingManager.SettingsModel Settings
	{
		get { return SingletonMonoBehaviour<SettingManager>.Instance.Settings; }
	}

	public static PlayerUnitModel GetUnit(long uid)
	{
		return User.GetUnit(uid);
	}

	public static void RemoveUnit(long uid)
	{
		User.RemoveUnit(uid);
	}

	/// <summary>The player's units that match.</summary>
	public static List<PlayerUnitModel> GetUnitList(Predicate<PlayerUnitModel> match)
	{
		return User.GetFilteredUnitList(match);
	}

	/// <summary>Units in the box that can take part in star fusion (their master has fusion slots).</summary>
	public static List<PlayerUnitModel> GetFusionableUnitList()
	{
		return GetUnitList(unit => !unit.IsInStock && unit.Master.StarFusion.GetMaxFusion() > 0);
	}

	public static UnitMasterModel GetMaster(int unitId)
	{
		return SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.getOrNull(unitId);
	}

	public static UnitStarFusionMasterModel GetStarFusionMaster(int unitId)
	{
		var master = GetMaster(unitId);
		return master == null ? null : master.StarFusion;
	}

	public static UnitStarParamMasterModel GetStarParamMaster(int starParamId, int starCnt)
	{
		return SingletonMonoBehaviour<UnitManager>.Instance.GetUnitStarParam(starParamId, starCnt);
	}

	/// <summary>The id of the deck the unit is in; Constants.InvalidDeckId when it is in none.</summary>
	public static int GetDeckId(IList<UnitDeckModel> decks, long uid)
	{
		if (decks == null || uid == Constants.INVALID_UNIT_UID)
		{
			return Constants.InvalidDeckId;
		}
		foreach (var deck in decks)
		{
			if (deck == null)
			{
				continue;
			}
			foreach (var deckUid in deck.Uids)
			{
				if (deckUid == uid)
				{
					return deck.deckId;
				}
			}
		}
		return Constants.InvalidDeckId;
	}

	/// <summary>The experience the unit gives as compound material.</summary>
	public static int GetMaterialExp(PlayerUnitModel unit)
	{
		return UnitLevelHelper.GetMaterialExp(unit.Master.baseExp, unit.Master.rarity, unit.level);
	}

	/// <summary>Coins for selling the unit: its master's sell coin plus the sell setting of its rarity for each level above 1.</summary>
	public static int GetSellPrice(PlayerUnitModel unit)
	{
		var s = Settings;
		int perLevel = ByRarity(unit.Master.rarity, s.sell_RankE, s.sell_RankD, s.sell_RankC, s.sell_RankB, s.sell_RankA, s.sell_RankS, s.sell_RankSS);
		return unit.Master.sellCoin + perLevel * Mathf.Max(0, unit.LvInView - 1);
	}

	/// <summary>Coins for evolving into a unit of the rarity.</summary>
	public static int GetEvolveCost(int rarity)
	{
		var s = Settings;
		return ByRarity(rarity, s.evolve_CoinE, s.evolve_CoinD, s.evolve_CoinC, s.evolve_CoinB, s.evolve_CoinA, s.evolve_CoinS, s.evolve_CoinSS);
	}

	/// <summary>Coins for the base unit's next star fusion: the fusion setting of its rarity times the star it reaches.</summary>
	public static int GetFusionCost(PlayerUnitModel baseUnit)
	{
		var s = Settings;
		int coinBase = ByRarity(baseUnit.Master.rarity, s.fusion_CoinBaseE, s.fusion_CoinBaseD, s.fusion_CoinBaseC, s.fusion_CoinBaseB, s.fusion_CoinBaseA, s.fusion_CoinBaseS, s.fusion_CoinBaseSS);
		return coinBase * (baseUnit.StarCnt + 1);
	}

	/// <summary>The value of rarity 1 (E) to 7 (SS); 0 for another rarity.</summary>
	static int ByRarity(int rarity, int e, int d, int c, int b, int a, int s, int ss)
	{
		switch (rarity)
		{
			case 1: return e;
			case 2: return d;
			case 3: return c;
			case 4: return b;
			case 5: return a;
			case 6: return s;
			case 7: return ss;
			default: return 0;
		}
	}
}
