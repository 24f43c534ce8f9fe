/*
 * Swaps places between the actor's group leader and the target, dispatched through
 * DoActionToLeader.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class PositionSwapUnitFunc : BaseUnitFunc
    {
        public PositionSwapUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController target)
        {
            IngameUnitPieceController switcher = actor as IngameUnitPieceController;
            // The swap moves the actor's group leader, not the actor itself.
            IngameUnitPieceController switchBase = switcher.Group.Leader;

            Vector2I posTest;
            Vector2I posTarget;

            posTest = switchBase.GridRect.position;
            posTarget = target.GridRect.position;

            // The target is lifted off the unit sheet before the leader moves into its cell, then
            // given the leader's old cell and put back, so the leader's move never lands on a cell
            // the target still holds.
            scene.stage.unitSheet.RemoveUnit(target);

            scene.stage.MoveUnit(switchBase, posTarget);
            target.GridPos = posTest;

            scene.stage.unitSheet.PutUnit(target);

            scene.PushClipEvent(IngameSequence.BaseClipEvent.CreatePosSwap(0f, switchBase.StagePieceId, target.StagePieceId, posTest, posTarget ));

            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15083), switchBase.RichName, target.RichName));
        }
    }
}
