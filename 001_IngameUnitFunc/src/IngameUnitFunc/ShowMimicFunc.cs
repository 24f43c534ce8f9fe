/*
 * Reveals every treasure piece that hides a summon unit and is not yet shown as a mimic,
 * dispatched through DoActionToLeader. It gathers treasures with a summon unit stage id above 0
 * and a false IsShowMimic flag, queues one show-mimic clip per treasure, and logs once. When none
 * are found it returns without logging.
 */
using UnityEngine;
using System.Collections.Generic;

namespace IngameUnitFunc
{
    class ShowMimicFunc : BaseUnitFunc
    {
        public ShowMimicFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            List<IngameTreasurePieceController> mimics = new List<IngameTreasurePieceController>();
            foreach (IngamePieceController piece in scene.unitManager.pieces.Values)
            {
                if (piece is IngameTreasurePieceController)
                {
                    IngameTreasurePieceController treasure = (IngameTreasurePieceController)piece;
                    if (treasure.SummonUnitStageId > 0)
                    {
                        if (!treasure.IsShowMimic)
                        {
                            mimics.Add(treasure);
                        }
                    }
                }
            }
            if (mimics.Count <= 0)
            {
                return;
            }
            foreach (IngameTreasurePieceController mimic in mimics)
            {
                // Only the clip is queued here; IsShowMimic itself is not set in this method.
                scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateShowMimic(mimic.StagePieceId));
            }

            scene.sequenceMaker.AddNormalLog(TextHelper.Get(15133));
        }
    }
}
