/*
 * Applies and removes dresses on units. DressUnitFunc builds one dress per target from the model
 * and GetGain and first settles conflicts. A same-room attack-up or no-move dress strips an
 * existing move-count-up dress. A move-count-up dress is refused if the target has an in-turn act
 * change, and a set-attack-data dress is refused if a one-time summon dress is present. An
 * accepted dress is logged unless silent, added, and followed by clip events for non-ability
 * funcs. UndressUnitFunc caches one matcher per instance and clears matching dresses from the unit
 * and its group.
 */
using UnityEngine;

namespace IngameUnitFunc
{
    class DressUnitFunc : BaseUnitFunc
    {
        /// <summary>
        /// Set at the start of each DoInnerAction, before the per-target calls read it.
        /// </summary>
        bool isPartyEffect;
        
        public DressUnitFunc() { }

        protected override void DoInnerAction() {
            // 味方陣営(1)にかかる場合はパーティ側のでクリップを終了させるための処理が入る.
            // あと通常割合のアビリティじゃないと入れない
            if (actor.SideId == IngameConst.SIDE_ID_ALLY && funcOptions == FuncOptions.None)
            {
                isPartyEffect = true;
            }
            else
            {
                isPartyEffect = false;
            }

            DoActionToAll();
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int gain = GetGain(actor, unitFuncModel, GainType.Dress, to);

            Dress dress = Dress.Create(actor.StagePieceId, unitFuncModel, gain, IsAbilityFunc);
            // Cleared by either refusal check below; when false, the dress is not logged, added or
            // clipped, and only the refusal log remains.
            bool isSuccess = true;

            if ((int)DressType.AttackUpAtSameRoom == dress.dressType || (int)DressType.NoMoveAtSameRoom == dress.dressType)
            {
                if (to.Dresser.HasDress(Dress.MoveCntUpMatcher))
                {
                    to.Dresser.RemoveDress(DressType.UnitMoveCntUp, true);

                    //Log発生
                    scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15101), TextHelper.Get(15092)));
                    //移動CntUp->強化前のにくりかえしておく想定のため、AddDressよりも行動前に発生させておく
                }
            }

            if ((int)DressType.UnitMoveCntUp == dress.dressType && to.Dresser.HasDress(Dress.InturnActChangeMatcher))
            {
                scene.sequenceMaker.AddNormalLog(TextHelper.Get(15100));
                isSuccess = false;
            }

            if ((int)DressType.UnitSetAttackData == dress.dressType && to.Dresser.HasDress((int)DressType.UnitSummonOneTimeUseAllUnitSetAttackData))
            {
                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15136), to.RichName));
                isSuccess = false;
            }

            if (isSuccess)
            {
                if ( ! dress.isSilent )
                {
                    scene.sequenceMaker.AddNormalLog(Dress.GetDressLog(dress, to));
                }

                to.Dresser.AddDress(dress);    // 所有者にDressシーケンスを挿入

                // Ability funcs add the dress but queue none of the clip events below.
                if (!IsAbilityFunc)
                {
                    if (isPartyEffect)
                    {
                        // パーティ側のエフェクトがでる場合は,クリップを終了させるための特殊なAddDress登録
                        scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateAddDress(to.StagePieceId, dress, true));
                    }
                    else
                    {
                        // 終了判定のないADdDressを登録
                        scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateAddDress(to.StagePieceId, dress, false));
                    }

                    // This clip is queued after the add-dress clip and passes the dress's
                    // prmValue.
                    if ((int)DressType.UnitChangeElem == dress.dressType)
                    {
                        scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateChangeElem(to.StagePieceId, dress.prmValue));
                    }

                    if ((int)DressType.UnitChangeAttackRange == dress.dressType)
                    {
                        // A half-second delay is queued before the range-change clip, which takes
                        // prmValue2 then prmValue plus the target's rect and facing.
                        scene.sequenceMaker.AddDelaySec(0.5f);
                        scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateChangeAtkRange(to.StagePieceId, dress.prmValue2, dress.prmValue, to.GridRect, to.GridDir));
                    }
                }
            }
        }
    }



    class UndressUnitFunc : BaseUnitFunc
    {
        /// <summary>
        /// Built once by GetDressMatcher and then reused, so the model's subtype is read only on
        /// the first call.
        /// </summary>
        System.Predicate<Dress> dressMatcher = null;

        public UndressUnitFunc() { }

        protected override void DoInnerAction() {
            DoActionToAll();
        }

        System.Predicate<Dress> GetDressMatcher()
        {
            if (dressMatcher == null)
            {
                int unitFuncSubType = unitFuncModel.FuncSubType;

                // Subtypes from 9000 to 9999 inclusive choose a group matcher below.
                bool isGroupType = (9000 <= unitFuncSubType &&
                    unitFuncSubType <= 9999);

                // UndressAll is tested first, so it takes effect even if its value falls in the
                // group range.
                if (unitFuncSubType == UnitFuncConst.FuncSubType.UndressAll)
                {
                    dressMatcher = dress => true;
                }
                else if (isGroupType)
                {
                    switch (unitFuncSubType)
                    {
                        case UnitFuncConst.FuncSubType.UndressPositiveGroup1:
                            dressMatcher = dress => UnitFuncConst.DressMatcherPositiveGroup1(dress.dressType); break;
                        case UnitFuncConst.FuncSubType.UndressNegariveGroup1:
                            dressMatcher = dress => UnitFuncConst.DressMatcherNegativeGroup1(dress.dressType); break;
                        // An unlisted subtype in the group range matches nothing, so the undress
                        // removes no dress.
                        default:
                            dressMatcher = dress => false; break;
                    }
                }
                else
                {
                    // Outside the group range the subtype is compared directly with each dress
                    // type; example: subtype 12 removes only dresses of type 12.
                    dressMatcher = SingleMatcher;
                }
            }

            return dressMatcher;
         }

        bool SingleMatcher(Dress dress)
        {
            return dress.dressType == unitFuncModel.FuncSubType;    // subTypeそのまま使用
        }

        protected override void DoActionTo(IngameUnitPieceController to)
        {
            int unitFuncSubType = unitFuncModel.FuncSubType;

            System.Predicate<Dress> matcher = GetDressMatcher();

            // One matcher clears both the unit's own dresses and its group's, with true passed to
            // both calls.
            to.Dresser.Undress(matcher, true);
            to.Group.Dresser.Undress(matcher, true);
        }
    }
}
