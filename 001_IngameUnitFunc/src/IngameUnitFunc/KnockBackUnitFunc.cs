/*
 * Pushes a target away from the actor without damage, one cell at a time up to the gain. It stops
 * before a cell that CanForward rejects or that holds a critter obstacle. TargetSort orders
 * targets farthest first, by the Chebyshev distance from GetDistanceToActor. DoActionTo finds a
 * one-step direction, walks it to learn how far the target can go, moves the unit there in one
 * jump, and pushes a knock-back clip and a log.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IngameUnitFunc
{
    class KnockBackUnitFunc : BaseUnitFunc
    {
        public KnockBackUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        public override void TargetSort(List<IngamePieceController> targets)
        {
            targets.Sort((a, b) =>
            {
                int distanceA = GetDistanceToActor(a);
                int distanceB = GetDistanceToActor(b);

                // Descending order; example: distances 1 and 3 put the 3 first.
                return distanceB - distanceA;
            });
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Etc, to);
            
            //ダメージ無しでノックバック
            Vector2I diff = to.GridPos - actor.GridRect.position;
            // Clamping leaves a unit step per axis; example: an offset of (3,-2) becomes (1,-1).
            diff = new Vector2I(Mathf.Clamp(diff.x, -1, 1), Mathf.Clamp(diff.y, -1, 1));

            Vector2I dir = IngameDir8.Normalize4Dir(actor.GridDir);
            bool isDirCorrenct = false;
            // A diagonal offset snaps to the actor's four-way facing, along it when the target
            // lies on that side and against it otherwise.
            if (diff.x != 0 && diff.y != 0)
            {
                if (dir.x != 0) { isDirCorrenct = diff.x == dir.x; }
                else if (dir.y != 0) { isDirCorrenct = diff.y == dir.y; }
                if (isDirCorrenct) { diff = dir; }
                else { diff = dir * -1; }
            }
            if (to.GridPos == actor.GridRect.position)
            {
                // 同じ場所はマスだったら左右分からないが, actorが違う方向をむいたらプラスになるようにする.
                diff = actor.GridDir * -1;
            }

            RectI next = to.GridRect;
            Vector2I current = next.position;
            int gainActual = 0;
            // Each step checks CanForward from the current cell, and the loop ends at the first
            // failure with gainActual as the number of steps taken. Example: gain 3 with the
            // second cell blocked yields 1.
            for (int index = 1; index <= gain; ++index)
            {
                Vector2I pos = current + diff;
                bool isMove = scene.stage.CanForward(to, current, diff);

                //次の移動先に小動物がいる場合はやっぱ移動できない
                bool isOdd = false;
                // A cell with no piece reads as 0.
                int pieceId = scene.stage.pieceSheet.pieceIdGrid.GetOr(ref pos, 0);
                if (pieceId != 0)
                {
                    IngamePieceController piece = scene.unitManager.GetPiece(pieceId);
                    if (piece.PieceTypeId == IngamePieceTypeIds.CritterObstacle)
                    {
                        isOdd = true;
                    }
                }

                if (isMove && ! isOdd)
                {
                    gainActual = index;
                    current += diff;  
                }
                else
                {
                    gainActual = index - 1;
                    break;
                }
            }

            //実際に移動できた値を設定
            gain = gainActual;
            Vector2I gainDiff = diff * gain;

            //ジャンプする後から一気に飛ぶ
            Vector2I offDiff = gainDiff;
            Vector2I knockBackPos = to.GridRect.position + gainDiff;
            // The unit is moved straight to the final cell; a gain of 0 leaves it in place.
            scene.stage.MoveUnit(to, knockBackPos);

            scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateKnockBack(0f, to.StagePieceId, knockBackPos, diff));

            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15082), to.RichName));
        }

        int GetDistanceToActor(IngamePieceController unit)
        {
            int distance = 0;
            int len0 = 0;
            int len1 = 0;
            len0 = Mathf.Abs((unit.GridRect.position - actor.GridRect.position).x);
            len1 = Mathf.Abs((unit.GridRect.position - actor.GridRect.position).y);
            // Chebyshev distance, the larger of the x and y gaps; example: offsets (2,5) give 5.
            if (len0 > len1)
            {
                distance = len0;
            }
            else
            {
                distance = len1;
            }

            return distance;
        }
    }
}
