/*
 * Shows the player's units in a scrolling list with two modes: the box and the stock. Awake wires
 * the two tab buttons, and OnActivated opens box mode. Each mode copies the user's list on first
 * use, sorts it by the current sort type and hands its count and a fill callback to the item list,
 * which fills icons by index. The active tab's disabled collider records which mode is shown.
 * Embodying a stock unit calls the server, drops both cached lists and rebuilds stock mode.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UnitBoxViewController : MenuViewController
{
	// Object 
	[SerializeField]
	private GameObject itemListObj;
	private ItemListController itemList;

	[SerializeField]
	private GameObject boxButtonObj;
	private UITouchController boxButtonTouch;
	private UIBrightnessController boxButtonBrightness;
	[SerializeField]
	private GameObject stockButtonObj;
	private UITouchController stockButtonTouch;
	private UIBrightnessController stockButtonBrightness;

	private UIMenuCountController ownedCount;

	private SortButtonController sortButton;

	/// <summary>
	/// Choices passed to the sort dialog; sortIndex points into this array, so Uid is the default
	/// and any index the dialog returns must lie in 0..9.
	/// </summary>
	private static readonly Types.SortType[] sortTypes = {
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
	private int sortIndex = 0;


	// Work
	private const Int32 LIST_UNIT_SORTING_ORDER = 4;
	/// <summary>
	/// Cached copies of the user's lists; null means the next Update call copies them again.
	/// </summary>
	private List<PlayerUnitModel> unitList;
	private List<PlayerUnitModel> stockUnitList;
	private long    selectedUid = Constants.INVALID_UNIT_UID;
	private MenuTitleCotroller headerTitle;



	private void Awake()
	{
		// Setup object
		this.itemList = GameObjectHelper.GetComponent<ItemListController>(this.itemListObj);
		this.boxButtonTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.boxButtonObj);
		this.boxButtonBrightness = GameObjectHelper.GetComponent<UIBrightnessController>(this.boxButtonObj);
		this.stockButtonTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.stockButtonObj);
		this.stockButtonBrightness = GameObjectHelper.GetComponent<UIBrightnessController>(this.stockButtonObj);


		// Events
		this.boxButtonTouch.onClick += this.TriggerBox;
		this.boxButtonTouch.SetInputLockSecToShort();
		this.stockButtonTouch.onClick += this.TriggerStock;
		this.stockButtonTouch.SetInputLockSecToShort();
	}


	private GameObject CreateUnitIcon()
	{
		UnitIconController unitIcon = UIFactory.CreateUnitIcon();
		unitIcon.SortingOrder = LIST_UNIT_SORTING_ORDER;
		return unitIcon.gameObject;
	}

	public override void OnActivated(Action whenFinished)
	{	
		this.SetupBox();

		base.OnActivated(whenFinished);
	}

	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}
	private void TriggerBox()
	{
		this.SetupBox();
	}
	private void TriggerStock()
	{
		this.SetupStock();
	}

	public void SetupBox()
	{
		this.UpdateUnitList();

		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;

		// The third argument fills a created icon for one list index; the touch handler captures
		// that index and passes the whole sorted list to the detail view.
		this.itemList.Setup(
			this.unitList.Count,
			this.CreateUnitIcon,
			(GameObject obj, int index) => {
				UnitIconController unitIcon = GameObjectHelper.GetComponent<UnitIconController>(obj);
				PlayerUnitModel unit = this.unitList[index];
				unitIcon.SetUnit(unit);

				// DeckのMark
				Int32 deckId = user.GetDeckId(unit.id);
				// Only units that belong to a deck get the mark, along with that deck's Rescue
				// value.
				if(deckId != Constants.InvalidDeckId)
				{
					unitIcon.SetDeckedMark(deckId,user.GetDeck(deckId).Rescue);
				}

				unitIcon.OnTouch = () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();

					MenuUIManager menuUIManager = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance;
					menuUIManager.ShowUnitDetail(
						this.unitList,
						index,
						true,
						null);
				};
				// Sort Labelの変更
				unitIcon.SetLabelTypeBySortType(sortTypes[sortIndex]);
			},
			null
		);

		// Shows owned against capacity, e.g. "12/50".
		this.ownedCount.SetCount(string.Format("{0}/{1}", unitList.Count, user.unitBox));

		// The active tab is dimmed to half brightness and its collider disabled so it can't be
		// pressed again; TriggerSort reads the box collider to tell which mode is shown.
		this.boxButtonBrightness.SetBrightness(0.5f);
		this.boxButtonObj.GetComponent<Collider>().enabled = false;
		this.stockButtonBrightness.SetBrightness(1f);
		this.stockButtonObj.GetComponent<Collider>().enabled = true;

		this.sortButton.SortType = sortTypes[sortIndex];
		this.ReSetHeader("unit_box_icon_01");
	}


	public void SetupStock()
	{
		this.UpdateStockUnitList();

		this.itemList.Setup(
			stockUnitList.Count,
			CreateUnitIcon,
			(GameObject obj, int index) => {
				UnitIconController unitIcon = GameObjectHelper.GetComponent<UnitIconController>(obj);
				PlayerUnitModel unit = this.stockUnitList[index];
				unitIcon.SetUnit(unit);

				unitIcon.OnTouch = () => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();

					// With the box full, e.g. 50 of 50, only an info dialog appears; otherwise the
					// player confirms before embodying.
					if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox()) {
						SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(7001), TextHelper.Get(7002), () => {});

						return;
					} else {
						SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(TextHelper.Get(18031), TextHelper.Get(18032), () => {
							this.EmbodyUnit(unit);
							}, null, true);
					}
				};
				// Holding opens the detail view for this single unit.
				unitIcon.OnHold = () => {
					MenuUIManager menuUIManager = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance;
					menuUIManager.ShowUnitDetail(
						unit,
						true,
						null);
					};
			},
			null
		);

		// Stock mode shows a bare count with no capacity.
		this.ownedCount.SetCount(stockUnitList.Count.ToString());

		this.boxButtonBrightness.SetBrightness(1f);
		this.boxButtonObj.GetComponent<Collider>().enabled = true;
		this.stockButtonBrightness.SetBrightness(0.5f);
		this.stockButtonObj.GetComponent<Collider>().enabled = false;

		this.sortButton.SortType = sortTypes[sortIndex];
		this.ReSetHeader("unit_box_icon_02");
	}
	private void EmbodyUnit(PlayerUnitModel unit)
	{
		Action<bool> attempt = null;	// 無名関数が自分自身を参照できるように変数に代入してから使う
		attempt = retry =>
		{
			// 通信に伴うDisable
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
			// retry is false on the first call and true when started from the retry dialog.
			WWWHelper.RequestEmbody(unit.id,
				// OnSuccess
				() =>
				{
					// 通信に伴うEnable
					SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
					// Both caches are dropped so the next Update call copies fresh lists from the
					// user model before stock mode is rebuilt.
					ClearUnitList();
					SetupStock();

				},
				// OnError
				errorCode =>
				{
					// 通信に伴うEnable
					SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
					SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry",
					() =>
					{
						attempt(true);
					},
					() =>
					{
						// Declining the retry clears the OperationManager.
						SingletonMonoBehaviour<OperationManager>.Instance.Clear();
					}, true);
				}, retry);
		};
		attempt(false);
	}

	private void ClearUnitList()
	{
		this.unitList = null;
		this.stockUnitList = null;
	}

	private void UpdateUnitList()
	{
		if(this.unitList == null)
		{
			this.unitList = new List<PlayerUnitModel>(
				SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitList());
		}
		// Sorting runs on every call, not just after a copy, so a changed sortIndex takes effect
		// on the cached list.
		this.unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}
	private void UpdateStockUnitList()
	{
		if (this.stockUnitList == null)
		{
			this.stockUnitList = new List<PlayerUnitModel>(
				SingletonMonoBehaviour<UserManager>.Instance.User.GetStockUnitList());
		}
		this.stockUnitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}
	private void TriggerSort()
	{


		SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes, sortIndex, index => {
			this.sortIndex = index;
			this.sortButton.SortType = sortTypes[this.sortIndex];
			// A disabled box collider means box mode is shown. RebuildItems reuses the existing
			// fill callbacks, which index into the list just re-sorted.
			if (!this.boxButtonObj.GetComponent<Collider>().enabled)
			{
				this.UpdateUnitList();
			}
			else 
			{
				this.UpdateStockUnitList();
			}
			this.itemList.RebuildItems();
		});
	}


	// ヘッダー作成
	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		// This header, sortButton and ownedCount are set only by these creation callbacks;
		// SetupBox and SetupStock use all three, so these callbacks must run before either setup
		// method.
		this.headerTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		this.headerTitle.Setup(
			"unit_box_icon_01",
			this.TriggerBack,
			-10f);
	}
	private void ReSetHeader(string titleName)
	{
		// Swaps the title and places it at x = -700.
		this.headerTitle.HeaderChange(titleName,new Vector3(-700f,0f,0f));
	}
	private void OnCreateSortButton(GameObject sortButtonObj)
	{
		this.sortButton = GameObjectHelper.GetComponent<SortButtonController>(sortButtonObj);
		this.sortButton.Setup(sortTypes[this.sortIndex], this.TriggerSort, false);
	}
	private void OnCreateOwnedCount(GameObject obj)
	{
		this.ownedCount = GameObjectHelper.GetComponent<UIMenuCountController>(obj);
	}
}
