using System.Collections.Generic;

/// <summary>
/// Parameters of the battle that the scene keeps per sector and per floor: the own leader's
/// parameters, read when a sector starts, and the bonus slots of the floor's end room.
/// </summary>
public static class BattleManager
{
	/// <summary>
	/// The own leader of the sector: attribute is its unit id, the key of its unit master, which
	/// chooses the map objects of the sector and their search-open config.
	/// </summary>
	public class IngameOwnLeaderParam
	{
		public readonly int attribute;

		public IngameOwnLeaderParam(int leaderUnitId)
		{
			attribute = leaderUnitId;
		}
	}

	/// <summary>
	/// The bonus box shown at the floor's end: what it holds and how it looks.
	/// </summary>
	public class BonusButton
	{
		public int itemKind;
		public int itemId;
		public int itemNum;
		public MapBonusKind bonusKind;
		public int visual;
		public List<int> handleList = new List<int>();
	}

	/// <summary>
	/// One slot the end room's bonus may come from: its own copy of a bonus box, shown with the
	/// given visual, so two slots made from one box keep their own looks.
	/// </summary>
	public class IngameSliceParam
	{
		public readonly BonusButton button;

		public IngameSliceParam(BonusButton _button, int visual)
		{
			button = new BonusButton { itemKind = _button.itemKind, itemId = _button.itemId, itemNum = _button.itemNum,
				bonusKind = _button.bonusKind, visual = visual, handleList = _button.handleList };
		}

		public MapBonusKind bonusKind { get { return button.bonusKind; } }

		public int bonusNum { get { return button.itemNum; } }
	}
}
