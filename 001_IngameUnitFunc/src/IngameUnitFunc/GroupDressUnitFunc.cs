/*
 * Applies one dress to the target's group, dispatched through DoActionToLeader. The dress is built
 * from the model and GetGain, logged against the group leader unless silent, and added to the
 * group's dresser. For non-ability funcs an add-dress clip flagged true is queued.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class GroupDressUnitFunc : BaseUnitFunc
    {
        public GroupDressUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToLeader();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Dress, to);

            Dress dress = Dress.Create(actor.StagePieceId, unitFuncModel, gain, IsAbilityFunc);
            bool isSuccess = true;

            if ( ! dress.isSilent )
            {
                // The log names the group leader, not the target passed in.
                string dressLog = Dress.GetDressLog(dress, to.Group.Leader);
                if (!isSuccess)
                {
                    dressLog = TextHelper.Get(15100);   // 効果がなかった
                }
                scene.sequenceMaker.AddNormalLog(dressLog);
            }

            if (isSuccess)
            {
                to.Group.Dresser.AddDress(dress);    // 所有者にDressシーケンスを挿入

                if (!IsAbilityFunc)
                {
                    //フェーズアビでないならクリップ開始、フェーズアビならクリップ開始はPhaseAbility側で
                    scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateAddDress(to.StagePieceId, dress, true));
                }
            }
        }
    }
}
