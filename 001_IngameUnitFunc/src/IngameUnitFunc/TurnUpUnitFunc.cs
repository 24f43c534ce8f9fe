/*
 * Acts on no targets: DoInnerAction computes an etc gain without a target and queues only a 0.1
 * second delay.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class TurnUpUnitFunc : BaseUnitFunc
    {
        public TurnUpUnitFunc() { }

        protected override void DoInnerAction()
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Etc, null);

            scene.sequenceMaker.AddDelaySec(0.1f);
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
        }
    }
}
