/*
 * Builds a horizontal row of unit panels from a prefab and fills each with a unit's icon, stats
 * and role badge. Every setup path creates its panels through Add, which instantiates a panel,
 * parents it here and places it by its index in the shared uiUnits list, so that list must exist
 * before Add is called. The menu, quest-start and ranking setups destroy any earlier panels first.
 * unitMax decides how the row is centred.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIUnitGroup1Controller : MonoBehaviour
{
	/// <summary>
	/// Horizontal spacing between neighbouring panels, in local units.
	/// </summary>
	const float UnitWidth = 124;

	[SerializeField]
	private UIUnit1Controller uiUnitPrefab;
	private List<UIUnit1Controller> uiUnits;

	/// <summary>
	/// Slot count the row is centred for; only SetupForMenu changes it, to 4, and the new value
	/// stays for later calls.
	/// </summary>
	private int unitMax = 5;

	private float Unit1X
	{
		// X of the first panel, chosen so unitMax panels sit centred on zero: with 5 it is
		// -124*5/2 + 62 = -248, giving -248, -124, 0, 124, 248; with 4 the slots are -186, -62,
		// 62, 186.
		get { return -UnitWidth * unitMax / 2 + UnitWidth / 2; }
	}

	public void Setup(IngameProgressModel progress)
	{
		uiUnits = new List<UIUnit1Controller>();

		// Slot i of playerUnits is paired with ownUnits[i], so ownUnits needs at least as many
		// entries; Atk and Dfs are not set on this path.
		for (int i = 0; i < progress.quest.playerUnits.Count; i++)
		{
			var playerUnit = progress.quest.playerUnits[i];
			var unitInfo = progress.preStartInfo.ownUnits[i];
			var model = new PlayerUnitModel(unitInfo);

			var uiUnit = Add();
			uiUnit.UnitIcon.SetUnit(model);
			uiUnit.Hp = playerUnit.hp;
			uiUnit.Ap = playerUnit.ap;
			uiUnit.WorkType = UnitGroupWorkType.Normal;
		}
	}

	public void Setup(IngameUnitGroup unitGroup)
	{
		uiUnits = new List<UIUnit1Controller>();

		foreach (var unit in unitGroup.firstForm)
		{
			var uiUnit = Add();
			uiUnit.UnitIcon.SetUnit(unit.unitWithLv);
			uiUnit.Hp = unit.Hp;
			uiUnit.Ap = unit.Ap;
			uiUnit.Atk = unit.Atk;
			uiUnit.Dfs = unit.Dfs;

			// Leader is checked first, so a group leader keeps the leader badge even when its work
			// type is guest or friend.
			if (unit.IsGroupFirstLeader)
			{
				uiUnit.WorkType = UnitGroupWorkType.Leader;
			}
			else if (unit.IngameWorkType.IsGestOrFriendPlayer())
			{
				uiUnit.WorkType = UnitGroupWorkType.Friend;
			}
			else
			{
				uiUnit.WorkType = UnitGroupWorkType.Normal;
			}
		}
	}

	public UIUnit1Controller Add()
	{
		var uiUnit = GameObjectHelper.Instantiate<UIUnit1Controller>(uiUnitPrefab);
		uiUnit.Setup();
		uiUnit.transform.parent = transform;
		// Position uses the list size before this panel is added, so the n-th panel lands at
		// Unit1X + n * UnitWidth.
		uiUnit.transform.localPosition = new Vector3(Unit1X + uiUnits.Count * UnitWidth, 0, 0);
		uiUnits.Add(uiUnit);
		return uiUnit;
	}

	public void SetupForMenu(IList<PlayerUnitModel> units)
	{
		// Set before any Add so the menu row is centred for four slots.
		unitMax = 4;

		if (uiUnits != null)
		{
			foreach (var uiUnit in uiUnits)
			{
				Destroy(uiUnit.gameObject);
			}
		}

		uiUnits = new List<UIUnit1Controller>();

		// Always creates DECK_SLOT_MAX panels; missing or null entries become empty slots, and
		// index 0 gets the leader badge.
		for (var i = 0; i < Constants.DECK_SLOT_MAX; i++)
		{
			var uiUnit = Add();

			if (i < units.Count && units[i] != null)
			{
				var model = units[i];
				uiUnit.UnitIcon.SetUnit(model);
				uiUnit.Hp = model.HpMax;
				uiUnit.Ap = model.UnitWithLv.Ap;
				uiUnit.Atk = model.Atk;
				uiUnit.Dfs = model.Dfs;

				if (i == 0)
				{
					uiUnit.WorkType = UnitGroupWorkType.Leader;
				}
				else
				{
					uiUnit.WorkType = UnitGroupWorkType.Normal;
				}
			}
			else
			{
				uiUnit.UnitIcon.SetEmpty();
				// Empty slots carry -1 for every stat.
				uiUnit.Hp = -1;
				uiUnit.Ap = -1;
				uiUnit.Atk = -1;
				uiUnit.Dfs = -1;
				uiUnit.WorkType = UnitGroupWorkType.Normal;
			}
		}
	}

	// 冒険クエストでは表示用に養成・限界突破のレベルになっているのを
	// 強制的に１に戻す。
	// これで表示しているレベル１で実態もマップ開始されるので、
	// 強化外で始めた場合は変化もない。
	private PlayerUnitModel toLevelOne(PlayerUnitModel unit)
	{
		var baseModel = unit.ToBaseModel();
		baseModel.level = 1;
		baseModel.exp = 0;
		return new PlayerUnitModel(baseModel);
	}

	public void SetupForQuestStart(List<PlayerUnitModel> units, PlayerUnitModel support = null, bool isCorrect = false)
	{
		// The level-one reset applies to adventure quests unless they were started through the
		// restart route.
		var isAdventureQuest =
			GameRuleManager.Instance.QuestSelect.questType == QuestType.Adventure &&
		    GameRuleManager.Instance.QuestSelect.questStartRoute != Types.QuestStartRoute.Restart;

		if (uiUnits != null)
		{
			foreach (var uiUnit in uiUnits)
			{
				Destroy(uiUnit.gameObject);
			}
		}

		uiUnits = new List<UIUnit1Controller>();

		for (var i = 0; i < units.Count; i++)
		{
			var model = units[i];

			var uiUnit = Add();

			if (model != null)
			{
				if (isAdventureQuest)
				{
					model = toLevelOne(model);
				}

				uiUnit.UnitIcon.SetUnit(model);
				uiUnit.Hp = model.HpMax;
				uiUnit.Ap = model.UnitWithLv.Ap;
				uiUnit.Atk = model.Atk;
				uiUnit.Dfs = model.Dfs;

				if (i == 0)
				{
					uiUnit.WorkType = UnitGroupWorkType.Leader;
				}
				else
				{
					uiUnit.WorkType = UnitGroupWorkType.Normal;
				}
			}
			else
			{
				uiUnit.UnitIcon.SetEmpty();
				uiUnit.Hp = -1;
				uiUnit.Ap = -1;
				uiUnit.Atk = -1;
				uiUnit.Dfs = -1;
				uiUnit.WorkType = UnitGroupWorkType.Normal;
			}
		}

		var guestModel = support;
		// One extra panel after the party is always added for the support unit.
		var guestUiUnit = Add();

		if (guestModel != null)
		{
			guestUiUnit.UnitIcon.SetUnit(guestModel);
			guestUiUnit.Hp = guestModel.HpMax;
			guestUiUnit.Ap = guestModel.UnitWithLv.Ap;
			guestUiUnit.Atk = guestModel.Atk;
			guestUiUnit.Dfs = guestModel.Dfs;
			guestUiUnit.WorkType = UnitGroupWorkType.Friend;
			// isCorrect only tints the support label, using DownParamColor.
			if (isCorrect)
			{
				guestUiUnit.UnitIcon.LabelColor = Constants.Colors.DownParamColor;
			}
		}
		else if (isAdventureQuest)
		{
			// Adventure quests with no support only flag the slot as not selected, leaving its
			// icon and stats as Add produced them.
			guestUiUnit.IsNotSelectSupport = true;
		}
		else
		{
			guestUiUnit.UnitIcon.SetEmpty();
			guestUiUnit.Hp = -1;
			guestUiUnit.Ap = -1;
			guestUiUnit.Atk = -1;
			guestUiUnit.Dfs = -1;
			guestUiUnit.WorkType = UnitGroupWorkType.Normal;
			guestUiUnit.IsNotSelectSupport = false;
		}
	}

	public void SetupForTechquestRanking(IList<PlayerUnitModel> units)
	{
		if (uiUnits != null)
		{
			foreach (var uiUnit in uiUnits)
			{
				Destroy(uiUnit.gameObject);
			}
		}

		uiUnits = new List<UIUnit1Controller>();

		for (var i = 0; i < units.Count; i++)
		{
			var model = units[i];
			var uiUnit = Add();

			// Entries with unitId 0 or below are shown as empty, the same as null ones.
			if (model != null && model.unitId > 0)
			{
				uiUnit.UnitIcon.SetUnit(model);
				uiUnit.Hp = model.HpMax;
				uiUnit.Ap = model.UnitWithLv.Ap;
				uiUnit.Atk = model.Atk;
				uiUnit.Dfs = model.Dfs;

				if (i == 0)
				{
					uiUnit.WorkType = UnitGroupWorkType.Leader;
				}
				else
				{
					uiUnit.WorkType = UnitGroupWorkType.Normal;
				}
			}
			else
			{
				uiUnit.UnitIcon.SetEmpty();
				uiUnit.Hp = -1;
				uiUnit.Ap = -1;
				uiUnit.Atk = -1;
				uiUnit.Dfs = -1;
				uiUnit.WorkType = UnitGroupWorkType.Normal;
			}
		}
	}
}
