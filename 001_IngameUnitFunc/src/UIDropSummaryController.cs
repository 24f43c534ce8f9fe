using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scrolling summary of what a quest dropped: coins, the rescued player, units and items, one
/// group each. The result screen fills the groups itself (GetController); the in-quest menu shows
/// what has been picked up so far (Setup).
/// </summary>
public class UIDropSummaryController : MonoBehaviour
{
	[SerializeField]
	private QuestResult.DropCoinController coinController;
	[SerializeField]
	private QuestResult.DropRescueController rescueController;
	[SerializeField]
	private QuestResult.DropUnitController unitController;
	[SerializeField]
	private QuestResult.DropItemController itemController;
	[SerializeField]
	private tk2dUIScrollableArea area;

	public tk2dUIScrollableArea Area { get { return area; } }

	public void GetController(out QuestResult.DropCoinController coin, out QuestResult.DropRescueController rescue, out QuestResult.DropUnitController unit, out QuestResult.DropItemController item)
	{
		coin = coinController;
		rescue = rescueController;
		unit = unitController;
		item = itemController;
	}

	/// <summary>
	/// Shows the drops of the quest in progress: its coins, its first rescued player, and its
	/// picked-up drops split into units and items.
	/// </summary>
	public void Setup(IngameProgressModel progress)
	{
		var quest = progress.quest;
		int height = 0;

		coinController.SetParam(quest.dropCoin, ref height);

		if (quest.rescued != null && 0 < quest.rescued.Count)
		{
			rescueController.gameObject.SetActive(true);
			rescueController.SetParam(quest.rescued[0], ref height);
		}
		else
		{
			rescueController.gameObject.SetActive(false);
		}

		var units = new List<PlayerUnitBaseModel>();
		var items = new List<QuestResult.ItemModel>();
		foreach (var drop in quest.dropedItems)
		{
			if (MasterDataId.TypeEq(MasterDataId.Unit, drop.dropId))
			{
				for (int i = 0; i < drop.count; i++)
				{
					units.Add(new PlayerUnitBaseModel() { unitId = drop.dropId, level = Mathf.Max(1, drop.level) });
				}
			}
			else
			{
				items.Add(new QuestResult.ItemModel() { itemId = drop.dropId, getTotal = drop.count });
			}
		}
		unitController.SetParam(units, false, ref height);
		itemController.SetParam(items, null, null, ref height);

		if (area != null)
		{
			area.ContentLength = Mathf.Max(0, height);
		}
	}
}
