/*
 * Rouses every enemy-side unit in the actor's room, dispatched through DoActionToAll. Each call
 * scans all pieces in the unit manager and keeps unit pieces whose room id equals the actor's and
 * whose side is the enemy's. Each kept unit's group gets a silent dress of the summon-limit-count
 * type with override duplication, the unit itself loses its no-room-move dress, and one log line
 * is written per unit.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IngameUnitFunc
{
    class AlermUnitFunc : BaseUnitFunc
    {
        public AlermUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            //同じ部屋にいる敵を全員召喚する
            List<IngameUnitPieceController> targets = new List<IngameUnitPieceController>();

            // The room comes from the actor's position, so the target passed in only triggers the
            // scan and is not itself tested.
            int roomId = scene.stage.GetStageRoomId(actor.GridRect.position);
            foreach (IngamePieceController unit in scene.unitManager.pieces.Values)
            {
                if (unit is IngameUnitPieceController)
                {
                    int targetRoomId = scene.stage.GetStageRoomId(unit.GridRect.position);
                    if (targetRoomId == roomId)
                    {
                        if (unit.IsEnemySide)
                        {
                            targets.Add((IngameUnitPieceController)unit);
                        }
                    }
                }
            }

            //パワーアップ
            Dress addDress = new Dress();
            addDress.dressType = (int)DressType.UnitSummonLimitCount;
            addDress.gainRelationType = UnitFuncConst.GainRelationType.None;
            addDress.gainValue = 0;
            addDress.durationType = UnitFuncConst.DressDurationType.AnyActCnt;
            addDress.durationValue = 0;
            addDress.isSilent = true;
            addDress.isProtect = false;
            addDress.duplicationType = DressDuplicationType.Override;
            addDress.restTime = 0;
            foreach (IngameUnitPieceController target in targets)
            {
                // The new dress goes on the group, while the removal below is on the unit itself.
                target.Group.Dresser.AddDress(addDress);
                target.Dresser.RemoveDress(DressType.NoAiRoomMove, true);

                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15055), target.RichName, TextHelper.Get(15085)));
            }
        }
    }
}
