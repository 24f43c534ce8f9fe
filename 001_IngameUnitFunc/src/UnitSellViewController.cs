/*
 * Lets the player pick units to sell from those whose IsUnrelated is true, shows the running count
 * and price in a sell overlay, and sends the sale after a yes/no dialog. Per-icon callbacks read
 * selectedUnits, so each selection change is followed by RebuildItems to redraw masks and number
 * marks. After a successful request the list is rebuilt and both views are resized.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UniRx;
using System.Linq;

public class UnitSellViewController : MenuViewController
{
	private const int LIST_UNIT_SORTING_ORDER = 4;
	
	[SerializeField]
	private GameObject   itemListObj = null;
	private ItemListController itemList;
	private SortButtonController sortButton;
	
	private UnitSellUIController overlay;
	
	/// <summary>
	/// Selected unit ids in the order picked; position plus one is the number shown on an icon.
	/// </summary>
	private List<long> selectedUnits = new List<long>();
	
	/// <summary>
	/// Options offered by the sort dialog; sortIndex points into this array and starts at 0, which
	/// is Uid.
	/// </summary>
	static private readonly Types.SortType[] sortTypes = new Types.SortType[] {
		Types.SortType.Uid,
		Types.SortType.Seq,
		Types.SortType.Level,
		Types.SortType.Elem,
		Types.SortType.Rank,
		Types.SortType.Star,
		Types.SortType.Hp,
		Types.SortType.Ap,
		Types.SortType.Atk,
		Types.SortType.Def,
	};
	
	private List<PlayerUnitModel> unitList;
	
	private int sortIndex;
	
	private void Awake()
	{
		itemList = GameObjectHelper.GetComponent<ItemListController>(itemListObj);
	}
	
	private GameObject CreateUnitIcon()
	{
		UnitIconController unit_icon = UIFactory.CreateUnitIcon();
		unit_icon.SortingOrder = LIST_UNIT_SORTING_ORDER;
		return unit_icon.gameObject;
	}
	
	public override void OnActivated(Action whenFinished)
	{
		// アイコンリストのセットアップ
		var userManager = SingletonMonoBehaviour<UserManager>.Instance;
		var user = userManager.User;
        unitList = new List<PlayerUnitModel>(user.GetUnitList().FindAll(unit => unit.IsUnrelated));
		unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
		// Fills one icon by list index: units in a deck are masked with their deck mark and cannot
		// be tapped, selected units show their selection number, and the rest have mask and mark
		// cleared.
		itemList.Setup(unitList.Count, CreateUnitIcon, (obj, index) => {
			var unit_icon = GameObjectHelper.GetComponent<UnitIconController>(obj);
			var unit = unitList[index];
			unit_icon.SetUnit(unit);
			int deck_id = user.GetDeckId(unit.id);
			if (deck_id != Constants.InvalidDeckId) {
				unit_icon.Mask = true;
				unit_icon.SetDeckedMark(deck_id, user.GetDeck(deck_id).Rescue);
				unit_icon.OnTouch = null;
			} else {
				int mark = IndexOfSelectedUnits(unit.id);
				if (0 <= mark) {
					unit_icon.SetNoMark(mark);
					unit_icon.Mask = true;
				} else {
					unit_icon.Mask = false;
					unit_icon.Mark = false;
				}
				unit_icon.OnTouch = () => OnUnitSelected(unit_icon);
			}
			unit_icon.OnHold = () => {
				ShowUnitDetail(unit);
			};
			unit_icon.SetLabelTypeBySortType(sortTypes[sortIndex]);
		});
		
		// 追加UIのセットアップ
		overlay = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitSell();
		// The first callback confirms and sells the selection; the second clears it and zeroes the
		// count and price.
		overlay.Setup(unitList.Count, delegate {
			var uids = ListHelper.Map(selectedUnits, uid => SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(uid)).ToArray();
			// Rarity 3 or more on any selected unit fills the message slot with text 18037;
			// otherwise the slot is empty.
			bool isRare = uids.Any(u=>3<=u.Master.rarity);

			var messageText = string.Format(TextHelper.Get(18036), isRare ? TextHelper.Get(18037) : string.Empty);
			DialogHelper.ShowYesNo(TextHelper.Get(18035), messageText, () => {
				// 売却リクエスト送信
				var sendUids = selectedUnits.ToArray();
				WWWHelper.RequestSell(sendUids)
					.Subscribe(_=>{
						SingletonMonoBehaviour<SaveManager>.Instance.FinishRequest();

						// リスト更新
						selectedUnits.Clear();
						// Uses the same filter and sort as OnActivated, then resizes the item list
						// and overlay to the new count.
						unitList = new List<PlayerUnitModel>(user.GetUnitList().FindAll(unit => unit.IsUnrelated));
						unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
						itemList.Refresh(unitList.Count);
						itemList.RebuildItems();
						overlay.Refresh(unitList.Count);
					});
			}, () => {});
		}, delegate {
			// 選択中のモンスターをクリアする
			selectedUnits.Clear();
			overlay.SetPrice(0);
			overlay.SetSelectCount(0);
			itemList.RebuildItems();
		});

		base.OnActivated(whenFinished);
	}
	
	public override void OnDeactivated(Action whenFinished)
	{
		overlay.Hide();
		base.OnDeactivated(whenFinished);
	}
	
	private void OnUnitSelected(UnitIconController unitIcon)
	{
		long uid = unitIcon.UnitModel.id;
		
		// 選択中?
		if(selectedUnits.Contains(uid)) {
			// Deselecting rebuilds so later picks renumber; e.g. removing the first of three
			// selections turns marks 2 and 3 into 1 and 2.
			SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
			unitIcon.Mark = false;
			unitIcon.Mask = false;
			selectedUnits.Remove(uid);
			itemList.RebuildItems();
		}
		// 空きあり
		else {
			// At the cap the tap changes nothing, but the count and price below are still
			// reapplied.
			if(selectedUnits.Count == Constants.UNIT_COMPOUND_SELECT_MAX) {
			}
			else {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySelect();
				unitIcon.Mask = true;
				selectedUnits.Add(uid);
				itemList.RebuildItems();
			}
		}
		
		// 選択数を更新
		overlay.SetSelectCount(selectedUnits.Count);
		
		// 価格を更新
		overlay.SetPrice(GetPrice());
	}
	
	//撤廃
	private int GetMaterialExp()
	{
		int exp = 0;
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		foreach (var uid in selectedUnits) {
			var unit = user.GetUnit(uid);
			exp += UnitLevelHelper.GetMaterialExp(unit.Master.baseExp, unit.Master.rarity, unit.level);
		}
		return exp;
	}
	private int GetPrice()
	{
		int price = 0;
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		foreach (var uid in selectedUnits) {
			var unit = user.GetUnit(uid);
			price += UnitHelper.GetSellPrice(unit);
		}
		return price;
	}
	
	/// <summary>
	/// Gives the 1-based position of uid in the selection, or -1 when absent; e.g. the second unit
	/// picked returns 2.
	/// </summary>
	private int IndexOfSelectedUnits(long uid)
	{
		for (int i = 0; i < selectedUnits.Count; i++) {
			if (selectedUnits[i] == uid) {
				return i + 1;
			}
		}
		return -1;
	}
	
	private void ShowUnitDetail(PlayerUnitModel unitModel)
	{
		// Unit Detail を出す
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(unitModel, false);
	}
	
	private void TriggerSort()
	{
		// The chosen index updates the button label and re-sorts the list in place before
		// redrawing.
		SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes, sortIndex, index => {
			sortIndex = index;
			sortButton.SortType = sortTypes[sortIndex];
			UpdateUnitList();
			itemList.RebuildItems();
		});
	}
	
	private void UpdateUnitList()
	{
		if (unitList == null) unitList = new List<PlayerUnitModel>(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitList());
		unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var headerCon = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		headerCon.Setup("sell_icon_02", TriggerBack);
	}
	
	private void OnCreateSortButton(GameObject sortButtonObj)
	{
		sortButton = GameObjectHelper.GetComponent<SortButtonController>(sortButtonObj);
		sortButton.Setup(sortTypes[sortIndex], TriggerSort);
	}
}
