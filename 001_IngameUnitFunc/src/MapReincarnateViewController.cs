/*
 * Plays the map reincarnation result screen. Setup shows the unchanged map in the base panels,
 * prepares the hidden result panel from the response's created map, then starts the Animation and
 * a coroutine. The coroutine waits until TriggerTouch clears isWaitTouch, shows a completion
 * dialog naming the new map, and swaps to the map root view. OnCreate hides the global menu UI and
 * OnDeactivated shows it again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MapReincarnateViewController : MenuViewController
{
    [SerializeField] GameObject baseMapDetailObj;
    [SerializeField] GameObject resultMapDetailObj;
    [SerializeField] GameObject baseMapLevelsObj;
    private MapDetailCommonController baseMapDetail;
    private MapDetailCommonController resultMapDetail;
    private MapDetailListLevelsController baseMapLevels;
    [SerializeField] GameObject touchScreenObj;

    /////////////////////////////////////////
    private MapOperation.MapCreateResultModel resultModel;
    private PlayerMapModel resultMap;
    private PlayerMapBaseModel baseMap;
    private ItemMasterModel[] itemMasters;
    
    /// <summary>
    /// Indexed by PlaySe's phase, so the valid phases are 0 to 4.
    /// </summary>
    private static readonly int[] SeReincarnate =
    {
        3062, 3038, 3087, 3119, 3113,
    };

    public override void OnCreate()
    {
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalUIVisible = false;
    }

    public override void OnDeactivated(Action whenFinished)
    {
        // Restored before the base deactivation runs, so the global UI comes back when this view
        // leaves.
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalUIVisible = true;
        base.OnDeactivated(whenFinished);
    }

    // 数字変化用
    private   MapBaseDetailBannerController detail;
    private   MapUseItemBannerController useItem;
    private   MapDetailCommonController mapCommon;
    private   MapDetailListLevelsController mapLevels;
    ////////////////////////////////////////

    // NOTE: 関数名はこれでまちがってる…
    public void Setup(MapOperation.MapCreateResultModel model,PlayerMapModel map,ItemMasterModel[] items)
    {
        //  レスポンスを登録
        this.resultMap = model.create;

       // base prefab からすべての参照コンポーネントを探す。
        GameObjectHelper.GetComponent<PrefabInPrefab>(baseMapDetailObj).GetComponentFromChild<MapDetailCommonController>(out baseMapDetail);
        // Each controller sits inside a nested prefab, so it is fetched through the PrefabInPrefab
        // component on the serialized object.
        GameObjectHelper.GetComponent<PrefabInPrefab>(resultMapDetailObj).GetComponentFromChild<MapDetailCommonController>(out resultMapDetail);
        GameObjectHelper.GetComponent<PrefabInPrefab>(baseMapLevelsObj).GetComponentFromChild<MapDetailListLevelsController>(out baseMapLevels);
       
        // 変化前に設定する
        baseMapDetail.Setup(map,1);
        baseMapLevels.Setup(map);
        // 変化後に設定する
        resultMapDetail.Setup (model.create,0);
        // The result panel is filled with the created map now but starts hidden.
        resultMapDetailObj.SetActive(false);
        
        // アニメーション開始
        GetComponent<Animation>().Play();
        
        // タッチ待ちの後、完了ダイアログを表示する
        StartCoroutine(Routine_MapCreate());

    }

    // タッチしたら基本的に、処理を終了する
    private void EventFinish()
    {
    }

    // touchwaitが変更になったら、演出をぶった切って終了
    bool isWaitTouch;
    private void TriggerTouch()
    {
        // Clearing the flag ends the wait loop in Routine_MapCreate on its next frame. A touch
        // before that routine starts is lost, because the routine sets the flag to true first.
        isWaitTouch = false;
    }

    // エフェクトと演出の終了を待つ。
    IEnumerator Routine_MapCreate()
    {
        // 新しいマップ制作の表示終了を待つ
        isWaitTouch = true;
        while (isWaitTouch)
        {
            yield return null;
        }
        var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowCommonDialog(TextHelper.Get(17027), string.Format(TextHelper.Get(17028), resultMap.map.mapName));
        // The dialog routine is stepped by hand, so the view swap waits until the dialog routine
        // has finished.
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
        
        // マップにもどる        manualでビューの入れ替え
        navigation.SwapView(MenuFactory.CreateMapRootView);
        yield break;
	}
    private void PlaySe(int phase)
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SeReincarnate[phase]);
    }
}
