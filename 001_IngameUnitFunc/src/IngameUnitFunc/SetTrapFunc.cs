/*
 * Places random traps around the target, dispatched through DoActionToLeader. It loads the summon
 * masters named by parameter 0, keeps trap entries, and gathers candidate cells from the attack
 * range, which the actor's change-attack-range dress may replace. A candidate must match the plane
 * tile and hold no unit, piece or obstacle. A random count bounded by parameters 1 and 2 and the
 * candidate count picks weighted masters. Each picked trap takes its own random cell, is written
 * into the piece grid while hidden, and is revealed later by a clip.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IngameUnitFunc
{
    class SetTrapFunc : BaseUnitFunc
    {
        public SetTrapFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            List<UnitSummonMasterModel> masters = SingletonMonoBehaviour<MasterManager>.Instance.GetUnitSummonMaster(unitFuncModel.GetPrm(0));
            // A missing summon list or one without trap entries ends the func with nothing placed
            // or logged.
            if (masters == null) return;
            masters.Filter(master => master.summonsType == (int)UnitSummonType.Trap);
            if (masters.Count <= 0) return;

            RandomWrapper rnd = RandomWrapper.DefaultInstance;
            List<UnitSummonMasterModel> selectedMasters = new List<UnitSummonMasterModel>();

            List<Vector2I> candidates = new List<Vector2I>();

            // The default range is laid out from the target's rect and facing.
            IList<UnitAtkRangeCell> cells = unitFuncModel.AtkRange.GetCells(to.GridRect, to.GridDir);

            IngameUnitPieceController unit = actor as IngameUnitPieceController;
            if (unit != null)
            {
                if (unit.Dresser.HasDress((int)DressType.UnitChangeAttackRange))
                {
                    Dress dresserOrNull = unit.Dresser.GetOrNull((int)DressType.UnitChangeAttackRange);
                    // A prmValue2 of 0 applies the override to any act type; otherwise it must
                    // equal this func's act type.
                    bool isConditionMet = dresserOrNull.prmValue2 == 0 || dresserOrNull.prmValue2 == unitFuncModel.ActTypeId;
                    UnitFuncMasterModel setAtkUnitFuncOrNull = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(dresserOrNull.prmValue, string.Empty);
                    if (setAtkUnitFuncOrNull != null)
                    {
                        if (isConditionMet)
                        {
                            // The override range is laid out from the actor's rect and facing, not
                            // the target's.
                            cells = setAtkUnitFuncOrNull.AtkRange.GetCells(actor.GridRect, actor.GridDir);
                        }
                    }
                }
            }

            foreach (UnitAtkRangeCell cell in cells)
            {
                Vector2I pos = cell.Pos;
                RectI rect = new RectI();
                rect.position = pos;
                rect.size = new Vector2I(1, 1);

                //道でなかったら置けない
                if (!scene.stage.tileMap.planeTileMatcher.IsMatch(ref rect))
                {
                    continue;
                }

                //他の何かがあったら配置できない
                if (scene.stage.unitSheet.IsUnitExist(ref rect) ||
                    scene.stage.pieceSheet.IsPieceExist(ref rect) ||
                    scene.stage.pieceSheet.IsObstaclePieceExist(ref rect))
                {
                    continue;
                }

                //配置できるものリストを一時的に作成しておく
                candidates.Add(pos);
            }

            //候補がなかったら置けない
            if (candidates.Count <= 0) return;
            
            // The upper bound is the smaller of the candidate count and parameter 2; example: 5
            // candidates with parameters 1 and 3 draw between 1 and 3.
            int placeNum = rnd.RangeInt(unitFuncModel.GetPrm(1), Mathf.Min(candidates.Count, unitFuncModel.GetPrm(2)));
            for (int i = 0; i < placeNum; ++i)
            {
                UnitSummonMasterModel master = rnd.GetRandomItem<UnitSummonMasterModel>(
                    masters,
                    UnitSummonMasterModel.WaitGetter,
                    null);
                // Null picks are skipped, so fewer traps than placeNum may be placed.
                if (master != null)
                {
                    selectedMasters.Add(master);
                }
            }

            foreach (UnitSummonMasterModel master in selectedMasters)
            {
                Vector2I pos = rnd.GetAtRandom(candidates);
                // Removing the used cell keeps two traps off the same cell.
                candidates.Remove(pos);

                // Levels below 1 are raised to 1; example: a min of 0 and a max of 3 draw between
                // 1 and 3.
                int lv = rnd.RangeInt(Mathf.Max(master.summonsMinLv, 1), Mathf.Max(master.summonsMaxLv, 1));
                IngameTrapPieceController trap = scene.unitManager.CreateTrap(master.summonsId, lv);
                if (trap == null) continue;
                trap.IsCreateByFunc = true;

                trap.StartGridPos = pos;
                trap.GridPos = pos;

                RectI rect = trap.GridRect;
                scene.stage.pieceSheet.pieceIdGrid.SafeSet(ref rect, trap.StagePieceId);

                trap.BodyObj.transform.position = scene.stage.tileMap.grid.GetGridRectCenterWorldPos(trap.GridRect);

                // The trap stays hidden until the clip below runs, so it appears together with its
                // effect.
                trap.SetRenderFlag(IngamePieceRenderFlags.Self, false);
                scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
                {
                    // Each loop pass declares its own trap, so each clip reveals the trap made in
                    // that pass.
                    IngameTrapPieceController temp = trap;

                    EffectContainer effect = scene.worldEffectManager.CreateWorldEffect(95, 64);
                    scene.PutToWorld(effect.transform);
                    effect.transform.position = temp.BodyObj.transform.position;

                    temp.SetRenderFlag(IngamePieceRenderFlags.Self, true);
                }));
            }

            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15150), to.RichName));
        }
    }
}
