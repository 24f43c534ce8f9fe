/*
 * Plays the visual side of unit events from an ingame sequence: deaths with their coin and
 * experience rewards, plain moves, group exchanges, knockbacks, warps, position swaps and dungeon
 * escapes. Each Routine_ method casts the base clip event to its concrete type and looks up the
 * piece or unit by stage id through the unit manager. It then runs as a coroutine that moves the
 * group view, scales bodies or spawns effects frame by frame. Timing mostly comes from seconds
 * converted to frames with IngameHelper.SecToFxFrame, and movement interpolates from a start
 * position to the world center of the destination grid rect. Several routines share
 * cameraFiexedTarget and cameraSecondTarget, pinning the camera to a fixed point during a shake or
 * swap and restoring the earlier target afterwards, and several reapply darkness around the
 * player's own group once a unit has arrived.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;

public partial class IngameSceneController : SceneController
{
    /// <summary>
    /// Handles a death event. It plays the death animation, and when the event carries a kill bonus
    /// it flies coin effects to the HUD coin icon and experience effects to each rewarded unit's UI
    /// slot, then refreshes the minimap. The effects run on their own containers' coroutine
    /// updaters, so this routine itself finishes in the same frame.
    /// </summary>
    private IEnumerator Routine_UnitDead(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.Dead) baseEvt;
        
        var piece = this.unitManager.GetPiece(evt.srcStageUnitId);
        var view = piece.PieceView;
        // Pieces that are units die through their body, which receives a world position derived
        // from the event's power direction; other pieces use the view's own death animation. In
        // both cases an enemy-side piece is flagged IsNeedFree only when the animation's callback
        // fires, so it is not released mid-animation.
        if (piece.AsUnit != null)
        {
            piece.AsUnit.UnitBody.Dead(this.tileMap.grid.GetWorldPosByGridPos(evt.powerDir), () =>
            {
                if (piece.IsEnemySide)
                {
                    piece.IsNeedFree = true;
                }
            });
        }
        else
        {
            view.Dead(()=>
            {
                if (piece.IsEnemySide)
                {
                    piece.IsNeedFree = true;
                }
            });
        }

        if (evt.killBonus != null)
        {
            var killBonus = evt.killBonus;
            var settings = SettingManager.Instance.Settings;
            
            // 绘制金币
            {
                // j is shared by all three coin callbacks, so the counter advances once per
                // arriving coin.
                int j = 1;
                // The coin difference picks one of three effect ids by tier: at most the small
                // threshold, at most the middle threshold, or above it.
                int dropCoin = killBonus.coinDiff.after - killBonus.coinDiff.before;
                int coinId = 0;
                if (dropCoin <= settings.ingame_SmallDropCoinValue)
                {
                    coinId = 54;
                }
                else if (dropCoin <= settings.ingame_MiddleDropCoinValue) {
                    coinId = 53;
                }
                else {
                    coinId = 52;
                }
                for (int i = 0; i < 3; i++) {
                    var effectContainer = new GameObject("effect_container").AddComponent<IngameEffectContainer>();
                    EffectContainer effect = this.worldEffectManager.CreateUI_Effect(coinId);
                    effectContainer.SetEffect(effect.gameObject);

                    // The dead view's world position is projected into the UI camera's space, and
                    // z is set 20 in front of the HUD so the effect draws above it.
                    var uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, view.transform.position);
                    uiPos.z = this.hud.transform.position.z - 20;
                    effectContainer.transform.parent = this.hud.transform.parent;
                    effectContainer.transform.position = uiPos;
                    
                    // Each arrival raises the HUD coin count toward the final value. With before
                    // 100 and after 130: the first arrival makes j=2 and gives 120, the second
                    // makes j=3 and gives 130, and the third gives t=4/3, which Mathf.Lerp clamps
                    // to 1, so 130 again. Mathf.Max keeps the displayed count from dropping below
                    // what is already shown.
                    Action cb = () => {
                        j += 1;
                        int val =
                            (int) Mathf.Lerp(killBonus.coinDiff.before, killBonus.coinDiff.after, j / 3.0f);
                        int nowCoin = this.hud.GotCoinCount.Value;
                        val = Mathf.Max(val, nowCoin);
                        this.hud.GotCoinCount.Value = val;
                    };
                
                    // Coins start 0.1 s apart. The target getter reads the icon's transform on
                    // every call, so the flight follows the icon if it moves, while z stays fixed.
                    var routine = IngameEffectContainer.Routine_Effect_Coin(effectContainer, (i * 0.1f), GetPositionGetter(this.hud.gotCoinIconObj.transform, uiPos.z), cb);
                    effectContainer.coroutineUpdater.StartCoroutine(routine);
                }
            }
            // 绘制土
            int dropExp = killBonus.dropExp;
            int expId = 0;
            // Experience effects use the same three-tier choice as coins, based on the dropped
            // experience.
            if (dropExp <= settings.ingame_SmallDropExpValue) {
                expId = 57;
            }
            else if (dropExp <= settings.ingame_MiddleDropExpValue) {
                expId = 56;
            }
            else {
                expId = 55;
            }
            var unitBonuses = killBonus.unitBonuses;
            for (int i = 0; i < unitBonuses.Count; i++) {
                var unitBonus = unitBonuses[i];
                var unit = this.unitManager.GetPlayerUnit(unitBonus.stagePieceId);
                // Bonuses for units that are no longer found or are dead are skipped, so no UI
                // slot is looked up for them.
                if(unit == null || unit.IsDead)continue;
                //UI处理
                UIUnit2BaseController uiUnit = this.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(unit.StagePieceId);

                //生成2份土方块
                for (int j = 0; j < 2; j++) {
                    var effectContainer = new GameObject("effect_container").AddComponent<IngameEffectContainer>();
                    EffectContainer effect = this.worldEffectManager.CreateUI_Effect(expId);
                    effectContainer.SetEffect(effect.gameObject);

                    var uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, view.transform.position);
                    uiPos.z = this.hud.transform.position.z - 20;
                    effectContainer.transform.parent = this.hud.transform.parent;
                    effectContainer.transform.position = uiPos;
                    
                    // The start delay adds the unit index and the block index. Unit 0 sends its
                    // blocks at 0 and 0.1 s and unit 1 at 0.1 and 0.2 s, so later units overlap
                    // earlier ones. The arrival callback is empty because the gauge is updated
                    // directly below.
                    IEnumerator routine = IngameEffectContainer.Routine_Effect_Exp(effectContainer, (i + j) * 0.1f, GetPositionGetter(uiUnit.ExpTargetTr, uiPos.z), () =>
                    {
                    });
                    effectContainer.coroutineUpdater.StartCoroutine(routine);
                }

                // The gauge is only touched while it is active. A level change fills it; otherwise
                // it animates to the unit's current experience.
                if (uiUnit.IsExpGaugeActive)
                {
                    if (unitBonus.lvDiff.HasDiff)
                    {
                        uiUnit.FullExp(unit.Unit);
                    }
                    else
                    {
                        uiUnit.ChangeExp(unit.Unit);
                    }
                }

                if (unitBonus.lvDiff.HasDiff) {
                    // Level-up effects start 0.5 s after the death plus 0.1 s per unit index. Each
                    // is placed 45 above and 10 toward the camera from the unit's UI slot.
                    float delaySec = 0.5f + i * 0.1f;
                    StartLevelupEffect(delaySec, uiUnit.transform.position + Vector3.up * 45 + Vector3.back * 10);
                }
            }
        }

        // The minimap is refreshed with the own unit's grid position even when the event has no
        // kill bonus.
        this.hud.minimap.SetPlayerGridPosition(unitManager.ownUnit.GridRect.position);
        yield break;
    }
    
    /// <summary>
    /// Spawns UI effect 15 at the given position after a delay counted in FixedUpdate frames. AddTo
    /// ties the subscription to this controller's GameObject, so it is disposed if that object is
    /// destroyed first.
    /// </summary>
    private void StartLevelupEffect(float delaySec, Vector3 position)
    {
        Observable.DelayFrame(UniRxHelper.ReturnUnitDefault(), IngameHelper.SecToFxFrame(delaySec), FrameCountType.FixedUpdate)
            .Subscribe(_ =>
            {
                this.worldEffectManager.CreateUI_Effect(15).transform.position = position;
            })
            .AddTo(this.gameObject);
    }

    /// <summary>
    /// Returns a closure that reads the transform's current position on each call and overrides z,
    /// so effect routines can chase a moving UI target at a fixed depth.
    /// </summary>
    Func<Vector3> GetPositionGetter(Transform tr, float z) {
        return () => {
            var pos = tr.position;
            pos.z = z;
            return pos;
        };
    }

    /// <summary>
    /// Attaches world effect 3 to the unit's body at its local origin, so the effect moves with the
    /// body. The routine finishes in one step.
    /// </summary>
    IEnumerator Routine_Emotion(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.Emotion) baseEvt;
        var unit = this.unitManager.GetUnit(evt.srcStageUnitId);
        var particle = this.worldEffectManager.CreateWorldEffect(3, 64);
        particle.transform.parent = unit.UnitBody.transform;
        particle.transform.localPosition = Vector3.zero;
        yield break;
    }
    

    /// <summary>
    /// Slides the unit's group view to the center of the destination grid rect over a duration
    /// chosen by the user's speed setting, then updates darkness around the player's own group.
    /// </summary>
    IEnumerator Routine_UnitMove (IngameSequence.BaseClipEvent baseEvt)
    {
        IngameSequence.BaseClipEvent.Move evt = (IngameSequence.BaseClipEvent.Move) baseEvt;
        var unit = this.unitManager.GetUnitWithAssert(evt.srcStageUnitId);

        // Moves of the player's own unit reset the camera zoom and play a one-shot sound.
        if(unit == this.unitManager.ownUnit)
        {
            this.worldCamera.targetZoomFactor = 1.0f;
            // ゴブレットさんが移動した時
            SoundManager.Instance.PlayOneShot(3008);
        }

        IngameUnitGroup unitGroup = unit.Group;
        Vector2I gridDiff = unitGroup.GridDir;

        unitGroup.View.SyncDir();

        var settings = SettingManager.Instance.Settings;
        int userSpeedType = SaveManager.Instance.SaveData.userConfig.speedType;
        float sec = 0.0f;
        float baseSec = settings.ingameUnitMove2Speed;
        // Speed types 1 to 3 select the slow, normal or fast duration from settings, and any other
        // value falls back to ingameUnitMove2Speed. Auto-move overrides all of them with 0.1 s.
        switch(userSpeedType)
        {
            case 1:
                sec = settings.ingame_SlowSpeedSec;
                break;
            case 2:
                sec = settings.ingame_NormalSpeedSec;
                break;
            case 3:
                sec = settings.ingame_FastSpeedSec;
                break;
            default:
                sec = baseSec; 
                break;
        }

        if( IsAutoMoveNow)
        {
            sec = 0.1f;
        }
        int frame = IngameHelper.SecToFxFrame(sec);

        // Only the rect's position changes and its size is kept, so the computed center is correct
        // for groups that span several tiles.
        RectI nextGridRect = unitGroup.GridRect;
        nextGridRect.position = evt.afterPos;

        Vector3 startPos = unit.Group.View.transform.position;
        Vector3 endPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
        for (int frameI = 0; frameI < frame; frameI++)
        {
            // t runs from 0 up to (frame-1)/frame and never reaches 1, which is why the position
            // is snapped to endPos after the loop. With frame 0 the loop is skipped and the view
            // jumps there directly.
            float t = (float)frameI / frame;
            unitGroup.View.transform.position =
                Vector3.Lerp(startPos, endPos, t);
            yield return null;
        }
        
        unitGroup.View.transform.position = endPos;

        bool hasDress = unitManager.ownUnitGroup.Dresser.HasDress(4009);
        bool isInRoadStage = stage.IsInRoad(unitManager.ownUnitGroup.GridPos);

        // The two conditions are exact opposites, so after every move darkness is either reapplied
        // around the own group or removed.
        if ( (hasDress || isInRoadStage) )
        {
            UnitLogicDarkness(unitManager.ownUnitGroup);
        }

        if ( (!hasDress && !isInRoadStage) )
        {
            this.RemoveDarkness();
        }

        yield break;
    }

    /// <summary>
    /// This overload is not an iterator. The cast and unit lookup run as soon as it is called, and
    /// it returns the group overload's enumerator.
    /// </summary>
    IEnumerator Routine_UnitExchange(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.Exchange)baseEvt;
        IngameUnitGroup unitGroup = this.unitManager.GetUnitWithAssert(evt.srcStageUnitId).Group;
        return Routine_UnitExchange(unitGroup);
    }

    /// <summary>
    /// Plays effect 69 at the group's view, then closes every body, opens the leader, and finally
    /// opens all bodies. After each stage it waits until the group view reports idle, so the
    /// animations never overlap.
    /// </summary>
    public IEnumerator Routine_UnitExchange(IngameUnitGroup unitGroup)
    {
        var effect = this.worldEffectManager.CreateWorldEffect(69, 64);
        PutToWorld(effect.transform);
        effect.transform.position = unitGroup.View.transform.position + Vector3.forward * 56;

        for (int i = 0; i < unitGroup.units.Count; i++)
        {
            var unit = unitGroup.units[i];
            unit.UnitBody.Close();
        }

        // These waits have no timeout; if the view never returns to idle, the routine keeps
        // yielding.
        while (unitGroup.View.IsIdleState == false)
        {
            yield return null;
        }

        unitGroup.Leader.UnitBody.Open();

        while (unitGroup.View.IsIdleState == false)
        {
            yield return null;
        }

        for (int i = 0; i < unitGroup.units.Count; i++)
        {
            var unit = unitGroup.units[i];
            unit.UnitBody.Open();
        }

        while (unitGroup.View.IsIdleState == false)
        {
            yield return null;
        }

        yield break;
    }



    /// <summary>
    /// Slides the unit to the knockback destination with an eased 0.2 s move and reapplies darkness
    /// if needed. It then shakes the group view for 0.3 s along the knockback axis.
    /// </summary>
    IEnumerator Routine_UnitKnockBack(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.KnockBack)baseEvt;
        IngameUnitPieceController unit = unitManager.GetUnitWithAssert(evt.srcStageUnitId);

        if(unit == this.unitManager.ownUnit)
        {
            this.worldCamera.targetZoomFactor = 1.0f;
        }

        Vector2I gridDiff = unit.GridDir;
        unit.Group.View.SyncDir();

        int frame = IngameHelper.SecToFxFrame(0.2f);

        RectI nextGridRect = unit.GridRect;
        nextGridRect.position = evt.afterPos;

        Vector3 startPos = unit.Group.View.transform.position;
        Vector3 endPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
        for (int frameI = 0; frameI < frame; frameI++)
        {
            unit.Group.View.transform.position =
                VectorHelper.Lerp(
                    startPos, endPos,
                    (float)frameI / frame,
                    EasingFuncs.EaseInOutSine
                    );
            yield return null;
        }

        bool hasDress = unitManager.ownUnitGroup.Dresser.HasDress(4009);
        bool isInRoadStage = stage.IsInRoad(unitManager.ownUnitGroup.GridPos);

        // Unlike a normal move, darkness is only applied here, never removed.
        if ( hasDress || isInRoadStage  )
        {
            UnitLogicDarkness(unitManager.ownUnitGroup);
        }



        // カメラ確認
        Transform startCameraTarget = unit.UnitBody.transform;
        // For player-side units the camera is pinned to a fixed point at the body, so the shake
        // does not move the camera. The original body target is restored afterwards.
        if(unit.IsPlayerSide)
        {
            cameraFiexedTarget.position = startCameraTarget.position;
            cameraSecondTarget = cameraFiexedTarget;
        }

        // 微振動
        int animationFrame = IngameHelper.SecToFxFrame(0.3f);
        
        float quakeNum = 8;
        // The shake is centered on where the slide loop left the view, and the view returns to
        // this point when the shake ends.
        startPos = unit.Group.View.transform.position;
        Vector3 quakePos1 = new Vector3(0,0,0);
        Vector3 quakePos2 = new Vector3(0,0,0);

        // Knockback along grid x shakes along world x, and knockback along grid y shakes along
        // world z.
        if(evt.moveDir.x != 0)
        {
            quakePos1 = new Vector3(startPos.x+quakeNum, startPos.y, startPos.z); 
            quakePos2 = new Vector3(startPos.x-quakeNum, startPos.y, startPos.z); 
        }
        else if(evt.moveDir.y != 0)
        {
            quakePos1 = new Vector3(startPos.x, startPos.y, startPos.z+quakeNum); 
            quakePos2 = new Vector3(startPos.x, startPos.y, startPos.z-quakeNum); 
        }

        for (int frameI = 0; frameI < animationFrame; frameI++)
        {
            var nowPos = unit.Group.View.transform.position;
            // In every six frames, frames 0 to 2 pull toward quakePos2 and frames 3 to 5 pull
            // toward quakePos1. The growing lerp factor makes each pull stronger as the shake goes
            // on.
            if (frameI % 6 >= 3) {
                unit.Group.View.transform.position = Vector3.Lerp(nowPos, quakePos1, (float)frameI / animationFrame);
            }
            else {
                unit.Group.View.transform.position = Vector3.Lerp(nowPos, quakePos2, (float)frameI / animationFrame);
            }
            
            yield return null;
        }

        if(unit.IsPlayerSide)
        {
            cameraSecondTarget = startCameraTarget;
        }
        unit.Group.View.transform.position = startPos;
    }

    /// <summary>
    /// A simpler linear knockback of 0.15 s with no shake or camera change. It ends by resyncing
    /// each group member's body from its logical position.
    /// </summary>
    IEnumerator Routine_KnockBackByTreasure(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.KnockBack)baseEvt;
        IngameUnitPieceController unit = unitManager.GetUnitWithAssert(evt.srcStageUnitId);

        int frame = IngameHelper.SecToFxFrame(0.15f);

        RectI nextGridRect = unit.GridRect;
        nextGridRect.position = evt.afterPos;

        Vector3 startPos = unit.Group.View.transform.position;
        Vector3 endPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
        for (int frameI = 0; frameI < frame; frameI++)
        {
            unit.Group.View.transform.position =
                VectorHelper.Lerp(
                    startPos, endPos,
                    (float)frameI / frame,
                    EasingFuncs.Linear
                    );
            yield return null;
        }

        unit.Group.View.transform.position = endPos;

        bool hasDress = unitManager.ownUnitGroup.Dresser.HasDress(4009);

        // Here the road check uses the knocked-back unit's own grid position rather than the
        // player's group.
        if ( hasDress || stage.IsInRoad(unit.GridPos)  )
        {
            UnitLogicDarkness(unitManager.ownUnitGroup);
        }


        // Recomputes the same center as endPos and sets it again before the resync, so every
        // member body starts from the final group position.
        var worldPos = tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
        unit.Group.View.transform.position = worldPos;
        foreach (var member in unit.GroupMembers)
        {
            member.UnitBody.SyncPosFromLogic();
        }
    }


    /// <summary>
    /// Shows a surprise icon over the target and shakes it. If its logical position already equals
    /// the event's destination, it then eases the unit there over 0.15 s, and it finishes with a
    /// direction sync.
    /// </summary>
    IEnumerator Routine_UnitReverseKnockBack(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.ReverseKnockBack)baseEvt;
        var targetUnit = unitManager.GetUnitWithAssert(evt.srcStageUnitId);

        var actor = unitManager.GetPiece(evt.actorStageId);

        // ユニットが死亡していた場合処理はスキップ
        if (targetUnit == null)
        {
            yield break;
        }



        // カメラアップ
        if (targetUnit.IsPlayerSide)
        {
            this.worldCamera.targetZoomFactor = 1.0f;
        }

        bool isFocusEnabled = SaveManager.Instance.SaveData.userConfig.isNearEnemyFocus;

        // ビックリーマーク
        var emotionEffect = this.worldEffectManager.CreateWorldEffect(3, 64);

        // If the effect has an Animation component, it is parented beside the body and the routine
        // waits for the short emotion clip to end. Otherwise the effect object is destroyed at
        // once and the routine continues without waiting.
        var emotionAnim = emotionEffect.EffectObj.GetComponent<Animation>();
        if( emotionAnim != null)
        {
            emotionEffect.transform.parent = targetUnit.BodyObj.transform.parent;
            emotionEffect.transform.localPosition = Vector3.zero;
            string animationName = "emotion_icon_short";
            emotionAnim.Play(animationName);
            while (emotionAnim.isPlaying)
            {
                yield return null;
            }
        }
        else
        {
            GameObject.Destroy(emotionEffect.EffectObj);
        }

        // カメラ確認
        Transform startCameraTarget = targetUnit.UnitBody.transform;
        // Unlike the ordinary knockback, camera pinning here follows the user's near-enemy focus
        // option rather than the unit's side.
        if(isFocusEnabled)
        {
            cameraFiexedTarget.position = startCameraTarget.position;
            cameraSecondTarget = cameraFiexedTarget;
        }

        // 微振動
        int animationFrame = IngameHelper.SecToFxFrame(0.3f);
        
        float quakeNum = 8;
        Vector3 startPos = targetUnit.Group.View.transform.position;
        Vector3 quakePos1 = new Vector3(0,0,0);
        Vector3 quakePos2 = new Vector3(0,0,0);

        if(evt.moveDir.x != 0)
        {
            quakePos1 = new Vector3(startPos.x+quakeNum, startPos.y, startPos.z); 
            quakePos2 = new Vector3(startPos.x-quakeNum, startPos.y, startPos.z); 
        }
        else if(evt.moveDir.y != 0)
        {
            quakePos1 = new Vector3(startPos.x, startPos.y, startPos.z+quakeNum); 
            quakePos2 = new Vector3(startPos.x, startPos.y, startPos.z-quakeNum); 
        }

        for (int frameI = 0; frameI < animationFrame; frameI++)
        {
            var nowPos = targetUnit.Group.View.transform.position;
            if (frameI % 6 >= 3) {
                targetUnit.Group.View.transform.position = Vector3.Lerp(nowPos, quakePos1, (float)frameI / animationFrame);
            }
            else {
                targetUnit.Group.View.transform.position = Vector3.Lerp(nowPos, quakePos2, (float)frameI / animationFrame);
            }
            
            yield return null;
        }
        // The view returns to its pre-shake position, which is also the start of the ease below.
        targetUnit.Group.View.transform.position = startPos;
        
        if(isFocusEnabled)
        {
            cameraSecondTarget = startCameraTarget;
        }

        
        // The slide runs only when the logic already reports the unit at afterPos. Otherwise the
        // unit stays where the shake left it and only its direction is synced.
        if(evt.afterPos == targetUnit.GridPos)
        {
            int frame = IngameHelper.SecToFxFrame(0.15f);
            
            RectI nextGridRect = targetUnit.GridRect;
            nextGridRect.position = evt.afterPos;
            
            Vector3 endPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
            for (int frameI = 0; frameI < frame; frameI++)
            {
                targetUnit.Group.View.transform.position =
                    VectorHelper.Lerp(
                        startPos, endPos,
                        (float)frameI / frame,
                        EasingFuncs.EaseOutCubic
                    );
                yield return null;
            }
            
            bool hasDress = unitManager.ownUnitGroup.Dresser.HasDress(4009);
            bool isInRoadStage = stage.IsInRoad(unitManager.ownUnit.GridPos);
            if (hasDress || isInRoadStage)
            {
                UnitLogicDarkness(unitManager.ownUnitGroup);
            }
        }
        
        targetUnit.Group.View.SyncDir();
    }

    /// <summary>
    /// Points the body along the normalized world direction of its grid direction and places the
    /// group view at the destination grid rect's center. When the unit is the player's own, the
    /// camera zoom is set to 1.5.
    /// </summary>
    private IEnumerator Routine_UnitWarp(IngameSequence.BaseClipEvent _unitAction)
    {
        var unitAction = (IngameSequence.BaseClipEvent.Warp)_unitAction;
        var unit = this.unitManager.GetUnit(unitAction.srcStageUnitId);

        if(unit == this.unitManager.ownUnit)
        {
            this.worldCamera.targetZoomFactor = 1.5f;
        }

        Vector2I gridDiff = unit.GridDir;
        unit.UnitBody.dir = this.tileMap.grid.GetWorldPosByGridPos(gridDiff).normalized;

        RectI nextGridRect = unit.GridRect;
        nextGridRect.position = unitAction.afterPos;

        Vector3 startPos = unit.Group.View.transform.position;
        Vector3 endPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);

        yield return IngameHelper.SecToFxFrame(0.5f);

        unit.Group.View.transform.position = endPos;

        yield break;
    }

    /// <summary>
    /// Swaps the positions of two units or groups. Both sets shrink to zero width one member after
    /// another, the views move to each other's grid positions, and the bodies then grow back in the
    /// same staggered order.
    /// </summary>
    IEnumerator Routine_UnitPosSwap(IngameSequence.BaseClipEvent _evt)
    {
        var evt = (IngameSequence.BaseClipEvent.PosSwap)_evt;
        var actorUnit = unitManager.GetUnit(evt.srcStageUnitId);
        var targetUnit = unitManager.GetUnit(evt.targetStageUnitId);

        List<IngameUnitPieceController> actorUnitList = new List<IngameUnitPieceController>();
        List<IngameUnitPieceController> targetUnitList = new List<IngameUnitPieceController>();
        // The camera is pinned at the actor's current position during the swap. The target
        // restored afterwards becomes the own unit's view if the own unit takes part.
        Transform startCameraTarget = actorUnit.Group.View.transform;

        // ズームを無効に
        cameraFiexedTarget.position = startCameraTarget.position;
        cameraSecondTarget = cameraFiexedTarget;
        
        if (actorUnit == this.unitManager.ownUnit || targetUnit == this.unitManager.ownUnit)
        {
            startCameraTarget = this.unitManager.ownUnit.Group.View.transform;
        }
     
        var originScale = actorUnit.UnitBody.transform.localScale;
        // The vanished scale keeps the original height, sets width to 0 and depth to 2. Both sides
        // use the actor body's original scale as their full size.
        var vanishScale = new Vector3((float) 0.0, originScale.y, 2);
        
        if (actorUnit.HasGroup)
        {
            actorUnitList.AddRange(actorUnit.GroupMembers);
        }
        else
        {
            actorUnitList.Add(actorUnit);
        }
        
        if (targetUnit.HasGroup)
        {
            targetUnitList.AddRange(targetUnit.GroupMembers);
        }
        else
        {
            targetUnitList.Add(targetUnit);
        }
        
        int singleUnitFrameNum = IngameHelper.SecToFxFrame(0.2f);
        int memberDelayFrameNum = IngameHelper.SecToFxFrame(0.05f);
        // allFrame covers the member that starts last, since member i starts memberDelayFrameNum*i
        // frames late. With a largest group of 3, allFrame is single + 2*delay, so the third
        // member reaches rate 1 exactly on the last frame. An ungrouped unit counts as one member,
        // so allFrame equals the single duration.
        int groupMemberCount = Mathf.Max(actorUnitList.Count, targetUnitList.Count) - 1;
        int allFrame = singleUnitFrameNum + groupMemberCount * memberDelayFrameNum;
        Vector3 scale1 = originScale;
        Vector3 scale2 = vanishScale;

        // 入れ替わりアニメーション
        for (int frameI = 0; frameI <= allFrame; frameI++)
        {
            for (int i = 0; i < actorUnitList.Count; i++)
            {
                // Each member's own frame is clamped to 0..singleUnitFrameNum, so members that
                // have not started keep their full size and finished ones stay vanished. The outer
                // loop includes allFrame itself, so every member reaches rate 1.
                int frame = Mathf.Clamp(frameI - memberDelayFrameNum * i, 0, singleUnitFrameNum);
                float moveRate = (float)frame / singleUnitFrameNum;
                actorUnitList[i].UnitBody.transform.localScale = VectorHelper.Lerp(scale1, scale2, moveRate, EasingFuncs.EaseInSine);
            }

            for (int i = 0; i < targetUnitList.Count; i++)
            {
                int frame = Mathf.Clamp(frameI - memberDelayFrameNum * i, 0, singleUnitFrameNum);
                float moveRate = (float)frame / singleUnitFrameNum;
                targetUnitList[i].UnitBody.transform.localScale = VectorHelper.Lerp(scale1, scale2, moveRate, EasingFuncs.EaseInSine);
            }
            yield return null;
        }

        // 位置情報の入れ替えを行う
        // アクター
        actorUnit.UnitBody.dir = this.tileMap.grid.GetWorldPosByGridPos(actorUnit.GridDir).normalized;
        // The actor goes to the event's target position and the target goes to the event's unit
        // position. Only the group views move, while the bodies are still vanished.
        RectI nextGridRect = actorUnit.GridRect;
        nextGridRect.position = evt.targetPos;
        Vector3 unitAfterPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);

        // ターゲット
        targetUnit.UnitBody.dir = this.tileMap.grid.GetWorldPosByGridPos(targetUnit.GridDir).normalized;
        nextGridRect = targetUnit.GridRect;
        nextGridRect.position = evt.unitPos;

        // 座標変更
        Vector3 targetAfterPos = this.tileMap.grid.GetGridRectCenterWorldPos(nextGridRect);
        actorUnit.Group.View.transform.position = unitAfterPos;
        targetUnit.Group.View.transform.position = targetAfterPos;

        // カメラオンに
        cameraSecondTarget = startCameraTarget;
        
        // Swapping the endpoints lets the same staggered loop grow the bodies back to their
        // original scale.
        scale1 = vanishScale;
        scale2 = originScale;
        
        // 再度、ユニットを大きくしていく
        for (int frameI = 0; frameI <= allFrame; frameI++)
        {
            for (int i = 0; i < actorUnitList.Count; i++)
            {
                int frame = Mathf.Clamp(frameI - memberDelayFrameNum * i, 0, singleUnitFrameNum);
                float moveRate = (float)frame / singleUnitFrameNum;
                actorUnitList[i].UnitBody.transform.localScale = VectorHelper.Lerp(scale1, scale2, moveRate, EasingFuncs.EaseInSine);
            }

            for (int i = 0; i < targetUnitList.Count; i++)
            {
                int frame = Mathf.Clamp(frameI - memberDelayFrameNum * i, 0, singleUnitFrameNum);
                float moveRate = (float)frame / singleUnitFrameNum;
                targetUnitList[i].UnitBody.transform.localScale = VectorHelper.Lerp(scale1, scale2, moveRate, EasingFuncs.EaseInSine);
            }

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Fades the unit out over 0.8 s through the Damage body colour layer, from its base colour to
    /// the same colour with zero alpha. It then flags the unit IsNeedFree.
    /// </summary>
    IEnumerator Routine_EscapeFromDungeon(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.EscapeFromDungeon)baseEvt;
        var unit = unitManager.GetUnit(evt.srcStageUnitId);

        var unitBody = unit.UnitBody;
        Color32 baseColor = unitBody.BodyColor.BaseColor;

        int fadeFrame = IngameHelper.SecToFxFrame(0.8f);

        Color32 startColor = baseColor;
        Color32 endColor = new Color32(baseColor.r, baseColor.g, baseColor.b, 0);

        // The Damage layer is enabled before the fade so that its colour is the one that changes
        // each frame.
        unitBody.BodyColor.SetEnable(IngameUnitViewController.BodyColorLayers.Damage, true);

        for (int frameI = 0; frameI < fadeFrame; frameI++)
        {
            Color32 color = Color32.Lerp(startColor, endColor, (float) frameI / fadeFrame);
            unitBody.BodyColor.SetColor(IngameUnitViewController.BodyColorLayers.Damage, color);
            yield return null;
        }

        // The loop stops one step short of endColor, so alpha is set fully to 0 here.
        unitBody.BodyColor.SetColor(IngameUnitViewController.BodyColorLayers.Damage, endColor);

        // ちょっと間を開けて消す
        yield return IngameHelper.SecToFxFrame(0.1f);
        unit.IsNeedFree = true;

        yield break;
    }
}
