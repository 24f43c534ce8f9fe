/*
 * Shows the fusion confirmation screen for the base unit chosen earlier, works out the coin cost,
 * decides when the confirm button is usable, and opens the material selection view for a slot.
 * MenuSceneController holds the shared selection state: SelectedFusionBaseUid,
 * SelectedFusionMaterialSlot and SelectedFusionMaterialUid. The select view writes the material
 * uid back, and this view reads it again on each activation. OnCreate must run before OnActivated
 * so that baseUnit and fusionCost are set, and OnCreateUnitParameter must already have supplied
 * unitParameter. Confirming starts Routine_Fusion, which sends the fusion request and waits for
 * it, then plays ShowScreenEffect; its completion callback calls Refresh to redraw the screen from
 * baseUnit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Exceptions;

public class UnitFusionConfirmViewController : MenuViewController
{
    [SerializeField]
    GameObject confirmButtonObj;
    /// <summary>
    /// Resolved from confirmButtonObj in Awake, and grayed out whenever UpdateButton finds that
    /// fusion is not allowed.
    /// </summary>
    UIButtonGrayout confirmButton;

    [SerializeField]
    GameObject fusionWindowObj;
    FusionWindowController fusionWindow;

    [SerializeField]
    GameObject costOBj;
    /// <summary>
    /// Shows fusionCost with thousands separators, or "-" at max fusion, and is drawn in red when
    /// coins are short.
    /// </summary>
    tk2dTextMesh cost;
    [SerializeField]
    GameObject lackOfCoinObj;

    PlayerUnitModel baseUnit;
    /// <summary>
    /// Coin cost after any bonus multiplier. It is only recomputed while the unit is below max
    /// fusion, so at max it keeps whatever value it already had, which is 0 on the first OnCreate.
    /// </summary>
    int fusionCost;
    /// <summary>
    /// Assigned by OnCreateUnitParameter, and must be set before OnActivated or Refresh use it.
    /// </summary>
    UnitParameterController unitParameter;

    void Awake()
    {
        GameObjectHelper.GetComponent(confirmButtonObj, out confirmButton);
        fusionWindow = GameObjectHelper.GetComponent<FusionWindowController>(fusionWindowObj);
        cost = GameObjectHelper.GetComponent<tk2dTextMesh>(costOBj);
        // Registers a debug page whose DrawDebugMenu replays the fusion effect without sending a
        // server request.
        DebugManager.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
    }

    public override void OnCreate()
    {
        // Clears any material left from a previous visit, so OnActivated resets the slot to 0 and
        // skips the preview.
        MenuSceneController.Instance.SelectedFusionMaterialUid = Constants.INVALID_UNIT_UID;

        baseUnit = UnitHelper.GetUnit(MenuSceneController.Instance.SelectedFusionBaseUid);
        // At max fusion there is nothing to pay, so the cost shows "-" and the lack-of-coin notice
        // is hidden.
        if (baseUnit.StarCnt == baseUnit.Master.StarFusion.GetMaxFusion())
        {
            tk2dHelper.SetText(cost, "-");
            lackOfCoinObj.SetActive(false);
        }
        else
        {
            fusionCost = UnitHelper.GetFusionCost(baseUnit);
            // An active strengthen bonus event scales the cost by bonusMag percent. For example, a
            // cost of 10000 with bonusMag 50 becomes (int)(10000 * 0.5) = 5000, and the cast drops
            // any fraction.
            BonusEventMasterModel dropEvent = MasterManager.Instance.GetBonusEventMasters(BonusEventMasterModel.BONUS.STRENGTHEN, 3);
            if (dropEvent != null)
            {
                fusionCost = (int)(fusionCost * (dropEvent.bonusMag / 100f));
            }
            tk2dHelper.SetText(cost, StringHelper.Commalize(fusionCost));
            // The red text and the lack-of-coin notice both follow Fusionable, which compares
            // fusionCost with the user's current coins.
            if (!Fusionable())
            {
                cost.color = Color.red;
            }
            else
            {
                cost.color = Color.white;
            }
            lackOfCoinObj.SetActive(!Fusionable());
        }

        base.OnCreate();
    }

    public override void OnActivated(Action whenFinished)
    {
        // No material is chosen yet, either on a fresh entry or because the select view was left
        // without a pick. Slot 0 is then the no-slot value, which OnUnitSelected treats as nothing
        // to overwrite.
        if (MenuSceneController.Instance.SelectedFusionMaterialUid == Constants.INVALID_UNIT_UID)
        {
            MenuSceneController.Instance.SelectedFusionMaterialSlot = 0;
        }

        unitParameter.Setup(baseUnit);

        // Fusion unlocks at fusion_ReleaseLevel percent of lvMax, rounded up. With lvMax 50 and a
        // setting of 75, 50 * 75 / 100f = 37.5, which becomes 38.
        int releaseLevel = (int)Mathf.Ceil(baseUnit.Master.lvMax * SettingManager.Instance.Settings.fusion_ReleaseLevel / 100f);
        // Below that level the parameter panel is masked with the required level and the button is
        // grayed. UpdateButton repeats the same test, so the button stays gray.
        if (baseUnit.level < releaseLevel)
        {
            unitParameter.ShowMask(true, string.Format(TextHelper.Get(18041), releaseLevel));
            confirmButton.Grayout(true);
        }

        if (MenuSceneController.Instance.SelectedFusionMaterialUid != Constants.INVALID_UNIT_UID)
        {
            // The preview applies SetFused to a clone from ObjectHelper.Clone rather than to
            // baseUnit itself.
            var after = ObjectHelper.Clone(baseUnit);
            after.SetFused(MenuSceneController.Instance.SelectedFusionMaterialSlot);
            unitParameter.SetupPreview(after);
        }

        // The fusion window gets OnUnitSelected as its slot callback, so tapping a slot leads to
        // the material select view.
        fusionWindow.Setup(baseUnit, MenuSceneController.Instance.SelectedFusionMaterialSlot,
                           MenuSceneController.Instance.SelectedFusionMaterialUid, OnUnitSelected);

        UpdateButton();

        base.OnActivated(whenFinished);
    }
    public override void OnDeactivated(Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

    void OnCreateHeader(GameObject menuHeaderObj)
    {
        var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        header.Setup("fusion_title_03", TriggerBack);
    }

    /// <summary>
    /// The button is enabled only when all four conditions hold: a material is chosen, coins cover
    /// fusionCost, the base has reached the release level, and the base is not already at max
    /// fusion.
    /// </summary>
    private void UpdateButton()
    {
        int releaseLevel = (int)Mathf.Ceil(baseUnit.Master.lvMax * SettingManager.Instance.Settings.fusion_ReleaseLevel / 100f);
        if (MenuSceneController.Instance.SelectedFusionMaterialUid == Constants.INVALID_UNIT_UID
            || !Fusionable()
            || baseUnit.level < releaseLevel
            || baseUnit.StarCnt == baseUnit.Master.StarFusion.GetMaxFusion())
        {
            confirmButton.Grayout(true);
        }
        else
        {
            confirmButton.Grayout(false);
        }
    }

    /// <summary>
    /// True when the user's coins are at least fusionCost; an exact match counts as enough.
    /// </summary>
    private bool Fusionable()
    {
        return fusionCost <= UserManager.Instance.User.coin;
    }

    void OnCreateUnitParameter(GameObject obj)
    {
        unitParameter = GameObjectHelper.GetComponent<UnitParameterController>(obj);
    }

    private void OnUnitSelected(int slot)
    {
        // Switching from a chosen slot (non-zero) to a different one asks for confirmation first,
        // because PushFusionSelectView clears the chosen material. Tapping the same slot, or
        // making the first pick, goes straight through.
        if (MenuSceneController.Instance.SelectedFusionMaterialSlot != 0 && MenuSceneController.Instance.SelectedFusionMaterialSlot != slot)
        {
            DialogHelper.ShowYesNo(TextHelper.Get(18026), TextHelper.Get(18027), () =>
            {
                PushFusionSelectView(slot);
            });
        }
        else
        {
            PushFusionSelectView(slot);
        }
    }

    private void PushFusionSelectView(int slot)
    {
        // Stores the slot and clears the material uid before pushing the select view. That view
        // filters candidates by this slot and writes the chosen uid back.
        MenuSceneController.Instance.SelectedFusionMaterialSlot = slot;
        MenuSceneController.Instance.SelectedFusionMaterialUid = Constants.INVALID_UNIT_UID;
        SoundManager.Instance.PlayOK();
        Navigation.PushView(MenuFactory.CreateUnitFusionSelectView);
    }


    void TriggerConfirm()
    {
        // Only the yes callback starts the fusion. The tab lock blocks navigation while the
        // request and the effect run. Routine_Fusion releases it on error, and the effect's
        // completion callback releases it on success.
        DialogHelper.ShowYesNo(TextHelper.Get(18024), TextHelper.Get(18025), () =>
        {
            MenuUIManager.Instance.GlobalTabLock = true;

            StartCoroutine(Routine_Fusion());
        }, () =>
        {
        });
    }
    private IEnumerator Routine_Fusion()
    {
        // prev_unit and material_unit are both taken before the request is sent, so the effect
        // gets the units as they were at confirmation.
        PlayerUnitModel prev_unit = ObjectHelper.Clone(baseUnit);
        PlayerUnitModel material_unit = UnitHelper.GetUnit(MenuSceneController.Instance.SelectedFusionMaterialUid);

        // isNeedWait is the handoff between the subscription callbacks and this coroutine. The
        // while loop below polls it once per frame until the request succeeds or fails.
        bool isNeedWait = true;
        AppException ex = null;
        WWWHelper.RequestFusion(MenuSceneController.Instance.SelectedFusionBaseUid,
                                MenuSceneController.Instance.SelectedFusionMaterialUid,
                                MenuSceneController.Instance.SelectedFusionMaterialSlot)
                 .Subscribe(res =>
                 {
                     OverlayHelper.HideLoading();
                     isNeedWait = false;
                 }, (Exception baseEx) =>
                 {
                     ex = AppException.Get(baseEx);
                     isNeedWait = false;
                 });

        while (isNeedWait) { yield return null; }

        // On failure ex is set, so the tab lock is released and the coroutine stops without
        // playing the effect.
        if (ex != null)
        {
            MenuUIManager.Instance.GlobalTabLock = false;
            yield break;
        }

        // FakeDeactivated is called, then a one-second wait comes before the effect starts.
        FakeDeactivated();
        yield return new WaitForSeconds(1f);

        ShowScreenEffect(prev_unit, baseUnit, material_unit, () =>
        {
            // Runs once the final tap has closed the effect: it finishes the save request, redraws
            // through Refresh and releases the tab lock.
            SaveManager.Instance.FinishRequest();

            Refresh();

            MenuUIManager.Instance.GlobalTabLock = false;
        });
    }

    /// <summary>
    /// Plays the fusion effect in stages. It fades out, starts the effect with a tap-to-finish
    /// dialog, and shows the star parameter panel when the effect reaches WhenDownhill. A final tap
    /// fades out, hides the effect, runs onComplete and fades back in. Each tap is read from an
    /// invisible dialog's OnClick through UniRx, with First so that each stage handles one click.
    /// </summary>
    private void ShowScreenEffect(PlayerUnitModel prevUnit, PlayerUnitModel afterUnit, PlayerUnitModel materialUnit, Action onComplete = null)
    {
        ScreenEffectController eff = null;
        OverlayManager.Instance.Fadeout(() =>
        {
            SoundManager.Instance.StopMusic();
            FakeDeactivated();
            OverlayManager.Instance.HideFader();
            var user_model = UserManager.Instance.User;

            eff = MenuUIManager.Instance.ShowScreenEffect(
                        "screen_effect_fusion_02", (obj) =>
            {
                // The effect controller gets the before unit's master and the material's master.
                // The first tap hides the dialog and calls finish on the controller.
                var rein = obj.GetComponent<ScreenEffectFusionController>();
                rein.Setup(prevUnit.Master, materialUnit.Master);

                var invisible_dialog = DialogHelper.ShowInvisible();

                var click_stream = Observable.FromEvent(
                    h => invisible_dialog.OnClick += h,
                    h => invisible_dialog.OnClick -= h);

                click_stream.First()
                    .Subscribe(_ =>
                    {
                        DialogHelper.Hide();
                        rein.finish();
                    });
            });

            // eff holds the instance returned by ShowScreenEffect, and WhenDownhill is attached to
            // it right after.
            eff.WhenDownhill = () =>
            {
                DialogManager.Instance.HideJust(() =>
                {
                    // いろいろ終了してランク表示に切る
                    MenuSceneController.Instance.SelectedFusionMaterialUid = Constants.INVALID_UNIT_UID;
                    // Clearing the uid and the slot here means Refresh later shows an empty
                    // material slot and a grayed button.
                    MenuSceneController.Instance.SelectedFusionMaterialSlot = 0;

                    var invisible_dialog = DialogHelper.ShowInvisible();

                    // Star parameters are looked up from afterUnit's starParamId and StarCnt.
                    var star_param_master = UnitHelper.GetStarParamMaster(afterUnit.Master.starParamId, afterUnit.StarCnt);
                    // パラメータ分部
                    var unit_star_parameter = UIFactory.CreateByName<UnitStarParameterController>("UnitStarParameter");
                    unit_star_parameter.gameObject.transform.SetParent(eff.transform);
                    // The panel sits 355.5 units below centre, lowered by a further half of
                    // IncreasedHeight. With IncreasedHeight 100, y is -405.5.
                    var pos = new Vector3(0, -355.5f - ScreenManager.Instance.IncreasedHeight / 2, 0);
                    unit_star_parameter.gameObject.transform.localPosition = pos;
                    unit_star_parameter.SetInvisible();

                    // canceled starts true and is cleared only when both the slide-in and the star
                    // animation complete. A tap ends the sequence early through TakeUntil, leaving
                    // canceled true.
                    var canceled = true;

                    var click_stream = Observable.FromEvent(
                        h => invisible_dialog.OnClick += h,
                        h => invisible_dialog.OnClick -= h);

                    var c = GameObjectHelper.GetOrAddComponent<UICoordinateController>(unit_star_parameter.gameObject);
                    // Concat runs a 0.2-second slide-in from 300 units below pos, then the star
                    // animation.
                    Observable.Concat(
                            c.StartMoveOutSine(pos + new Vector3(0, -300), pos, 0.2f),
                            unit_star_parameter.StartAnimObservable(star_param_master))
                        .Do(Util.DoNothing, () => canceled = false)
                        .TakeUntil(click_stream)
                        .Subscribe(Util.DoNothing, () =>
                    {
                        // A skipped animation jumps straight to the final star parameters through
                        // Setup.
                        if (canceled)
                        {
                            unit_star_parameter.Setup(star_param_master);
                        }
                        // A later tap closes the dialog. Under a fade it then hides the effect,
                        // runs onComplete, fades back in and calls FakeActivated.
                        click_stream
                        .First()
                        .Subscribe(_ =>
                        {
                            DialogHelper.Hide();
                            OverlayManager.Instance.Fadeout(() =>
                            {
                                eff.Hide();
                                Util.Invoke(onComplete);
                                OverlayManager.Instance.Fadein();
                                FakeActivated();
                            });
                        });

                        // 音楽流す
                        SoundManager.Instance.PlayMusic(1002);

                        // タッチ検知を出す
                        var touch = UIFactory.CreateByName<UnityEngine.Component>("TouchScreenOverlay");
                        touch.transform.SetParent(eff.transform);
                        touch.transform.localPosition = new Vector3(0, -240);
                    });
                });
            };
        });
    }

    /// <summary>
    /// Redraws the screen after a fusion: parameters, the fusion window with the now-cleared slot,
    /// cost and button. The cost branch is evaluated again because the star count may now be at
    /// max.
    /// </summary>
    private void Refresh()
    {
        unitParameter.Setup(baseUnit);
        fusionWindow.Setup(baseUnit, MenuSceneController.Instance.SelectedFusionMaterialSlot,
                           MenuSceneController.Instance.SelectedFusionMaterialUid, OnUnitSelected);
        if (baseUnit.StarCnt == baseUnit.Master.StarFusion.GetMaxFusion())
        {
            tk2dHelper.SetText(cost, "-");
            lackOfCoinObj.SetActive(false);
        }
        else
        {
            fusionCost = UnitHelper.GetFusionCost(baseUnit);
            BonusEventMasterModel dropEvent = MasterManager.Instance.GetBonusEventMasters(BonusEventMasterModel.BONUS.STRENGTHEN, 3);
            if (dropEvent != null)
            {
                fusionCost = (int)(fusionCost * (dropEvent.bonusMag / 100f));
            }
            tk2dHelper.SetText(cost, StringHelper.Commalize(fusionCost));
            if (!Fusionable())
            {
                cost.color = Color.red;
            }
            else
            {
                cost.color = Color.white;
            }
            lackOfCoinObj.SetActive(!Fusionable());
        }
        UpdateButton();

        // Pairs with the FakeDeactivated calls made before the effect.
        FakeActivated();
    }
    
    #region Debug
    /// <summary>
    /// Replays the effect on a clone with fusionSlot1 set to 1, using baseUnit as both the before
    /// unit and the material, without any server request. The completion still calls FinishRequest
    /// and releases the tab lock.
    /// </summary>
    private void DrawDebugMenu()
    {
        if (GUILayout.Button("start fusion test"))
        {
            var after = ObjectHelper.Clone(baseUnit);
            after.fusionSlot1 = 1;
            ShowScreenEffect(baseUnit, after, baseUnit, () =>
            {
                SaveManager.Instance.FinishRequest();

                Refresh();

                MenuUIManager.Instance.GlobalTabLock = false;
            });
        }
    }
    #endregion //Debug
}
