/*
 * Lists every owned unit so the player can pick the base unit for a compound. Each activation
 * rebuilds and sorts the list; the first one sets up the item list through Init, later ones
 * refresh its count and rebuild. Units in a deck that is playing, and units at max level, are
 * masked and get no touch handler. Touching an unmasked unit stores its uid in the menu manager's
 * LastSelectedCompoundUid and pushes the material select view, which reads that uid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UnitCompoundViewController : MenuViewController
{
	private const int LIST_UNIT_SORTING_ORDER = 4;

	// steup obj

	[SerializeField]
	private GameObject itemListObj;
	private ItemListController itemList;

	static readonly Types.SortType[] sortTypes = new Types.SortType[] {
		Types.SortType.Uid,
		Types.SortType.Seq,
		Types.SortType.Level,
		Types.SortType.Elem,
		Types.SortType.Rank,
		Types.SortType.Star,
		Types.SortType.Hp, 
		Types.SortType.Ap,
		Types.SortType.Atk, 
		Types.SortType.Def
	};

	private int selectedDeckIndex = -1;
	private long selectedUid = Constants.INVALID_UNIT_UID;

	/// <summary>
	/// Lets Init run once; later activations only refresh the existing items.
	/// </summary>
	private bool isInitialized = false;

	private List<PlayerUnitModel> unitList;

	protected void Awake()
	{
		this.itemList = this.itemListObj.GetComponent<ItemListController>();
	}

	private GameObject CreateUnitIcon()
	{
		var unitIcon = UIFactory.CreateUnitIcon();
		unitIcon.SortingOrder = LIST_UNIT_SORTING_ORDER;

		return unitIcon.gameObject;
	}

	private void Init()
	{
		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
		// Mask can be set by either rule below, so the touch handler is decided only after both
		// have run.
		itemList.Setup(this.unitList.Count, CreateUnitIcon, delegate(GameObject obj, int index) {
			var unitIcon = obj.GetComponent<UnitIconController>();
			var unit = unitList[index];

			unitIcon.SetUnit(unit);

			int deckId = user.GetDeckId(unit.id);
			if (deckId != Constants.InvalidDeckId)
			{
				unitIcon.SetDeckedMark(deckId, user.GetDeck(deckId).Rescue);
				if(user.GetDeck(deckId).IsPlaying)
				{
					unitIcon.Mask = true;
				}
			}

			if (unit.IsLevelMax)
			{
				unitIcon.Mask = true;
			}

			if (!unitIcon.Mask)
			{
				unitIcon.OnTouch = () => { this.OnUnitSelected(unitIcon); };
			}
			unitIcon.OnHold = () => { this.ShowUnitDetail(unit); };
			unitIcon.SetLabelTypeBySortType(sortTypes[this.sortIndex]);
		}, null);

		this.isInitialized = true;
	}

	public override void OnActivated(System.Action whenFinished)
	{
		this.UpdateUnitList();

		if (!this.isInitialized)
		{
			this.Init ();
		}
		else
		{
			// The count is updated before the rebuild so the list matches the newly read unit
			// list.
			itemList.Refresh(this.unitList.Count);
			itemList.RebuildItems();
		}

		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		// Shows the owned unit count against the user's unitBox capacity.
		ownedCount.SetCount(string.Format("{0}/{1}", unitList.Count, user.unitBox));

		base.OnActivated(whenFinished);
	}

	public override void OnDeactivated(System.Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	// event

	private void OnUnitSelected(UnitIconController unitIcon)
	{
		if (unitIcon.Mask) {
			return;
		}

		// Must be set before pushing the view, since the select view reads it when activated.
		SubInstanceOf<MenuSceneController, MenuManager>.Instance.LastSelectedCompoundUid = unitIcon.UnitModel.id;

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();

		Navigation.PushView(MenuFactory.CreateUnitCompoundSelectView , null);
	}

	private void ShowUnitDetail(PlayerUnitModel unitModel)
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(unitModel, true, null);
	}

	private void UpdateUnitList()
	{
		// Reads the full unit list again on each call, so units used up in a compound drop out.
		this.unitList = new List<PlayerUnitModel>(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitList());
		unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}

	// sortbutton
	
	private int sortIndex = 0;

	void TriggerSort()
	{
		// ソートボタンを押した時
		SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes,sortIndex, (int index) => {
			this.sortIndex = index;
			this.sortButton.SortType = sortTypes[this.sortIndex];
			this.UpdateUnitList();
			this.itemList.RebuildItems();
		});
	}

	// init header

	private MenuTitleCotroller headerTitle;

	void OnCreateHeader(GameObject menuHeaderObj) {

		this.headerTitle = menuHeaderObj.GetComponent<MenuTitleCotroller>();
		this.headerTitle.Setup("unit_synthesis_title_01",this.TriggerBack,-10);
	}

	private SortButtonController sortButton;

	void OnCreateSortButton(GameObject sortButtonObj)
	{
		this.sortButton = sortButtonObj.GetComponent<SortButtonController>();
		this.sortButton.Setup(sortTypes[this.sortIndex],this.TriggerSort,false);
	}

	// 所持ユニット

	private UIMenuCountController ownedCount;

	void OnCreateOwnedCount(GameObject obj)
	{
		this.ownedCount = obj.GetComponent<UIMenuCountController>();
	}
}
