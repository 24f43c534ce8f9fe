/*
 * Shows the gacha banner list and runs a draw. On activation GachaInfo collects the gacha masters
 * that are in schedule and hands them to CreateBanners. CreateBanners builds one banner per entry
 * and opens either the tutorial banner or the banner saved in GachaResultManager. A banner's draw
 * goes through whenDraw, which requests the draw from the server, stores the remaining gems, saves
 * the current banner id and swaps to GachaStageViewController with the drawn units. A debug page
 * can start the stage view with any unit master.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Extensions;
using UniRx;

public class GachaViewController : MenuViewController
{
    #region Inspector
    [SerializeField]
    private GachaBannerListController banners;

    [SerializeField]
    private GameObject itemCountParent;

    #endregion

    // gachaID と "banners" index の紐づけ
    private SortedDictionary<int, int> gachaIdToIndex;

    // debug
    private int itemIndex = 0;

    void Awake()
    {
        DebugManager.Instance.AddPageWithSelect(this.gameObject, DrawDebugMenu);
    }

    public override void OnCreate()
    {
        MenuUIManager.Instance.MenuHeader.SetTitle("gacha_window_01");

        this.gachaIdToIndex = new SortedDictionary<int, int>();
    }

    public override void OnActivated(Action whenFinished)
    {
        GachaInfo(CreateBanners);

        base.OnActivated(whenFinished);
    }

    #pragma warning disable 0169

    public override void OnDeactivated(Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

    #pragma warning restore 0169

    private void whenDraw(int gid, int gnum, bool isGem, Action whenDrawn)
    {
        // An AppException from the request becomes an empty sequence, so on failure the Subscribe
        // body never runs and the screen does not change.
        WWWHelper.RequestGachaDraw(gid, gnum)
            .Catch((Exceptions.AppException ex) => Observable.Empty<GachaDrawOperationResult>())
                .Subscribe((GachaDrawOperationResult res) =>
                    {
                        UserManager.Instance.User.gem = res.afterGem;

                        whenDrawn();
                        // Input stays locked from here until the banners are hidden and the start
                        // banner is saved inside the fade-out.
                        InputManager.Instance.LockInput();

                        OverlayManager.Instance.Fadeout(() =>
                            {
                                this.banners.gameObject.SetActive (false);
                                GachaResultManager manager;
                                GameRuleManager.Instance.GetInstance(out manager);
                                // CreateBanners reads this on the next visit to reopen the same banner, then
                                // resets it to 0.
                                manager.StartBannerId = this.banners.GetNowBannerId();

                                InputManager.Instance.UnlockInput();
                                this.navigation.SwapView(MenuFactory.CreateGachaStageView, (MenuViewController view) =>
                                    {
                                        var stage = (GachaStageViewController)view;
                                        stage.Setup(res.units, isGem);
                                        // Units are added to the user only after the stage view
                                        // has been set up with them.
                                        UserManager.Instance.User.AddUnits(res.units);
                                        SoundManager.Instance.StopMusic();
                                    });
                            });
                    });
    }

    /// <summary>
    /// Entries whose InSchedule is false are skipped, and the filtered list, which may be empty, is
    /// passed to action.
    /// </summary>
    public void GachaInfo(Action<List<GachaParamMasterModel>> action)
    {
        List<GachaParamMasterModel> gachaParams = new List<GachaParamMasterModel>();

        EnumerableHelper.Foreach(MasterManager.Instance.GachaParamMasters,
            res =>
            {
                if (!res.Value.InSchedule)
                {
                    return;
                }
                gachaParams.Add (res.Value);
            });

        action(gachaParams);
    }

    void DrawDebugMenu()
    {
        //GachaDebug
        var units = UnitManager.Instance.UnitMasters.Values.ToList();
        var targetUnit = units[itemIndex];
        GUILayout.Label("piece " + targetUnit.id + ", " + targetUnit.name);
        int buttonSign = GUILayoutHelper.SignButton2();

        // Adding units.Count keeps the sum non-negative before the modulo. With 10 units, index 0
        // and a sign of -1, the result is (0 + 10 - 1) % 10 = 9.
        itemIndex = (itemIndex + units.Count + buttonSign) % units.Count;

        if (GUILayout.Button("draw unit"))
        {
            PlayerUnitBaseModel unit = new PlayerUnitBaseModel();
            // The unit is built locally with id long.MaxValue and is not added to the user. It is
            // shown as a gem draw.
            unit.id = long.MaxValue;
            unit.unitId = targetUnit.id;
            unit.playerId = UserManager.Instance.User.id;

            this.navigation.SwapView(MenuFactory.CreateGachaStageView, (MenuViewController view) =>
                {
                    var stage = (GachaStageViewController)view;
                    stage.Setup(new PlayerUnitBaseModel[]{ unit }, true);
                    SoundManager.Instance.StopMusic();
                });
        }
    }


    //ガチャバナーインスタンスを生成
    private void CreateBanners(List<GachaParamMasterModel> gachaParams)
    {
        this.gachaIdToIndex.Clear();
        var i = 0;
        foreach (var gachaParam in gachaParams)
        {
            this.gachaIdToIndex[gachaParam.id] = i;
            var banner = UIFactory.CreateGachaBannerSingle(banners.gameObject, gachaParam, whenDraw);
            this.banners.banners.Add(banner);
        }
        //チュートリアル中だったら
        if (UserManager.Instance.User.tutorialId == 6130)
        {
            banners.BannerInit(SettingManager.Instance.Settings.root_TutorialGachaId);
            var banner = banners.GetNowBanner();
            GameRuleManager.Instance.tutorialStep = new Tutorial.TutorialStepAnyButtonTap(UserManager.Instance.User.tutorialId,
                0.5f,
                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
                banner.GachaDrawBtnObj);

            GameRuleManager.Instance.tutorialStep.Enter().ToObservable().Subscribe();

            // First completes the stream after the first deactivation, so the completion handler
            // exits the tutorial step when the player leaves this view.
            this.DeactivateStream
                .First()
                .Subscribe(_ => {},
                    () => GameRuleManager.Instance.ExitTutorialStep());
        }
        else
        {
            GachaResultManager manager;
            GameRuleManager.Instance.GetInstance(out manager);
            banners.BannerInit(manager.StartBannerId);
            manager.StartBannerId = 0;
        }
    }
}
