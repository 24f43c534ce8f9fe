/*
 * Pulls a target unit toward the acting piece one step direction at a time. It stops when the
 * target would land next to the actor, reach a cell it cannot stand on, or meet a piece whose
 * PieceTypeId is 3. TargetSort orders candidates by grid distance to the actor. DoActionTo
 * computes the end cell, moves the unit on the stage, then queues the clip event and the battle
 * log.
 */
using System;
using System.Collections.Generic;

namespace IngameUnitFunc
{
    class ReverseKnockBackUnitFunc : BaseUnitFunc
    {
        protected override void DoInnerAction()
        {
            DoActionToLeader();
        }

        public override void TargetSort(List<IngamePieceController> targets)
        {
            // Ascending order, so nearer targets come first; distance is the larger of the x and y
            // offsets, so (3,-5) and (5,1) both count as 5.
            targets.Sort((a, b) =>
            {
                var distanceA = GetDistanceToActor(a);
                var distanceB = GetDistanceToActor(b);
                return distanceA - distanceB;
            });
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            var aimDir = to.GridPos - actor.GridRect.position;
            var Prm002 = GetGain(actor, unitFuncModel, BaseUnitFunc.GainType.Etc, to);

            // aimDir runs from actor to target, so negating it gives a step pointing from the
            // target back toward the actor.
            var reverseDir = IngameDir8.Normalize8Dir(aimDir * -1);
            var moveCount = 0;
            // A target already adjacent to the actor, or on its cell, is not moved and moveCount
            // stays 0.
            if (VectorHelper.GetAbsMax(to.GridPos - actor.GridRect.position) > 1)
            {
                // Tries up to Prm002 steps; e.g. target 4 cells east with Prm002 = 5: steps 1 and
                // 2 succeed, step 3 lands adjacent and breaks with moveCount 3.
                for (var i = 1; i <= Prm002; i++)
                {
                    var nextPos = to.GridRect.position + reverseDir * i;

                    //不能出界
                    var standable = scene.stage.CanStand(ref nextPos, to);

                    var stopByPiece = false;
                    var pieceId = scene.stage.pieceSheet.pieceIdGrid.GetOr(ref nextPos);
                    if (pieceId != 0)
                    {
                        var piece = scene.unitManager.GetPiece(pieceId);
                        if (piece.PieceTypeId == 3)
                        {
                            stopByPiece = true;
                        }
                    }

                    //相鄰的位置在現在的設計裡面不理會
                    var nextToActor = VectorHelper.GetAbsMax(nextPos - actor.GridRect.position) <= 1;

                    if (standable && !stopByPiece)
                    {
                        moveCount = i;
                        nextPos += reverseDir;//顯示效果等一點那里做ease out，給玩家一個反彈的感覺
                        if (nextToActor) { break; }
                    }
                    else
                    {
                        // A blocked step keeps the last good step count, so a block at step 1
                        // leaves the target where it is.
                        moveCount = i - 1;
                        break;
                    }
                }
            }

            var logicPos = to.GridRect.position + reverseDir * moveCount;
            scene.stage.MoveUnit(to, logicPos);
            scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateReverseKnockBack(to.StagePieceId, actor.StagePieceId, logicPos, reverseDir));
            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15157), to.RichName), IngameSequence.LogItem.Tag.Default);
        }

        private int GetDistanceToActor(IngamePieceController unit)
        {
            int distance = 0;

            RectI rect = unit.GridRect;
            Vector2I position = rect.position;
            RectI rect2 = actor.GridRect;
            Vector2I offset = position - rect2.position;
            int xAbs = Math.Abs(offset.x);
            RectI rect3 = unit.GridRect;
            Vector2I target = rect3.position - actor.GridRect.position;
            int yAbs = Math.Abs(target.y);

            if (xAbs > yAbs)
                distance = xAbs;
            else
                distance = yAbs;

            return distance;
        }
    }
}
