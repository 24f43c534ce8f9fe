/*
 * Kills each target outright through Death with the actor as cause, computing no gain.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class DeathUnitFunc : BaseUnitFunc
    {
        public DeathUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            to.Death(actor);
        }
    }
}
