/*
 * Builds menu and quest-result screens on demand. Each static method turns a fixed prefab name
 * into a resource path through ResourceHelper, loads that prefab, instantiates a new copy and
 * returns the screen's controller component from that copy. MenuFactory resolves names with
 * GetMenuPrefabPath and ResultFactory with GetResultPrefabPath. Neither class keeps any fields, so
 * every call produces a separate GameObject that the caller then owns. Only the two item box
 * builders configure the component before returning it, and one of them first fills the shared
 * item box manager. CreateCommonListView reuses one prefab for many list types.
 */
using UnityEngine;

    /// <summary>
    /// メニューのコンポーネントを取得
    /// </summary>
    public static class MenuFactory
    {

        /// <summary>
        /// ホーム画面コントローラー生成
        /// </summary>
        public static HomeViewController CreateHomeView()
        {
            // The chain reads inside out: the name goes to GetMenuPrefabPath, that path goes to
            // GetPrefab, the loaded prefab goes to Instantiate, and only the new instance is
            // searched for the controller. Every method below repeats this chain with its own name
            // and type, so it is the template to copy when adding a screen.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("HomeView")));
            // The component is looked up on the new copy rather than on the prefab asset, so the
            // returned controller belongs to the instance just created.
            var component = GameObjectHelper.GetComponent<HomeViewController>(gameObject);
            // The returned controller is the only handle the caller receives. The factory keeps no
            // reference, so showing, hiding or destroying the screen is up to the caller.
            return component;
        }

        #region ユニットメニュー
        /// <summary>
        /// ユニットルート画面コントローラー生成
        /// </summary>
        public static UnitRootViewController CreateUnitRootView()
        {
            // The string literal is the only link between this method and the asset. Renaming the
            // UnitRootView prefab without changing this string breaks the lookup, and nothing
            // checks it at compile time.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitRootView")));
            // The type argument must name a component that the UnitRootView prefab actually
            // carries. Otherwise the caller gets whatever GetComponent yields for a component that
            // is not there.
            var component = GameObjectHelper.GetComponent<UnitRootViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットデッキ画面コントローラー生成
        /// </summary>
        public static UnitDeckViewController CreateUnitDeckView()
        {
            // Each call builds a separate UnitDeckView instance. Calling twice gives two
            // independent screens, so a caller that wants only one must keep the first controller
            // instead of calling again.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitDeckView")));
            var component = GameObjectHelper.GetComponent<UnitDeckViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット強化トップ画面コントローラー生成
        /// </summary>
        public static UnitCompoundViewController CreateUnitCompoundView()
        {
            // Most methods here follow one naming rule: adding Controller to the prefab name gives
            // the component type. For example, UnitCompoundView gives UnitCompoundViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitCompoundView")));
            var component = GameObjectHelper.GetComponent<UnitCompoundViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット強化画面コントローラー生成
        /// </summary>
        public static UnitCompoundSelectViewController CreateUnitCompoundSelectView()
        {
            // The compound top screen and the compound select screen are separate prefabs.
            // Creating this one neither creates nor requires the other.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitCompoundSelectView")));
            var component = GameObjectHelper.GetComponent<UnitCompoundSelectViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットドッキング画面コントローラー生成
        /// </summary>
        public static UnitFusionViewController CreateUnitFusionView()
        {
            // Fusion uses three prefabs: UnitFusionView, UnitFusionConfirmView and
            // UnitFusionSelectView. Each is loaded on its own and the factory does not connect
            // them, so any data passed between them is handled by the callers.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitFusionView")));
            var component = GameObjectHelper.GetComponent<UnitFusionViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットドッキング確認画面コントローラー生成
        /// </summary>
        public static UnitFusionConfirmViewController CreateUnitFusionConfirmView()
        {
            // The confirm screen is instantiated from its own prefab. It does not reuse or look
            // for an existing UnitFusionView instance.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitFusionConfirmView")));
            var component = GameObjectHelper.GetComponent<UnitFusionConfirmViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットドッキング素材選択画面コントローラー生成
        /// </summary>
        public static UnitFusionSelectViewController CreateUnitFusionSelectView()
        {
            // The material selection screen is also independent, so opening it repeatedly stacks
            // new instances unless the caller reuses the controller.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitFusionSelectView")));
            var component = GameObjectHelper.GetComponent<UnitFusionSelectViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット進化プラン選択画面コントローラー生成
        /// </summary>
        public static UnitEvolveViewController CreateUnitEvolveView()
        {
            // UnitEvolveView and UnitEvolveConfirmView are likewise independent prefabs. The order
            // in which they appear is decided by whoever calls these methods.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitEvolveView")));
            var component = GameObjectHelper.GetComponent<UnitEvolveViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット進化確認画面コントローラー生成
        /// </summary>
        public static UnitEvolveConfirmViewController CreateUnitEvolveConfirmView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitEvolveConfirmView")));
            var component = GameObjectHelper.GetComponent<UnitEvolveConfirmViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット保管画面コントローラー生成
        /// </summary>
        public static UnitBoxViewController CreateUnitBoxView()
        {
            // UnitBoxView follows the plain chain, with no setup on the component before it is
            // returned.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitBoxView")));
            var component = GameObjectHelper.GetComponent<UnitBoxViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// アイテム保管画面コントローラー生成
        /// </summary>
        public static ItemBoxViewController CreateItemBoxView()
        {
            // ItemBoxView is the same prefab that CreateAllUserItemBoxView loads. The two methods
            // differ only in what they do around instantiation, so any change to this prefab
            // affects both screens.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("ItemBoxView")));
            var component = GameObjectHelper.GetComponent<ItemBoxViewController>(gameObject);
            // Category sorting is switched off for this variant. The flag is set before the
            // controller is returned, so the caller never sees a value other than false. It has to
            // be set explicitly because the same component type is returned with true by the
            // method below.
            component.NeedCategorySort = false;
            return component;
        }

        /// <summary>
        /// アイテム全て表示保管画面コントローラー生成
        /// </summary>
        public static ItemBoxViewController CreateAllUserItemBoxView()
        {
            // アイテムをセット
            var itemManager = SingletonMonoBehaviour<GameRuleManager>.Instance.itemBoxManager;
            // The shared item box manager is filled with ItemBoxCondition.Default and a second
            // argument of 0 before the view is instantiated. The view created next therefore finds
            // the list already set. This is the only method in the class that changes game state
            // besides creating an object.
            itemManager.SetItemBox(ItemBoxManager.ItemBoxCondition.Default, 0);

            // This is the same prefab and lookup as CreateItemBoxView. The only differences are
            // the manager call above and the sort flag below.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("ItemBoxView")));
            var component = GameObjectHelper.GetComponent<ItemBoxViewController>(gameObject);
            // Category sorting is turned on here, the opposite of CreateItemBoxView. Both return
            // ItemBoxViewController, so this flag is what tells the two variants apart.
            component.NeedCategorySort = true;
            return component;
        }

        /// <summary>
        /// ユニット売却画面コントローラー生成
        /// </summary>
        public static UnitSellViewController CreateSellView()
        {
            // The method name and the prefab name differ here: CreateSellView loads UnitSellView.
            // Searching for the asset by the method name alone will not find it.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitSellView")));
            var component = GameObjectHelper.GetComponent<UnitSellViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニット図鑑コントローラー生成
        /// </summary>
        public static UnitLibraryViewController CreateUnitLibraryView()
        {
            // The library screen follows the plain chain. The prefab UnitLibraryView maps to
            // UnitLibraryViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitLibraryView")));
            var component = GameObjectHelper.GetComponent<UnitLibraryViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットアクセサリ画面コントローラー生成
        /// </summary>
        public static UnitAccessoryViewController CreateUnitAccessoryView()
        {
            // The accessory screens come as a pair. This one returns a type with the usual
            // Controller suffix, and its neighbour below does not.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitAccessoryView")));
            var component = GameObjectHelper.GetComponent<UnitAccessoryViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ユニットアクセサリ選択画面コントローラー生成
        /// </summary>
        public static UnitAccessorySelectView CreateUnitAccessorySelectView()
        {
            // The prefab name and the returned type are identical here, UnitAccessorySelectView,
            // with no Controller suffix. The GetComponent type must keep matching that class name
            // exactly.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("UnitAccessorySelectView")));
            var component = GameObjectHelper.GetComponent<UnitAccessorySelectView>(gameObject);
            return component;
        }

        /// <summary>
        /// ガチャトップ画面コントローラー生成
        /// </summary>
        public static GachaViewController CreateGachaView()
        {
            // GachaView, GachaResultStockView, GachaStageView and GachaResultView are four
            // separate prefabs. The factory imposes no order among them.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("GachaView")));
            var component = GameObjectHelper.GetComponent<GachaViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ガチャ結果ストック画面コントローラー生成
        /// </summary>
        public static GachaResultStockViewController CreateGachaResultStockView()
        {
            // The result stock screen is loaded independently of the gacha top screen, so it can
            // be created without one.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("GachaResultStockView")));
            var component = GameObjectHelper.GetComponent<GachaResultStockViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ガチャ演出画面コントローラー生成
        /// </summary>
        public static GachaStageViewController CreateGachaStageView()
        {
            // The stage screen follows the plain chain, with no setup before it is returned.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("GachaStageView")));
            var component = GameObjectHelper.GetComponent<GachaStageViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ガチャ結果画面コントローラー生成
        /// </summary>
        public static GachaResultViewController CreateGachaResultView()
        {
            // The result screen is also built from scratch on each call.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("GachaResultView")));
            var component = GameObjectHelper.GetComponent<GachaResultViewController>(gameObject);
            return component;
        }
        #endregion

        #region メニュー以下の画面
        /// <summary>
        /// クエスト区分画面コントローラー生成
        /// </summary>
        public static QuestSelectViewContoller CreateQuestSelectView()
        {
            // The prefab is named QuestSelectView while the component type is spelled
            // QuestSelectViewContoller. The type argument has to stay exactly as that class is
            // declared.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectView")));
            var component = GameObjectHelper.GetComponent<QuestSelectViewContoller>(gameObject);
            return component;
        }

        /// <summary>
        /// 通常クエスト選択画面コントローラー生成
        /// </summary>
        public static QuestSelectNormalViewController CreateQuestSelectNormalView()
        {
            // Quest screens come as select and detail pairs for normal, event and technical
            // quests. Each member of a pair is loaded from its own prefab.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectNormalView")));
            var component = GameObjectHelper.GetComponent<QuestSelectNormalViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// 通常クエスト詳細画面コントローラー生成
        /// </summary>
        public static QuestDetailNormalViewController CreateQuestDetailNormalView()
        {
            // The detail screen is independent of the select screen above. Creating it does not
            // require a QuestSelectNormalView to exist.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestDetailNormalView")));
            var component = GameObjectHelper.GetComponent<QuestDetailNormalViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// イベントクエスト選択画面コントローラー生成
        /// </summary>
        public static QuestSelectEventViewController CreateQuestSelectEventView()
        {
            // The event quest select screen follows the same pattern as the normal one, with its
            // own prefab name.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectEventView")));
            var component = GameObjectHelper.GetComponent<QuestSelectEventViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// イベントクエスト詳細画面コントローラー生成
        /// </summary>
        public static QuestDetailEventViewController CreateQuestDetailEventView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestDetailEventView")));
            var component = GameObjectHelper.GetComponent<QuestDetailEventViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// イベント一覧画面コントローラー生成
        /// </summary>
        public static EventListViewController CreateEventListView()
        {
            // The event list and event detail screens are another independent pair in the same
            // region.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("EventListView")));
            var component = GameObjectHelper.GetComponent<EventListViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// イベント詳細画面コントローラー生成
        /// </summary>
        public static EventDetailViewController CreateEventDetailView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("EventDetailView")));
            var component = GameObjectHelper.GetComponent<EventDetailViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// テクニカルサブクエスト選択画面コントローラー生成
        /// </summary>
        public static QuestSelectTechViewController CreateQuestSelectTechView()
        {
            // The technical quest select screen maps QuestSelectTechView to
            // QuestSelectTechViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectTechView")));
            var component = GameObjectHelper.GetComponent<QuestSelectTechViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// テクニカルサブクエスト詳細画面コントローラー生成
        /// </summary>
        public static QuestDetailTechViewController CreateQuestDetailTechView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestDetailTechView")));
            var component = GameObjectHelper.GetComponent<QuestDetailTechViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// サポートユニット選択画面コントローラー生成
        /// </summary>
        public static QuestSelectSupportViewController CreateQuestSelectSupportView()
        {
            // The support unit selection screen is loaded from the menu path like the other quest
            // screens.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectSupportView")));
            var component = GameObjectHelper.GetComponent<QuestSelectSupportViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// クエスト開始画面コントローラー生成
        /// </summary>
        public static QuestStartViewController CreateQuestStartView()
        {
            // This follows the same three-step chain as the rest; the blank lines do not change
            // the order of the steps.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestStartView")));

            var component = GameObjectHelper.GetComponent<QuestStartViewController>(gameObject);

            return component;
        }
        #endregion


        /// <summary>
        /// マップルート画面コントローラー生成
        /// </summary>
        public static MapRootViewController CreateMapRootView()
        {
            // MapRootView sits outside any region but is loaded the same way as the menu screens.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapRootView")));
            var component = GameObjectHelper.GetComponent<MapRootViewController>(gameObject);
            return component;
        }


        /// <summary>
        /// マップ選択画面コントローラー生成(ベース)
        /// </summary>
        public static MapSelectBaseViewController CreateMapSelectBaseView()
        {
            // Map selection is split into base and item variants, and each variant has its own
            // prefab and controller type.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectBaseView")));
            var component = GameObjectHelper.GetComponent<MapSelectBaseViewController>(gameObject);
            return component;
        }
        /// <summary>
        /// マップ選択画面コントローラー生成(アイテム)
        /// </summary>
        public static MapSelectItemViewController CreateMapSelectItemView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectItemView")));
            var component = GameObjectHelper.GetComponent<MapSelectItemViewController>(gameObject);
            return component;
        }
        
        /// <summary>
        /// マップ作成画面コントローラー生成
        /// </summary>
        public static MapCreateViewController CreateMapCreateView()
        {
            // The map create and map remake screens are separate prefabs, MapCreateView and
            // MapReincarnateView.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapCreateView")));
            var component = GameObjectHelper.GetComponent<MapCreateViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// マップリメイク画面コントローラー生成
        /// </summary>
        public static MapReincarnateViewController CreateMapReincarnateView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapReincarnateView")));
            var component = GameObjectHelper.GetComponent<MapReincarnateViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// マップ設定フル画面コントローラー生成
        /// </summary>
        public static MapFullDetailViewController CreateMapFullDetailView()
        {
            // The full map settings screen maps MapFullDetailView to MapFullDetailViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapFullDetailView")));
            var component = GameObjectHelper.GetComponent<MapFullDetailViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// 自分のマップ一覧画面コントローラー生成
        /// </summary>
        public static MapSelectMineViewController CreateMapMineView()
        {
            // The method name and the prefab name differ: CreateMapMineView loads
            // MapSelectMineView and returns MapSelectMineViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectMineView")));
            var component = GameObjectHelper.GetComponent<MapSelectMineViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンドのマップ一覧画面コントローラー生成
        /// </summary>
        public static MapSelectFriendViewController CreateMapFriendView()
        {
            // CreateMapFriendView loads MapSelectFriendView, while the next method loads
            // MapSelectFriendMapView. The two share a summary but use different prefabs and
            // controller types.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectFriendView")));
            var component = GameObjectHelper.GetComponent<MapSelectFriendViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンドのマップ一覧画面コントローラー生成
        /// </summary>
        public static MapSelectFriendMapViewController CreateMapFriendMapView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectFriendMapView")));
            var component = GameObjectHelper.GetComponent<MapSelectFriendMapViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// 各マップ一覧画面コントローラー生成
        /// </summary>
        public static MapSelectSectorViewController CreateMapSelectSectorView()
        {
            // The sector list screen follows the plain chain.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("MapSelectSectorView")));
            var component = GameObjectHelper.GetComponent<MapSelectSectorViewController>(gameObject);
            return component;
        }   
        
        /// <summary>
        /// マップ設定区分画面コントローラー生成
        /// </summary>
        public static QuestMapSettingViewController CreateQuestMapSettingView()
        {
            // QuestMapSettingView and QuestSearchMapView are loaded from the menu path like the
            // map screens above them.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestMapSettingView")));
            var component = GameObjectHelper.GetComponent<QuestMapSettingViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// マップ検索画面コントローラー生成
        /// </summary>
        public static QuestSearchMapViewController CreateQuestSearchMapView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSearchMapView")));
            var component = GameObjectHelper.GetComponent<QuestSearchMapViewController>(gameObject);
            return component;
        }

        #region フレンドルート
        /// <summary>
        /// フレンドルート画面コントローラー生成
        /// </summary>
        public static FriendRootViewController CreateFriendRootView()
        {
            // The friend screens are seven independent prefabs. Each call here builds one of them
            // with nothing shared between them.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendRootView")));
            var component = GameObjectHelper.GetComponent<FriendRootViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンド一覧画面コントローラー生成
        /// </summary>
        public static FriendListViewController CreateFriendListView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendListView")));
            var component = GameObjectHelper.GetComponent<FriendListViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンド承認画面コントローラー生成
        /// </summary>
        public static FriendConsentViewController CreateFriendConsentView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendConsentView")));
            var component = GameObjectHelper.GetComponent<FriendConsentViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンド検索画面コントローラー生成
        /// </summary>
        public static FriendSearchViewController CreateFriendSearchView()
        {
            // The search screen and the search result screen are loaded separately, so a result
            // screen can be created without a search screen.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendSearchView")));
            var component = GameObjectHelper.GetComponent<FriendSearchViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンド検索結果画面コントローラー生成
        /// </summary>
        public static FriendSearchResultViewController CreateFriendSearchResultView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendSearchResultView")));
            var component = GameObjectHelper.GetComponent<FriendSearchResultViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンドレスキュー画面コントローラー生成
        /// </summary>
        public static FriendRescueViewController CreateFriendRescueView()
        {
            // The rescue screen and the rescue log screen are likewise separate prefabs.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendRescueView")));
            var component = GameObjectHelper.GetComponent<FriendRescueViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// フレンドレスキューログ画面コントローラー生成
        /// </summary>
        public static FriendRescueLogViewController CreateFriendRescueLogView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("FriendRescueLogView")));
            var component = GameObjectHelper.GetComponent<FriendRescueLogViewController>(gameObject);
            return component;
        }
        #endregion

        #region その他ルート

        /// <summary>
        /// その他ルート画面コントローラー生成
        /// </summary>
        public static EtcRootViewController CreateEtcRootView()
        {
            // The other-routes region starts here. Its methods add no setup beyond the plain
            // chain.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("EtcRootView")));
            var component = GameObjectHelper.GetComponent<EtcRootViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ショップルート画面コントローラー生成
        /// </summary>
        public static ShopViewController CreateShopView()
        {
            // The shop screen maps ShopView to ShopViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("ShopView")));
            var component = GameObjectHelper.GetComponent<ShopViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// システム画面コントローラー生成
        /// </summary>
        public static SystemMenuViewController CreateSystemMenuView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("SystemMenuView")));
            var component = GameObjectHelper.GetComponent<SystemMenuViewController>(gameObject);
            return component;
        }     

        /// <summary>
        /// その他画面コントローラー生成
        /// </summary>
        public static EtcViewController CreateEtcView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("EtcView")));
            var component = GameObjectHelper.GetComponent<EtcViewController>(gameObject);
            return component;
        }
        /// <summary>
        /// マイページメッセージ画面コントローラー生成
        /// </summary>
        public static HomeMessageViewController CreateHomeMessageView()
        {
            // HomeMessageView sits in this region but is built exactly like the home screen at the
            // top of the class.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("HomeMessageView")));
            var component = GameObjectHelper.GetComponent<HomeMessageViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// その他(ログボ)画面コントローラー生成
        /// </summary>
        public static LoginBonusViewController CreateLoginBonusView()
        {
            // The login bonus screen follows the plain chain.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("LoginBonusView")));
            var component = GameObjectHelper.GetComponent<LoginBonusViewController>(gameObject);
            return component;
        }

        #endregion

        /// <summary>
        /// シナリオモード画面コントローラー
        /// </summary>
        public static ScenarioModeViewController CreateScenarioModeView()
        {
            // The scenario mode screen maps ScenarioModeView to ScenarioModeViewController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("ScenarioModeView")));
            var component = GameObjectHelper.GetComponent<ScenarioModeViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ストーリー一覧画面コントローラー
        /// </summary>
        public static StoryListView CreateStoryListView()
        {
            // StoryListView is both the prefab name and the component type; like
            // UnitAccessorySelectView, it has no Controller suffix.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("StoryListView")));
            var component = GameObjectHelper.GetComponent<StoryListView>(gameObject);
            return component;
        }

        #region ランキングルート
        /// <summary>
        /// ランキングルート画面コントローラー生成
        /// </summary>
        public static RankingViewController CreateRankingView()
        {
            // RankingView is the root of the ranking screens.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("RankingView")));
            var component = GameObjectHelper.GetComponent<RankingViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// テクニカルクエストランキング画面コントローラー生成
        /// </summary>
        public static QuestSelectTechRankingSelectViewContoller CreateQuestSelectTechRankingSelectView()
        {
            // The prefab QuestSelectTechRankingSelectView pairs with the type
            // QuestSelectTechRankingSelectViewContoller, which must be spelled as declared.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("QuestSelectTechRankingSelectView")));
            var component = GameObjectHelper.GetComponent<QuestSelectTechRankingSelectViewContoller>(gameObject);
            return component;
        }
        #endregion

        #region エンブレムルート
        /// <summary>
        /// エンブレムルート画面コントローラー生成
        /// </summary>
        public static EmblemListViewController CreateEmblemListView()
        {
            // The emblem list and mission list screens are two independent prefabs in the same
            // region.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("EmblemListView")));
            var component = GameObjectHelper.GetComponent<EmblemListViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// アクミッション画面コントローラー生成
        /// </summary>
        public static ActmissionListViewController CreateActmissionListView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("ActmissionListView")));
            var component = GameObjectHelper.GetComponent<ActmissionListViewController>(gameObject);
            return component;
        }
        #endregion

        /// <summary>
        /// リストメニューコンポーネント生成
        /// </summary>
        public static T CreateCommonListView<T>() where T : MenuListBaseController
        {
            // Every list screen shares the single CommonListView prefab, and the caller picks the
            // behaviour through T, which must derive from MenuListBaseController.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath("CommonListView")));
            // This is the only method that uses GetOrAddComponent rather than GetComponent. That
            // is what lets the one shared prefab serve different T types.
            var component = GameObjectHelper.GetOrAddComponent<T>(gameObject);
            return component;
        }
    }
    /// <summary>
    /// リザルト画面のコンポーネントを取得
    /// </summary>
    public static class ResultFactory
    {
        /// <summary>
        /// プレイヤーレベル画面コントローラー生成
        /// </summary>
        public static QuestResult.LevelViewController CreateLevelView()
        {
            // ResultFactory differs from MenuFactory only in the path helper. Names go through
            // GetResultPrefabPath, so LevelView is looked up among the result prefabs, not the
            // menu prefabs.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("LevelView")));
            // The controller types in this class are qualified with QuestResult, except
            // MapLevelupDetailViewController.
            var component = GameObjectHelper.GetComponent<QuestResult.LevelViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ドロップ画面コントローラー生成
        /// </summary>
        public static QuestResult.DropViewController CreateDropView()
        {
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("DropView")));
            var component = GameObjectHelper.GetComponent<QuestResult.DropViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// マップレベル画面コントローラー生成
        /// </summary>
        public static MapLevelupDetailViewController CreateMapView()
        {
            // CreateMapView loads MapLevelupDetailView and returns MapLevelupDetailViewController,
            // which, unlike its neighbours, is not qualified with QuestResult.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("MapLevelupDetailView")));
            var component = GameObjectHelper.GetComponent<MapLevelupDetailViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ランキング発表画面(クエストスコアランク画面)コントローラー生成
        /// </summary>
        public static QuestResult.ResultScoreViewController CreateScoreView()
        {
            // CreateScoreView loads ResultScoreView; the method name drops the Result prefix that
            // the prefab and the type both carry.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("ResultScoreView")));
            var component = GameObjectHelper.GetComponent<QuestResult.ResultScoreViewController>(gameObject);
            return component;
        }

        /// <summary>
        /// ランキング発表画面(報酬入手画面)コントローラー生成
        /// </summary>
        public static QuestResult.FloorRewardViewController CreateFloorRewardView()
        {
            // The floor reward screen maps FloorRewardView to
            // QuestResult.FloorRewardViewController through the result path.
            var gameObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("FloorRewardView")));
            var component = GameObjectHelper.GetComponent<QuestResult.FloorRewardViewController>(gameObject);
            return component;
        }
    }
