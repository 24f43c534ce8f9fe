/*
 * Kills the actor, then damages each target with the same steps as DamageUnitFunc.
 */
namespace IngameUnitFunc
{
    class SuicideUnitFunc : BaseUnitFunc
    {
        public SuicideUnitFunc() { }

        protected override void DoInnerAction()
        {
            // A unit actor has its HP zeroed and its death logic run with itself as killer before
            // any target is hit; other actors go straight to the damage.
            if (actor is IngameUnitPieceController)
            {
                IngameUnitPieceController unit = (IngameUnitPieceController)actor;
                unit.Hp = 0;
                scene.UnitLogicDead(unit, unit, unit.GridDir);
            }

            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Damage, to);
            DamageInfo info = DamageInfo.Create(actor, unitFuncModel, to, gain);
            to.AddDamage(actor, info);
        }
    }
}
