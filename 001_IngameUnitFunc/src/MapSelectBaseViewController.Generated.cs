/*
 * Builds the dungeon map selection list and sends each choice to a follow-up view. OnCreate stacks
 * one banner per user map whose originalId is 0, adds a banner for creating a new map while the
 * user's total map count is under the configured limit, and sizes the scroll area to fit.
 * OnActivated shows the map-creation gauge overlay, which OnDeactivated hides. After the base
 * activation finishes, OnActivated runs the MapCreate theater story check. Banner callbacks push
 * either the full detail view or the item selection view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSelectBaseViewController : MenuViewController
{
    [SerializeField]
    private GameObject prefabMapBase;

    [SerializeField]
    private GameObject prefabMapNew;

    [SerializeField]
    private GameObject mapListContent;

    [SerializeField]
    private GameObject ScrollableAreaObj;

    [SerializeField]
    private GameObject mapCountObj;

    private MapCreateGaugeUIController overlayCreateGauge;

    public override void OnCreate()
    {
        // Banners are laid out downward from 0 in steps of 120, so offsetY ends at minus the total
        // height used.
        int offsetY = 0;

        // dungeonの表示.
        foreach (PlayerMapModel map in SingletonMonoBehaviour<UserManager>.Instance.User.maps.FindAll(model => model.map.originalId == 0))
        {
            var obj = Instantiate(this.prefabMapBase);
            obj.transform.parent = this.mapListContent.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.SetLocalPositionY(offsetY);
            obj.GetComponent<MapSelectBannerController>().Setup(map, SelectMapBaseBanner, SelectMapBaseButton);

            offsetY -= 120;
        }

        // 生成のみ.
        if (SingletonMonoBehaviour<UserManager>.Instance.User.maps.Count < SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateLimit)
        {
            var obj = Instantiate(this.prefabMapNew);
            obj.transform.parent = this.mapListContent.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.transform.SetLocalPositionY(offsetY);
            obj.GetComponent<MapSelectBannerController>().Setup(null, SelectMapNew, null);

            offsetY -= 120;
        }

        ScrollableAreaObj.GetComponent(out tk2dUIScrollableArea scroll);
        // Example: two listed maps with room for one more put banners at 0, -120 and -240, leaving
        // offsetY at -360 and a content length of 360.
        scroll.ContentLength = -offsetY;

        mapCountObj.GetComponent(out tk2dTextMesh mapCount);
        mapCount.text = SingletonMonoBehaviour<UserManager>.Instance.User.maps.Count + "/" + SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateLimit;
    }

    public override void OnActivated(Action whenFinished)
    {
        // The gauge is kept in a field so OnDeactivated can hide it.
        overlayCreateGauge = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowMapCreateGauge();
        overlayCreateGauge.Setup(null);

        base.OnActivated(() =>
        {
            Util.Invoke(whenFinished); //若干遅延してでも、Viewを再表示させる方が嬉しいかも.

            StartCoroutine(Routine_AfterActivated());
        });
    }

    public override void OnDeactivated(Action whenFinished)
    {
        if (overlayCreateGauge != null)
        {
            overlayCreateGauge.Hide(null);
        }

        base.OnDeactivated(whenFinished);
    }

    private IEnumerator Routine_AfterActivated()
    {
        IEnumerator routine = SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(
            new TheaterStoryTriggerChecker(TheaterStoryTriggerType.MapCreate, story => { return true; })
        );

        // Stepping the inner enumerator by hand runs its yielded values inside this coroutine,
        // which is started on this view.
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    private void SelectMapBaseBanner(PlayerMapModel map)
    {
        navigation.PushView(MenuFactory.CreateMapFullDetailView, (obj) =>
        {
            ((MapFullDetailViewController)obj).Setup(map, MapFullDetailViewController.ButtonAction.CreateMap, 0);
        });
    }

    private void SelectMapBaseButton(PlayerMapModel map)
    {
        navigation.PushView(MenuFactory.CreateMapSelectItemView, (obj) =>
        {
            ((MapSelectItemViewController)obj).Setup(map);
        });
    }

    /// <summary>
    /// The argument is ignored, and the item selection view is set up with null, the same value the
    /// new-map banner was given.
    /// </summary>
    private void SelectMapNew(PlayerMapModel map)
    {
        navigation.PushView(MenuFactory.CreateMapSelectItemView, (obj) =>
        {
            ((MapSelectItemViewController)obj).Setup(null);
        });
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        header.Setup("map_dungeon_title_01", TriggerBack, -10f);
    }
}
