/*
 * Lets the player choose items for creating or reincarnating a map, with the items shown as
 * draggable icons in a scrolling list, and sends the create request. OnCreate caches components,
 * builds the create-item list and registers a drag callback that keeps the selected items in
 * mapItemMasters. Setup then binds the banners and tabs to a player map. OnActivated opens the
 * gauge overlay. When the gauge completes, the drag is locked and the confirm overlay opens;
 * cancelling returns to the gauge. Confirming calls CreateMap, which updates the user data from
 * the response and swaps to the create or reincarnate view.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// マップ選択・アイテム選択View
/// </summary>
public class MapSelectItemViewController : MenuViewController {

	/// <summary>
	/// Horizontal spacing per icon in the list. Icon n is placed at x = n * 88, so the third icon
	/// sits at 176, and the scroll length is count * 88.
	/// </summary>
	private const int iconSize = 88;

	/// <summary>
	/// The two tab trigger methods swap these values, so the selected tab gets TabFlont_ZPos and
	/// the other tab gets TabBack_ZPos.
	/// </summary>
	private const float TabBack_ZPos	= 0.1f;
	private const float TabFlont_ZPos	= -0.1f;

	/// <summary>
	/// 一覧表示用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject ItemAnchor;

	/// <summary>
	/// Its local x is passed to the name toast as the list's scroll offset when an icon is tapped.
	/// </summary>
	[SerializeField]
	private GameObject ItemContent;

	/// <summary>
	/// 一覧表示用頂点オフセットスクロールコントローラ
	/// </summary>
	[SerializeField]
	private tk2dUIScrollableArea itemArea;

	/// <summary>
	/// バナー一式表示用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject group1;

	/// <summary>
	/// ドラッグ制御コントローラ
	/// </summary>
	[SerializeField]
	private MapSelectItemDragController dragController;

	/// <summary>
	/// アイテム無し表示
	/// </summary>
	[SerializeField]
	private TextMesh noItemLabel;

	/// <summary>
    /// アイテム名表示
    /// </summary>
    [SerializeField]
    private GameObject NameToastObj;

    /// <summary>
    /// Fetched from NameToastObj in OnCreate and used by the icon callbacks in both list builders.
    /// </summary>
    private UINameToast NameToast;

    /// <summary>
    /// 作成用のアイテム一覧タブ
    /// </summary>
    [SerializeField]
    private GameObject createItemObj;

    /// <summary>
    /// 再生用のアイテム一覧タブ
    /// </summary>
    [SerializeField]
    private GameObject reincarnateItemObj;

    /// <summary>
    /// Setup gives these touch controllers trigger messages named after TriggerReincarnateItems and
    /// TriggerCreateItems, so renaming those methods breaks tab switching.
    /// </summary>
    private UITouchController createItemTouch;
    private UITouchController reincarnateItemTouch;

    /// <summary>
    /// The active tab is drawn at brightness 1.0 and the inactive tab at 0.5.
    /// </summary>
    private ColoredObjectCollection createItemColor;
    private ColoredObjectCollection reincarnateItemColor;

    [SerializeField]
    private GameObject itemParentObj;
    /// <summary>
    /// OnActivated is called on each tab switch so that the rebuilt list slides in.
    /// </summary>
    private MenuInOutSlideController itemParentSlideIn;

	/// <summary>
	/// Each overlay is set while it is shown and set to null after Hide, so OnDeactivated only
	/// hides the one that is still open.
	/// </summary>
	private MapCreateGaugeUIController overlayCreate;
	private MapCreateConfirmUIController overlayConfirm;

	/// <summary>
	/// 多重アクセス回避フラグ
	/// </summary>
	private bool isStartRoutine = false;

	/// <summary>
	/// Both banners are looked up under group1 in OnCreate. Setup slides them 640 units apart in
	/// opposite directions.
	/// </summary>
	private MapBaseDetailBannerController detail;
	private MapEstimateBannerController estimate;

	/// <summary>
	/// Set by Setup from a non-null model. When Setup gets null, baseMap stays null and CreateMap
	/// sends map id 0.
	/// </summary>
	private PlayerMapModel  playerMap;
	private PlayerMapBaseModel baseMap;
	/// <summary>
	/// The items currently in the drag area, replaced by the drag controller's callback. It starts
	/// empty, so the confirm step works with no selection.
	/// </summary>
	private ItemMasterModel[]	mapItemMasters;

	/// <summary>
	/// Number of icons listed in the current tab, reset on each rebuild. The story check in
	/// Routine_AfterActivated reads it.
	/// </summary>
	private int mapItemNum;

	/// <summary>
	/// True while a banner slide tween runs. It makes both banner callbacks ignore taps until
	/// Complete resets it.
	/// </summary>
	private bool bannerMove = false;

	/// <summary>
	/// 画面作成時に呼ばれる
	/// </summary>
	public override void OnCreate () {
		// Banners must be found before Setup, which positions them and registers their tap
		// callbacks.
		this.detail 	= this.group1.GetComponentInChildren<MapBaseDetailBannerController>();
        this.estimate   = this.group1.GetComponentInChildren<MapEstimateBannerController>();

        GameObjectHelper.GetComponent<UITouchController>(this.createItemObj, out this.createItemTouch);
        GameObjectHelper.GetComponent<UITouchController>(this.reincarnateItemObj, out this.reincarnateItemTouch);
        GameObjectHelper.GetComponent<ColoredObjectCollection>(this.createItemObj, out this.createItemColor);
        GameObjectHelper.GetComponent<ColoredObjectCollection>(this.reincarnateItemObj, out this.reincarnateItemColor);

        GameObjectHelper.GetComponent<MenuInOutSlideController>(this. itemParentObj, out this.itemParentSlideIn);

        // Both tabs stay hidden until Setup decides whether the map can be reincarnated.
        this.reincarnateItemObj.SetActive(false);
        this.createItemObj.SetActive(false);

        //	まずは作成用タブを表示
        this.SetCreateItemList();
        // ドラッグ領域から現在ドラッグ中アイテムを抜いたリストを取得する
        this.mapItemMasters = new ItemMasterModel[0];
        // The drag controller reports the full list of selected items on each change. It is kept
        // for the request and the confirm flags, and mirrored into the estimate banner.
        this.dragController.SetItemUpdate((ItemMasterModel[] itemMasters) => {
            this.mapItemMasters = itemMasters;
            this.estimate.SetItems(itemMasters);
        });

        // The toast starts hidden and is shown only when an icon is tapped.
        GameObjectHelper.GetComponent<UINameToast>(this.NameToastObj, out this.NameToast);
        this.NameToastObj.SetActive(false);
	}

	/// <summary>
	/// Called by iTween through the "oncomplete" message sent to this GameObject, so the method
	/// name must stay "Complete".
	/// </summary>
	private void Complete()
    {
        bannerMove = false;
    }

	/// <summary>
	/// ロジック用データから取り込み
	/// </summary>
	/// <param name="model">Model.</param>
	public void Setup (PlayerMapModel model)
    {
        // The detail banner starts off-screen at -640 so the estimate banner is the one in view.
        this.detail.transform.localPosition = new Vector3(-640.0f, 0, 0);

        if (model != null)
        {
            this.playerMap = model;
            this.baseMap = model.map;
            // A tap on the detail banner slides it back to -640 and slides the estimate banner to
            // 0.
            this.detail.Setup(this.baseMap, delegate {
                
                if (bannerMove == true)
                {
                    return;
                }
                
                // Only this tween carries the oncomplete hook. Both tweens last 0.3 s, so the flag
                // is cleared when both finish.
                iTween.MoveTo(this.detail.gameObject, iTween.Hash(
                    "islocal", true,
                    "position", new Vector3(-640, 0f, 0f),
                    "time", 0.3f,
                    "oncomplete", "Complete",
                    "oncompletetarget", this.gameObject,
                    "easeType", "linear"));
                
                iTween.MoveTo(this.estimate.gameObject, iTween.Hash(
                    "islocal", true,
                    "position", new Vector3(0, 0f, 0f),
                    "time", 0.3f,
                    "easeType", "linear"));

                this.bannerMove = true;
            }, true);

            // A tap on the estimate banner slides the detail banner to 0 and pushes the estimate
            // banner to 640, swapping which banner is visible.
            this.estimate.Setup(this.baseMap, delegate{

                if (bannerMove == true)
                {
                    return;
                }

                iTween.MoveTo(this.detail.gameObject, iTween.Hash(
                    "islocal", true,
                    "position", new Vector3(0, 0f, 0f),
                    "time", 0.3f,
                    "oncomplete", "Complete",
                    "oncompletetarget", this.gameObject,
                    "easeType", "linear"));
                
                iTween.MoveTo(this.estimate.gameObject, iTween.Hash(
                    "islocal", true,
                    "position", new Vector3(640f, 0f, 0f),
                    "time", 0.3f,
                    "easeType", "linear"));

                this.bannerMove = true;
            });


            // Tabs are shown only when the map level is at least map_ReincarnateMinLevel and the
            // pattern's reincarnateType is not Normal. For example, with a minimum of 10, a level
            // 12 map of a non-Normal pattern shows both tabs, while a level 9 map shows none.
            int reincarnateType = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(this.baseMap.mapPattern).reincarnateType;
            if (this.baseMap.mapLevel >= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_ReincarnateMinLevel && reincarnateType != (int)ReincarnateType.Normal)
            {
                // Initial state matches the create list built in OnCreate: the create tab's
                // collider is off so it cannot be re-tapped, and the reincarnate tab is dimmed.
                this.reincarnateItemTouch.triggerMessage = "TriggerReincarnateItems";
                this.reincarnateItemTouch.SetInputLockSecToShort();
                this.createItemTouch.triggerMessage = "TriggerCreateItems";
                this.createItemTouch.SetInputLockSecToShort();
                this.reincarnateItemColor.SetBrightness(0.5f);
                this.createItemObj.GetComponent<Collider>().enabled = false;
                this.reincarnateItemObj.SetActive(true);
                this.createItemObj.SetActive(true);
            } else {
                this.reincarnateItemObj.SetActive(false);
                this.createItemObj.SetActive(false);
            }
        }
        else {
            // With no model, both tabs are hidden and the estimate banner is set up with no map
            // and no callback.
            this.reincarnateItemObj.SetActive(false);
            this.createItemObj.SetActive(false);
            this.estimate.Setup(null, null);
        }
	}

	/// <summary>
	/// 画面起動時に呼ばれる
	/// </summary>
	/// <param name="whenFinished">画面起動監視時に呼ばれる</param>
	public override void OnActivated (Action whenFinished) {
		// The gauge overlay opens before the base activation, so it is already up when the view
		// finishes appearing.
		this.ShowMapCreate();
		base.OnActivated(() => {
			Util.Invoke(whenFinished);
			StartCoroutine(this.Routine_AfterActivated());
		});
	}

	/// <summary>
	/// Story 504 plays only if the predicate finds mapItemNum &gt; 0, that is, only when the
	/// current list has at least one item.
	/// </summary>
	private IEnumerator Routine_AfterActivated()
    {
		yield return SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(
			new TheaterStoryTriggerChecker(504, (story) => this.mapItemNum > 0) // マップ作成画面表示時(作成可能なアイテムあり)
		);
	}

	/// <summary>
	/// 画面離脱を監視
	/// </summary>
	/// <param name="whenFinished">画面離脱時に呼ばれる</param>
	public override void OnDeactivated(Action whenFinished) {
		// Hides whichever overlay is still open so it does not stay on screen after leaving the
		// view.
		if (this.overlayCreate != null) {
			this.overlayCreate.Hide();
		}
		if (this.overlayConfirm != null) {
			this.overlayConfirm.Hide();
		}
		base.OnDeactivated(whenFinished);
	}

	/// <summary>
	/// Gauge and confirm overlays alternate. Completing the gauge hides it, locks the list drag so
	/// the selection is fixed, and opens the confirm.
	/// </summary>
	void ShowMapCreate () {
		this.overlayCreate = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowMapCreateGauge();
		this.overlayCreate.Setup(delegate {
			this.overlayCreate.Hide();
			this.overlayCreate = null;

			//	リストのドラッグも無効化
			this.dragController.LockItemDrag();
			this.ShowMapCreateConfirm();
		});
	}

	/// <summary>
	/// The confirm overlay is hidden and released before the request starts. The coin flag travels
	/// as a byte, 1 or 0.
	/// </summary>
	void CreateMap (bool coin) {

		this.overlayConfirm.Hide();
		this.overlayConfirm = null;

		var request = new MapOperation.MapCreateRequest();
		// Map id 0 is sent when no base map was given by Setup.
		request.mid		= baseMap == null ? 0 : baseMap.id;
		// One id per selected master, taken from the drag area at confirm time.
		request.items	= this.mapItemMasters.Map(item => item.id).ToArray();
		request.isCoin	= (byte)(coin ? 1 : 0);
		this.isStartRoutine = true;
		StartCoroutine(this.Routine_CreateMap(request, res => {

            // Compares the coin count before it is overwritten below, so this check must stay
            // ahead of that assignment. A normal create adds to the create count, while a
            // reincarnation adds to it only if map_ReincarnateCoinGaugeLink is set.
            if(SingletonMonoBehaviour<UserManager>.Instance.User.coin != res.coin)
            {
                bool isMapReincarnate = ((int)res.result.create.map.reincarnate > 0);
                if(isMapReincarnate)
                {
                    if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_ReincarnateCoinGaugeLink)
                    {
                        SingletonMonoBehaviour<UserManager>.Instance.AddMapCreateCount();
                    }
                }
                else
                {
                    SingletonMonoBehaviour<UserManager>.Instance.AddMapCreateCount();
                }
            }
            

			//	通信で取ってきた所持数を反映
			SingletonMonoBehaviour<UserManager>.Instance.User.gem	= (int)res.gem;
			SingletonMonoBehaviour<UserManager>.Instance.User.coin	= (int)res.coin;

			//	マップ再生時はUserManagerのマップを消してから最新のマップを入れる
			if (baseMap != null) {
				// For an existing base map, the old map and its quest states are removed before
				// the map from the response is stored.
				SingletonMonoBehaviour<UserManager>.Instance.User.DeletePlayerMap(baseMap.id);
				SingletonMonoBehaviour<UserManager>.Instance.User.QuestState_ClearByMapId(baseMap.id);
			}
			SingletonMonoBehaviour<UserManager>.Instance.User.SetPlayerMap(res.result.create);

			//	アイテムを消費
			request.items.Foreach(id => SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(id, -1));

            // A response with reincarnate <= 0 is treated as a new map and goes to the create
            // view. Otherwise it goes to the reincarnate view. SwapView replaces this view rather
            // than pushing over it.
            if ((int)res.result.create.map.reincarnate <= 0)
            {
                FoxSdkHelper.MapFirstCreate();

                navigation.SwapView(MenuFactory.CreateMapCreateView, (m) => {
                    (m as MapCreateViewController).Setup(res.result, baseMap, mapItemMasters);
                });
			} else {
				navigation.SwapView(MenuFactory.CreateMapReincarnateView, (m) => {
					(m as MapReincarnateViewController).Setup(res.result, playerMap, mapItemMasters);
				});
			}
		}));
	}

	/// <summary>
	/// Derives the confirm dialog's flags from baseMap and the selected items.
	/// </summary>
	void ShowMapCreateConfirm () {

		var isNew 			= baseMap != null;
		var isItemSelected 	= this.mapItemMasters.Length > 0;
		// True if any selected item has type MapReincarnate.
		var isChanging		= mapItemMasters.FindFirst(item => item.itype == Defs.ItemType.MapReincarnate) != null;
		var isReincarnate 	= baseMap != null && baseMap.reincarnate > 0;
		float nihonshu 		= 0.0f;
		// funcVal is read as a percentage, so 150 gives 1.5. If several selected items have the
		// Expup function, the last one wins.
		foreach (var item in mapItemMasters)
		{
			if(item.funcId == Defs.MapItemFunctionId.mapItem_Expup) nihonshu = item.funcVal / 100.0f; // 追加日本酒効果
		}

		this.overlayConfirm = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowMapCreateConfirm();
		// The three callbacks are create without coin, create with coin, and cancel. Cancel closes
		// the confirm and reopens the gauge.
		this.overlayConfirm.Setup(isNew, isItemSelected, nihonshu, isChanging, isReincarnate, () => {
			CreateMap(false);
		}, () => {
			CreateMap(true);
		}, () => {
			this.overlayConfirm.Hide();
			this.overlayConfirm = null;

			this.ShowMapCreate();
		});
	}

	/// <summary>
	/// Wraps the web request so that CreateMap can run it as a coroutine. whenFinish receives the
	/// parsed result.
	/// </summary>
	private IEnumerator Routine_CreateMap(MapOperation.MapCreateRequest req, Action<MapOperation.MapCreateResult>whenFinish)
    {
		yield return WWWHelper.RequestMapCreate(req, res => {
			whenFinish(res);
		});
	}

	void OnCreateHeader (GameObject menuHeaderObj)
    {
		// Sets the header title key and routes its back button to TriggerBack.
		var menuHeader = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menuHeader.Setup("map_title_03", this.TriggerBack, -10f);
	}

    /// <summary>
    /// Makes the reincarnate tab the active one. Its collider is disabled so that only the other
    /// tab can be tapped, it is brightened, and it is moved in front. The list then slides in and
    /// is rebuilt.
    /// </summary>
    private void TriggerReincarnateItems()
    {
        this.reincarnateItemObj.GetComponent<Collider>().enabled = false;
        this.createItemObj.GetComponent<Collider>().enabled = true;
        this.reincarnateItemColor.SetBrightness(1.0f);
        this.createItemColor.SetBrightness(0.5f);

        TransformHelper.SetLocalPositionZ(this.reincarnateItemObj.transform, TabFlont_ZPos);
        TransformHelper.SetLocalPositionZ(this.createItemObj.transform, TabBack_ZPos);

        itemParentSlideIn.OnActivated();
        this.SetReincarnateItemList();
    }

    /// <summary>
    /// Mirror of TriggerReincarnateItems that makes the create tab the active one.
    /// </summary>
    private void TriggerCreateItems()
    {
        this.reincarnateItemObj.GetComponent<Collider>().enabled = true;
        this.createItemObj.GetComponent<Collider>().enabled = false;
        this.reincarnateItemColor.SetBrightness(0.5f);
        this.createItemColor.SetBrightness(1.0f);

		TransformHelper.SetLocalPositionZ(this.reincarnateItemObj.transform, TabBack_ZPos);
        TransformHelper.SetLocalPositionZ(this.createItemObj.transform, TabFlont_ZPos);

		this.itemParentSlideIn.OnActivated();
        this.SetCreateItemList();
    }


    /// <summary>
    /// 再生用のアイテム取得
    /// </summary>
    private void SetReincarnateItemList()
    {
        // Clears the previous icons while keeping the child named "UINameToast", which shares this
        // anchor.
        foreach (Transform t in this.ItemAnchor.transform) 
        {
            if(t.name == "UINameToast") continue;
            UnityEngine.Object.Destroy(t.gameObject);
        }

        this.dragController.ClearDraggableItemList();

        // Needs baseMap, which is set because this tab is only shown after Setup receives a
        // non-null model.
        int reincarnateType = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(this.baseMap.mapPattern).reincarnateType;
        int offsetCount = 0;
        this.mapItemNum = 0;

        var items = SingletonMonoBehaviour<UserManager>.Instance.User.items;
        items.Foreach(item => {

            // Items with a count of zero or below are not listed.
            if (item.count <= 0)
            {
                return;
            }

            var master = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(item.itemId);
            bool isChange		= (master.itype == Defs.ItemType.MapReincarnate);
            // A reincarnate item qualifies when its funcVal equals the map's reincarnateType or
            // Normal.
            bool isReinItem		= (master.funcVal == reincarnateType || master.funcVal == (int)ReincarnateType.Normal);

            if (isChange && isReinItem)
            {
                //	対象が変換アイテムならばリストに登録
                this.dragController.CreateDragItem(
                    this.ItemAnchor.transform, 
                    new Vector3(offsetCount * iconSize, 0.0f, 0.0f), 
                    item.itemId, 
                    item.count,
                    (itemController) => {
                        // Deactivating the toast before activating it makes a repeated tap
                        // re-enable the toast object.
                        this.NameToastObj.SetActive(false);
                        this.NameToastObj.SetActive(true);
                        // The toast is positioned from the icon's local position and the list's
                        // current x scroll, and shows the item's master name.
                        this.NameToast.SetScrollName(itemController.transform.localPosition,this.ItemContent.transform.localPosition.x,SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemController.itemId).Name);
                    }
                );

                // offsetCount sets the next icon's slot and mapItemNum is the count reported
                // elsewhere; both rise only for listed items.
                ++offsetCount;
                ++this.mapItemNum;
            }
        });

        // With no listed items, the "no items" text is shown; otherwise the label is blanked.
        if (this.mapItemNum <= 0) {
		this.noItemLabel.text = TextHelper.Get(TextKey.Item_CreateNoneItem);
	} else {
            this.noItemLabel.text = string.Empty;
	}
        //	最大アイテム数が設定数内に
        this.itemArea.ContentLength = Mathf.Max(0, offsetCount * iconSize);
    }
	/// <summary>
	/// アイテム一覧作成
	/// </summary>
	private void SetCreateItemList () {

		//	既存データを削除
		foreach (Transform t in this.ItemAnchor.transform)
        {
            // Same as the reincarnate list: old icons are cleared and the toast child is kept.
            if(t.name == "UINameToast") continue;
            UnityEngine.Object.Destroy(t.gameObject);
		}

		//	すべてのアイテムドラッグオブジェクトを解放
		this.dragController.ClearDraggableItemList();

		// Counters restart so that icons are laid out from x = 0 and the count reflects only this
		// list.
		var offsetCount = 0;
		this.mapItemNum = 0;

		var items = SingletonMonoBehaviour<UserManager>.Instance.User.items;
		items.Foreach(item => {

			// Zero-count items are skipped so that only items the user still owns appear.
			if (item.count <= 0) {
				return;
			}

			var master = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(item.itemId);
			// Only MapSupport items are listed in the create tab.
			if (master.itype == Defs.ItemType.MapSupport) {

				//	対象がマップタイプならばリストに登録
				this.dragController.CreateDragItem(
					this.ItemAnchor.transform, 
					new Vector3(offsetCount * iconSize, 0.0f, 0.0f), 
					item.itemId, 
					item.count,
                    (itemController) => {
                        // Same toast handling as in the reincarnate list.
                        this.NameToastObj.SetActive(false);
                        this.NameToastObj.SetActive(true);
                        this.NameToast.SetScrollName(itemController.transform.localPosition,this.ItemContent.transform.localPosition.x,SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemController.itemId).Name);
                    }
				);

				// Advances the slot and the listed count together for each listed item.
				++offsetCount;
				++this.mapItemNum;
			}
		});

		// An empty create list shows the "no items" text and a non-empty one blanks it.
		if (this.mapItemNum <= 0) {
			this.noItemLabel.text = TextHelper.Get(TextKey.Item_CreateNoneItem);
		} else {
            this.noItemLabel.text = string.Empty;
		}
		//	最大アイテム数が設定数内に
        this.itemArea.ContentLength = Mathf.Max(0, offsetCount * iconSize);
	}
}
