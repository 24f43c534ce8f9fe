/*
 * A func that does nothing: it neither picks targets nor acts on any.
 */
namespace IngameUnitFunc
{
    class EmptyUnitFunc : BaseUnitFunc
    {
        public EmptyUnitFunc() { }

        protected override void DoInnerAction() { }

        protected override void DoActionTo(IngameUnitPieceController to) { }
    }
}
