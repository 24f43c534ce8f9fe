/*
 * Shows the player's emblems as a vertical list, fetching them from the server when the screen
 * activates and writing any change back when it deactivates. Activation loads emblems into the
 * shared user model, snapshots the equipped emblem id and lock flag, builds the item rows and
 * sizes the scroll area. The reset, lock and sort buttons change the user model or the row order
 * and then call RefleshViewByState to redraw the header. On deactivation the snapshot is compared
 * with the current user values, and an update request is sent only if either one differs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

// エンブレム一覧
public class EmblemListViewController : MenuViewController
{
	#region definition
	/// <summary>
	/// Row height used for both positioning and content length: the row at index 3 sits at y =
	/// -270, and 10 rows give a content length of 900.
	/// </summary>
	private const int itemSize = 90;
	private const float ScrollBarBtnDefaultSize = 16; // スクロールバーのサムの最低の高さ
	#endregion

	#region field
	[SerializeField] private GameObject anchorObj;
	[SerializeField] private GameObject sortBtnObj;
	[SerializeField] private GameObject resetBtnObj;
	[SerializeField] private GameObject lockBtnObj;
	[SerializeField] private tk2dSprite lockMarkSprite;
	[SerializeField] private tk2dSprite lockBtnLabelSprite;
	[SerializeField] private tk2dSprite sortBtnLabelSprite;
	[SerializeField] private GameObject lockLabel;
	[SerializeField] private TextMeshController equipeEmblemName;
	[SerializeField] private GameObject listAnchor;
	[SerializeField] private GameObject scrollBarObj;
	[SerializeField] private tk2dUIScrollableArea scrollArea;
	[SerializeField] private tk2dSlicedSprite scrollBarBtnSprite;
	[SerializeField] private tk2dSlicedSprite scrollBarBackSprite;
	private tk2dUIScrollbar scrollBar;
	[SerializeField] private tk2dSlicedSprite backSprite;
	private UIBrightnessController resetBtnBright;
	private UIBrightnessController lockBtnBright;
	private List<EmblemItemController> itemList;
	/// <summary>
	/// Equipped emblem id and lock flag captured after the server load, used by IsNeedUpdateEmblem
	/// to decide whether deactivation must send an update.
	/// </summary>
	private int beforeEmblemId;
	private byte beforeIsLockEmblem;
	/// <summary>
	/// Selects which ordering the next sort press applies; the press then toggles it, and the sort
	/// button label follows it.
	/// </summary>
	private SortType sortType;
	private enum SortType
	{
		None,
		Category,
		Created,
	}
	#endregion

	#region method
	// インスタンス作成時のコールバック
	public override void OnCreate() {
		base.OnCreate();
	}

	// アクティベート時のコールバック
	public override void OnActivated(Action whenFinished) {
		// 初期化
		itemList = new List<EmblemItemController>();
		resetBtnBright = GameObjectHelper.GetComponent<UIBrightnessController>(resetBtnObj);
		lockBtnBright = GameObjectHelper.GetComponent<UIBrightnessController>(lockBtnObj);
		UITouchController resetTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(resetBtnObj);
		resetTouch.onClick += TriggerReset;
		resetTouch.SetInputLockSecToShort();
		UITouchController lockTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(lockBtnObj);
		lockTouch.onClick += TriggerLockSwitch;
		lockTouch.SetInputLockSecToShort();
		UITouchController sortTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(sortBtnObj);
		sortTouch.onClick += TriggerSort;
		sortTouch.SetInputLockSecToShort();
		// Starts at Created, so the first sort press reapplies newest-first ordering and switches
		// the mode to Category.
		sortType = SortType.Created;
		scrollBar = scrollBarObj.GetComponent<tk2dUIScrollbar>();
		base.OnActivated(delegate {
			IObservable<Unit> observable = UniRxHelper.ReturnUnitDefault();
			// The chain runs only when subscribed below: the emblem list request's playerEmblems
			// and emblemId overwrite the user model before the Do step reads them.
			observable = observable
				.SelectMany(WWWHelper.RequestEmblemList())
				.Select(
					res => {
						PlayerEmblemBaseModel[] plays = res.playerEmblems;
						SingletonMonoBehaviour<UserManager>.Instance.User.LoadEmblems(plays);
						SingletonMonoBehaviour<UserManager>.Instance.User.emblemId = res.emblemId;
						return Unit.Default;
					});
			observable = observable.Do(_ => {
				// エンブレム選択前の状態を保存
				anchorObj.SetActive(true);
				// Taken after the server values are loaded, so later comparisons are against the
				// server state rather than stale local data.
				beforeEmblemId = SingletonMonoBehaviour<UserManager>.Instance.User.emblemId;
				beforeIsLockEmblem = SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem;

				// 一覧作成
				CreateList(CollectionHelper.ToList(SingletonMonoBehaviour<UserManager>.Instance.User.emblems.Values));

				// DebugManager
				SingletonMonoBehaviour<DebugManager>.Instance.AddPage(gameObject, "Emblem", DrawDebugMenu());
				SingletonMonoBehaviour<DebugManager>.Instance.SelectLastAddPage();

				// 状態によって見た目を変える
				RefleshViewByState();
				// Everything is marked read first, so the unread count pushed to the menu reflects
				// the emblems just shown.
				SingletonMonoBehaviour<UserManager>.Instance.User.ReadEmblemAll();
				SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnreadEmblemCount = SingletonMonoBehaviour<UserManager>.Instance.User.CountUnreadEmblems();
				Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);
				// The caller is notified only after the list is built; if the request fails,
				// CatchForReboot receives the error and this is not reached.
				Util.Invoke(whenFinished);
			});

			observable.Subscribe(_ => {
			}, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
		});
	}

	// エンブレム一覧作成
	private void CreateList(List<PlayerEmblemModel> list) {
		int count = 0;
		// Newest first, comparing createdAt in reverse.
		list.Sort((a, b) => b.createdAt.CompareTo(a.createdAt));
		itemList.Clear();
		foreach (PlayerEmblemModel playerEmblem in list) {
			// Ids of zero or below are excluded from the rows.
			if (playerEmblem.emblemId <= 0) {
				continue; // シードを除く
			}
			// Each row redraws the header when it reports a change, so equipping from a row
			// updates the name and reset button.
			EmblemItemController item = UIFactory.CreateEmblemItem(listAnchor.transform, playerEmblem, () => {
				RefleshViewByState();
			});
			item.transform.localPosition = Vector3.down * itemSize * count;
			itemList.Add(item);
			count++;
		}
		// Needs itemList to be filled first, since the content length is derived from its count.
		SettingScrollArea();
	}

	// エンブレムの情報を更新すべきかどうか
	private bool IsNeedUpdateEmblem() {
		// True when either the equipped id or the lock flag differs from the activation snapshot.
		return beforeEmblemId != SingletonMonoBehaviour<UserManager>.Instance.User.emblemId || beforeIsLockEmblem != SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem;
	}

	// 非アクティブ時のコールバック
	public override void OnDeactivated(Action _onDeactivatedComplete) {
		IObservable<Unit> observable = UniRxHelper.ReturnUnitDefault();
		// Without a change the chain is just the default unit, so deactivation proceeds with no
		// request.
		if (IsNeedUpdateEmblem()) {
			observable = observable
				.SelectMany(WWWHelper.RequestEmblemUpdate(SingletonMonoBehaviour<UserManager>.Instance.User.emblemId, SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem))
				.Select(_ => Unit.Default);
		}

		observable.Subscribe(_ => {
			// Base deactivation and debug page removal wait until any update request has
			// succeeded.
			base.OnDeactivated(() => {
				SingletonMonoBehaviour<DebugManager>.Instance.RemovePages(gameObject);
				Util.Invoke(_onDeactivatedComplete);
			});
		}, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
	}

	// ヘッダ作成時のコールバック
	private void OnCreateHeader(GameObject menuHeaderObj) {
		MenuTitleCotroller menuTitleCotroller = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menuTitleCotroller.Setup("menu_sub_title_emblem_01", TriggerBack, -10f);
	}

	// ソートボタンを押した
	private void TriggerSort() {
		if (itemList.Count <= 0) {
			return;
		}
		// Category mode orders by SortId ascending; otherwise newest CreatedTime first, with
		// SortId breaking ties.
		if (sortType == SortType.Category) {
			itemList.Sort((a, b) => a.SortId - b.SortId);
		} else {
			// 作成日順ソート付きソート
			itemList.Sort((a, b) => {
				int sortTime = b.CreatedTime.CompareTo(a.CreatedTime);
				if (sortTime == 0) {
					return a.SortId - b.SortId;
				}
				return sortTime;
			});
		}

		SortList();
		// Toggled after sorting, so the mode just applied is not the one stored.
		sortType = sortType == SortType.Category ? SortType.Created : SortType.Category;

		// 状態によって見た目を変える
		RefleshViewByState();
	}

	// リスト並び換え
	private void SortList() {
		int count = 0;
		foreach (EmblemItemController item in itemList) {
			// Rows with ids of zero or below are destroyed; the others are restacked by itemSize
			// in their new order.
			if (item.EmblemId <= 0) {
				itemList.Remove(item);
				Destroy(item.gameObject);
				continue; // シードを除く
			}
			item.gameObject.transform.localPosition = Vector3.down * itemSize * count;
			count++;
		}
	}

	// リセットボタンを押した
	private void TriggerReset() {
		// An id of 0 counts as nothing equipped, because RefleshViewByState tests emblemId > 0.
		SingletonMonoBehaviour<UserManager>.Instance.User.emblemId = 0;
		RefleshViewByState();
	}

	// ロック切替ボタンを押した
	private void TriggerLockSwitch() {
		// A value of 1 becomes 0, and any other value becomes 1.
		SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem = SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem == 1 ? (byte)0 : (byte)1;
		RefleshViewByState();
	}

	// 状態に併せて見た目を更新
	private void RefleshViewByState() {
		// The equipped state shows the master name and enables the reset button at full
		// brightness; otherwise text entry 24009 is shown and reset is disabled at half
		// brightness.
		bool isEquip = SingletonMonoBehaviour<UserManager>.Instance.User.emblemId > 0;
		bool isLock = SingletonMonoBehaviour<UserManager>.Instance.User.isLockEmblem == 1;
		equipeEmblemName.Text = isEquip ? EmblemMasterManager.Instance.GetName(SingletonMonoBehaviour<UserManager>.Instance.User.emblemId) : TextHelper.Get(24009);
		GameObjectHelper.GetComponentWithAssert<BoxCollider>(resetBtnObj).enabled = isEquip;
		resetBtnBright.SetBrightness(isEquip ? 1.0f : 0.5f);
		lockLabel.SetActive(isLock);
		if (isLock) {
			lockBtnLabelSprite.SetSprite("menu_emblem_font_03");
			lockMarkSprite.SetSprite("menu_emblem_icon_padlock_01");
			equipeEmblemName.TextMesh.color = new Color32(0xFF, 0xD6, 0x3F, 0xFF);
		} else {
			lockBtnLabelSprite.SetSprite("menu_emblem_font_04");
			lockMarkSprite.SetSprite("menu_emblem_icon_padlock_02");
			equipeEmblemName.TextMesh.color = Color.white;
		}
		// The sort label is chosen from the mode the next press will apply.
		if (sortType == SortType.Category) {
			sortBtnLabelSprite.SetSprite("menu_emblem_font_01");
		} else {
			sortBtnLabelSprite.SetSprite("menu_emblem_font_02");
		}
	}

	// スクロール領域の設定
	private void SettingScrollArea() {
		// Example: 10 rows give 900; with a visible length of 450 the bar is shown and the thumb
		// ratio is 0.5.
		scrollArea.ContentLength = itemList.Count * itemSize;
		if (scrollArea.ContentLength > scrollArea.VisibleAreaLength) {
			scrollBarObj.SetActive(true);
			float percentage = scrollArea.VisibleAreaLength / scrollArea.ContentLength;
			// Both bar sprites first grow by the screen's extra height, and then the thumb is
			// scaled by the visible-to-content ratio.
			scrollBarBackSprite.dimensions = new Vector2(scrollBarBackSprite.dimensions.x, scrollBarBackSprite.dimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight);
			scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x, scrollBarBtnSprite.dimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight);
			scrollBar.scrollBarLength = scrollArea.VisibleAreaLength;
			scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x, scrollBarBtnSprite.dimensions.y * percentage);
			scrollBar.thumbLength = scrollBarBtnSprite.dimensions.y;
			// A thumb of 16 or less is raised to 16 so it stays grabbable.
			if (scrollBar.thumbLength <= ScrollBarBtnDefaultSize) {
				scrollBar.thumbLength = ScrollBarBtnDefaultSize;
				scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x, ScrollBarBtnDefaultSize);
			}
		} else {
			scrollBarObj.SetActive(false);
		}
		// The background grows by the extra screen height whether or not the bar is shown.
		backSprite.dimensions = new Vector2(backSprite.dimensions.x, backSprite.dimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight);
	}
	
	// DebugManager表示処理
	private Action DrawDebugMenu() {
		return () => {
			// The debug button is drawn only while input is enabled.
			if (!SingletonMonoBehaviour<InputManager>.Instance.IsInputEnable) {
				return;
			}
			if (GUILayout.Button("Show EquipDialog")) {
				// Builds a model with emblem id 1 just to open the equip dialog; the dialog's
				// result is ignored.
				PlayerEmblemModel model = new PlayerEmblemModel {
					emblemId = 1
				};
				SingletonMonoBehaviour<DialogManager>.Instance.ShowEmblemEquipDialog(model).Subscribe(res => {
				});
			}
		};
	}
	#endregion
}
