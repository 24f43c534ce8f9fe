/*
 * Shows an estimate of a map's rank range, level cap range, level and exp, and how chosen items
 * would change them. Setup picks one growth table at random, derives the base ranks and level caps
 * from the map's level, or from level 1 with the arrow hidden when there is no map, then draws the
 * base values through SetItems with no items. SetItems starts from the base values on every call,
 * so each call shows the effect of just the items given; a reincarnation item replaces everything
 * with a fixed rank.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class MapEstimateBannerController : MonoBehaviour
{
	[SerializeField]
	tk2dTextMesh minRank;
	[SerializeField]
	tk2dTextMesh maxRank;
	[SerializeField]
	tk2dTextMesh minMaxLv;
	[SerializeField]
	tk2dTextMesh maxMaxLv;
	[SerializeField]
	tk2dTextMesh level;
	[SerializeField]
	tk2dTextMesh exp;


	/// <summary>
	/// Set by Setup and only read by SetItems, which works on local copies.
	/// </summary>
	int baseMinRank;
	int baseMaxRank;

	int baseMinMaxLv;
	int baseMaxMaxLv;

	int baseExp;

	static readonly Color paramUpColor = new Color(0.2549019607843137f, 0.7450980392156863f, 0.11764705882353f);

	[SerializeField]
	GameObject arrowObj;

	Action whenPush;
	PlayerMapBaseModel baseMap;
	/// <summary>
	/// The growth table chosen in Setup; SetItems filters it by reincarnation count before
	/// computing levels.
	/// </summary>
	IList<MapGrowthMasterModel> growthMaster;

	#region Setup
	//レベルから最小-最大ランクを出す
	public Vector2I LevelToRanks(int level)
	{
		// rankMax is one plus the first index whose bound is at least the level: level 32 passes
		// 25 and 30 and stops at 35, giving 3; levels above 99 leave 0.
		var lvs = new int[]
		{
			25,
			30,
			35,
			40,
			45,
			99,
			99
		};
		var ranks = new int[]
		{
			1,
			1,
			1,
			15,
			20,
			25,
			30
		};

		int rankMax = 0;
		int rankMin = 0;
		for (int i = 0; i < lvs.Length; i++)
		{
			if (lvs[i] >= level)
			{
				rankMax = i + 1;
				break;
			}
		}

		// Scans from the end for the last threshold at or below the level: level 32 stops at 30
		// and gives 7, level 20 stops at 20 and gives 5, and levels 1 to 14 reach index 2 and give
		// 3.
		for (int i = ranks.Length - 1; i >= 0; i--)
		{
			if (ranks[i] <= level)
			{
				rankMin = i + 1;
				break;
			}
		}

		// x carries the lvs result and y the ranks result; level 20 returns (1, 5), and Setup
		// reads x into baseMinRank and y into baseMaxRank.
		return new Vector2I(rankMax, rankMin);
	}

	//レベルを取得
	public int expToLevel(IList<MapGrowthMasterModel> _growthMaster, int exp)
	{
		// Starts at the table's highest level and, at the first entry whose exp exceeds the given
		// exp, takes that entry's level minus one; rows (1,0), (2,100), (3,250) with exp 120 give
		// 2, and exp at or above every row keeps the maximum.
		int level = _growthMaster.GetMax(grow => grow.level);
		_growthMaster.Foreach(  g =>
			{
				if (g.exp > exp)
				{
					level = g.level - 1;
					return false;
				}
				return true;
			}
		);
		return level;
	}

	public void Setup(PlayerMapBaseModel model, Action _whenPush)
	{
		this.baseMap  = model;

		RandomWrapper rand = RandomWrapper.DefaultInstance;
		// A random key picks the growth table, so two Setup calls can show different levels for
		// the same exp.
		this.growthMaster	= SingletonMonoBehaviour<MasterManager>.Instance.MapGrowthMasters[rand.GetAtRandom(SingletonMonoBehaviour<MasterManager>.Instance.MapGrowthMasters.Keys.ToList())];
		whenPush = _whenPush;

		if (model != null)
		{
			var rankMaxMin = LevelToRanks(model.mapLevel);
			baseMinRank = rankMaxMin.x;
			baseMaxRank = rankMaxMin.y;
			baseMinMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[baseMinRank].levelMin;
			baseMaxMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[baseMaxRank].levelMax;
		}
		else {
			var rankMaxMin = LevelToRanks(1);
			baseMinRank = rankMaxMin.x;
			baseMaxRank = rankMaxMin.y;
			baseMinMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[baseMinRank].levelMin;
			baseMaxMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[baseMaxRank].levelMax;
			arrowObj.SetActive(false);
		}

		// Draws the base values with no items applied.
		SetItems(new ItemMasterModel[0]);
	}

	public void SetItems(ItemMasterModel[] itemMasters)
	{
		// Working copies start from the base values on each call, so a previous call's items do
		// not carry over.
		int itemMinRank = baseMinRank;
		int itemMaxRank = baseMaxRank;
		int itemMinMaxLv = baseMinMaxLv;
		int itemMaxMaxLv = baseMaxMaxLv;
		int itemMinLvBonus = 0;
		int itemMaxLvBonus = 0;

		// Every label goes back to white; only fields an item changes turn green below.
		minRank.color		= Color.white;
		maxRank.color		= Color.white;
		minMaxLv.color		= Color.white;
		maxMaxLv.color		= Color.white;
		level.color			= Color.white;
		exp.color			= Color.white;

        var reincarnateItem = itemMasters.FindFirst(item => item.itype == 6);//転生アイテム検出

		if (reincarnateItem == null)
		{
			// Without a reincarnation item, rank is capped at 7: a rank bonus of 3 on base ranks 5
			// and 7 gives 7 and 7.
			int rankMax = 7;
			int itemExp = 0;
			if (baseMap != null) {
				if (baseMap.reincarnate > 0)
				{
					// After an earlier reincarnation the estimate starts from half the largest exp
					// among rows with reincarnate 0, rounded up; otherwise from half the map's
					// exp, so 101 becomes 51; with no map it starts at 0.
					itemExp = Mathf.CeilToInt(growthMaster.GetMax(grow => grow.reincarnate != 0 ? 0 : grow.exp) * 0.5f);
				}
				else {
					itemExp = Mathf.CeilToInt(baseMap.mapExp * 0.5f);
				}
			}
			var _growthMaster = growthMaster.Collect(grow => grow.reincarnate != 0 ? null : grow);

			itemMasters.Foreach(item =>
				{
					switch (item.funcId)
					{
						// Function 1 raises both ranks by funcVal up to the cap and re-reads the
						// level cap range from the rank masters for the new ranks.
						case 1:
							minRank.color = minMaxLv.color = paramUpColor;
							itemMinRank = Mathf.Min(itemMinRank + item.funcVal, rankMax);
							maxRank.color = maxMaxLv.color = paramUpColor;
							itemMaxRank = Mathf.Min(itemMaxRank + item.funcVal, rankMax);

							//max_lv, min_lv
							itemMinMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[itemMinRank].levelMin;
							itemMaxMaxLv = SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters[itemMaxRank].levelMax;
							
							break;
						// Function 2 adds exp, and the level turns green only when the new exp
						// maps to a higher level than baseExp in the filtered table.
						case 2:
							exp.color = paramUpColor;
							itemExp += item.funcVal;
							if (expToLevel(_growthMaster, baseExp) < expToLevel(_growthMaster, itemExp))
							{
								level.color = paramUpColor;
							}
							break;
						// Function 3 sets the lower cap bonus rather than adding to it, so the
						// last such item wins.
						case 3:
							minMaxLv.color = maxMaxLv.color = paramUpColor;
							itemMinLvBonus = item.funcVal;
							itemMaxLvBonus = 0;
							break;
						case 4:
							break;
					}
				}
			);
			minRank.text = itemMinRank.ToString();
			maxRank.text = itemMaxRank.ToString();
			// The cap bonus is added only here, so a function 1 item that re-reads the rank
			// masters does not erase it.
			minMaxLv.text = (itemMinMaxLv+ itemMinLvBonus).ToString();
			maxMaxLv.text = (itemMaxMaxLv+itemMaxLvBonus).ToString();
			level.text	  = expToLevel(_growthMaster, itemExp).ToString();
			exp.text	  = itemExp.ToString();
		}
		else {
			// A reincarnation item fixes both rank labels at 7 plus its funcId, e.g. funcId 2
			// gives rank 9.
			var rank = 7 + (reincarnateItem.funcId);
			var exp = 0;
			// Exp carries over only when the map has already reincarnated at least funcId times;
			// otherwise the level is computed from 0 exp.
			if(baseMap.reincarnate >= reincarnateItem.funcId)
				exp = baseMap.mapExp;

			var rankM 	= SingletonMonoBehaviour<MasterManager>.Instance.MapRankMasters.GetOrException(rank, "m_map_ranks not found / rank = " + rank);
			// The level uses only growth rows for that reincarnation count.
			var _growthMaster = growthMaster.Collect(grow => grow.reincarnate != reincarnateItem.funcId ? null : grow);
			minRank.text = rank.ToString();
			maxRank.text = rank.ToString();
			minMaxLv.text = rankM.levelMin.ToString();
			maxMaxLv.text = rankM.levelMax.ToString();
			level.text	  = expToLevel(_growthMaster, exp).ToString();
			this.exp.text = exp.ToString();
		}
	}

	#endregion
	void TriggerPush()
	{
		if (whenPush != null) whenPush();
	}
}
