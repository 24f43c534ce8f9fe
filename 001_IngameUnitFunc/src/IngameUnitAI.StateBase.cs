/*
 * Each state tick picks one action chip and runs it. The AI's judge flow gives an act-flow id,
 * ActFlowWork steps through that flow's forks in turn and draws a random chip from each, and the
 * chip's ids go to the parent's DoChip. While the unit is counting down, the countdown-completion
 * judge (id 1041) is tried before the normal judge flow.
 */
using System;

using IngameSM = IngameStateMachine;

public partial class IngameUnitAI {

    /// <summary>
    /// ステートの時でも、ステート毎に決まるのではなく、ChipFuncIdのすぐ真下のIDリストをランダムに実行する仕様にした。
    /// </summary>
    private class StateBase : IngameSM.IState {
        protected IngameUnitAI parent;
        /// <summary>
        /// Keeps the fork position between ticks, so that repeated ticks on the same act flow walk
        /// through its forks instead of starting over.
        /// </summary>
        protected ActFlowWork flowWork;
        protected UnitAiActFlowMasterModel flowModel;
        /// <summary>
        /// Built in Setup, so every judge made by this state runs through JudgeFuncs with this
        /// state's parent.
        /// </summary>
        private Predicate<UnitAiJudgeFlowChipMasterModel> judgeFunc;

        public class ActFlowWork {
            public int forkIndex;
            public UnitAiActFlowMasterModel flowModel;

		    private UnitAiActFlowChipMasterModel curFlowChip;
		    private int curFlowChipIndex;

            public ActFlowWork(UnitAiActFlowMasterModel _flowModel) {
                flowModel = _flowModel;
            }

            /// <summary>
            /// An unchanged id keeps the current fork position. Any other id, or a missing model,
            /// loads that flow and starts again at fork 0 with no current chip.
            /// </summary>
            public void ResetActFlowModelIfOtehrFlow(int actFlowId) {
                if (flowModel != null && flowModel.ActFlowId == actFlowId) {
                    return;
                }

                flowModel = UnitAiActFlowMasterModel.Create(actFlowId);

                forkIndex = 0;
                curFlowChip = null;
                curFlowChipIndex = 0;
            }

		    public UnitAiActFlowChipMasterModel GetNext( RandomWrapper rnd ) {
			    if( curFlowChip != null && curFlowChipIndex < 1 ) {
				    curFlowChipIndex++;
				    return curFlowChip;
			    }
			    // Forks are used round-robin. With 3 forks, forkIndex goes 0, 1, 2, 0, and each
			    // fork gives one random chip.
			    var fork = flowModel.actFlowForks[ forkIndex ];
			    forkIndex = (forkIndex+1) % flowModel.actFlowForks.Length;
                curFlowChip = fork.GetByRandom(rnd);
			    curFlowChipIndex = 1;
			    return curFlowChip;
		    }

            public UnitAiActFlowChipMasterModel GetNextChip(RandomWrapper rnd) {
                var r = GetNext( rnd );
                return r;
            }
        }

        public void Setup( int id, string name, IngameUnitAI _parent, UnitAiActFlowMasterModel _flowModel ) {
            parent = _parent;
            flowModel = _flowModel;
            this.Id = id;
            this.Name = name;
            // The work starts from the given model, which may be null; DoNextChip resets it to the
            // judged flow before any chip is drawn.
            this.flowWork = new ActFlowWork(_flowModel);
            this.judgeFunc = (chip) => {
                return IngameUnitAI.JudgeFuncs.Judge(parent, chip);
            };
        }

        public int Id {
            get;
            set;
        }
        public string Name {
            get;
            set;
        }

        public virtual void Enter () {}
        public virtual void Exit ()  {}
        public virtual void Update () {}

        protected void DoNextChip() {
            var actFlowId = 0;
            if (this.parent.selfUnit.IsCountDown) {
                // Only judge 1041 is tried here. A result of 0 means no countdown flow matched,
                // and the ordinary judge flow is used instead.
                var countDownActFlowId = this.parent.aiJudgeFlowModel.GetActFlowIdByOneJudge(this.judgeFunc, 1041);
                if (countDownActFlowId != 0) {
                    actFlowId = countDownActFlowId;
                    this.parent.isFuncByCountDown = true;
                }
                else {
                    actFlowId = this.parent.aiJudgeFlowModel.GetActFlowId(this.judgeFunc);
                }
            }
            else {
                actFlowId = this.parent.aiJudgeFlowModel.GetActFlowId(this.judgeFunc);
            }
            // Must run before GetNextChip, because GetNext reads flowModel's forks directly.
            this.flowWork.ResetActFlowModelIfOtehrFlow(actFlowId);
            var chip = this.flowWork.GetNextChip(parent.scene.rule.rnd);
            // The scene is told the countdown has completed before the chip runs. The flag is
            // cleared after DoChip, so it covers only this one chip.
            if (this.parent.isFuncByCountDown) {
                IngameSceneController.Instance.UnitLogicCompleteCountDown(this.parent.selfUnit);
            }
            this.parent.DoChip( chip.funcId, chip.altFuncId );
            this.parent.isFuncByCountDown = false;
        }
    }

    /// <summary>
    /// ステートの時でも、ステート毎に決まるのではなく、ChipFuncIdのすぐ真下のIDリストをランダムに実行する仕様にした。
    /// </summary>
    private class StateIdel : StateBase {
        public override void Update () {
            // action
            DoNextChip();
        }
    }

    // もう使われないけど参考用に模範ステートとして格納しておく
    private class StateBattle : StateBase {
        public override void Update () {
            // action
            DoNextChip();
        }
    }
}
