using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item box: the items that GameRuleManager's item box lets through, one row each. Candidates
/// are every item of the master data with the player's count, so a filter that keeps zero counts
/// (ZeroRemove off) can list items the player has none of. NeedCategorySort orders the rows by item
/// type first; otherwise they follow the item id.
/// </summary>
public class ItemBoxViewController : MenuViewController
{
	private const int ListItemSortingOrder = 0;

	[SerializeField]
	private GameObject itemListObj;
	[SerializeField]
	private GameObject listEmptyObj;

	public bool NeedCategorySort { get; set; }

	private ItemListController itemList;
	private List<UserItemModel> items = new List<UserItemModel>();

	void Awake()
	{
		itemList = GameObjectHelper.GetComponent<ItemListController>(itemListObj);
	}

	public override void OnActivated(Action whenFinished)
	{
		UpdateItemList();
		if (listEmptyObj != null)
		{
			listEmptyObj.SetActive(items.Count == 0);
		}
		itemList.Setup(items.Count, CreateItem, (obj, index) =>
		{
			GameObjectHelper.GetComponent<ItemBoxItemController>(obj).Setup(items[index]);
		});
		base.OnActivated(whenFinished);
	}

	private void UpdateItemList()
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var itemBoxManager = SingletonMonoBehaviour<GameRuleManager>.Instance.itemBoxManager;
		var masters = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters;

		items = new List<UserItemModel>();
		foreach (var master in masters.Values)
		{
			var item = new UserItemModel(master.id, user.GetItemCount(master.id));
			if (itemBoxManager.CheckItem(item))
			{
				items.Add(item);
			}
		}

		if (NeedCategorySort)
		{
			items.Sort((a, b) =>
			{
				int typeA = masters[a.itemId].itype;
				int typeB = masters[b.itemId].itype;
				return typeA != typeB ? typeA.CompareTo(typeB) : a.itemId.CompareTo(b.itemId);
			});
		}
	}

	private GameObject CreateItem()
	{
		var item = UIFactory.CreateByName<ItemBoxItemController>("ItemBoxItem");
		GameObjectHelper.SetSortingOrderRecursively(item.gameObject, ListItemSortingOrder);
		return item.gameObject;
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup(string.Empty, TriggerBack, -10f);
	}
}
