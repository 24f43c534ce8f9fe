/*
 * Lists the player's units so one can be picked for evolution. OnActivated copies and sorts the
 * user's unit list and fills the item list with icons. Units in a playing deck or with no evolved
 * form are masked, and touching an evolvable unit opens the confirm view with SetupEvolve for that
 * unit. The sort dialog updates sortIndex, re-sorts and rebuilds the list. The header, sort button
 * and owned-count components arrive through the OnCreate callbacks, and ownedCount must be set
 * before OnActivated uses it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;

public class UnitEvolveViewController : MenuViewController 
{
	#region constants
	/// <summary>
	/// sortIndex and the index returned by the sort dialog both point into this array.
	/// </summary>
	static readonly Types.SortType[] sortTypes = {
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

	const int LIST_UNIT_SORTING_ORDER = 4;
	#endregion

	#region UI parameters
	[SerializeField]
	GameObject itemListObj;
	#endregion

	// components
	ItemListController itemList;
	UIMenuCountController ownedCount;
	SortButtonController sortButton;

	// state
	int sortIndex = 0;
	long selectedUid = Constants.INVALID_UNIT_UID;
	List<PlayerUnitModel> unitList;

	void Awake()
	{
		itemList = GameObjectHelper.GetComponent<ItemListController>(itemListObj);
	}

	GameObject CreateUnitIcon()
	{
		var obj = UIFactory.CreateUnitIcon();
		obj.SortingOrder = LIST_UNIT_SORTING_ORDER;
		return obj.gameObject;
	}

	public override void OnActivated(System.Action whenFinished)
	{
		// setup unitlist
		UpdateUnitList();

		var user = SingletonMonoBehaviour<UserManager>.Instance.User;

		// This callback runs for each icon index and binds the icon to unitList[index] as it is
		// currently sorted.
		itemList.Setup(unitList.Count, CreateUnitIcon,
			delegate(GameObject obj, int index) {
				var unitIcon = GameObjectHelper.GetComponent<UnitIconController>(obj);
				var unit = unitList[index];
				UnitMasterModel evolvedUnitMaster = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit (unit.unitId);
				unitIcon.SetUnit (unit);

				int deckId = user.GetDeckId (unit.id);
				// Decked units get a deck mark, and units in a deck that is playing are masked.
				if (deckId != Constants.InvalidDeckId) {
					unitIcon.SetDeckedMark (deckId, user.GetDeck (deckId).Rescue);

					if (user.GetDeck (deckId).IsPlaying) {
						unitIcon.Mask = true;
					}
				}

				// 進化できる子以外はマスクする
				if (!unitIcon.Mask) {
					// Masked icons get no touch action here. Units with no evolved form are masked
					// and only play the cancel sound.
					if (evolvedUnitMaster != null) {
						unitIcon.OnTouch = delegate() {
							SingletonMonoBehaviour<SoundManager> .Instance.PlayOK ();

							Navigation.PushView (MenuFactory.CreateUnitEvolveConfirmView,
								(MenuViewController menu) => (menu as UnitEvolveConfirmViewController).SetupEvolve (unit));
						};
					} else {
						unitIcon.Mask = true;
						unitIcon.OnTouch = () => SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel ();
					}
				}

				// Holding an icon opens the unit detail even when the icon is masked.
				unitIcon.OnHold = () => { ShowUnitDetail (unit); };
				unitIcon.SetLabelTypeBySortType (sortTypes [sortIndex]);
			}, null);

		// Shows the number of listed units over the user's unit box capacity.
		ownedCount.SetCount (string.Format("{0}/{1}", unitList.Count, user.unitBox));

		base.OnActivated (whenFinished);
	}

	public override void OnDeactivated(System.Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	void ShowUnitDetail(PlayerUnitModel unitModel)
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(unitModel, true);
	}

	void UpdateUnitList()
	{
		// The user's list is copied only once. Later calls re-sort that same copy.
		if(null == unitList) {
			unitList = new List<PlayerUnitModel>(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitList());
		}

		unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}

	#region Event Handler
	void TriggerSort()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes, sortIndex,
			(int index) => {
			// The sort button and the list are updated after sortIndex so they reflect the newly
			// chosen sort.
			this.sortIndex = index;
			sortButton.SortType = sortTypes[sortIndex];

			UpdateUnitList();
			itemList.RebuildItems();
		});
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menuTitle = GameObjectHelper.GetComponent<MenuTitleCotroller> (menuHeaderObj);
		menuTitle.Setup ("unit_evolve_icon_02", TriggerBack, -10.0f);
	}

	void OnCreateSortButton(GameObject sortButtonObj)
	{
		sortButton = GameObjectHelper.GetComponent<SortButtonController>(sortButtonObj);
		sortButton.Setup(sortTypes[sortIndex], TriggerSort);
	}

	void OnCreateOwnedCount(GameObject obj)
	{
		ownedCount = GameObjectHelper.GetComponent<UIMenuCountController>(obj);
	}
	#endregion
}
