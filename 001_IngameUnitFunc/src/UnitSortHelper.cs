using System;

/// <summary>
/// Orders of the unit lists by the sort button's key (Types.SortType). Larger values come first,
/// except for the library number, the element and the level-ascending order; ties go by library
/// number, then newest first.
/// </summary>
public static class UnitSortHelper
{
	public static Comparison<PlayerUnitModel> GetPlayerUnitModelSorter(Types.SortType sortType)
	{
		Func<PlayerUnitModel, long> key;
		bool ascending = false;
		switch (sortType)
		{
			case Types.SortType.Level: key = u => u.LvInView; break;
			case Types.SortType.Level2: key = u => u.LvInView; ascending = true; break;
			case Types.SortType.Uid: key = u => u.id; break;
			case Types.SortType.Deck: key = DeckKey; break;
			case Types.SortType.Seq: key = u => u.Master.seq; ascending = true; break;
			case Types.SortType.Cost: key = u => u.Master.cost; break;
			case Types.SortType.Rank: key = u => u.Master.rarity; break;
			case Types.SortType.Star: key = u => u.StarCnt; break;
			case Types.SortType.Hp: key = u => u.HpMax; break;
			case Types.SortType.Ap: key = u => u.UnitWithLv.Ap; break;
			case Types.SortType.Atk: key = u => u.Atk; break;
			case Types.SortType.Def: key = u => u.Dfs; break;
			case Types.SortType.Elem: key = u => u.Master.elemId; ascending = true; break;
			case Types.SortType.Exp: key = u => u.exp; break;
			case Types.SortType.Coin: key = u => UnitHelper.GetSellPrice(u); break;
			default: key = u => 0; break;
		}
		return (a, b) =>
		{
			int c = key(a).CompareTo(key(b));
			if (!ascending)
			{
				c = -c;
			}
			if (c == 0)
			{
				c = a.Master.seq.CompareTo(b.Master.seq);
			}
			if (c == 0)
			{
				c = b.id.CompareTo(a.id);
			}
			return c;
		};
	}

	/// <summary>Units in a deck first, by deck id; then the others.</summary>
	static long DeckKey(PlayerUnitModel unit)
	{
		int deckId = SingletonMonoBehaviour<UserManager>.Instance.User.GetDeckId(unit.id);
		return deckId == Constants.InvalidDeckId ? long.MinValue : -deckId;
	}
}
