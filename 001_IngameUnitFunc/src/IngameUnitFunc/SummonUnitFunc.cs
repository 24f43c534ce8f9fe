/*
 * Spawns enemy-side summoned units around a target. It loads the summon records keyed by parameter
 * 0 and keeps those with summonsType 0. It collects free single cells from the attack range, or
 * from a dress-supplied range, and draws a random number of records. Each drawn record is placed
 * on a random free cell, and every unit that fits is created, registered and announced. Summon
 * levels come from the actor's own level offset by each record's range.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IngameUnitFunc
{
    /// <summary>
    /// 召喚
    /// </summary>
    class SummonUnitFunc : BaseUnitFunc
    {
        protected override void DoInnerAction()
        {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            var summonMasters = SingletonMonoBehaviour<MasterManager>.Instance.GetUnitSummonMaster(IUnitFuncModelExt.GetPrm(unitFuncModel, 0));
            if (summonMasters == null)
            {
                return;
            }

            //考慮為召喚獸
            summonMasters.Filter(master => master.summonsType == 0);

            // If no record survives the summonsType filter, nothing is summoned.
            if (summonMasters.Count <= 0)
            {
                return;
            }

            var random = RandomWrapper.DefaultInstance;

            var summonUnits = new List<EnemyUnitModel>();
            var emptyGridPoses = new List<Vector2I>();

            var atkGrids = unitFuncModel.AtkRange.GetCells(to.GridRect, to.GridDir);

            // 教團制服效果　代理召喚裝置エリアを敵の攻撃範囲に追加
            var allyWorker = actor as IngameUnitPieceController;
            // When the actor is a unit wearing dress 5002, the summon area is replaced by that
            // dress's function range measured from the actor instead of the target, but only if
            // the dress's prmValue2 is 0 or equals this function's ActTypeId.
            if (allyWorker != null && allyWorker.Dresser.HasDress(5002))
            {
                var dress = allyWorker.Dresser.GetOrNull(5002);
                var dressTargetAct = dress.prmValue2;
                var matched = dressTargetAct == 0 || unitFuncModel.ActTypeId == dressTargetAct;
                var dressFunc = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(dress.prmValue);
                if (dressFunc != null)
                {
                    if (matched)
                    {
                        atkGrids = dressFunc.AtkRange.GetCells(actor.GridRect, actor.GridDir);
                    }
                }
            }

            foreach (var uac in atkGrids)
            {
                var gridPos = uac.Pos;

                var gridRect = new RectI
                {
                    position = gridPos,
                    size = new Vector2I(1, 1),
                };

                // A candidate cell must pass all five checks; any failure drops it without notice.
                if (!scene.stage.tileMap.planeTileMatcher.IsMatch(ref gridRect)) { continue; }
                if (scene.stage.unitSheet.IsUnitExist(ref gridRect)) { continue; }
                if (scene.stage.pieceSheet.IsPieceExist(ref gridRect)) { continue; }
                if (scene.stage.pieceSheet.IsObstaclePieceExist(ref gridRect)) { continue; }
                if (scene.stage.IsNearRoad(ref gridRect)) { continue; }

                emptyGridPoses.Add(gridPos);
            }

            // 召喚不能
            if (emptyGridPoses.Count <= 0) { return; }

            // The count is drawn between parameter 1 and the smaller of the free-cell count and
            // parameter 2; e.g. parameters 1 and 3 with two free cells gives RangeInt(1, 2).
            var count = random.RangeInt(IUnitFuncModelExt.GetPrm(unitFuncModel, 1), Mathf.Min(emptyGridPoses.Count, IUnitFuncModelExt.GetPrm(unitFuncModel, 2)));
            for (var i = 0; i < count; i++)
            {
                var master = random.GetRandomItem(summonMasters, UnitSummonMasterModel.WaitGetter);
                // A null pick is skipped, so fewer units than count can be summoned.
                if (master == null) { continue; }

                summonUnits.Add(new EnemyUnitModel
                {
                    unitId = master.summonsId,
                    level = GetUnitLevelByActorLevel(master),
                });
            }

            // Sorted by VectorHelper.GetStrong of each unit's grid size in descending order, so
            // larger units choose cells first while more free cells remain.
            summonUnits.Sort((a, b) =>
            {
                var aStrong = VectorHelper.GetStrong(a.UnitWithLv.GridSize);
                var bStrong = VectorHelper.GetStrong(b.UnitWithLv.GridSize);

                return bStrong - aStrong;
            });

            foreach (var enemy in summonUnits)
            {
                var gridPos = random.GetAtRandom(emptyGridPoses);
                // Removing the drawn cell keeps two summons from starting on the same cell; it
                // stays removed even if the unit below fails to fit.
                emptyGridPoses.Remove(gridPos);

                var enemyWorker = enemy.UnitWithLv;
                if (VectorHelper.GetStrong(enemyWorker.GridSize) > 1)
                {
                    // サイズが2以上ある場合、アクターの正面に配置されてしまい、
                    // 広告の敵など攻撃範囲が広い場合、逃げないケースがある
                    // タイルの少し先の方に生成するように修正
                    var actoDir = IngameDir8.Normalize4Dir(to.GridDir);
                    if (VectorHelper.GetStrong(actoDir) < 0)
                    {
                        gridPos += to.GridDir;
                    }
                }

                {
                    // The full multi-cell footprint is rechecked here, and a unit that does not
                    // fit is dropped, not moved to another cell.
                    var gridRect = new RectI
                    {
                        position = gridPos,
                        size = enemyWorker.GridSize,
                    };

                    if (!scene.stage.tileMap.planeTileMatcher.IsMatch(ref gridRect)) { continue; }
                    if (scene.stage.unitSheet.IsUnitExist(ref gridRect)) { continue; }
                    if (scene.stage.pieceSheet.IsPieceExist(ref gridRect)) { continue; }
                    if (scene.stage.pieceSheet.IsObstaclePieceExist(ref gridRect)) { continue; }
                }


                var pos = gridPos;
                var summon = scene.unitManager.CreateSoloUnit(enemy, IngameUnitWorkType.Enemy);
                // The new unit starts already spawned and takes the target's room and facing. Its
                // view is synced before it is put on the unit sheet, so it appears at once at pos.
                summon.IsCreateByFunc = true;
                summon.StartRoomId = to.CurStageRoomId;
                summon.StartGridPos = pos;
                summon.GridPos = pos;
                summon.GridDir = to.GridDir;
                summon.SpawnTriggerType = UnitSpawnTriggerType.Infroor;

                summon.SpawnState = IngameUnitSpawnState.Spawned;
                summon.SetRenderFlag(IngamePieceRenderFlags.Spawned, false);
                summon.Group.View.SyncDir();
                summon.Group.View.SyncPos();

                scene.stage.unitSheet.PutUnit(summon);
                scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateSummonUnit(summon.StagePieceId));

                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15151), summon.RichName), IngameSequence.LogItem.Tag.Default);
            }
        }

        /// <summary>
        /// 通过召喚主動的等級計算召喚物的等級
        /// </summary>
        /// <param name="master"></param>
        /// <returns></returns>
        private int GetUnitLevelByActorLevel(UnitSummonMasterModel master)
        {
            // Levels are the actor unit's level plus the record's min and max offsets, each raised
            // to at least 1. E.g. actor Lv 10 with offsets -2 and 3 gives RangeInt(8, 13), and
            // actor Lv 1 with -3 gives a floor of 1. A non-unit actor uses the offsets as absolute
            // levels.
            var worker = actor as IngameUnitPieceController;
            var minLv = 0;
            var maxLv = 0;
            if (worker != null)
            {
                var actorLv = worker.unitWithLv.Lv;
                minLv = Mathf.Max(actorLv + master.summonsMinLv, 1);
                maxLv = Mathf.Max(actorLv + master.summonsMaxLv, 1);
            }
            else
            {
                minLv = Mathf.Max(master.summonsMinLv, 1);
                maxLv = Mathf.Max(master.summonsMaxLv, 1);
            }
            var unitLv = RandomWrapper.DefaultInstance.RangeInt(minLv, maxLv);
            return unitLv;

        }
    }
}
