/*
 * Resolves and applies one unit action (a "func") and the chain of funcs hanging off it, from
 * choosing targets to rolling hits and queuing presentation events on the scene's sequence maker.
 * Setup binds the acting unit and its model, picks a dead-or-alive matcher and builds the chained
 * child func, and it must run before DoAction. A concrete subclass's DoInnerAction calls
 * DoActionToAll or DoActionToLeader. These gather, filter, sort and dedupe targets and record them
 * in afterRepeatTargets/afterRepeatTargetPoses, then hand them to the rain, bullet or
 * ability-dress path. Each path ends in DoChain, which rolls the hit and calls the virtual
 * DoActionTo* hooks. A chained child reads its parent's gainRate, hit result and recorded targets.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Types;
using static IngameConst;
using IngameSequence;
using System.Linq;

namespace IngameUnitFunc
{
    /// <summary>
    /// Abstract base for every unit func; subclasses supply DoInnerAction and override the
    /// DoActionTo* hooks, which receive one target at a time once it has been hit.
    /// </summary>
    public abstract class BaseUnitFunc
    {
        /// <summary>
        /// Copied from the model in Setup and pushed down to the chained child so both use the same
        /// value.
        /// </summary>
        public bool isSoloTarget;

        /// <summary>
        /// Bit flags tested by IsAbilityFunc, IsRoomFunc and IsFocusTarget; Setup passes the same
        /// value to the factory when it creates the chained child.
        /// </summary>
        public FuncOptions funcOptions;


        protected IngameSceneController scene;
        protected IActor actor;
        protected IUnitFuncModel unitFuncModel;
        /// <summary>
        /// Set only on a chained child, to the func that created it in Setup; null on the root
        /// func, which is what IsParentFunc and several branches test.
        /// </summary>
        private BaseUnitFunc parentFunc;
        private BaseUnitFunc chainFunc;

        /// <summary>
        /// Percentage applied to computed gains; Setup and DoActionByRain reset it to 100, and
        /// chained children read the parent's value through GainRate instead of their own.
        /// </summary>
        public int gainRate;

        /// <summary>
        /// Chosen once in Setup: REVIVE funcs match dead pieces, every other func matches living
        /// ones; it is applied at target collection, before each repeat pass and again in DoChain.
        /// </summary>
        private Predicate<IngamePieceController> deadOrAliveTargetMatcher;

        /// <summary>
        /// Result of the last full first-target search; Setup clears it to null so each setup
        /// starts a fresh search.
        /// </summary>
        private List<IngamePieceController> cachedFirstTargets;

        /// <summary>
        /// Every grid cell covered by targets that survived filtering (or were actually hit by a
        /// bullet), including each cell of multi-cell pieces.
        /// </summary>
        private List<Vector2I> afterRepeatTargetPoses = new List<Vector2I>();

        /// <summary>
        /// Targets that survived repeat filtering or were hit by bullets; a chained child that uses
        /// parent targets reads this list directly from its parent.
        /// </summary>
        private List<IngamePieceController> afterRepeatTargets = new List<IngamePieceController>();

        /// <summary>
        /// Outcome of the latest hit roll in DoChain; chained children read the parent's value
        /// through IsHitLastFunc.
        /// </summary>
        private bool isHitLastFunc = true;

        /// <summary>
        /// Selects how GetRelationValue interprets a relation type: ApChange remaps ENEMY, Dress
        /// keeps the raw ENEMY value, and Damage enables the attack formula under PRM_RAND.
        /// </summary>
        protected enum GainType
        {
            Damage,
            Heal,
            Dress,
            Etc,
            ApChange,
        }

        protected abstract void DoInnerAction();

        protected BaseUnitFunc()
        {
        }

        /// <summary>
        /// Damage that does not ignore defense passes the target's Dfs on; every other case passes
        /// -1, which GetRelationValue treats as "no defense".
        /// </summary>
        protected int GetGain(IActor from, IUnitFuncModel fromAction, GainType gainType, IngamePieceController to)
        {
            /// ダメージの場合、防御力合算の際の防御力。負数なら使わず相対値が参照される
            int dfs = -1;
            if (gainType == GainType.Damage && !fromAction.IsIgnoreDfs)
                dfs = to.Dfs;
            return GetGain(from, fromAction.GainRelationType, fromAction.Gain, gainType, to, dfs);
        }

        /// <summary>
        /// Turns a raw gain into an absolute amount according to the relation type, using integer
        /// division throughout. Example for ATK with attacker Atk 120 and gain 150: with no defense
        /// the result is 120*150/100 = 180; with target Dfs 40 it is max(0, 60-10) = 50, then
        /// 50*150/100 = 75. Unlisted relation types return the raw gain unchanged.
        /// </summary>
        protected int GetRelationValue(IActor from, int gainRelationType, int srcGain, GainType gainType, IngamePieceController to, int toDfs = -1)
        {
            int ret = srcGain;
            // ApChangeと敵リレーションの組み合わせだったら最大AP基準に書き換える
            if (gainType == GainType.ApChange && gainRelationType == IngameConst.GainRelationType.ENEMY)
                gainRelationType = IngameConst.GainRelationType.ENEMY_AP_MAX;
            switch (gainRelationType)
            {
                // Attacker-based: either a plain percentage of Atk or, with defense, half the
                // attack minus a quarter of the defense, floored at 0 before the percentage.
                case IngameConst.GainRelationType.ATK:
                    if (toDfs == -1)
                        ret = from.Atk * ret / 100;
                    else
                        ret = Mathf.Max(0, from.Atk / 2 - toDfs / 4) * ret / 100;
                    break;
                // Fixed amount; with defense, a quarter of Dfs is subtracted and the result
                // floored at 0 (gain 30 against Dfs 40 gives 20).
                case IngameConst.GainRelationType.SPECIFIED:
                    if (toDfs == -1)
                        ret *= 1;
                    else
                        ret = Mathf.Max(0, ret - toDfs / 4);
                    break;
                // Percentage of the target's max HP, except for dresses, which take the raw value;
                // with a null target the raw gain is returned.
                case IngameConst.GainRelationType.ENEMY:
                    if (to != null)
                    {
                        if (gainType == GainType.Dress)
                            ret *= 1; // ここは0割合だったりすることがあるので1回のみ呼び出す
                        else
                            ret = to.HpMax * ret / 100;
                    }
                    break;
                // The ENEMY_* cases each scale the gain as a percentage of one target stat and
                // leave it raw when there is no target.
                case IngameConst.GainRelationType.ENEMY_HP_2:
                    if (to != null)
                        ret = to.HpMax * ret / 100;
                    break;
                case IngameConst.GainRelationType.ENEMY_ATK:
                    if (to != null)
                        ret = to.Atk * ret / 100;
                    break;
                case IngameConst.GainRelationType.ENEMY_DFS:
                    if (to != null)
                        ret = to.Dfs * ret / 100;
                    break;
                case IngameConst.GainRelationType.ENEMY_AP:
                    if (to != null)
                        ret = to.Ap * ret / 100;
                    break;
                case IngameConst.GainRelationType.ENEMY_AP_MAX:
                    if (to != null)
                        ret = to.ApMax * ret / 100;
                    break;
                case IngameConst.GainRelationType.ENEMY_HP:
                    if (to != null)
                        ret = to.Hp * ret / 100;
                    break;
                case IngameConst.GainRelationType.NONE:
                    ret *= 1;
                    break;
                // Picks one of the non-zero Prm1..Prm4 values at random as the gain, or 0 if all
                // four are zero; for damage the picked value is then run through the same
                // attack/defense formula as ATK.
                case IngameConst.GainRelationType.PRM_RAND:

                    var list = new List<int>();
                    list.Add(unitFuncModel.Prm1);
                    list.Add(unitFuncModel.Prm2);
                    list.Add(unitFuncModel.Prm3);
                    list.Add(unitFuncModel.Prm4);
                    list.Filter((value) => { return value != 0; });
                    if (list.Count > 0)
                    {
                        ret = RandomWrapper.DefaultInstance.GetAtRandom<int>(list);
                    }
                    else
                    {
                        ret = 0;
                    }

                    if (gainType == GainType.Damage)
                    {
                        if (toDfs == -1)
                            ret = from.Atk * ret / 100;
                        else
                            ret = Mathf.Max(0, from.Atk / 2 - toDfs / 4) * ret / 100;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Relation value first, then the effective GainRate percentage: 75 at rate 50 becomes 37.
        /// A rate of exactly 100 skips the multiply.
        /// </summary>
        protected int GetGain(IActor from, int gainRelationType, int srcGain, GainType gainType, IngamePieceController to, int toDfs)
        {
            int ret = srcGain;
            ret = GetRelationValue(from, gainRelationType, srcGain, gainType, to, toDfs);

            int rate = GainRate;
            if (rate != 100)
                ret = ret * rate / 100;

            return ret;
        }

        /// <summary>
        /// True when the ProtectDress bit is set; such funcs skip target marking, darkening and hit
        /// effects and go through DoActionByAbilityDress.
        /// </summary>
        public bool IsAbilityFunc => (funcOptions & FuncOptions.ProtectDress) != 0;

        /// <summary>
        /// True when the Spawn bit is set; DoActionToAll then replaces the targets with the units
        /// of the actor's room.
        /// </summary>
        public bool IsRoomFunc => (funcOptions & FuncOptions.Spawn) != 0;

        /// <summary>
        /// Needs both the FocusTarget flag and the user setting ingameIsUnitActionWait; when true,
        /// each target is zoomed on instead of using the dark/undark sequence.
        /// </summary>
        public bool IsFocusTarget => (funcOptions & FuncOptions.FocusTarget) != 0 && SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsUnitActionWait;

        /// <summary>
        /// A chained child always uses its parent's gainRate, so scaling set on the root applies to
        /// the whole chain.
        /// </summary>
        public int GainRate
        {
            get
            {
                if (parentFunc != null)
                {
                    return parentFunc.gainRate;
                }

                return gainRate;
            }
        }

        /// <summary>
        /// Despite the name, true only when this func has no parent, i.e. it is the root of a
        /// chain.
        /// </summary>
        public bool IsParentFunc => parentFunc == null;

        /// <summary>
        /// Number of passes for the action, always clamped to 1..100 after adding the actor's
        /// ExtraRepeatTime: base 3 with extra -5 gives 1, base 99 with extra 4 gives 100.
        /// </summary>
        public int RepeatTime
        {
            get
            {
                var repeat = unitFuncModel.RepeatTime;

                // 繰り返し回数が乱数だったら繰り返し回数を乱数で取得する
                // NOTE: 繰り返し回数の乱数は絶対値指定
                if (unitFuncModel.FuncType == UnitFuncConst.FuncType.RAND)
                {
                    var list = new List<int>();
                    list.Add(unitFuncModel.Prm1);
                    list.Add(unitFuncModel.Prm2);
                    list.Add(unitFuncModel.Prm3);
                    list.Add(unitFuncModel.Prm4);
                    list.Filter((value) => { return value != 0; });
                    if (list.Count > 0)
                    {
                        repeat = RandomWrapper.DefaultInstance.GetAtRandom<int>(list);
                    }
                }

                return Mathf.Clamp(repeat + actor.ExtraRepeatTime, 1, 100);
            }
        }

        /// <summary>
        /// Must be called before DoAction: it binds the scene singleton, actor and model, resets
        /// gainRate, hit state, caches and recorded targets.
        /// </summary>
        public void Setup(IActor _actor, IUnitFuncModel _unitAction)
        {
            scene = IngameSceneController.Instance;
            actor = _actor;
            unitFuncModel = _unitAction;
            gainRate = 100;
            isSoloTarget = _unitAction.IsSoloTarget();
            isHitLastFunc = true;

            // The chained child shares funcOptions and isSoloTarget, and its parentFunc link makes
            // it read this func's gainRate, hit result and recorded targets.
            var chain = _unitAction.ChainFunc;
            if (chain != null)
            {
                chainFunc = UnitFuncFactory.Create(_actor, chain, funcOptions);
                chainFunc.parentFunc = this;
                chainFunc.isSoloTarget = isSoloTarget;
            }

            cachedFirstTargets = null;

            afterRepeatTargetPoses.Clear();
            afterRepeatTargets.Clear();

            SetupDeadOrAliveTargetMatcher();
        }

        private void SetupDeadOrAliveTargetMatcher()
        {
            var isDead = unitFuncModel.FuncType == UnitFuncConst.FuncType.REVIVE;
            if (isDead)
            {
                deadOrAliveTargetMatcher = DeadTargetMatcher;
            }
            else
            {
                deadOrAliveTargetMatcher = AliveTargetMatcher;
            }
        }

        /// <summary>
        /// Expands every grouped unit into all members of its group, leaving ungrouped pieces as
        /// they are; two leaders from the same group each add the whole group, so the result can
        /// contain duplicates.
        /// </summary>
        private List<IngamePieceController> ToWithMembers(List<IngamePieceController> leaders)
        {
            var ret = new List<IngamePieceController>();

            for (int i = 0; i < leaders.Count; i++)
            {
                var piece = leaders[i];
                var unit = piece.AsUnit;

                if (unit != null && unit.HasGroup)
                {
                    var group = unit.Group;
                    for (int j = 0; j < group.units.Count; j++)
                    {
                        var mem = group.GetAt(j);
                        ret.Add(mem);
                    }
                }
                else
                {
                    ret.Add(piece);
                }
            }

            return ret;
        }

        /// <summary>
        /// Hook for subclasses to reorder targets in place; it runs after sorting and duplicate
        /// removal and before the heal, AP and dead-or-alive filters.
        /// </summary>
        public virtual void TargetSort(List<IngamePieceController> targets)
        {
        }

        private bool DeadTargetMatcher(IngamePieceController unit)
        {
            return unit != null && unit.IsDead;
        }

        private bool AliveTargetMatcher(IngamePieceController unit)
        {
            return unit != null && unit.IsAlive;
        }

        /// <summary>
        /// Collects pieces in the actor's attack range, expands groups unless only leaders are
        /// wanted, keeps those the dead-or-alive matcher accepts and applies each first-find
        /// condition in order, stopping early once nothing is left. A leader-only call always
        /// recomputes, and its result is also stored in the cache, so a later full call returns
        /// that same list.
        /// </summary>
        private List<IngamePieceController> GetFirstTargets(bool isLeaderOnly)
        {
            if (cachedFirstTargets != null && !isLeaderOnly)
            {
                return cachedFirstTargets;
            }

            var targets = IngameAtkRangeHelper.GetAttackables(actor.SideId, actor.GridRect, actor.GridDir, unitFuncModel, actor as IngamePieceController);
            var ret = isLeaderOnly ? targets : ToWithMembers(targets);

            ret.Filter(deadOrAliveTargetMatcher);

            for (int i = 0; i < unitFuncModel.GetFirstFindCondCount(); i++)
            {
                if (ret.IsEmpty()) { break; }
                var model = unitFuncModel.GetFirstFindCond(i);
                var filter = UnitFilterFactory.Create(model);

                ret = filter.Filter(actor, ret);
            }

            cachedFirstTargets = ret;
            return cachedFirstTargets;
        }

        /// <summary>
        /// Tile id 0 stops a bullet; every other id lets it pass.
        /// </summary>
        private bool IsBulletPassablePos(ref Vector2I pos)
        {
            var tileId = scene.stage.tileMap.GetSimpleTileId(ref pos);
            switch (tileId)
            {
                case 0:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Runs DoChain on each bullet-hit target that still matches, with the same presentation as
        /// the rain path but with no ability check; the hit chance is computed once per volley by
        /// the caller.
        /// </summary>
        private void DoActionToBulletTarget(IList<IngamePieceController> repeatTargets, int actorHitProb)
        {
            for (int i = 0; i < repeatTargets.Count; i++)
            {
                var target = repeatTargets[i];
                if (!deadOrAliveTargetMatcher(target)) { continue; }

                // Every target in the list is darkened first, then the current one is undarkened
                // in the focus and player-side branches so it stands out.
                for (int j = 0; j < repeatTargets.Count; j++)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateEnableDark(repeatTargets[j].StagePieceId, true));
                }

                // Tracks whether the no-argument PushClipEvent was called, so the matching
                // PopClipEvent runs only then; the focus branch never pushes, so it never pops.
                var pushClipEvent = false;

                if (IsFocusTarget)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateEnableDark(target.StagePieceId, false));
                    scene.PushClipEvent(BaseClipEvent.CreateFocusUnit(target.StagePieceId, 1.5f));
                    scene.sequenceMaker.AddDelaySec(0.2f);
                }
                else if (target.IsPlayerSide)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateEnableDark(target.StagePieceId, false));
                    scene.sequenceMaker.AddDelaySec(0.2f);
                    scene.PushClipEvent();
                    pushClipEvent = true;
                }
                else
                {
                    scene.PushClipEvent();
                    pushClipEvent = true;
                }

                DoChain(actorHitProb, target);

                if (pushClipEvent)
                {
                    scene.PopClipEvent();
                }

                // The focus branch already waited 0.2 s; other branches add the configured
                // per-target delay.
                if (!IsFocusTarget)
                {
                    scene.sequenceMaker.AddDelaySec(SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameUnitFindDelaySec);
                }
            }
        }

        /// <summary>
        /// アロー・レーザー攻撃を処理します
        /// </summary>
        /// <param name="repeatTargets">Repeat targets.</param>
        /// <param name="hitCount">当たるまでの距離. 1: 矢, 99: レーザー.</param>
        private void DoActionByBullets(IList<IngamePieceController> repeatTargets, int hitCount)
        {
            // Each bullet walks cell by cell from its start position, collecting pieces in
            // repeatTargets until hitCount of them are hit or an impassable tile is reached; cells
            // outside the bullet's Poses are skipped with a 0.1 s delay.
            var atkRange = unitFuncModel.AtkRange;
            var bullets = atkRange.GetBullets(actor.GridRect, actor.GridDir);
            var actorHitProb = CalcActorHitProb();

            var hitTargets = new List<IngamePieceController>();

            for (var i = 0; i < bullets.Count; i++)
            {
                var bullet = bullets[i];
                var pos = bullet.StartPos;
                var work = 0;

                // 演出
                BulletEffect(bullet, hitCount);

                // A bullet with MoveCellCount 0 still checks one cell here, while BulletEffect
                // draws nothing for it.
                var moveCellCount = bullet.MoveCellCount;
                if (moveCellCount == 0)
                {
                    moveCellCount = 1;
                }

                for (int j = 0; j < moveCellCount; j++, pos += bullet.Dir)
                {
                    if (!IsBulletPassablePos(ref pos)) { break; }

                    // 当座範囲になかったら飛ばす
                    if (!bullet.Poses.Contains(pos))
                    {
                        scene.sequenceMaker.AddDelaySec(0.1f);
                        continue;
                    }

                    var group = scene.stage.unitSheet.GetGroupOrNull(pos);

                    // Group members are checked before the piece sheet; the inner break only
                    // leaves the member loop, so the count is checked again to leave the cell
                    // loop.
                    if (group != null)
                    {
                        for (int k = 0; k < group.units.Count; k++)
                        {
                            var member = group.units[k];
                            if (repeatTargets.Contains(member))
                            {
                                hitTargets.Add(member);
                                work++;
                                if (work >= hitCount) { break; }
                            }
                        }

                        if (work >= hitCount) { break; }
                    }

                    var otherPiece = scene.stage.pieceSheet.GetPieceOrNull(ref pos);

                    if (otherPiece != null && repeatTargets.Contains(otherPiece))
                    {
                        hitTargets.Add(otherPiece);
                        work++;
                        if (work >= hitCount) { break; }
                    }
                }
            }

            // The recorded targets are replaced by the pieces actually hit, and positions are
            // rebuilt; a 2x2 piece at (3,4) adds (3,4), (4,4), (3,5) and (4,5).
            afterRepeatTargets.CopyFrom(hitTargets);
            afterRepeatTargetPoses.Clear();
            foreach (var piece in hitTargets)
            {
                var isMulti = piece.GridSize.AbsMax() > 1;
                if (isMulti)
                {
                    for (var j = 0; j < piece.GridSize.y; j++)
                    {
                        for (var k = 0; k < piece.GridSize.x; k++)
                        {
                            var p = (piece.GridPos + new Vector2I(k, j));
                            afterRepeatTargetPoses.AddIfUnexists(p);
                        }
                    }
                }
                else
                {
                    afterRepeatTargetPoses.AddIfUnexists(piece.GridPos);
                }
            }

            DoActionToBulletTarget(hitTargets, actorHitProb);
        }

        /// <summary>
        /// Queues the bullet's visual path: an effect plus 0.1 s per cell in range. It stops at an
        /// impassable tile or once hitCount occupied cells are passed, counting any group or piece,
        /// not only targets.
        /// </summary>
        private void BulletEffect(UnitBulletFireModel bulletInfo, int hitCount)
        {
            var pos = bulletInfo.StartPos;
            var hitcount = 0;
            for (int j = 0; j < bulletInfo.MoveCellCount; j++, pos += bulletInfo.Dir)
            {
                if (!IsBulletPassablePos(ref pos)) { break; }

                // 当座範囲になかったら飛ばす
                if (!bulletInfo.Poses.Contains(pos))
                {
                    scene.sequenceMaker.AddDelaySec(0.1f);
                    continue;
                }

                scene.AddClipEvent(BaseClipEvent.CreateBulletEffect(0, pos, bulletInfo.Dir, 51));
                scene.sequenceMaker.AddDelaySec(0.1f);
                var group = scene.stage.unitSheet.GetGroupOrNull(pos);
                var otherPiece = scene.stage.pieceSheet.GetPieceOrNull(ref pos);

                var work = group != null || otherPiece != null;
                if (work)
                {
                    // 有効対象だったら増やす
                    hitcount++;
                }

                if (hitCount <= hitcount)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Applies the action to every target one after another; gainRate is reset to 100 first, so
        /// the whole volley is unscaled.
        /// </summary>
        private void DoActionByRain(IList<IngamePieceController> repeatTargets)
        {
            gainRate = 100;

            var actorHitProb = CalcActorHitProb();

            for (var i = 0; i < repeatTargets.Count; i++)
            {
                var target = repeatTargets[i];

                if (!deadOrAliveTargetMatcher(target)) { continue; }

                // Ability funcs skip the darkening, but still go through the focus or push/pop
                // branch below.
                if (!IsAbilityFunc)
                {
                    for (int j = 0; j < repeatTargets.Count; j++)
                    {
                        scene.PushClipEvent(BaseClipEvent.CreateEnableDark(repeatTargets[j].StagePieceId, true));
                    }
                }

                var pushClipEvent = false;

                if (IsFocusTarget)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateEnableDark(target.StagePieceId, false));
                    scene.PushClipEvent(BaseClipEvent.CreateFocusUnit(target.StagePieceId, 1.5f));
                    scene.sequenceMaker.AddDelaySec(0.2f);
                }
                else if (target.IsPlayerSide)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateEnableDark(target.StagePieceId, false));
                    scene.sequenceMaker.AddDelaySec(0.2f);
                    scene.PushClipEvent();
                    pushClipEvent = true;
                }
                else
                {
                    scene.PushClipEvent();
                    pushClipEvent = true;
                }

                DoChain(actorHitProb, target);
                if (pushClipEvent)
                {
                    scene.PopClipEvent();
                }

                if (!IsFocusTarget)
                {
                    scene.sequenceMaker.AddDelaySec(SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameUnitFindDelaySec);
                }

                // フォーカスの場合はwaitのシーケンスを挟み込んで被らないように工夫する
                if (IsFocusTarget)
                {
                    scene.PushClipEvent(BaseClipEvent.CreateWait(scene.sequenceMaker.lastClipId));
                }
            }
        }

        /// <summary>
        /// Ability-dress path: no hit roll, effect or darkening, only DoActionTo on this func for
        /// each target that is a unit and passes the dead-or-alive matcher; the loop guard caps the
        /// calls for one target at 8.
        /// </summary>
        private void DoActionByAbilityDress(IList<IngamePieceController> repeatTargets)
        {
            for (var i = 0; i < repeatTargets.Count; i++)
            {
                var target = repeatTargets[i] as IngamePieceController;

                if (target.AsUnit == null) { continue; }
                if (!deadOrAliveTargetMatcher(target)) { continue; }

                var func = this;
                var safeMax = 0;
                while (func != null)
                {
                    if (safeMax >= 8)
                    {
                        return;
                    }
                    func.DoActionTo(target.AsUnit);
                    func = null;
                    ++safeMax;
                }
            }
        }

        /// <summary>
        /// Full first-target search (groups expanded), using the cache when present.
        /// </summary>
        public List<IngamePieceController> GetFirstTargets()
        {
            return GetFirstTargets(false);
        }

        /// <summary>
        /// The returned lists are the live fields, not copies; later actions on this func change
        /// them.
        /// </summary>
        public List<Vector2I> GetAfterRepeatTargetPoses()
        {
            return afterRepeatTargetPoses;
        }

        public List<IngamePieceController> GetAfterRepeatTarges()
        {
            return afterRepeatTargets;
        }

        /// <summary>
        /// True as soon as one piece is a unit; an empty list gives false.
        /// </summary>
        private bool IsContainsUnit(List<IngamePieceController> targets)
        {
            var result = false;
            foreach (var piece in targets)
            {
                if (piece.AsUnit != null)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Main targeting pipeline. A chained child whose model asks for parent targets reuses
        /// them; otherwise targets come from the range search, or the actor's room for spawn funcs,
        /// or the actor itself for DIE_AFTER funcs. The list is then marked, sorted, narrowed and
        /// recorded before the spread-type dispatch.
        /// </summary>
        protected void DoActionToAll(bool isLeaderOnly)
        {
            if (parentFunc != null && unitFuncModel.IsNeedUseParentTarget())
            {
                DoActionToParentTargets();
            }
            else
            {
                // This is the cached list itself, so the Clear and Add calls below also change
                // what later GetFirstTargets calls return.
                var targets = GetFirstTargets(isLeaderOnly);
                if (IsRoomFunc)
                {
                    var room = scene.stage.roomSheet.GetOr(actor.GridRect.position, null);
                    var spawnSide = unitFuncModel.AtkRangeMask;
                    if (room != null)
                    {
                        // 表示が切れないように元のデータは消す
                        targets.Clear();
                        var units = scene.unitManager.GetRoomUnits(room.stageRoomId);
                        foreach (var unit in units)
                        {
                            // A side mask with both PLAYER and ENEMY takes every room unit;
                            // otherwise only units whose SideId equals the mask are kept.
                            if (spawnSide == (GlobalVariables.SideFlag.PLAYER | GlobalVariables.SideFlag.ENEMY))
                            {
                                targets.Add(unit);
                            }
                            else if (unit.SideId == spawnSide)
                            {
                                targets.Add(unit);
                            }
                        }
                    }
                }
                else if (unitFuncModel.FuncType == UnitFuncConst.FuncType.DIE_AFTER 
                    || unitFuncModel.FuncType == UnitFuncConst.FuncType.DIE_AFTER_SELECTABLE)
                {
                    // 自決
                    targets.Clear();
                    if (actor is IngamePieceController)
                    {
                        targets.Add(actor as IngamePieceController);
                    }
                }

                // Marks each targeted unit and, when the actor is a unit, stores on the group
                // leader the direction from the unit to the attacker.
                if (!IsAbilityFunc)
                {
                    foreach (var i in targets)
                    {
                        var unit = i.AsUnit;
                        if (unit == null) continue;
                        unit.IsTargeted = true;
                        var target = actor as IngameUnitPieceController;
                        if (target != null)
                        {
                            unit.Leader.LastAttackedDir = unit.GetDirTo(target);
                        }
                    }
                }

                var repeatTime = RepeatTime;

                // 異常な数値になったらとりあえずスキップ
                if (repeatTime <= 0) { return; }

                var repeatTargets = new List<IngamePieceController>();
                // DEATH_SHOT and RAND keep duplicate entries, so a piece listed more than once is
                // hit more than once.
                var isUnconcernDuplicate = (unitFuncModel.FuncType == UnitFuncConst.FuncType.DEATH_SHOT
                                            || unitFuncModel.FuncType == UnitFuncConst.FuncType.RAND);

                repeatTargets.CopyFrom(targets);
                // Descending StagePieceId: ids 5, 9, 2 become 9, 5, 2; this order decides the hit
                // sequence unless TargetSort changes it.
                repeatTargets.Sort((a, b) => { return b.StagePieceId - a.StagePieceId; });

                // ユニットが含まれていたらユニット以外は対象から外す
                if (IsContainsUnit(repeatTargets))
                {
                    repeatTargets.Filter((piece) => { return piece.AsUnit != null; });
                }

                // Duplicates are detected by StagePieceId, and they can come from ToWithMembers
                // expanding the same group twice.
                if (!isUnconcernDuplicate)
                {
                    repeatTargets.RemoveDuplicateItem((item) => { return item.StagePieceId; });
                }

                TargetSort(repeatTargets);

                // 回復
                if (unitFuncModel.FuncType == UnitFuncConst.FuncType.HP_HEAL)
                {
                    // Plain HP heals drop targets at full HP. Limit-over heals keep non-units and
                    // units below HpMax scaled by HpLimitOverCap percent: HpMax 200 with cap 150
                    // keeps units under 300.
                    var healHp = unitFuncModel.FuncSubType == UnitFuncConst.HealSubType.HP;
                    var healLimitOver = unitFuncModel.FuncSubType == UnitFuncConst.HealSubType.HP_LIMIT_OVER;
                    if (healHp)
                    {
                        repeatTargets.Filter(unit => unit.Hp < unit.HpMax);
                    }
                    else if (healLimitOver)
                    {
                        repeatTargets.Filter(piece => (piece.AsUnit == null) || (piece.AsUnit.Hp < piece.AsUnit.HpMax * piece.AsUnit.unitWithLv.HpLimitOverCap / 100));
                    }
                }

                // AP吸収はすでにAPが最大のとき音が鳴らないようにする
                if (unitFuncModel.FuncType == UnitFuncConst.FuncType.AP_GAIN)
                {
                    repeatTargets.Filter(unit => unit.Ap < unit.ApMax);
                }

                // Re-checks dead or alive after the earlier filters, then applies each repeat-find
                // condition in order, stopping once the list is empty.
                repeatTargets.Filter(deadOrAliveTargetMatcher);
                for (int i = 0; i < unitFuncModel.GetRepeatFindCondCount(); ++i)
                {
                    if (repeatTargets.IsEmpty()) { break; }

                    var model = unitFuncModel.GetRepeatFindCond(i);
                    var filter = UnitFilterFactory.Create(model);

                    repeatTargets = filter.Filter(actor, repeatTargets);
                }

                // Adds to the recorded targets and cells without clearing them, so repeated calls
                // on the same func accumulate them.
                foreach (var piece in repeatTargets)
                {
                    afterRepeatTargets.AddIfUnexists(piece);
                    var isMulti = piece.GridSize.AbsMax() > 1;
                    if (isMulti)
                    {
                        for (var j = 0; j < piece.GridSize.y; j++)
                        {
                            for (var k = 0; k < piece.GridSize.x; k++)
                            {
                                var p = (piece.GridPos + new Vector2I(k, j));
                                afterRepeatTargetPoses.AddIfUnexists(p);
                            }
                        }
                    }
                    else
                    {
                        afterRepeatTargetPoses.AddIfUnexists(piece.GridPos);
                    }
                }

                if (!IsAbilityFunc)
                {
                    // Spread types other than Rain, Arrow and Laser do nothing here; Arrow stops
                    // each bullet at its first hit, Laser at 99.
                    switch (unitFuncModel.AtkRange.AtkRangeSpreadType)
                    {
                        case IngameConst.UnitFuncConst.AtkRangeSpreadType.Rain:
                            // 連続でエフェクトが流れ切らないように余裕を持たせつつ拡散攻撃を複数回実行する
                            DoActionByRain(repeatTargets);
                            break;
                        case IngameConst.UnitFuncConst.AtkRangeSpreadType.Arrow:
                            // 直線拡張(矢)
                            DoActionByBullets(repeatTargets, 1);
                            break;
                        case IngameConst.UnitFuncConst.AtkRangeSpreadType.Laser:
                            // 直線拡張(レーザー)
                            DoActionByBullets(repeatTargets, 99);
                            break;
                    }
                }
                else
                {
                    DoActionByAbilityDress(repeatTargets);
                }
            }
        }

        protected void DoActionToLeader()
        {
            DoActionToAll(true);
        }

        /// <summary>
        /// Same pipeline as DoActionToAll, but it starts from the parent's afterRepeatTargets and
        /// does not apply the unit-only filter or the repeat-find conditions.
        /// </summary>
        private void DoActionToParentTargets()
        {
            List<IngamePieceController> targets = parentFunc.afterRepeatTargets;

            if (!IsAbilityFunc)
            {
                foreach (var i in targets)
                {
                    var unit = i.AsUnit;
                    if (unit == null) continue;
                    unit.IsTargeted = true;
                    var target = actor as IngameUnitPieceController;
                    if (target != null)
                    {
                        unit.Leader.LastAttackedDir = unit.GetDirTo(target);
                    }
                }
            }

            var repeatTime = RepeatTime;

            // 異常な数値になったらとりあえずスキップ
            if (repeatTime <= 0) { return; }

            var repeatTargets = new List<IngamePieceController>();
            var isUnconcernDuplicate = (unitFuncModel.FuncType == UnitFuncConst.FuncType.DEATH_SHOT
                                        || unitFuncModel.FuncType == UnitFuncConst.FuncType.RAND);

            repeatTargets.CopyFrom(targets);
            repeatTargets.Sort((a, b) => { return b.StagePieceId - a.StagePieceId; });

            if (!isUnconcernDuplicate)
            {
                repeatTargets.RemoveDuplicateItem((item) => { return item.StagePieceId; });
            }

            TargetSort(repeatTargets);

            // 回復
            if (unitFuncModel.FuncType == UnitFuncConst.FuncType.HP_HEAL)
            {
                var healHp = unitFuncModel.FuncSubType == UnitFuncConst.HealSubType.HP;
                var healLimitOver = unitFuncModel.FuncSubType == UnitFuncConst.HealSubType.HP_LIMIT_OVER;
                if (healHp)
                {
                    repeatTargets.Filter(unit => unit.Hp < unit.HpMax);
                }
                else if (healLimitOver)
                {
                    repeatTargets.Filter(piece => (piece.AsUnit == null) || (piece.AsUnit.Hp < piece.AsUnit.HpMax * piece.AsUnit.unitWithLv.HpLimitOverCap / 100));
                }
            }

            // AP吸収はすでにAPが最大のとき音が鳴らないようにする
            if (unitFuncModel.FuncType == UnitFuncConst.FuncType.AP_GAIN)
            {
                repeatTargets.Filter(unit => unit.Ap < unit.ApMax);
            }

            repeatTargets.Filter(deadOrAliveTargetMatcher);

            foreach (var piece in repeatTargets)
            {
                afterRepeatTargets.AddIfUnexists(piece);
                var isMulti = piece.GridSize.AbsMax() > 1;
                if (isMulti)
                {
                    for (var j = 0; j < piece.GridSize.y; j++)
                    {
                        for (var k = 0; k < piece.GridSize.x; k++)
                        {
                            var p = (piece.GridPos + new Vector2I(k, j));
                            afterRepeatTargetPoses.AddIfUnexists(p);
                        }
                    }
                }
                else
                {
                    afterRepeatTargetPoses.AddIfUnexists(piece.GridPos);
                }
            }

            if (!IsAbilityFunc)
            {
                switch (unitFuncModel.AtkRange.AtkRangeSpreadType)
                {
                    case IngameConst.UnitFuncConst.AtkRangeSpreadType.Rain:
                        // 連続でエフェクトが流れ切らないように余裕を持たせつつ拡散攻撃を複数回実行する
                        DoActionByRain(repeatTargets);
                        break;
                    case IngameConst.UnitFuncConst.AtkRangeSpreadType.Arrow:
                        // 直線拡張(矢)
                        DoActionByBullets(repeatTargets, 1);
                        break;
                    case IngameConst.UnitFuncConst.AtkRangeSpreadType.Laser:
                        // 直線拡張(レーザー)
                        DoActionByBullets(repeatTargets, 99);
                        break;
                }
            }
            else
            {
                DoActionByAbilityDress(repeatTargets);
            }
        }

        /// <summary>
        /// Model HitProb plus the actor's ExtraHitProb, e.g. 80 + 10 = 90.
        /// </summary>
        private int CalcActorHitProb()
        {
            var actorHitProb = unitFuncModel.HitProb;

            if (actor.ExtraHitProb != 0)
            {
                actorHitProb += actor.ExtraHitProb;
            }
            return actorHitProb;
        }

        /// <summary>
        /// Final hit chance: targets carrying the avoid-ban dress are set to 100 and skip
        /// avoidance; otherwise the target's AvoidProb is subtracted unless the model ignores
        /// avoidance. AVOID_UP funcs also subtract the target's common and sub-type dress avoid
        /// values. Example: 90 with AvoidProb 15 gives 75, which is passed to Bool_100.
        /// </summary>
        private bool LotHit(int actorHitProb, IngamePieceController to, IUnitFuncModel chainFuncModel)
        {
            var hitProb = actorHitProb;

            // 無効化回避無効フラグを確認する
            var toUnit = to.AsUnit;
            var isChangeTargetForce = false;
            if (toUnit != null)
            {
                if (toUnit.Dresser.HasDress(Dress.BanAvoidMatcher))
                {
                    isChangeTargetForce = true;
                    hitProb = 100;
                }
            }

            if (!chainFuncModel.IsIgnoreAvoid && !isChangeTargetForce)
            {
                hitProb -= to.AvoidProb;
            }

            if (toUnit != null && chainFuncModel.FuncType == UnitFuncConst.FuncType.AVOID_UP)
            {
                var subType = chainFuncModel.FuncSubType;
                var commonAvoidProv = toUnit.DressAvoidProvMap.Dict.getOr(UnitFuncConst.AvoidProvSubType.COMMON, 0);
                var subTypeAvoidProv = toUnit.DressAvoidProvMap.Dict.getOr(subType, 0);

                hitProb -= commonAvoidProv;
                hitProb -= subTypeAvoidProv;
            }

            return scene.rule.rnd.Bool_100(hitProb);
        }

        protected void DoActionToAll()
        {
            DoActionToAll(false);
        }

        /// <summary>
        /// The root func always reports true; a chained child reports whether the parent's latest
        /// roll hit.
        /// </summary>
        public bool IsHitLastFunc
        {
            get {
                if (parentFunc == null)
                {
                    return true;
                }

                return parentFunc.isHitLastFunc;
            }
        }

        /// <summary>
        /// Applies this func to one target: roll the hit, handle a miss or barrier, show element
        /// feedback for destructive funcs, then play the hit effect and call the DoActionTo* hook
        /// that matches the piece kind. Targets that no longer pass the dead-or-alive matcher are
        /// skipped before any roll.
        /// </summary>
        private void DoChain(int actorHitProb, IngamePieceController to)
        {

            var nextChainFunc = this;
            var isChainFunc = nextChainFunc.parentFunc != null;

            if (!deadOrAliveTargetMatcher(to)) { return; }

            // The root recomputes its own hit chance and ignores the value passed in; a chained
            // child instead notifies the target that it was targeted by the actor.
            if (!isChainFunc)
            {
                actorHitProb = nextChainFunc.CalcActorHitProb();
            }
            else
            {
                to.OnTargeted(actor);
            }

            var isDestructive = unitFuncModel.FuncType == UnitFuncConst.FuncType.DEATH_SHOT || unitFuncModel.FuncType == UnitFuncConst.FuncType.RAND;
            var isHit = LotHit(actorHitProb, to, nextChainFunc.unitFuncModel);
            var isBarrier = to.Dresser.HasDress(3004);
            var isBanAvoidance = to.Dresser.HasDress(Dress.BanAvoidMatcher);
            // Stored before the miss and barrier checks, and later set to false by the barrier
            // branch, so chained children see the barrier as a miss.
            isHitLastFunc = isHit;

            // 回避処理
            if (!isHit)
            {
                // Only the root func shows the avoid effect and miss log; a chained child misses
                // silently. When the target cannot avoid, the hit chance is already 100, so this
                // log branch is reached only by a failed roll at that value.
                if (!isChainFunc)
                {
                    if (!isBanAvoidance)
                    {
                        if (to.AsUnit != null)
                        {
                            scene.AddClipEvent(BaseClipEvent.CreateAvoidUnit(to.StagePieceId));
                            DoMiss(to);
                        }
                    }
                    else
                    {
                        scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15080), to.RichName), IngameSequence.LogItem.Tag.Default);
                    }
                }
                return;
            }

            if (isBarrier)
            {
                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15080), to.RichName), IngameSequence.LogItem.Tag.Default);
                isHitLastFunc = false;
                return;
            }


            var actorPiece = actor as IngamePieceController;

            // ユニットの場合属性による上昇下降
            if (actor != null)
            {
                if (isDestructive)
                {
                    var actorElem = unitFuncModel.GetElemType(actor);
                    var fixedElem = unitFuncModel.GetElemTypeOrigin();
                    var toElem = to.ElemType;

                    scene.AddClipEvent(BaseClipEvent.CreateFunc(() =>
                    {
                        scene.UpdateElemIcon(actorPiece, to, actorElem, toElem, true);
                    }));

                    if (IsElemImpactHit(to))
                    {
                        if (to.AsUnit != null)
                        {
                            scene.AddClipEvent(BaseClipEvent.CreateElemTextEffect(actor.StagePieceId, to.StagePieceId, fixedElem, actorElem, toElem));
                            scene.sequenceMaker.AddDelaySec(0.2f);
                        }
                    }
                }
            }

            // The hook runs right after the effect is queued; a unit target also refreshes its
            // parameters afterwards, and a piece can receive more than one hook if it is several
            // kinds at once.
            nextChainFunc.FireUnitEffectAnd(to, () =>
            {

                if (to.AsUnit != null)
                {
                    nextChainFunc.DoActionTo(to.AsUnit);
                    to.RefleshParameters();
                }
                if (to.AsTrap != null)
                {
                    nextChainFunc.DoActionToTrap(to.AsTrap);
                }

                if (to.AsObstacle != null)
                {
                    nextChainFunc.DoActionToObstacle(to.AsObstacle);
                }
            });

            if (actor is IngameUnitPieceController)
            {
                var actorUnit = actor as IngameUnitPieceController;
                actorUnit.RefleshParameters();
            }
            nextChainFunc = null;
        }

        /// <summary>
        /// True when the attack and defense element percentages do not sum to zero, e.g. +20 and
        /// -10 gives true, +10 and -10 gives false. When the func's own element is in 1..5 and
        /// differs from the actor's, the attack side comes from the unit master keyed by that
        /// element value instead of from the actor.
        /// </summary>
        private bool IsElemImpactHit(IngamePieceController target)
        {
            var actorUnit = actor as IngamePieceController;
            if (actorUnit == null)
            {
                return false;
            }

            var fixedElem = unitFuncModel.GetElemTypeOrigin();
            var actorFixed = actor.ElemType;
            var revA = 0;
            var revD = target.ElemDfsDamageRevMap.GetPercent(unitFuncModel.GetElemType(actor));

            //1から5までの属性スキル。かつ発動属性1から5が発動属性と異なる場合
            var isChangeElem = fixedElem != actorFixed && MathHelper.IsInRange((int)fixedElem, 1, 5);
            if (isChangeElem)
            {
                var attachMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert((int)fixedElem);
                if (attachMaster != null)
                {
                    revA = attachMaster.ElemAtkDamageRevMap.GetPercent(target.ElemType);
                }
            }
            else
            {
                revA = actorUnit.ElemAtkDamageRevMap.GetPercent(target.ElemType);
            }

            var isIncrease = revA + revD > 0;
            var isDecrease = revA + revD < 0;

            if (isIncrease || isDecrease)
            {
                return true;
            }

            return false;
        }

        protected void DoMiss(IngamePieceController to)
        {
            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15045), to.RichName), IngameSequence.LogItem.Tag.Default);
        }

        public void DoAction()
        {
            DoInnerAction();
        }

        /// <summary>
        /// Follows chainFunc links from this func, stopping after at most 8 nodes, and returns them
        /// root first.
        /// </summary>
        public List<BaseUnitFunc> AllFuncs()
        {
            var ret = new List<BaseUnitFunc>();
            var func = this;
            var nodeMax = 0;
            while (func != null)
            {
                if (nodeMax >= 8)
                {
                    return ret;
                }

                ret.Add(func);
                func = func.chainFunc;
                ++nodeMax;
            }

            return ret;
        }

        /// <summary>
        /// Does nothing unless the ProtectDress flag is set; group dresses target leaders only,
        /// others target every group member.
        /// </summary>
        public void DoAbilityDressAction()
        {
            var isAbility = IsAbilityFunc;
            if (!isAbility)
            {
                return;
            }

            var isGroup = Dress.IsGroupDress(unitFuncModel.FuncSubType);

            if (isGroup)
            {
                DoActionToLeader();
            }
            else
            {
                DoActionToAll();
            }
        }

        protected virtual void DoActionTo(IngameUnitPieceController to)
        {
        }

        protected virtual void DoActionToTrap(IngameTrapPieceController to)
        {
        }

        protected virtual void DoActionToObstacle(IngameObstaclePieceController to)
        {
        }

        /// <summary>
        /// Queues the model's hit effect with a 0.2 s wait unless this is an ability func or the
        /// effect id is 0, then runs act at once, so events act adds are queued after the effect.
        /// </summary>
        protected void FireUnitEffectAnd(IngamePieceController to, Action act)
        {
            if (!IsAbilityFunc && unitFuncModel.HitEffectId != 0)
            {
                scene.AddClipEvent(BaseClipEvent.CreateUnitEffect(0, to.StagePieceId, unitFuncModel.HitEffectId));
                // NOTE: エフェクトは完了まで待つ
                scene.sequenceMaker.AddDelaySec(0.2f);
            }

            if (act != null) act();
        }
    }
}
