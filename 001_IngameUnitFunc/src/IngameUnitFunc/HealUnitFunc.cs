/*
 * Heals each target by the GetGain heal amount; the HealOver subtype passes true as the
 * ignore-heal-min flag of Heal.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class HealUnitFunc : BaseUnitFunc
    {
        public HealUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            bool isIgnoreHealMin = unitFuncModel.FuncSubType == UnitFuncConst.FuncSubType.HealOver;
            int gain = GetGain(actor, unitFuncModel, GainType.Heal, to);
            to.Heal(actor, gain, isIgnoreHealMin);
        }
    }
}
