/*
 * Runs one AI-controlled unit for one turn at a time. Setup loads the unit's AI and judge-flow
 * models, builds a state machine holding only the Idle state, and registers movement and countdown
 * handlers by chip id. Think resets the per-turn scratch data, updates enemy detection and steps
 * the state machine, whose state calls DoChip. DoChip sends ids 1000–1999 to the registered
 * handlers and treats any other id as an attack function; on failure it tries the alternative id
 * once. Movement gathers passable neighbour cells, ranks them by distance and moves one step
 * through the scene controller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using IngameSM = IngameStateMachine;

public partial class IngameUnitAI {

    private IngameUnitPieceController selfUnit;
    private IngameUnitPieceController targetUnit;
    /// <summary>
    /// Set by RefleshHasEnemy and read by judges 1011/1012.
    /// </summary>
    private bool hasEnemy;
    /// <summary>
    /// Hp from the previous Think. It is copied into work.prevHp before being overwritten.
    /// </summary>
    private int prevHp;

    private IngameSceneController scene;
    private UnitAiMasterModel aiModel;
    private UnitAiJudgeFlowMasterModel aiJudgeFlowModel;
    private UnitAiActFlowMasterModel curAiFlowModel;

    public enum StateId {
        Idle = 1,
        Battle = 2,
        Dying = 3,
    }

    private IngameSM sm;

    /// <summary>
    /// Target cell for ChipWalkToOtherRoom. It is only meaningful while isSetGoalToRoom is true.
    /// </summary>
    private Vector2I goalPosToRoom = new Vector2I(0,0); // NPCが出入口まで移動するときに利用する
    private class MovePosInfo {
        public Vector2I gridPos;
        public int sortOrder;
    }
    private class FindUnitResult {
        public IngameUnitPieceController unit;
        public Vector2I dir;

        public FindUnitResult(IngameUnitPieceController _unit, Vector2I _dir) {
            unit = _unit;
            dir = _dir;
        }
    }

    /// <summary>
    /// Scratch data for one Think call. It is cleared at the start of every Think, so nothing in it
    /// lasts across turns.
    /// </summary>
    class ThinkingWork {
        public Vector2I baseGridPos;
        public int prevHp;
        public List<FindUnitResult> attackableEnemy = new List<FindUnitResult>();
        public List<MovePosInfo> moveCandidate = new List<MovePosInfo>();

        public void Clear() {
            baseGridPos = Vector2I.zero;
            prevHp = 0;
            attackableEnemy.Clear();
            moveCandidate.Clear();
        }
    }

    private IngameUnitAI.ThinkingWork work;

    /// <summary>
    /// Maps a judge chip's condType to a predicate on the parent unit. chip.prm1 and chip.prm2 hold
    /// each condition's parameters.
    /// </summary>
    static class JudgeFuncs {

        delegate bool JudgeFunc(IngameUnitAI parent, UnitAiJudgeFlowChipMasterModel chip);

        static JudgeFunc Default = (parent, chip) => {
            return true;
        };

        // ## コミュニケーション
        // hookID=1011
        static JudgeFunc HasEnemy = (parent, chip) => {
            return parent.hasEnemy;
        };
        // hookID=1012
        static JudgeFunc HasNotEnemy = (parent, chip) => {
            return !HasEnemy( parent, chip );
        };

        // ## 自信
        // hookID=1021 自分の体力が○○%以上
        static JudgeFunc SelfHpGtEq = (parent, chip) => {
            // Integer percentage, truncated: Hp 33 of HpMax 40 gives 3300/40 = 82, so prm1 80
            // passes and prm1 85 fails.
            var cmpHp = parent.selfUnit.Hp * 100 / parent.selfUnit.HpMax;
            var basisHp = chip.prm1;
            return basisHp <= cmpHp;
        };
        // hookID=1022 体力が○○%以下
        static JudgeFunc SelfHpLtEq = (parent, chip) => {
            var cmpHp = parent.selfUnit.Hp * 100 / parent.selfUnit.HpMax;
            var basisHp = chip.prm1;
            return cmpHp <= basisHp;
        };
        // hookID=1023 やる事が無いターンが○○以上
        static JudgeFunc DoNothingTurnLong = (parent, chip) => {
            var unit = parent.selfUnit;
            return unit.NoneActionTurnValue >= chip.prm1;
        };

        // hookID=1024 ○○ターン毎の行動
        static JudgeFunc TurnIntervalAction = (parent, chip) => {
            // The counter changes on every evaluation, not once per turn. With prm1 3, the calls
            // return false, false, true, after which the counter is back at 0.
            parent.intervalTurn++;
            if( parent.intervalTurn >= chip.prm1 ) {
                parent.intervalTurn = 0;
                return true;
            }
            return false;
        };

        // ## 衣装
        // hookID=1031
        static JudgeFunc HasDress = (parent, chip) => {
            return parent.selfUnit.Dresser.HasDress( chip.prm1 );
        };
        // hookID=1032 ターゲット範囲内の敵が○○装備
        static JudgeFunc HasDressInFuncRange = (parent, chip) => {
            // prm2 names the attack function whose range is checked, and prm1 names the dress to
            // look for.
            var atkFunc = UnitManager.Instance.UnitFuncMasters.GetOrNullWithAssert(chip.prm2);
            if( atkFunc == null ) return false;
            //
            var unitAccers = IngameAtkRangeHelper.GetAttackables(parent.selfUnit, parent.selfUnit.GridDir, atkFunc);
            if (unitAccers.Count <= 0) return false;
            //
            foreach( var unitAcc in unitAccers ) {
                if(unitAcc.Dresser.HasDress(chip.prm1)) {
                    return true;
                }
            }
            return false;
        };

        // ## カウントダウン
        // hookID=1041
        static JudgeFunc CompleteCountDown = (parent, chip) => {
            // True when the countdown is active and CountDownTurn is 1 or less, so the count will
            // reach zero this turn.
            bool isComepleteCountDown = parent.selfUnit.IsCountDown && ( parent.selfUnit.CountDownTurn - 1) <= 0;
            if (! isComepleteCountDown ) return false;
            return true;
        };
        // hookID=1042
        static JudgeFunc IsGteqCountDownTurn = (parent, chip) => {
            // Works on the value after this turn's decrement and excludes the completing case.
            // With CountDownTurn 4 and prm1 3, the next value is 3, so 1042 passes and the
            // countdown is not yet complete.
            var countDownValNext = parent.selfUnit.CountDownTurn - 1;
            bool isComepleteCountDown = countDownValNext <= 0;
            return countDownValNext >= chip.prm1 && parent.selfUnit.IsCountDown && ! isComepleteCountDown;
        };
        // hookID=1043
        static JudgeFunc IsLteqCountDownTurn = (parent, chip) => {
            var countDownValNext = parent.selfUnit.CountDownTurn - 1;
            bool isComepleteCountDown = countDownValNext <= 0;
            return countDownValNext <= chip.prm1 && parent.selfUnit.IsCountDown && ! isComepleteCountDown;
        };
        // hookID=1044
        static JudgeFunc IsNotCountDown = (parent, chip) => {
            return !parent.selfUnit.IsCountDown;
        };

        // ## プレイヤー状態
        // hookID=2011
        static JudgeFunc IsPlayerInRoad = (parent, chip) => {
            // Room id 0 is treated as being on a road, outside any room.
            return parent.scene.unitManager.ownUnit.CurStageRoomId == 0;
        };
        // hookID=2012
        static JudgeFunc IsNotPlayerInRoad = (parent, chip) => {
            return ! IsPlayerInRoad(parent, chip);
        };
        // hookID=2021
        static JudgeFunc PlayerHasDress = (parent, chip) => {
            foreach( var unit in parent.scene.unitManager.ownUnit.GroupMembers ) {
                if(unit.Dresser.HasDress(chip.prm1)) {
                    return true;
                }
            }
            return false;
        };

        // ## エネミーからの相対位置
        // hookID=3011
        static JudgeFunc EnToPlDistanceGtEq = (parent, chip) => {
            RectI fromRect = parent.selfUnit.GridRect;
            RectI toRect = parent.scene.unitManager.ownUnit.GridRect;
            int distance = IngameHelper.GetDistanceFromOneAxis( ref fromRect, ref toRect );
            //
            var basis = chip.prm1;
            return basis <= distance;
        };
        // hookID=3012
        static JudgeFunc EnToPlDistanceLtEq = (parent, chip) => {
            RectI fromRect = parent.selfUnit.GridRect;
            RectI toRect = parent.scene.unitManager.ownUnit.GridRect;
            int distance = IngameHelper.GetDistanceFromOneAxis( ref fromRect, ref toRect );
            //
            var basis = chip.prm1;
            return distance <= basis;
        };
        // hookID=3021
        static JudgeFunc IsInPlAtkRange = (parent, chip) => {
            var self = parent.selfUnit;
            var target = parent.scene.unitManager.ownUnit;
            // Checks whether this unit is inside the range of the first function of the player's
            // selected act.
            return IngameAtkRangeHelper.IsInAtkRangeAround(target, target.SelectedNAct.FirstFunc, self);
        };
        // hookID=3022
        static JudgeFunc IsNotInPlAtkRange = (parent, chip) => {
            return !IsInPlAtkRange(parent, chip);
        };

        // ## 攻撃範囲内の相対位置
        // hookID=3031 range*のいずれかに味方が入れば成立する
        static JudgeFunc HasAttackables = (parent, chip) => {
            var self = parent.selfUnit;
            var funcId = chip.prm1;
            var atkFunc = UnitManager.Instance.UnitFuncMasters.GetOrNullWithAssert(funcId);
            if( atkFunc == null ) return false;
            // The last argument is false here; 3033 passes true, and that is the only difference
            // between the two.
            return IngameAtkRangeHelper.HasAttackablesAround(self, atkFunc, false);
        };
        // hookID=3032
        static JudgeFunc HasNotAttackables = (parent, chip) => {
            return ! HasAttackables(parent, chip);
        };
        // hookID=3033 range*のいずれかにユニットが入れば成立する
        static JudgeFunc HasAttackablesUnitOnly = (parent, chip) => {
            var self = parent.selfUnit;
            var funcId = chip.prm1;
            var atkFunc = UnitManager.Instance.UnitFuncMasters.GetOrNullWithAssert(funcId);
            if( atkFunc == null ) return false;
            return IngameAtkRangeHelper.HasAttackablesAround(self, atkFunc, true);
        };

        static Dictionary<int,JudgeFunc> Dict;

        /// <summary>
        /// Registers every judge by its hook id. Id 0 and any unregistered id use Default, which
        /// always passes.
        /// </summary>
        static JudgeFuncs() {
            Dict = new Dictionary<int, JudgeFunc>();
            Dict[0 ] = Default;
            //
            Dict[1011] = HasEnemy; Dict[1012] = HasNotEnemy;
            Dict[1021] = SelfHpGtEq; Dict[1022] = SelfHpLtEq; Dict[1023] = DoNothingTurnLong; Dict[1024] = TurnIntervalAction;
            Dict[1031] = HasDress; Dict[1032] = HasDressInFuncRange;
            Dict[1041] = CompleteCountDown; Dict[1042] = IsGteqCountDownTurn; Dict[1043] = IsLteqCountDownTurn; Dict[1044] = IsNotCountDown;
            Dict[2011] = IsPlayerInRoad; Dict[2012] = IsNotPlayerInRoad; Dict[2021] = PlayerHasDress;
            Dict[3011] = EnToPlDistanceGtEq; Dict[3012] = EnToPlDistanceLtEq; Dict[3021] = IsInPlAtkRange; Dict[3022] = IsNotInPlAtkRange;
            Dict[3031] = HasAttackables; Dict[3032] = HasNotAttackables; Dict[3033] = HasAttackablesUnitOnly;
        }

        private static JudgeFunc GetById(int condType) {
            // Default is the fallback, so a condType with no entry counts as a passed condition.
            return Dict.getOr(condType, Default);
        }

        public static bool Judge(IngameUnitAI parent, UnitAiJudgeFlowChipMasterModel chip) {
            var f = GetById(chip.condType);
            return f(parent, chip);
        }
    }

    /// <summary>
    /// Order matters: the state machine must hold the Idle state before ResetStatus switches to it.
    /// </summary>
    public void Setup( IngameUnitPieceController _unit ) {
        selfUnit = _unit;
        scene = IngameSceneController.Instance;
        aiModel = selfUnit.unitWithLv.GetAi();
        aiJudgeFlowModel = UnitAiJudgeFlowMasterModel.Create( aiModel.id );

        sm = new IngameStateMachine();
        work = new IngameUnitAI.ThinkingWork();
        sm.verbose = false;
        // Only the Idle state is registered. Its flow model is null and is loaded from the judge
        // flow on the first chip.
        sm.AddState( CreateState<IngameUnitAI.StateIdel>(IngameUnitAI.StateId.Idle, null) );

        chipFuncs = new SortedDictionary<int,Func<int,int,bool>>();
        chipFuncs[1001] = ChipStop; // 何もしない
        chipFuncs[1002] = ChipWalk1; // プレイヤーを自律的に追跡する
        chipFuncs[1003] = ChipWalk2; // プレイヤーを自律的に離れる
        chipFuncs[1004] = ChipWalk3; // ランダムに歩く
        chipFuncs[1005] = ChipWalkTraceRepeat2; // 追跡2歩
        chipFuncs[1006] = ChipWalkTraceRepeat3; // 追跡3歩
        chipFuncs[1007] = ChipWalkRunAwayRepeat2; // 逃走2歩
        chipFuncs[1008] = ChipWalkRunAwayRepeat3; // 逃走3歩
        chipFuncs[1009] = ChipWalkRandomRepeat2; // ランダム2歩
        chipFuncs[1010] = ChipWalkRandomRepeat3; // ランダム3歩
        chipFuncs[1011] = ChipWalkToOtherRoom; // 通路では逃げて部屋では部屋に戻るように動く
        chipFuncs[1012] = ChipWalkCrossType; // 十字移動
        chipFuncs[1013] = ChipEscapeDungeon; // ステージ退出


        // リセット
        chipFuncs[1100] = ChipResetCountDown;
        // カウントダウンスタート
        chipFuncs[1101] = ChipStartCountDown; // 1101~1199はここで受け、funcId-1100ターンのカウントダウンを開始する

        ResetStatus();

        //
        prevHp = this.selfUnit.Hp;
        // Restarts the counter used by judge 1024.
        intervalTurn = 0;
        isFuncByCountDown = false;
    }

    /// <summary>
    /// Creates a state of type T, names it after the enum value and binds it to this AI.
    /// </summary>
    private StateBase CreateState<T>(StateId stateId, UnitAiActFlowMasterModel flowModel) where T : StateBase, new() {
        var s = new T();
        s.Setup((int)stateId, stateId.ToString(), this, flowModel);
        return s;
    }

    private IDictionary<int,Func<int,int,bool> > chipFuncs;

    private int intervalTurn;

    /// <summary>
    /// Set by the state around a countdown-triggered chip and cleared again after that chip runs.
    /// </summary>
    public bool isFuncByCountDown;
    bool ChipStop( int funcId, int altFuncId ) {
        return true;
    }

    bool ChipWalk1( int funcId, int altFuncId ) {
        return TryChase();
    }

    bool ChipWalk2( int funcId, int altFuncId ) {
        return TryRunAway();
    }

    bool ChipWalk3( int funcId, int altFuncId ) {
        return TryRandomWalk();
    }

    bool ChipWalkTraceRepeat2( int funcId, int altFuncId ) {
        // Sets one extra in-turn move before chasing; the Repeat3 variants set 2.
        this.selfUnit.ExtraInturnMoveCount = 1;
        return TryChase();
    }

    bool ChipWalkTraceRepeat3( int funcId, int altFuncId ) {
        this.selfUnit.ExtraInturnMoveCount = 2;
        return TryChase();
    }

    bool ChipWalkRunAwayRepeat2( int funcId, int altFuncId ) {
        this.selfUnit.ExtraInturnMoveCount = 1;
        return TryRunAway();
    }

    bool ChipWalkRunAwayRepeat3( int funcId, int altFuncId ) {
        this.selfUnit.ExtraInturnMoveCount = 2;
        return TryRunAway();
    }

    bool ChipWalkRandomRepeat2( int funcId, int altFuncId ) {
        this.selfUnit.ExtraInturnMoveCount = 1;
        return TryRandomWalk();
    }

    bool ChipWalkRandomRepeat3( int funcId, int altFuncId ) {
        this.selfUnit.ExtraInturnMoveCount = 2;
        return TryRandomWalk();
    }

    bool ChipWalkToOtherRoom( int funcId, int altFuncId ) {
        if (!this.selfUnit.Group.CanMove) {
            return false;
        }
        // goalに到達。またはgoalに戻れなくなった時にクリア
        bool isArriveGoal = selfUnit.GridPos == goalPosToRoom && scene.stage.IsInRoom( selfUnit.GridPos );
        // The goal counts as unreachable only when it is one step away (largest axis offset 1) and
        // that step is blocked. Farther goals are kept.
        var goalRelPos = (goalPosToRoom - selfUnit.GridPos);
        bool canGoalForward = goalRelPos.GetAbsMax() != 1 || this.CanForwardTo(goalRelPos);
        if (isArriveGoal || ! canGoalForward) {
            isSetGoalToRoom = false;
        }

        // 出入口を設定する
        if (!isSetGoalToRoom && scene.stage.IsInRoom(this.selfUnit.GridPos)) {
            // The cell behind the unit, which is removed from the entrances so the unit does not
            // simply turn back.
            var pos = selfUnit.GridPos + selfUnit.GridDir * -1;
            // 部屋IDを割り出す
            var stageRoomId = 0;
            // A room id of 0 or less falls back to the room the unit started in.
            if (this.selfUnit.CurStageRoomId <= 0) {
                stageRoomId = selfUnit.StartRoomId;
            }
            else {
                stageRoomId = this.selfUnit.CurStageRoomId;
            }
            // 部屋IDから出入口を割り出す
            // 自分のいる座標が書いてないときは-dirを除外する。無意味に引き返さない
            var roadEntrances = scene.stage.GetRoadEntrance(stageRoomId);
            if(roadEntrances.Contains(pos)) {
                roadEntrances.Remove(pos);
            }
            if (roadEntrances.Count > 0){
                goalPosToRoom = RandomWrapper.DefaultInstance.GetAtRandom(roadEntrances);
            }
            else {
                var room = scene.stage.GetRoomOrNullById(stageRoomId);
                if (room == null) return false;
                var roomRect = room.insideGridRect;   // 出入口が無い場合は部屋中央をターゲットにする
                // Centre of the room's interior: x 10, y 4, width 6, height 5 gives (13, 6).
                goalPosToRoom = new Vector2I(roomRect.width / 2 + roomRect.x, roomRect.height / 2 + roomRect.y);
            }
            //
            isSetGoalToRoom = true;
        }
        // 出入り口を設定できているならそこを座標に設定する
        if (scene.stage.IsInRoom(selfUnit.GridPos)) {
            return TryWalkToGoal(goalPosToRoom);
        }
        else if (scene.stage.IsInRoad(selfUnit.GridPos)) {
            isSetGoalToRoom = false;
            return TryWalkInRoad();
        }
        else {
            return false;
        }
    }
    private bool isSetGoalToRoom = false; // NPCが出入口まで移動するときに利用する

    private int moveCountForCrossWalk = 0;
    private bool isReturnForCrossWalk = false;
    bool ChipWalkCrossType( int funcId, int altFuncId) {
        // その場で1番から7番で回転して動けるとこを探す
        if(moveCountForCrossWalk <= 0) {
            // 上下左右の向きになるように回転させる
            var rotateNum = UnityEngine.Random.Range( 1, 8 );
            var OldDir = selfUnit.GridDir;
            var rotated = IngameDir8.Normalize4Dir( IngameDir8.GetXY_By(rotateNum) );
            // Swapping the components turns a parallel direction into a perpendicular one, e.g.
            // (1,0) becomes (0,1), so each new leg changes axis.
            if (rotated == OldDir || rotated == OldDir * -1) {
                rotated = new Vector2I( rotated.y, rotated.x );
            }
            this.selfUnit.GridDir = rotated;
            isReturnForCrossWalk = false;
        }

        //
        var nextPos = selfUnit.GridPos + selfUnit.GridDir;
        // Each step outward raises the counter and each step back lowers it. When blocked or
        // facing a road, the unit turns around and starts counting down. A new axis is chosen once
        // the counter returns to 0.
        if ( CanForwardTo(selfUnit.GridDir) && ! scene.stage.IsInRoad(nextPos)){
            if(isReturnForCrossWalk) {
                moveCountForCrossWalk--;
            }
            else {
                moveCountForCrossWalk++;
            }
        }
        else {
            selfUnit.GridDir = selfUnit.GridDir * -1;
            nextPos = selfUnit.GridPos + selfUnit.GridDir;
            isReturnForCrossWalk = true;
        }

        //
        return TryWalkToGoal(nextPos);
    }

    private bool ChipEscapeDungeon( int funcId, int altFuncId) {
        scene.UnitLogicEscape(this.selfUnit);
        return true;
    }

    private bool ChipResetCountDown( int funcId, int altFuncId ) {
        if (! this.selfUnit.IsCountDown) {
            return false;
        }
        scene.UnitLogicResetCountDown(this.selfUnit);
        return true;
    }

    private bool ChipStartCountDown( int funcId, int altFuncId ) {
        // A countdown that is already running is not restarted.
        if (this.selfUnit.CountDownTurn > 0) {
            return false;
        }
        // Turn count comes from the id: 1103 starts a 3-turn countdown.
        var countDownVal = funcId - 1100;
        if (countDownVal <= 0) {
            return false;
        }
        scene.UnitLogicStartCountDown( this.selfUnit, countDownVal );
        return true;
    }

    bool ChipAnyFunc( int funcId, int altFuncId ) {
        // Wraps the single funcId in a one-function act so that FindAttackableEnemy and TryNAct
        // can use it.
        selfUnit.selectedNAct = UnitActMasterModel.Create(string.Empty, string.Empty, new int[]{ funcId });
        var unitMaster = this.selfUnit.SelectedNAct;

        // try attack
        this.FindAttackableEnemy(unitMaster);
        if (TryNAct()) {
            selfUnit.IsSuccessFuncByCountDown = true;
            return true;
        }
        else {
            // When the alternative is the same id, the unit attacks forward even without a target,
            // so the same function is not retried.
            if (funcId == altFuncId) {
                ForceNAct();
                selfUnit.IsSuccessFuncByCountDown = true;
                return true;
            }
            // 最終行動パターンは味方にも続けてほしいので
            if (altFuncId == 0) {
                // イベント用なので掴む->投げるのような処理を想定しています。指定UnitActを確定させる
                // 攻撃範囲にプレイヤーが居なければ追跡挙動する
                if (TryChase()) {
                    selfUnit.IsSuccessFuncByCountDown = false;
                    return true;
                }
            }
        }

        return false;
    }

	public void Think() {

        // A unit that cannot act skips everything, including hp tracking and enemy detection.
        if( ! selfUnit.CanAnyActSelf ) return;

        work.Clear();
        work.baseGridPos = selfUnit.GridRect.position;
        // Must be copied before prevHp is refreshed, so work.prevHp holds last turn's value.
        work.prevHp = prevHp;
        prevHp = selfUnit.Hp;

		RefleshHasEnemy();

        sm.Update();
	}

    private bool IsDying {
        get {
            return	selfUnit.IsDying;
        }
    }


    private bool TryToIdle() {
        if (IsLostTarget()) {
            sm.SwitchStateWithUpdate( (int)StateId.Idle );
            return true;
        }

        return false;
    }

    private bool TryToBattle() {
        if (IsOwnUnitRecognizable()) {
            scene.PlayEmotion( selfUnit.StagePieceId );
            targetUnit = scene.unitManager.ownUnit;
            sm.SwitchStateWithUpdate( (int)StateId.Battle );
            return true;
        }

        return false;
    }

    /// ターゲットをロストしたか検索する
	private void RefleshHasEnemy() {
        // Detection has hysteresis. A held target is dropped only when it leaves the radar, and a
        // new one is taken only when the player's unit is recognizable.
        if (hasEnemy) {
            if (IsLostTarget()) {
                hasEnemy = false;
            }
        }
        else {
            if (IsOwnUnitRecognizable()) {
                scene.PlayEmotion( selfUnit.StagePieceId );
                targetUnit = scene.unitManager.ownUnit;
                hasEnemy = true;
            }
        }
    }

    private void DoChip( int funcId, int altFuncId ) {
        // Ids 0 and 1001 both mean do nothing; this also ends the fallback chain.
        if (funcId == 0
         || funcId == 1001)
        {
            this.selfUnit.IsSuccessFuncByCountDown = false;
            return;
        }

        //
        bool isNext = false;
        if(funcId.IsInRange(1000, 1999)) {
            var chipFuncId = funcId;
            if (funcId.IsInRange(1101, 1199)) {
                chipFuncId = 1101;
            }
            var chipFunc = this.chipFuncs.GetOrNullWithAssert(chipFuncId, "ChipファンクID:{0}");
            // A handler returning false sends DoChip on to the alternative id.
            if (chipFunc != null && !chipFunc(funcId, altFuncId)) {
                isNext = true;
            }
            this.selfUnit.IsSuccessFuncByCountDown = !isNext;
        }
        else if( ! ChipAnyFunc(funcId, altFuncId) ) {
            isNext = true;

            selfUnit.IsSuccessFuncByCountDown = false;
        }

        // The fallback passes 1001 as its own alternative, so at most one fallback runs. For
        // example, 1002 fails because the unit cannot move, then 5 is tried as an attack function,
        // and if that also fails the chain stops at 1001.
        if (isNext) DoChip(altFuncId, 1001);
	}

	private void FindAttackableEnemy( UnitActMasterModel act ) {
        work.attackableEnemy.Clear();
		// At most one unit is recorded per direction (the first one returned), so TryNAct's choice
		// follows the order of IngameHelper.Around4Or8Grid.
		foreach( var vecDir8 in IngameHelper.Around4Or8Grid ) {
            if( act == null ) continue;
			var atkFunc = act.FirstFunc;
			var result = IngameAtkRangeHelper.GetAttackables(selfUnit, vecDir8, atkFunc);
			if( result.Count > 0 ) {
				var unit = result[0].AsUnit;
                work.attackableEnemy.Add( new FindUnitResult(unit, vecDir8) );
			}
		}
	}

    private RectI RadarRect {
        get {
            RectI r = default(RectI);
            var radarSize = selfUnit.unitWithLv.RadarSize;
            // A radar size of 0 uses 5.
            if (radarSize == 0) radarSize = 5;
            // Grows the unit's rect by radarSize on every side: a 1x1 unit at (10,10) with radar 5
            // gives x 5, y 5, width 11, height 11.
            r.width = radarSize * 2 + selfUnit.GridRect.width;
            r.height = radarSize * 2 + selfUnit.GridRect.height;
            r.x = selfUnit.GridRect.x - radarSize;
            r.y = selfUnit.GridRect.y - radarSize;
            return r;
        }
    }

    private bool IsUnitRecognizable( IngameUnitPieceController _targetUnit ) {
        if( _targetUnit.IsStealth ) return false;

        var targetPos = _targetUnit.GridPos;

        return RadarRect.Contains(targetPos);
    }

    private bool IsLostTarget() {
        if( targetUnit == null ) return false;
        // A stealthed target is not counted as lost, even though IsUnitRecognizable rejects
        // stealthed units.
        if( targetUnit.IsStealth ) return false;

        return !IsUnitRecognizable( targetUnit );
    }

    private bool IsOwnUnitRecognizable() {
        return IsUnitRecognizable( scene.unitManager.ownUnit );
    }


	private bool TryNAct() {
        if (selfUnit.SelectedNAct == null) return false;
		if( 0 < work.attackableEnemy.Count ) {
            // Takes the first recorded enemy and turns toward it before attacking forward.
            var data = work.attackableEnemy[0];
            targetUnit = data.unit;
            selfUnit.GridDir = data.dir;
            scene.UnitLogicAttackForward( this.selfUnit );
			return true;
		}
		return false;
	}

    // 攻撃対象にならない場合でもファンク攻撃する とりあえず暫定仕様
    private bool ForceNAct() {
        if( TryNAct() ) return true;
        // With no target the unit attacks in its current direction; false reports that no target
        // was found.
        scene.UnitLogicAttackForward( this.selfUnit );
        return false;
    }

    private bool TryScout() {
        if (IsOwnUnitRecognizable()) {
            scene.PlayEmotion( selfUnit.StagePieceId );
            targetUnit = scene.unitManager.ownUnit;
            TryChase();
            return true;
        }

        return false;
    }

    /// <summary>
    /// Keeps only cells the unit can step toward. A candidate equal to baseGridPos means staying
    /// put, which callers check for. The array index is passed on for tie-breaking.
    /// </summary>
    private List<MovePosInfo> GatheringMoveCandidate( Vector2I baseGridPos, Func<Vector2I,int,int> calcSortOrder ) {
        var candidate = new List<MovePosInfo>();
        var arr = IngameHelper.Around5Or9Grid;
        for( int i=0,len=arr.Length; i<len; ++i ) {
            var vecDir = arr[i];
            var pos = baseGridPos + vecDir;
            if (!CanForwardTo( vecDir )) continue;
            var item = new MovePosInfo();
            item.gridPos = pos;
            if( calcSortOrder != null ) {
                item.sortOrder = calcSortOrder( pos, i );
            }
            candidate.Add( item );
        }
        return candidate;
    }

    // 候補座標とターゲット座標の距離から優先度を算出する(小さいほど近い)
	private int GetPriorityByDistance( Vector2 candidatePos, Vector2 targetPos, int index ) {
        // Distance is truncated to tenths, then scaled by 10 so the index only breaks ties:
        // distance 2.236 at index 3 gives 22 * 10 + 3 = 223.
        return (int)(Vector2.Distance( candidatePos, targetPos )*10) * 10 + index;
	}

    private void FindChaseMoveCandidate( ThinkingWork work, IngameUnitPieceController _targetUnit ) {
        if (_targetUnit == null) {
            work.moveCandidate.Clear();
            return;
        }
        work.moveCandidate = GatheringMoveCandidate( work.baseGridPos, (pos, index) => {
            return GetPriorityByDistance( pos, _targetUnit.GridRect.position, index );
        });
        // asc order
        work.moveCandidate.Sort((a, b) => {
            return a.sortOrder.CompareTo(b.sortOrder);
        }
        );
    }

    private void FindMoveToGoalCandidate(ThinkingWork work, Vector2I goalPos)
    {
        // A goal of (0,0) is treated as no goal and yields no candidates.
        if (goalPos.GetAbsMax() <= 0) {
            work.moveCandidate.Clear();
            return;
        }
        work.moveCandidate = GatheringMoveCandidate(work.baseGridPos, (pos, index) => {
            return GetPriorityByDistance(pos, goalPos, index);
        });
        // asc order
        work.moveCandidate.Sort((a, b) => {
            return a.sortOrder.CompareTo(b.sortOrder);
        }
        );
    }

    private void FindRunAwayMoveCandidate( ThinkingWork work, IngameUnitPieceController _targetUnit ) {
        if (_targetUnit == null) {
            work.moveCandidate.Clear();
            return;
        }
        // 8方向で最も離れる座標を見つける
        // 8方向で見つからない場合、4方向になるべく離れる座標を見つける
        var dir = IngameDir8.Normalize4Or8Dir( work.baseGridPos - _targetUnit.GridPos );
        var pos = work.baseGridPos + dir;
        // 直線
        // 直線、または斜線上に遠隔があると、結局むこうの方が最初に3x3が狭くなるので遠隔なことが意味なくなる
        if (CanForwardTo( dir ))
        {
            work.moveCandidate = new List<MovePosInfo>() { 
                new MovePosInfo() { gridPos = pos }
            };
        }
        // マンハッタン
        else {
            work.moveCandidate = GatheringMoveCandidate( work.baseGridPos, (pos2, index) => {
                return GetPriorityByDistance( pos2, _targetUnit.GridRect.position, index );            
            });
            // desc order
            work.moveCandidate.Sort((a, b) => {
                // Descending order puts the farthest cell first; ties among equal distances then
                // favour the higher index.
                return b.sortOrder.CompareTo(a.sortOrder);
            }
            );
        }
    }

    bool CanForwardTo( Vector2I dir ) {
        return scene.stage.CanForwardTo( this.selfUnit, dir );
    }

    private void FindRandomMoveCandidate( ThinkingWork work ) {
        work.moveCandidate.Clear();
		foreach( var dir in IngameHelper.Around5Or9Grid ) {
			var pos = work.baseGridPos + dir;
			if ( CanForwardTo(dir) == false) continue;
            var item = new MovePosInfo();
            item.gridPos = pos;
            work.moveCandidate.Add( item );
		}
    }

    private void FindMoveInRoadCandidate( ThinkingWork work ) {
        work.moveCandidate.Clear();
		foreach( var dir in IngameHelper.Around4Grid ) {
            // ひとつ前の場所には行かないでおく(-1で逆ベクトル)
            if (dir == this.selfUnit.GridDir * -1) continue;
			var pos = work.baseGridPos + dir;
			if (CanForwardTo(dir) == false) continue;
            var item = new MovePosInfo();
            item.gridPos = pos;
            work.moveCandidate.Add( item );
		}

        if (work.moveCandidate.Count <= 0) {
            var dir = this.selfUnit.GridDir * -1;
            if (CanForwardTo( dir )) {
                var item = new MovePosInfo();
                item.gridPos = work.baseGridPos + dir;
                work.moveCandidate.Add( item );
            }
        }
    }

    private bool IsSameRoom( Vector2I gridPosX, Vector2I gridPosY ) {
        var roomSheet = scene.stage.roomSheet;
        var roomX = roomSheet.GetOr(gridPosX, null);
        var roomY = roomSheet.GetOr(gridPosY, null);
        if(roomX == null || roomY == null) return false;
        return roomX.stageRoomId == roomY.stageRoomId;
    }


    private bool TryChase() {
        if( ! this.selfUnit.Group.CanMove ) {
            return false;
        }
        this.FindChaseMoveCandidate( work, targetUnit );
        if( work.moveCandidate.Count > 0 ) {
            var destPos = work.moveCandidate[0].gridPos;
            // Staying still still counts as success, so DoChip does not fall back.
            if (destPos == selfUnit.GridRect.position) {
                // 移動せずその場にとどまる
            }
            else {
                var diff = IngameDir8.Normalize4Or8Dir( destPos - selfUnit.GridRect.position );
                this.selfUnit.GridDir = diff;
                this.scene.UnitLogicMoveForward( this.selfUnit );
            }
            return true;
        }

        return false;
    }

    private bool TryRunAway() {
        if( ! this.selfUnit.Group.CanMove ) {
            return false;
        }
        this.FindRunAwayMoveCandidate( work, targetUnit );
        if( work.moveCandidate.Count > 0 ) {
            // 直前の座標にいかないようにする
            var last2Poses = selfUnit.Group.last2GridPoses;
            // Filtering runs only when there are more candidates than recent positions. Each
            // removal needs a distinct recorded cell, so at least one candidate always remains for
            // index 0.
            if (last2Poses.Count < work.moveCandidate.Count) {
                for (int i = work.moveCandidate.Count - 1; 0 <= i; --i ) {
                    var elm = work.moveCandidate[i];
                    if (last2Poses.Contains(elm.gridPos) ) {
                        work.moveCandidate.Remove(elm);
                    }
                }
            }

            //
            var destPos = work.moveCandidate[0].gridPos;
            var stay = destPos == selfUnit.GridRect.position;
            // If the best cell is the current one and other cells exist, a random candidate is
            // picked instead. It may still be the current cell.
            if (stay && 1 < work.moveCandidate.Count) {
                // ひとつ手前に来てしまったらランダムに動かす(見栄え)
                destPos = RandomWrapper.DefaultInstance.GetAtRandom(work.moveCandidate).gridPos;
            }
            if (destPos != selfUnit.GridRect.position) {
                var diff = IngameDir8.Normalize4Or8Dir( destPos - selfUnit.GridRect.position );
                this.selfUnit.GridDir = diff;
                this.scene.UnitLogicMoveForward( this.selfUnit );
            }
            return true;
        }

        return false;
    }

    private bool TryRandomWalk() {
        if( ! this.selfUnit.Group.CanMove ) {
            return false;
        }
        this.FindRandomMoveCandidate( work );
        int count = work.moveCandidate.Count;
        if( count == 0 ) {
            return false;
        }

        // 移動率を50%に抑えるため、count * 2 から 0の数値 でインデックスを出して帳尻合わせる
        var idx = UnityEngine.Random.Range(0, count * 2);
        if (idx < count) {
            var destPos = work.moveCandidate[idx].gridPos;
            var diff = IngameDir8.Normalize4Or8Dir( destPos - selfUnit.GridRect.position );
            this.selfUnit.GridDir = diff;
            this.scene.UnitLogicMoveForward( this.selfUnit );
        }
        return true;
    }


    private bool TryWalkToGoal(Vector2I goalPos) {
        if( ! this.selfUnit.Group.CanMove ) {
            return false;
        }
        this.FindMoveToGoalCandidate(work, goalPos);
        if( work.moveCandidate.Count > 0 ) {
            var destPos = work.moveCandidate[0].gridPos;
            if (destPos == selfUnit.GridRect.position) {
                // 移動せずその場にとどまる
            }
            else {
                var diff = IngameDir8.Normalize4Or8Dir( destPos - selfUnit.GridRect.position );
                this.selfUnit.GridDir = diff;
                this.scene.UnitLogicMoveForward( this.selfUnit );
            }
            return true;
        }

        return false;
    }

    private bool TryWalkInRoad() {
        if( ! this.selfUnit.Group.CanMove ) {
            return false;
        }
        this.FindMoveInRoadCandidate(work);
        int count = work.moveCandidate.Count;
        if( count == 0 ){
            return false;
        }
        var destPos = new Vector2I(0,0);
        // Takes the first open road cell in the order of IngameHelper.Around4Grid; there is no
        // random choice here.
        destPos = work.moveCandidate[0].gridPos;
        
        var diff = IngameDir8.Normalize4Dir( destPos - selfUnit.GridRect.position );
        this.selfUnit.GridDir = diff;
        this.scene.UnitLogicMoveForward( this.selfUnit );
        return true;
    }

	private void ResetStatus() {
        // Requires the Idle state to be registered already, which Setup does just before calling
        // this.
        sm.SwitchState( (int)StateId.Idle );
    }
}
