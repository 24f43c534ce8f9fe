/*
 * Teleports the target, dispatched through DoActionToLeader. A target on a road is left alone. If
 * a stage room has the setup id checked below or is a boss room, or the subtype is 1, the new cell
 * is drawn from empty cells within two cells in the target's room. Otherwise a random other room
 * supplies the empty cells, and a current room in battle state is completed before the move. The
 * unit is then moved, a warp clip is queued and a log is written.
 */
using System;

namespace IngameUnitFunc
{
    class WarpUnitFunc : BaseUnitFunc
    {
        public WarpUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController target)
        {
            if (scene.stage.IsInRoad(target.GridPos))
            {
                //通路にいるなら失敗扱い
                return;
            }

            //ボスに対して・NPCに対して強制発動時→放り出す		
            bool isBoss = false;
            bool isNpc = false;
            // The loop stops at the first room that passes either test, so only that room's flag
            // is set; both flags lead to the short-range path.
            foreach (IngameRoom ingameRoom in scene.stage.rooms)
            {
                if (ingameRoom.ConceptRoom.setupId == 10000001)
                {
                    isNpc = true;
                    break;
                }
                else if (ingameRoom.isBossRoom)
                {
                    isBoss = true;
                    break;
                }
            }

            IngameRoom nowRoom = scene.stage.roomSheet.GetOr(target.GridPos, null);

            System.Collections.Generic.List<Vector2I> posCandidates = new System.Collections.Generic.List<Vector2I>();

            if (isBoss || isNpc || unitFuncModel.FuncSubType == 1)
            {
                //同じ部屋内で近距離3マス
                posCandidates = IngameHelper.GetGridPoses(nowRoom.insideGridRect, pos =>
                {
                    // Chebyshev distance; example: an offset of (2,-1) gives 2 and qualifies,
                    // while (3,0) does not.
                    int dist = VectorHelper.GetAbsMax(pos - target.GridPos);
                    bool isShortRange = dist <= 2;

                    // Each candidate is tested with the target's whole rect moved there, so a
                    // multi-cell unit needs its full area empty.
                    RectI gridRect = target.GridRect;
                    gridRect.position = pos;
                    bool isPosEmpty = scene.stage.IsEmpty(ref gridRect);

                    return isShortRange && isPosEmpty;
                });

                //何もないとき場所候補がないこともある
                if (posCandidates.Count <= 0)
                {
                    return;
                }
            }
            else
            {
                //別の部屋を一つ抽出し、その部屋から位置取る
                System.Collections.Generic.List<IngameRoom> rooms = scene.stage.rooms.FindAll(m => m != nowRoom);
                // When the target is in no room, nowRoom is null and no room is excluded.
                IngameRoom moveRoom = scene.rule.rnd.GetAtRandom(rooms);
                posCandidates = IngameHelper.GetGridPoses(moveRoom.insideGridRect, pos =>
                {
                    RectI gridRect = target.GridRect;
                    gridRect.position = pos;
                    return scene.stage.IsEmpty(ref gridRect);
                });

                //その部屋が満室で出られない場合は考慮しない
                if (posCandidates.Count <= 0)
                {
                    return;
                }

                // Completion happens only after a free cell was found, so a full destination room
                // leaves the current battle untouched.
                if (nowRoom != null && nowRoom.state == IngameRoom.StateBattle)
                {
                    scene.UnitLogic_RoomComplete(0f, nowRoom);
                }
            }

            Vector2I warpPos = scene.rule.rnd.GetAtRandom(posCandidates);
            scene.stage.MoveUnit(target, warpPos);

            scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateWarp(0f, target.StagePieceId, warpPos));

            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15084), target.Leader.RichName));
        }
    }
}
