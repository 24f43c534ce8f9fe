/*
 * Damages each target, then heals the actor by a percentage of the HP that AddDamage reports as
 * actually removed.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class DrainUnitFunc : BaseUnitFunc
    {
        public DrainUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Damage, to);
            DamageInfo info = DamageInfo.Create(actor, unitFuncModel, to, gain);
            IngameSequence.ValueAddDiffI seqData = to.AddDamage(actor, info);

            //吸収値計算
            int gainRate = unitFuncModel.Prm1;
            // The negated diff is the HP taken; example: diff -40 with Prm1 50 gives 40*50/100 =
            // 20 healed.
            int absDiff = -seqData.diff;
            int drainValue = (absDiff * gainRate) / 100;

            IngameUnitPieceController unit = actor as IngameUnitPieceController;
            // Actors that are not units, such as traps, still deal the damage but heal nothing.
            if (unit != null)
            {
                unit.Heal(actor, drainValue, false);
            }
        }
    }
}
