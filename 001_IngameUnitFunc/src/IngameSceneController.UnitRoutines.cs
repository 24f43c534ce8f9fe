/*
 * Plays the visual side of ingame sequence clip events as coroutines. Each Routine_ method casts
 * the generic clip event to its own subtype and looks up the piece by stage id through
 * unitManager. It then drives view animations, HUD HP values, pooled world and UI effects, and the
 * camera, yielding null once per frame while it waits on view state. Camera focus is shared state:
 * focusedUnit and cameraSecondTarget are set by the Focus methods and cleared by Unfocus, which
 * also undoes the sorting order raised on focus. Several routines work as pairs: Cutin hides the
 * log and UnitSkill shows it again, Forward shows the range marker that Backward clears, and
 * BossDead sets IsNeedFree, which DropTreasure waits for.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

using Color = UnityEngine.Color;
using Debug = GBDebug;

public partial class IngameSceneController : SceneController
{
    #region EventClip ルーチン

    /// <summary>
    /// 味方ユニット復活
    /// </summary>
    IEnumerator Routine_UnitRevival(IngameSequence.BaseClipEvent baseEvt)
    {
        // The cast throws InvalidCastException if the runner passes another subtype; every routine
        // here depends on being paired with its matching event type in the same way.
        IngameSequence.BaseClipEvent.Revival evt = (IngameSequence.BaseClipEvent.Revival)baseEvt;

        var targetUnit    = unitManager.GetUnit(evt.srcStageUnitId);
        // An unknown stage id makes the whole revival a no-op.
        if (targetUnit != null) {
            {
                // The revival animation is started first and polled once per frame until the body
                // is idle again, so the HP UI and popups appear only after the unit is back.
                targetUnit.UnitBody.Revival();
                while (!targetUnit.UnitBody.IsIdleState) {
                    yield return null;
                }
            }

            // Only player-side units have a HUD slot, found by StagePieceId, and it is moved to
            // the HP value after revival.
            if (targetUnit.IsPlayerSide) {
                // HpUI
                var uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
                uiUnit.uiHp.SetTargetValueWithAutoEffect(evt.hpDiff.after);
            }

            // Enemies always get a world HP gauge; player units get one only when the player-side
            // gauge setting is on. Routine_UnitDamage uses the same rule.
            bool isEnableHpGauge = targetUnit.IsEnemySide || (targetUnit.IsPlayerSide && SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_IsEnablePlayerSideHpGauge);
            if (isEnableHpGauge) {
                var effect = worldEffectManager.GetOrAllocHpGauge(
                                 targetUnit.StagePieceId,
                                 targetUnit.BodyObj);
                if(effect != null) {
                    // The gauge animates from hpDiff.before to hpDiff.after against HpMax, offset
                    // 32 units along Vector3.back.
                    effect.StartEffect(targetUnit.IsPlayerSide, Vector3.back * 32, evt.hpDiff.before, evt.hpDiff.after, targetUnit.HpMax);
                }
            }
            {
                // 回復値ポップ
                var effect = worldEffectManager.damageEffectPool.Alloc();
                // When the pool returns null, the heal popup is skipped and the routine still
                // finishes normally.
                if(effect != null) {
                    const int moveAmount = 70;
                    Vector3 effectDir  = Vector3.forward;
                    effect.textMesh.SortingOrder = 68;
                    // The heal popup travels 70 units straight along +Z from the body position and
                    // shows hpDiff.add.
                    effect.StartEffect(targetUnit.UnitBody.transform.position, targetUnit.UnitBody.transform.position + effectDir.normalized * moveAmount, evt.hpDiff.add, IngameDamageEffectController.EnType.Heal);
                }
            }
        }

        yield break;
    }

    /// <summary>
    /// ユニット被ダメージ
    /// </summary>
    IEnumerator Routine_UnitDamage(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.Damage evt = (IngameSequence.BaseClipEvent.Damage)baseEvt;

        var targetUnit = unitManager.GetPiece(evt.targetStageUnitId);
        // The view component is taken from BodyObj, so the gauge below attaches to the same object
        // that the revival path uses.
        IngamePieceViewController targetView = targetUnit.BodyObj.GetComponent<IngamePieceViewController>();

        // 被弾アニメ
        {
            {
                // The hit animation is only started, not waited on, so the HUD and effects update
                // in the same frame.
                targetView.Damage();
            }
        }

        if (targetUnit.IsPlayerSide) {
            // HpUI
            var uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
            uiUnit.uiHp.SetTargetValueWithAutoEffect(evt.hpDiff.after);
        }

        bool isEnableHpGauge = targetUnit.IsEnemySide || (targetUnit.IsPlayerSide && SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_IsEnablePlayerSideHpGauge);
        if (isEnableHpGauge) {
            var effect = worldEffectManager.GetOrAllocHpGauge(
                                 targetUnit.StagePieceId,
                                 targetView.gameObject);
            if(effect != null) {
                effect.StartEffect(targetUnit.IsPlayerSide, Vector3.back * 32, evt.hpDiff.before, evt.hpDiff.after, targetUnit.HpMax);
            }
        }

        {
            // ダメージポップ
            var effect = worldEffectManager.damageEffectPool.Alloc();
            if(effect != null) {
                const int moveAmount = 24;

                // Each component is drawn from rndForEffect in the range -100 to 100 with Y fixed
                // at 0. For example, (30, 0, -40) normalizes to (0.6, 0, -0.8), so with moveAmount
                // 24 the end offset is (14.4, 0, -19.2). A zero draw normalizes to zero, and the
                // popup then stays in place.
                Vector3 effectDir  = new Vector3(
                    rule.rndForEffect.RangeFloat(-100, 100), 0, rule.rndForEffect.RangeFloat(-100, 100));
                effect.textMesh.SortingOrder = 68;
                // The number shown is hpDiff.add with its sign flipped, and damageLv goes to
                // StartEffectByLv.
                effect.StartEffectByLv(targetView.transform.position, targetView.transform.position + effectDir.normalized * moveAmount, -evt.hpDiff.add, IngameDamageEffectController.EnType.Damage, evt.damageLv);
            }
        }

        yield break;
    }

    // 発生
    IEnumerator Routine_Spawn(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.Spawn evt = (IngameSequence.BaseClipEvent.Spawn)baseEvt;

        var targetUnit = unitManager.GetUnit(evt.srcStageUnitId);
        {
            // The spawn effect is placed into the world first, then moved onto the body, and only
            // after that is the piece flagged as spawned.
            var effect = worldEffectManager.CreateWorldEffect((int)IngameWorldEffectManager.EnType_WorldEffect.Spawn, 64);
            PutToWorld(effect.transform);
            effect.transform.position = targetUnit.UnitBody.transform.position;
        }

        targetUnit.SetRenderFlag(IngamePieceRenderFlags.Spawned, true);

        yield break;
    }

    // ドロップ
    IEnumerator Routine_DropTreasure(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.DropTreasure evt = (IngameSequence.BaseClipEvent.DropTreasure)baseEvt;

        var targetPiece = unitManager.GetPiece<IngameTreasurePieceController>(evt.srcStageUnitId);
        IngamePieceViewController pieceView = targetPiece.PieceView;
        // beforePos, the centre of the event's base cell, is where the drop starts its flight.
        var beforePos = tileMap.grid.GetGridCenterWorldPos(evt.baseGridPos);

        // Only a drop tied to a boss unit waits, one frame at a time, until Routine_BossDead sets
        // IsNeedFree at the end of its sequence. Non-boss drops skip the loop.
        if (targetPiece.AsUnit != null) {
            var isDropFromBoss = targetPiece.AsUnit.IsBoss;
            while (isDropFromBoss && !targetPiece.AsUnit.IsNeedFree) {
                yield return null;
            }
        }

        // The view is first snapped to its final rect centre so that pos1 can read that position
        // back. The loop below then immediately moves the view back to pos0 at t = 0.
        pieceView.transform.position = tileMap.grid.GetGridRectCenterWorldPos(targetPiece.GridRect);
        pieceView.gameObject.SetActive(true);
        targetPiece.SetRenderFlag(IngamePieceRenderFlags.Spawned, true);

        Transform tr = pieceView.transform;
        Vector3 pos0 = beforePos;
        Vector3 pos1 = tr.position;
        Vector3 jumpPos0 = Vector3.forward * 0;
        Vector3 jumpPos1 = Vector3.forward * 48;
        // i runs from 0 to iMax inclusive, so t ends exactly at 1 on the landing cell.
        for (int i = 0, iMax = IngameHelper.SecToFxFrame(0.4f); i <= iMax; ++i) {
            float t = (float)i / iMax;
            tr.position = VectorHelper.Lerp(pos0, pos1, t, EasingFuncs.EaseOutSine);
            // PingPong(t*2, 1) rises from 0 to 1 by t = 0.5 and falls back to 0 at t = 1, giving
            // an arc that peaks 48 units along +Z halfway through. If iMax were 12, i = 6 gives t
            // = 0.5 and the full offset.
            tr.position += VectorHelper.Lerp(jumpPos0, jumpPos1, Mathf.PingPong(t * 2, 1), EasingFuncs.EaseOutSine);
            yield return null;
        }

        yield break;
    }

    // ターンチェンジ
    IEnumerator Routine_UnitTurnChange(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.TurnChange evt = (IngameSequence.BaseClipEvent.TurnChange)baseEvt;

        // SE
        // 「りーんッ」
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3010);

        // The turn refresh runs right after the sound, and the routine ends in the same frame.
        RefleshTurn();

        yield break;
    }

    // カメラがユニットにフォーカス
    public void FocusPieceForce(IngamePieceController piece, float zoomFactor, float speed, bool isTraceTarget = true)
    {
        // Switching to a different piece first calls Unfocus, which restores the old piece's
        // sorting order and drops camera tracing. Refocusing the same piece keeps the current
        // trace.
        if (focusedUnit != piece) {
            Unfocus();
        }

        var pieceView = piece.PieceView;
        // A piece without a view returns here. If the piece changed, focusedUnit is already null
        // at this point.
        if (pieceView == null) { return; }

        worldCamera.speed = speed; // SmoothDampのspeedの値は移動完了までにかける秒数なので小さい値にすると早く移動します.
        // A zoomFactor of zero or below leaves the current target zoom unchanged.
        if(0 < zoomFactor) {
            worldCamera.targetZoomFactor = zoomFactor;
        }

        // With tracing off, speed and zoom still change, but cameraSecondTarget keeps whatever
        // value it had after the Unfocus check above.
        if(isTraceTarget) {
            cameraSecondTarget = pieceView.transform;
        }

        focusedUnit = piece;
        // The raised sorting order holds until Unfocus puts back defaultSortingOrder.
        pieceView.SortingOrder = pieceView.focusSortingOrder;
    }

    public void FocusPieceIfFar(IngamePieceController piece, float zoomFactor, float speed, bool isTraceTarget)
    {
        bool isNearEnemyFocus = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.isNearEnemyFocus;
        // When the user option is on, every focus request goes through the forced path and the
        // distance check is skipped.
        if(isNearEnemyFocus) {
            FocusPieceForce(piece, zoomFactor, speed, isTraceTarget);
            return;
        }

        if (focusedUnit != piece) {
            Unfocus();
        }

        var pieceView = piece.PieceView;
        if (pieceView == null) { return; }

        // カメラ移動の距離が一定未満の場合は、カメラ移動をキャンセルする。
        bool isNeedCameraMove = false;

        // Both positions are converted to grid cells. For example, a camera cell of (5,5) and a
        // piece cell of (7,5) give a diff of (-2,0), and GetAbsMax of that diff is compared with 2
        // to decide whether to move.
        Vector2I cameraTargetPos = stage.tileMap.grid.GetGridPosByWorldPos(cameraTarget.transform.position);
        Vector2I pieceViewPos = stage.tileMap.grid.GetGridPosByWorldPos(pieceView.transform.position);
        Vector2I diffPos = cameraTargetPos - pieceViewPos;
        if (VectorHelper.GetAbsMax(diffPos) < 2) {
            isNeedCameraMove = false;
        } else {
            isNeedCameraMove = true;
        }

        worldCamera.speed = speed; // SmoothDampのspeedの値は移動完了までにかける秒数なので小さい値にすると早く移動します.
        if(0 < zoomFactor) {
            worldCamera.targetZoomFactor = zoomFactor;
        }

        // A near piece still gets the speed, zoom, focusedUnit and sorting changes; only camera
        // tracing is withheld.
        if(isTraceTarget && isNeedCameraMove) {
            cameraSecondTarget = pieceView.transform;
        }

        focusedUnit = piece;
        pieceView.SortingOrder = pieceView.focusSortingOrder;
    }

    /// <summary>
    /// Focuses the piece when it is far, the ratio of the view's area to the default being the zoom
    /// factor, at the speed and with the tracing of a unit's skill focus.
    /// </summary>
    public void FocusPieceIfFar(IngamePieceController piece, float viewAreaRatio)
    {
        // viewAreaRatio is passed on as zoomFactor, so a ratio of zero or below keeps the current
        // zoom.
        FocusPieceIfFar(piece, viewAreaRatio, 0.5f, true);
    }

    public void Unfocus()
    {
        cameraSecondTarget = null;

        // The view check lets Unfocus run even when the focused piece has lost its view.
        // focusedUnit is cleared in both cases.
        if (focusedUnit != null && focusedUnit.PieceView != null) {
            focusedUnit.PieceView.SortingOrder = focusedUnit.PieceView.defaultSortingOrder;
        }
        focusedUnit = null;
    }

    IEnumerator Routine_UnitFocus(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.FocusUnit evt = (IngameSequence.BaseClipEvent.FocusUnit)baseEvt;

        var piece    = unitManager.GetPieceWithAssert<IngamePieceController>(evt.srcStageUnitId);
        // A failed lookup ends the routine without touching the camera.
        if(piece == null) {
            yield break;
        }

        // The event's isStrong flag controls whether the camera traces the piece.
        FocusPieceIfFar(piece, evt.zoomFactor, evt.speed, evt.isStrong);

        // The configured focus delay is added only when the camera actually has to move, and only
        // when the delay is positive.
        if (!worldCamera.IsNeedMove()) { yield break; }
        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitFocusDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitFocusDelaySec);
        }
    }

    // 行動開始
    IEnumerator Routine_UnitForward(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.ForwardUnit evt = (IngameSequence.BaseClipEvent.ForwardUnit)baseEvt;

        var unit     = unitManager.GetUnit(evt.srcStageUnitId);
        var unitFunc = evt.unitFunc;

        // 対象レンジ表示
        UnitFuncMasterModel firstFunc = new UnitFuncMasterModel();
        // Action types other than Normal and Skill keep the default-constructed model for the
        // range display.
        switch(evt.actType) {
        case UnitFuncConst.ActionType.Normal:
            firstFunc = unit.SelectedNAct.FirstFunc;
            break;
        case UnitFuncConst.ActionType.Skill:
            firstFunc = unit.SelectedSAct.FirstFunc;
            break;
        }

        // Target cells come from the event's unitFunc after repeats, not from the selected act.
        List<Vector2I> targetPoses = unitFunc.GetAfterRepeatTargetPoses();

        // isDiffViewPos is true when the view's world position falls in a different cell than the
        // unit's logical GridPos.
        bool isDiffViewPos = unit.UnitBody.Grid.GetGridPosByWorldPos(unit.UnitBody.transform.position) != unit.GridPos;
        AtkRangeMarker.ShowAtkRangeWithBattleEffect(unit, firstFunc, targetPoses, isDiffViewPos);

        // Group leaders also open the group position view; Routine_UnitBackward does the same.
        if (unit.IsGroupLeader) {
            unit.Group.View.OpenPosition();
        }

        var atkRangeGridRect = AtkRangeMarker.GridRect;

        // The pre-forward delay runs after the range marker is shown, so the marker is visible
        // before the unit moves.
        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreForwardDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreForwardDelaySec);
        }

        IngameUnitViewController unitView = unit.UnitBody;

        // The forward animation is polled each frame until the view returns to idle.
        unitView.Forward();
        while (!unitView.IsIdleState) {
            yield return null;
        }

        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostForwardDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostForwardDelaySec);
        }
    }

    // 行動終了
    IEnumerator Routine_UnitBackward(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.SoloUnit evt = (IngameSequence.BaseClipEvent.SoloUnit)baseEvt;

        var unit = unitManager.GetUnit(evt.srcStageUnitId);

        // The range marker shown by Routine_UnitForward stays up through this delay and is cleared
        // only afterward.
        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreBackwardDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreBackwardDelaySec);
        }

        AtkRangeMarker.AtkRangeClear(unit.StagePieceId);
        if (unit.IsGroupLeader) {
            unit.Group.View.OpenPosition();
        }

        IngameUnitViewController unitView = unit.UnitBody;

        unitView.Backward();
        while (!unitView.IsIdleState) {
            yield return null;
        }

        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostBackwardDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostBackwardDelaySec);
        }
    }

    // 回転
    IEnumerator Routine_UnitRotate(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.RotateUnit evt = (IngameSequence.BaseClipEvent.RotateUnit)baseEvt;

        var unit = unitManager.GetUnit(evt.srcStageUnitId);

        // Group.GridDir is set to the event direction only long enough for SyncDir to turn the
        // view, then put back, so the logical direction stays unchanged.
        var oldDir = unit.Group.GridDir;
        unit.Group.GridDir = evt.dir;
        unit.Group.View.SyncDir();
        unit.Group.GridDir = oldDir;
        yield break;
    }

    // 回避
    IEnumerator Routine_UnitAvoid(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.AvoidUnit evt = (IngameSequence.BaseClipEvent.AvoidUnit)baseEvt;

        var unit = unitManager.GetUnit(evt.srcStageUnitId);
        IngameUnitViewController unitView = unit.UnitBody;

        // 揺れる
        {
            const int backDistane = 50;
            Vector3 originPos = unitView.transform.localPosition;
            // The 4-way direction has its x and y swapped and is scaled by -50. For example, (1,0)
            // becomes (0,1) and then (0,-50), which XY_to_X0Z turns into a local offset from the
            // origin.
            var unitDir = IngameDir8.Normalize4Dir(unit.GridDir);
            unitDir = new Vector2I(unitDir.y, unitDir.x);

            Vector3 backPos = VectorHelper.XY_to_X0Z(unitDir * -backDistane) + originPos;

            // SE
            // 「ジュワワン」
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(Defs.SoundId.SE_ACTION_AVOID);

            // Each leg lasts SecToFxFrame(0.1f) frames, with t running from 0 to (frame-1)/frame,
            // so a leg stops one step short of its end point.
            int frame = IngameHelper.SecToFxFrame(0.1f);
            for (int frameI = 0; frameI < frame; ++frameI) {
                unitView.transform.localPosition = VectorHelper.Lerp(originPos, backPos, (float)frameI / frame, EasingFuncs.Linear);
                yield return null;
            }
            // IsIdleStop stays set during the return leg and is cleared once the view is back near
            // its origin.
            unitView.IsIdleStop = true;

            frame = IngameHelper.SecToFxFrame(0.1f);
            for (int frameI = 0; frameI < frame; ++frameI) {
                unitView.transform.localPosition = VectorHelper.Lerp(backPos, originPos, (float)frameI / frame, EasingFuncs.Linear);
                yield return null;
            }
            unitView.IsIdleStop = false;
        }

        yield return IngameHelper.SecToFxFrame(0.1f);

        {
            // 非表示エフェクト
            var effect = worldEffectManager.CreateWorldEffect(21, 64);
            PutToWorld(effect.transform);

            Vector3 unitPos = unitView.transform.position;
            // The vanish effect is placed 70 units along +Z from the view's world position.
            effect.transform.position = new Vector3(unitPos.x, unitPos.y, unitPos.z += 70);
        }

        yield break;
    }
    #endregion

    // ボス撃破演出
    IEnumerator Routine_BossDead(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.BossDead evt = (IngameSequence.BaseClipEvent.BossDead)baseEvt;

        var bossUnit = unitManager.GetUnit(evt.srcStageUnitId);
        var view = bossUnit.PieceView;

        // アニメを止めておく
        bossUnit.UnitBody.IsAnime = false;

        Transform startCameraTarget = bossUnit.UnitBody.transform;
        // The camera traces a separate fixed transform copied from the boss's position, not the
        // boss body itself. The body transform is kept so the trace can return to it at the end.
        cameraFiexedTarget.position = startCameraTarget.position;

        cameraSecondTarget = cameraFiexedTarget;

        yield return IngameHelper.SecToFxFrame(1.0f);

        Vector3 powerDir = new Vector3(0, 0, 0);
        // Dead is given the world position of grid cell (0,0) and no callback.
        bossUnit.UnitBody.Dead(tileMap.grid.GetWorldPosByGridPos(powerDir), null);
        int frame = IngameHelper.SecToFxFrame(1.0f);

        Color32 startColor = bossUnit.UnitBody.BodyColor.BaseColor;
        Color32 endColor = new Color32(0, 0, 0, 255);

        // Over one second of frames, the Damage colour layer moves from the body's base colour to
        // opaque black; halfway through the frames it is the midpoint colour.
        for (int frameI = 0; frameI < frame; ++frameI) {
            Color32 color = Color32.Lerp(startColor, endColor, (float)frameI / frame);
            bossUnit.UnitBody.BodyColor.SetEnable(IngameUnitViewController.BodyColorLayers.Damage, true);
            bossUnit.UnitBody.BodyColor.SetColor(IngameUnitViewController.BodyColorLayers.Damage, color);
            yield return null;
        }

        // The routine waits for the death animation clip to stop before the defeat effect starts.
        while (bossUnit.UnitBody.bodyUnityAnimation.isPlaying) {
            yield return null;
        }

        yield return IngameHelper.SecToFxFrame(0.1f);

        var effectPrefab = GameObjectHelper.GetPrefab("Effects/effect_boss_defeat");
        GameObject burnEffect = GameObjectHelper.Instantiate(effectPrefab);

        IngameHelper.SetLayerParams2(burnEffect, "Ingame", "Ingame", 68);
        // The burn effect is parented to the boss body at local zero and rotated 90 degrees around
        // X.
        burnEffect.transform.parent = bossUnit.BodyObj.transform;
        burnEffect.transform.localPosition = new Vector3(0, 0, 0);
        burnEffect.transform.localRotation = Quaternion.Euler(90, 0, 0);
        burnEffect.gameObject.SetActive(true);
        GameObject effectObj = burnEffect.gameObject;

        int dropCoin = evt.afterCoin - evt.beforeCoin;

        bool isGetCoin = dropCoin > 0;

        bool isCoinAnimeEnd = false;
        if (isGetCoin) {
            // ct is declared outside the loop, so all ten callbacks share it. The first to fire
            // sets it to 2, the next to 3, and so on.
            int ct = 1;
            for (int i = 0; i < 10; i++)
            {
                IngameEffectContainer effParams = new GameObject("effect_container").AddComponent<IngameEffectContainer>();

                var effect = worldEffectManager.CreateUI_Effect((int)IngameWorldEffectManager.EnType_UIEffect.GetCoinBoss);
                effParams.SetEffect(effect.gameObject);
                Vector3 uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, view.transform.position);
                uiPos.z = this.hud.transform.position.z + -20;

                effParams.transform.parent = this.hud.transform.parent;
                effParams.transform.position = uiPos;

                // 獲得コイン枚数
                System.Action addGetCoins = () => {
                    ct += 1;

                    // Mathf.Lerp clamps t to 1, so the first callback shows two thirds of the gain
                    // and every later one shows afterCoin. For example, going from 100 to 400
                    // coins shows 300, then 400.
                    int newValue = (int)UnityEngine.Mathf.Lerp(evt.beforeCoin, evt.afterCoin, ct / 3f);
                    int uiNowValue = this.hud.GotCoinCount.Value;
                    // Taking the maximum with the HUD's current value keeps the shown count from
                    // going down.
                    newValue = UnityEngine.Mathf.Max(newValue, uiNowValue);

                    this.hud.GotCoinCount.Value = newValue;

                    // The coin wait is released by whichever coin callback fires first.
                    isCoinAnimeEnd = true;
                };
                // Effect i starts after a delay of i * 0.1 seconds, so the ten icons leave 0.1
                // seconds apart.
                var routine = IngameEffectContainer.Routine_Effect_Coin_For_Boss(effParams, (i * 0.1f), addGetCoins);
                effParams.coroutineUpdater.StartCoroutine(routine);
            }
        }
        else {
            isCoinAnimeEnd = true;
        }

        bool isGetExp = evt.dropExp > 0;
        bool isExpAnimeEnd = false;

        if (isGetExp) {
            for (int i = 0; i < 10; i++)
            {
                IngameEffectContainer effParams = new GameObject("effect_container").AddComponent<IngameEffectContainer>();

                var effect = worldEffectManager.CreateUI_Effect((int)IngameWorldEffectManager.EnType_UIEffect.GetExpBoss);
                effParams.SetEffect(effect.gameObject);
                Vector3 uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, view.transform.position);
                uiPos.z = this.hud.transform.position.z + -20;

                effParams.transform.parent = this.hud.transform.parent;
                effParams.transform.position = uiPos;

                System.Action playEndAnim = () => {
                    // The experience wait is likewise released by the first experience callback.
                    isExpAnimeEnd = true;
                };

                var routine = IngameEffectContainer.Routine_Effect_Exp_For_Boss(effParams, (i * 0.1f), playEndAnim);
                effParams.coroutineUpdater.StartCoroutine(routine);
            }
        }
        else {
            isExpAnimeEnd = true;
        }

        bool isAllEffectEnd = false;
        while (!isAllEffectEnd) {
            // Unity's overloaded null check makes effectObj compare equal to null once the burn
            // effect is destroyed. The loop ends only after that, the first coin callback and the
            // first experience callback.
            isAllEffectEnd = effectObj != null ? false : !isCoinAnimeEnd ? false : isExpAnimeEnd;
            yield return null;
        }

        hud.minimap.SetPlayerGridPosition(unitManager.ownUnit.GridRect.position);

        // The extra one-second pause happens only when coins or experience were gained.
        if (isGetCoin || isGetExp) {
            yield return IngameHelper.SecToFxFrame(1);
        }

        cameraSecondTarget = startCameraTarget;
        // IsNeedFree releases any Routine_DropTreasure waiting on this boss, so drops land only
        // after the camera has been handed back to the boss transform.
        bossUnit.IsNeedFree = true;
    }


    // 攻撃
    IEnumerator Routine_UnitAttack(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.Attack evt = (IngameSequence.BaseClipEvent.Attack)baseEvt;

        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreAttackDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPreAttackDelaySec);
        }

        var unit     = unitManager.GetUnit(evt.srcStageUnitId);
        var unitFunc = unit.SelectedNAct.FirstFunc;
        int soundId = unit.unitWithLv.GetImg().atkSoundId;

        // Attack is called once here; repeatTime only sets the repeat flag passed to the view.
        bool isRepeat = (evt.repeatTime > 1);
        IngameUnitViewController unitView = unit.UnitBody;
        unitView.Attack(soundId, isRepeat);
        // The 0.25 second wait happens even when the post-attack delay is zero.
        yield return IngameHelper.SecToFxFrame(0.25f);

        if (0 < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostAttackDelaySec) {
            yield return IngameHelper.SecToFxFrame(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostAttackDelaySec);
        }
    }


    //  カットイン
    IEnumerator Routine_Cutin(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.Cutin evt = (IngameSequence.BaseClipEvent.Cutin)baseEvt;

        var unit  = unitManager.GetUnit(evt.srcStageUnitId);
        var sAct = unit.SelectedSAct;

        // カットイン表示
        // 画面を暗くする...

        hud.logController.IsLogActive = false;

        // SE「カットイン」
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(Defs.SoundId.SE_CUTIN_SKILL);

        // 画面を暗くする
        {
            // PutToWorld runs first, but the darkening effect is then parented under the body
            // sprite at local zero.
            var effect = worldEffectManager.CreateWorldEffect((int)IngameWorldEffectManager.EnType_WorldEffect.SAct, 64);
            PutToWorld(effect.transform);
            effect.transform.parent = unit.UnitBody.bodySprite.transform;
            effect.transform.localPosition = UnityEngine.Vector3.zero;
        }

        // カットイン文字
        {
            var effect       = worldEffectManager.CreateUI_Effect((int)IngameWorldEffectManager.EnType_UIEffect.Cutin);
            GameObjectHelper.SetLayerRecursively(effect.gameObject, "Overlay");

            var effectScript = effect.GetComponentInEffect<IngameCutinController>();
            {
                // Load's enumerator is stepped here and each yielded value is passed outward, so
                // the runner honours every wait that Load makes.
                var routine = effectScript.Load(unit.unitWithLv, sAct);
                while (routine.MoveNext()) {
                    yield return routine.Current;
                }
            }
            // The cut-in is parented to the HUD only after loading, and placed 30 units along +Z.
            effect.transform.parent = hud.transform;
            effect.transform.localPosition = UnityEngine.Vector3.zero + UnityEngine.Vector3.forward * 30;

            // Unity's null check turns true once the cut-in object is destroyed, and only then
            // does the routine continue.
            while (effect != null) {
                yield return null;
            }
        }

        // Unused assets are released, and the routine waits until the request is done before the
        // attacks play.
        var req = Resources.UnloadUnusedAssets();
        while (!req.isDone) {
            yield return null;
        }

        int soundId = unit.unitWithLv.GetImg().atkSoundId;
        bool isRepeat = (evt.repeatTime > 1);
        IngameUnitViewController unitView = unit.UnitBody;
        // The unit attacks repeatTime times, 0.5 seconds apart. A repeatTime of zero or less plays
        // no attack.
        for (int i = 0; i < evt.repeatTime; ++i) {
            unitView.Attack(soundId, isRepeat);

            yield return IngameHelper.SecToFxFrame(0.5f);
        }
    }

    // スキル
    IEnumerator Routine_UnitSkill(IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.SoloUnit evt = (IngameSequence.BaseClipEvent.SoloUnit)baseEvt;

        var unit  = unitManager.GetUnit(evt.srcStageUnitId);
        var sAct  = unit.SelectedSAct;

        // MEMO
        // Cutin→Backで松明を持ち上げるアニメーションが発生してしまうので、.2秒待機する
        yield return IngameHelper.SecToFxFrame(.2f);

        // The zoom is worked out from the unit's rect together with the range marker rect left by
        // Routine_UnitForward.
        float zoomFactor = IngameWorldCameraController.GetSaleFactor(unit.GridRect, AtkRangeMarker.GridRect);
        FocusPieceIfFar(unit, zoomFactor, 0.5f, true);

        {
            bool isNeedWait = true;
            // 松明を上げる
            FireUnitEffect(unit.StagePieceId, sAct.FirstFunc.StartEffectId, () => {
                isNeedWait = false;
            });
            // The routine stays here until FireUnitEffect calls back.
            while (isNeedWait) {
                yield return null;
            }
        }

        // This turns the log back on after Routine_Cutin turned it off.
        hud.logController.IsLogActive = true;
    }
}
