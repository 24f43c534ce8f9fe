/*
 * Game-side item master record. It adds display names with counts, rarity by count, an icon sprite
 * name and the unit function of instant items.
 */
using UnityEngine;

public class ItemMasterModel : ItemMasterBaseModel
{
	public ItemMasterModel()
	{
	}

	public ItemMasterModel(ItemMasterBaseModel baseModel)
		: base(baseModel)
	{
	}

	/// <summary>
	/// Item ids the code names. The coin is one of the counted items (1 gem, 2 coin, 3, 10) whose
	/// name follows its count.
	/// </summary>
	public enum ID
	{
		COIN = 2,
	}

	/// <summary>
	/// Falls back to "None" when name is null or empty.
	/// </summary>
	public string Name
	{
		get {
			if(string.IsNullOrEmpty(name)){
				return "None";
			}
			return name;
		}
	}

	/// <summary>
	/// Ids 1, 2, 3 and 10 put the count directly before the name with no separator, for example 500
	/// and the coin name. Any other id gives the bare name for a count of 1, unless countAlways is
	/// set, and otherwise "Name x3".
	/// </summary>
	public string GetNameWithCount(int itemCount, bool countAlways = false)
	{
		switch(id)
		{
			case 1:
			case 2:
			case 3:
			case 10:
				return string.Format("{0}{1}", itemCount, Name);
			default:
				if(itemCount == 1 && !countAlways) { return Name; }
				return string.Format("{0} x{1}", Name, itemCount);
		}
	}
	
	/// <summary>
	/// Checks borders from 5 down and returns the first one reached; a border of 0 or less never
	/// applies. For example, with rarity5Border 100, rarity4Border 50 and the rest 0, a count of 60
	/// gives 4, and a count of 10 falls back to rarity.
	/// </summary>
	public int GetRarityWithCount(int itemCount)
	{
		if(itemCount >= this.rarity5Border && this.rarity5Border > 0) return 5;
		if(itemCount >= this.rarity4Border && this.rarity4Border > 0) return 4;
		if(itemCount >= this.rarity3Border && this.rarity3Border > 0) return 3;
		if(itemCount >= this.rarity2Border && this.rarity2Border > 0) return 2;
		if(itemCount >= this.rarity1Border && this.rarity1Border > 0) return 1;
		
		return this.rarity;
	}
	
	/// <summary>
	/// Puts the name with count, never forcing the count, into text 15036's format string.
	/// </summary>
	public string GetRichNameWithCountForLog(int itemCount)
	{
		return string.Format(TextHelper.Get(15036), GetNameWithCount(itemCount, false));
	}

	public string RichNameForLog
	{
		get
		{
			return string.Format(TextHelper.Get(15036), Name);
		}
	}

	public string SpriteName { get { return ResourceHelper.GetItemIconName(this.imageId); } }

	// 即時利用できるアイテムかどうか
	// 100-999 は即時アイテムの番号としてゲーム中で使用される。変更する場合は、サーバマスターの同一フィールドも変更すること
	public bool IsInstantItem { get { return MathHelper.IsInRange(this.id, 100, 999); } }

	/// <summary>
	/// Null for an item that is not instant. Otherwise funcId is looked up in UnitManager's
	/// UnitFuncMasters.
	/// </summary>
	public IUnitFuncModel UnitFunc
	{
		get
		{
			if (!IsInstantItem) { return null; }
			return SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(funcId);
		}
	}
}
