/*
 * Revives each target through Revival, with an amount from GetGain using the heal gain type and
 * the actor as reviver.
 */
namespace IngameUnitFunc
{
    class RevivalUnitFunc : BaseUnitFunc
    {
        public RevivalUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Heal, to);
            to.Revival(actor, gain);
        }
    }
}
