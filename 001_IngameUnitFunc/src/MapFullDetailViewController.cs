/*
 * Sets up the full detail screen for one player map and handles its action buttons. Setup must
 * follow OnCreateHeader, which caches the header title controller that Setup then retitles. Setup
 * picks the swipe pages from the map's reincarnation state and the ranking setting, passes the
 * model to the page controllers, and switches on the buttons for the given ButtonAction. The
 * Trigger methods act on the stored mapModel. Play and grow write it into GameRuleManager's
 * QuestSelect before pushing the sector view. Delete, copy and supply confirm in a dialog, send a
 * server request, and change local user data only in the response callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class MapFullDetailViewController : MenuViewController
{
    [SerializeField] GameObject CreateObj;                       // [新規作成]
    [SerializeField] GameObject PlayCenterObj;                   // [遊ぶ]
    [SerializeField] GameObject PlayOverObj;
    [SerializeField] GameObject CopyObj;                         // [コピーして新規作成]
    [SerializeField] GameObject DeleteObj;                       // [地図の削除]
    [SerializeField] GameObject GrowObj;                         // [育成する]
    [SerializeField] GameObject GrowCostObj;                     // 育成コストのジェム数
    /// <summary>
    /// Title key chosen by the switch in Setup and passed to the header at its end.
    /// </summary>
    private string headerTitleName;
    private MenuTitleCotroller headerTitle;

    [SerializeField] GameObject SwipePrefabObj;                  // 動的切り替えViewオブジェクト
    private UISwipePrefabController SwipePrefab;                 // Swipedetail
    [SerializeField] MapFullDetailSwipePrefabs swipePrefabs;     // Viewのリスト
    /// <summary>
    /// Holds the page objects set in the inspector. Its two members build ordered page lists from
    /// them for the swipe controller.
    /// </summary>
    [Serializable] class MapFullDetailSwipePrefabs
    {
        public GameObject Levels;                    // レベル概要
        public GameObject Enemies;                   // 敵レバリ表
        public GameObject Treasures;                 // 財宝収納数
        public GameObject Treaders;                  // 交換所
        public GameObject Rankers;                   // ランキング
        public GameObject RareTreasures;             // 輪廻済みの財宝

        /// <summary>
        /// The order is Levels, Enemies, Treasures, then Treaders or RareTreasures, then Rankers if
        /// scores are enabled. For example, reincarnate 0 with scores on gives five pages ending
        /// Treaders, Rankers. Reincarnate 2 with scores off gives four pages ending RareTreasures.
        /// </summary>
        public GameObject[] GetPrefabs(PlayerMapModel model)
        {
            List<GameObject> GameObj = new List<GameObject>();
            GameObj.Add(Levels);
            GameObj.Add(Enemies);
            GameObj.Add(Treasures);
            // 輪廻していない場合は交換所、輪廻済みの場合は輪廻済みの財宝
            if (model.map.reincarnate <= 0)
            {GameObj.Add(Treaders);}
            else {GameObj.Add(RareTreasures);}
            // ランキングが有効な場合のみリストに加える
            if (SettingManager.Instance.Settings.map_IsEnableScore) {GameObj.Add(Rankers);}
            return GameObj.ToArray();
        }

        /// <summary>
        /// Builds the same list GetPrefabs gives for a map with reincarnate 0 or less. It always
        /// uses Treaders, never RareTreasures, and needs no model.
        /// </summary>
        public GameObject[] Prefabs
        {
            get
            {
                List<GameObject> GameObj = new List<GameObject>();
                GameObj.Add(Levels);
                GameObj.Add(Enemies);
                GameObj.Add(Treasures);
                GameObj.Add(Treaders);
                if (SettingManager.Instance.Settings.map_IsEnableScore) {GameObj.Add(Rankers);}
                return GameObj.ToArray();
            }
        }
    }

    // ボタン制御
    public enum ButtonAction
    {
        MineMap   = 0,
        FriendMap = 1,
        CreateMap = 2,
        /// <summary>
        /// None has no case in Setup, so it reaches default, which sets title key map_title_02 and
        /// switches on no buttons.
        /// </summary>
        None      = 3,
    }

    private PlayerMapModel mapModel;
    /// <summary>
    /// Remaining play count passed to Setup, default 0. TriggerPlay copies it into QuestSelect, and
    /// for FriendMap a value of 0 or less greys the play button.
    /// </summary>
    private int countRemain;
    public void Setup(PlayerMapModel model, ButtonAction action, int count = 0)
    {
        this.mapModel = model;
        this.countRemain = count;   // 残プレイ回数

        // 動的切り替えオブジェクト設定
        GameObjectHelper.GetComponent<UISwipePrefabController>(SwipePrefabObj, out SwipePrefab);
        // The page list is given to the swipe controller before the page controllers below receive
        // the model. Which list it gets depends on mapModel.map.reincarnate.
        SwipePrefab.SetSwipeObjects(swipePrefabs.GetPrefabs(mapModel));
        // TriggerSupply is handed to the common controller as its callback, which is how the
        // supply flow below is reached.
        base.gameObject.GetComponentInChildren<MapDetailCommonController>().Setup(mapModel,TriggerSupply);

        // 動的切り替えオブジェクトにデータを連携
        base.gameObject.GetComponentsInChildren<MapDetailListLevelsController>(true).Foreach(ui => ui.Setup(mapModel));
        base.gameObject.GetComponentsInChildren<MapDetailListEnemiesController>(true).Foreach(ui =>ui.Setup(mapModel));
        base.gameObject.GetComponentsInChildren<MapDetailListTreasuresController>(true).Foreach(ui => ui.Setup(mapModel));
        base.gameObject.GetComponentsInChildren<MapDetailListRareTreasuresController>(true).Foreach(ui => ui.Setup(mapModel));
        base.gameObject.GetComponentsInChildren<MapDetailListTradersController>(true).Foreach(ui =>ui.Setup(mapModel));
        base.gameObject.GetComponentsInChildren<MapDetailListRankersController>(true).Foreach(ui => ui.Setup(mapModel));

        // ヘッダー設定
        switch (action)
        {
            // ユーザ制作マップ
            case ButtonAction.CreateMap:
                headerTitleName = "map_title_06";
                // Each case only switches objects on; nothing in Setup switches any off.
                CreateObj.SetActive(true);
                break;

            // 自分で制作して育成可能
            case ButtonAction.MineMap:
                headerTitleName = "map_title_07";
                DeleteObj.SetActive(true);
                // Growing needs originalId 0 and a level below the maximum. For example, level 3
                // of max 5 shows Grow beside PlayOverObj, while level 5 of 5, or any nonzero
                // originalId, shows only PlayCenterObj.
                if(model.map.originalId == 0 && model.map.mapLevel < model.map.mapLevelMax)
                {
                    // 育成可能
                    GrowObj.SetActive(true);
                    PlayOverObj.SetActive(true);
                    // ジェム数
                    tk2dTextMesh growGem;
                    GameObjectHelper.GetComponent<tk2dTextMesh>(GrowCostObj, out growGem);
                    // Shows the grow cost from settings; for example, a cost of 30 renders as x30.
                    growGem.text = string.Format("x{0}", SettingManager.Instance.Settings.map_GrowCost);

                }else { PlayCenterObj.SetActive(true);}
                break;

            // 他人のマップまたはオリジナル
            case ButtonAction.FriendMap:
                headerTitleName = "map_title_07";
                PlayCenterObj.SetActive(true);
                CopyObj.SetActive(true);
                // Play is greyed when originalId is nonzero, or when it is zero and count is 0 or
                // less. For example, originalId 0 with count 3 leaves play enabled.
                if (model.map.originalId != 0)
                {
                    // オリジナル
                    GameObjectHelper.GetComponent<UIButtonGrayout>(PlayCenterObj).Grayout(true);
                }else { 
                    if (count <= 0)
                    {
                        GameObjectHelper.GetComponent<UIButtonGrayout>(PlayCenterObj).Grayout(true);
                    }
                }
                //所有数オーバー
                if (SingletonMonoBehaviour<UserManager>.Instance.User.maps.Count >= SettingManager.Instance.Settings.map_CreateLimit)
                {
                    GameObjectHelper.GetComponent<UIButtonGrayout>(CopyObj).Grayout(true);
                }
                // 輪廻状態でコピー不可の場合
                if ((!SettingManager.Instance.Settings.map_ReincarnateCopy) && (0 < mapModel.map.reincarnate))
                {
                    GameObjectHelper.GetComponent<UIButtonGrayout>(CopyObj).Grayout(true);
                }
                break;

            default:
                headerTitleName = "map_title_02";
                break;
        }
        // Replaces the default title that OnCreateHeader set with the key chosen above.
        headerTitle.Setup(headerTitleName, TriggerBack);
    }

    // [新規作成]
    private void TriggerCreateMap()
    {
        //　ダンジョン決定画面
       navigation.PushView(MenuFactory.CreateMapSelectItemView, obj =>
             (obj as MapSelectItemViewController).Setup(mapModel));
    }

    // [遊ぶ]
    private void TriggerPlay()
    {
        // Play is refused with a message when the unit count has reached the unit box size, before
        // any QuestSelect state is written.
        if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(18033),TextHelper.Get(18034), () => {});
            return;
		}
        // 初回には確認する
        if (mapModel.map.playCount == 1)
        {
            // A yes/no confirmation comes first only when playCount is exactly 1. The yes branch
            // writes the same QuestSelect fields as the else branch, and no does nothing.
            SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(TextHelper.Get(17010),TextHelper.Get(17011),()=>{
                // mapdataを設定
                GameRuleManager.Instance.QuestSelect.activeMapData = mapModel;
                GameRuleManager.Instance.QuestSelect.isMapGrow = 0;
                GameRuleManager.Instance.QuestSelect.map_CountRemain = countRemain;
                // 遊ぶ処理
                navigation.PushView(MenuFactory.CreateMapSelectSectorView);
            }, () => {}, true);
        }else
        {
            // mapdataを設定
            GameRuleManager.Instance.QuestSelect.activeMapData = mapModel;
            // isMapGrow 0 marks a normal play, against the 1 set by TriggerGrow. The fields are
            // written before the sector view is pushed.
            GameRuleManager.Instance.QuestSelect.isMapGrow = 0;
            GameRuleManager.Instance.QuestSelect.map_CountRemain = countRemain;
            // 遊ぶ処理
            navigation.PushView(MenuFactory.CreateMapSelectSectorView);
        }
    }
    // [育成する]
    private void TriggerGrow()
    {   
       // The fourth argument is true when the grow cost exceeds the user's gems. The gem count is
       // not reduced in this method.
       SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoItemDialog(
             TextHelper.Get(17018), string.Format(TextHelper.Get(17019),SettingManager.Instance.Settings.map_GrowCost),1,
             (SettingManager.Instance.Settings.map_GrowCost > SingletonMonoBehaviour<UserManager>.Instance.User.gem),
             () => {
                // mapdataを設定
                GameRuleManager.Instance.QuestSelect.activeMapData = mapModel;
                // Unlike play, map_CountRemain is not written here and keeps whatever value it
                // already had.
                GameRuleManager.Instance.QuestSelect.isMapGrow = 1;

                //　ダンジョン決定画面
                navigation.PushView(MenuFactory.CreateMapSelectSectorView);
             }, () => {});
    }
    
    // [マップの削除]
    private void TriggerDelete()
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(TextHelper.Get(17008),TextHelper.Get(17009),()=>{
            // Local user data changes only inside the response callback. The map and its quest
            // state are removed by map id, then the view goes back.
            StartCoroutine(WWWHelper.RequestMapDelete(mapModel.map.id,(res) => {
                // サーバのuser情報を更新
                SingletonMonoBehaviour<UserManager>.Instance.User.DeletePlayerMap(mapModel.map.id);
                SingletonMonoBehaviour<UserManager>.Instance.User.QuestState_ClearByMapId(mapModel.map.id);
                // リストビューにもどる
                Navigation.TriggerBack();
            }));
        },() => {}, true);
    }
    
    // [コピーして新規作成]
    private void TriggerCopy()
    {

        // With 50 or more maps, only a message dialog is shown and no copy request is sent.
        if (SingletonMonoBehaviour<UserManager>.Instance.User.maps.Count >= 50)
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(17016), TextHelper.Get(17017), () => {});
        }else
        {
            SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoItemDialog(
                TextHelper.Get(17014), string.Format(TextHelper.Get(17015),SettingManager.Instance.Settings.map_CopyCost),1,
                (SettingManager.Instance.Settings.map_CopyCost > SingletonMonoBehaviour<UserManager>.Instance.User.gem),
                () => {
                        // On response, the returned map is added to the user and the copy cost is
                        // deducted locally. The view is then swapped for the map root rather than
                        // pushed, so this screen is replaced.
                        StartCoroutine(WWWHelper.RequestMapCopy(mapModel.map.id,(res)=> {
                            // プレイヤーにセットしてコストを支払う
                            SingletonMonoBehaviour<UserManager>.Instance.User.SetPlayerMap(res.result);
                            SingletonMonoBehaviour<UserManager>.Instance.User.gem -= SettingManager.Instance.Settings.map_CopyCost;
                            // トップに戻る
                            navigation.SwapView(MenuFactory.CreateMapRootView);
                        }));
                      }, () => {});
        }
    }

    // [支援者を集める]
    private void TriggerSupply()
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoItemDialog(
            TextHelper.Get(17012), string.Format(TextHelper.Get(17013),SettingManager.Instance.Settings.map_SupplyCost,SettingManager.Instance.Settings.map_SupplyPlayCount),1,
            (SettingManager.Instance.Settings.map_SupplyCost > SingletonMonoBehaviour<UserManager>.Instance.User.gem),
            () => {
                // The response adds map_SupplyPlayCount to this map's playCount (for example, 2
                // plus 5 gives 7), deducts the supply cost from gems, and redraws the play count.
                StartCoroutine(WWWHelper.RequestMapSupply(mapModel.map.id,(res)=> {
                    // プレイヤーにセットしてコストを支払う
                    mapModel.map.playCount += SettingManager.Instance.Settings.map_SupplyPlayCount;
                    SingletonMonoBehaviour<UserManager>.Instance.User.gem -= SettingManager.Instance.Settings.map_SupplyCost;
                    // マップ情報を再描画する
                    base.gameObject.GetComponentInChildren<MapDetailCommonController>().updatePlayCount();
                }));
            }, () => {});
    }

    /// <summary>
    /// Caches the title controller that Setup later retitles, and gives it the default key and back
    /// action meanwhile.
    /// </summary>
    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj, out headerTitle);
        headerTitle.Setup("map_title_02",TriggerBack);
    }
}
