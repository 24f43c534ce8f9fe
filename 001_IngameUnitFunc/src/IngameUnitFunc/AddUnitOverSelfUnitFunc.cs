/*
 * When the actor is a trap, brings the trap's linked summon unit onto the stage, dispatched
 * through DoActionToLeader. A target standing on the trap's cell is pushed off first. The summon
 * then copies the target's facing, is marked spawned and is placed on the unit sheet, and a spawn
 * clip and two log lines are queued.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class AddUnitOverSelfUnitFunc : BaseUnitFunc
    {
        public AddUnitOverSelfUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            IngameTrapPieceController trap = actor as IngameTrapPieceController;
            // Any actor that is not a trap leaves the target untouched.
            if (trap != null)
            {
                if (actor.GridRect.position == to.GridRect.position)
                {
                    //トラップの上に乗ってもうた場合は退場願う。向いている方向の真逆に飛ばす
                    Vector2I diff = to.GridDir * -1;
                    // One cell opposite the facing; example: facing (1,0) at (4,4) sends the
                    // target to (3,4).
                    Vector2I pos = to.GridRect.position + diff;

                    scene.stage.MoveUnit(to, pos);

                    scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateMove(0f, to.StagePieceId, pos));
                }

                //召喚
                IngameUnitPieceController summonUnit = scene.unitManager.GetUnit(trap.SummonUnitId);
                if (summonUnit != null)
                {
                    summonUnit.GridDir = to.GridDir;
                    summonUnit.SpawnState = IngameUnitSpawnState.Spawned;
                    scene.stage.unitSheet.PutUnit(summonUnit);                  //指定した場所へ設置

                    scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateSpawn(summonUnit.StagePieceId));

                    scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15062), summonUnit.RichName));

                    scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15037), summonUnit.RichName));
                }
            }
        }
    }
}
