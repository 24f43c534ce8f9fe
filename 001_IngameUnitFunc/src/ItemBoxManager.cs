/// <summary>
/// Filters user items by a predicate that is chosen with SetItemBox: all items, items whose master
/// item type equals one target, or items whose master id is in a target list. Clear restores the
/// accept-all predicate, clears the target list and turns ZeroRemove back on.
/// </summary>
public class ItemBoxManager
{
	public enum ItemBoxCondition
	{
		Default,	//指定無し ・・・・・・全てを対象
		TypeList,	//アイテムタイプ
		IdList,		//アイテム id 
	}

	private delegate bool Predicate(UserItemModel item);
	private Predicate check;

	private System.Collections.Generic.List<int> checkTargets;
	private int checkTarget;

	public ItemBoxManager()
	{
		checkTargets = new System.Collections.Generic.List<int>();

		Clear();
	}

	public bool ZeroRemove { get; set; }	// count 0 取得時にフィルタ処理するかどうか

	public bool CheckItem(UserItemModel item)
	{
		// ZeroRemove is true after construction, so items with a count of zero or less are
		// rejected before any predicate runs.
		if(ZeroRemove && item.count <= 0)
		{
			return false;
		}

		return check(item);
	}

	public void Clear()
	{
		//既定値
		check	= defaultFunc;

		//対象クリア
		checkTargets.Clear();

		checkTarget	= 0;
		ZeroRemove	= true;
	}

	//個をフィルタするためにセット
	public void SetItemBox(ItemBoxCondition condition, int target)
	{
		// Only TypeList reads this single target; choosing IdList here keeps using whatever list
		// was set before.
		checkTarget	= target;

		SetItemBox(condition);
	}

	//複数をフィルタするためにセット
	public void SetItemBox(ItemBoxCondition condition, System.Collections.Generic.List<int> targets)
	{
		// The caller's list is stored by reference, so later edits to it change the filter, and
		// Clear empties that same list.
		checkTargets = targets;

		SetItemBox(condition);
	}

	private void SetItemBox(ItemBoxCondition condition)
	{
		// A condition outside the three cases leaves the previous predicate in place.
		switch(condition)
		{
			case ItemBoxCondition.Default :	check = defaultFunc;	break;
			case ItemBoxCondition.TypeList:	check = checkType;		break;
			case ItemBoxCondition.IdList :	check = checkIds;		break;
		}
	}

	//既定値：全て有効
	private bool defaultFunc(UserItemModel item) { return true; }

	//アイテム種類が指定値の場合のみ有効
	private bool checkType(UserItemModel item)
	{
		var _item	= MasterManager.Instance.GetItemMaster(item.itemId);
		return _item.itype == checkTarget;
	}

	//アイテム Id が指定のものの場合のみ有効
	private bool checkIds(UserItemModel item)
	{
		var master = MasterManager.Instance.GetItemMaster(item.itemId);
		// Example: with targets [3, 7], a master id of 7 is found at index 1, so the item passes.
		return checkTargets.FindIndex(id => master.id == id) >= 0;
	}
}
