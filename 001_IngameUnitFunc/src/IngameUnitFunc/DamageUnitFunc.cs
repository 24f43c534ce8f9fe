/*
 * Deals damage to units, traps and obstacles alike. Each override computes a damage gain with
 * GetGain, builds a DamageInfo from the actor, model, target and gain, and calls AddDamage on the
 * target with the actor as source.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class DamageUnitFunc : BaseUnitFunc
    {
        public DamageUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Damage, to);
            DamageInfo info = DamageInfo.Create(actor, unitFuncModel, to, gain);
            to.AddDamage(actor, info);
        }

        /// <summary>
        /// Trap and obstacle targets follow the same steps as units.
        /// </summary>
        protected override void DoActionToTrap(IngameTrapPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Damage, to);
            DamageInfo info = DamageInfo.Create(actor, unitFuncModel, to, gain);
            to.AddDamage(actor, info);
        }

        protected override void DoActionToObstacle(IngameObstaclePieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Damage, to);
            DamageInfo info = DamageInfo.Create(actor, unitFuncModel, to, gain);
            to.AddDamage(actor, info);
        }
    }
}
