/*
 * Raises or lowers AP on each target by the GetGain amount. Under the ApDamage func type the
 * amount is negated and logged with the damage text; otherwise it is added and logged with the
 * gain text.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class ApChangeUnitFunc : BaseUnitFunc
    {
        public ApChangeUnitFunc() { }

        protected override void DoInnerAction()
        {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.ApChange, to);
            bool isDown = unitFuncModel.FuncType == UnitFuncConst.FuncType.ApDamage;
            // Example: a gain of 3 under ApDamage adds -3, while under any other type it adds 3.
            int mul = isDown ? -1 : 1;

            if (isDown)
            {
                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15075), to.RichName, gain));
            }
            else
            {
                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15074), to.RichName, gain));
            }

            to.AddAp(gain * mul);
        }
    }
}
