/*
 * Animates a BP-style gauge with a four-state machine that is stepped from outside. Idle waits,
 * Move slides the shown value to bp over 0.2 s, ToFull slides it to bpMax over 0.2 s, and Full
 * holds for 1 s before falling back to Move. Setting Bp starts Move only from Idle or Move, so a
 * running full animation finishes first and then catches up to the latest value. Setup must run
 * before Step, State or the Bp setter, since they use the state machine it creates.
 */
using System;
using UnityEngine;

public class UIUnit2BpController : MonoBehaviour
{
    /// <summary>
    /// Used as the start point of the ball effect that flies out of this gauge.
    /// </summary>
    public	Transform			BpBallStartTr		{ get { return bpTm.transform; } }

	public enum EnState {
        Idle,
        Move,
        ToFull,          // MAXに近づいた
        Full,          // MAXだ
	}
	
    [SerializeField]
    private tk2dUIProgressBar progressBar;

    [SerializeField]
    private tk2dTextMesh    bpTm;

    private int bp;             // 現在のボルト
    private int bpMax;          // ボルトの最大
	
    private float startDisplayBp;
    private float displayBp;    // 表示ボルト
	
    IngameStateMachine sm;

    /// <summary>
    /// 表示を変更する割合(MAX 0.0～1.0)
    /// </summary>
    public float Progress
    {
        // bp over bpMax; for example, 3 of 4 gives 0.75.
        get { return MathHelper.DivSafe(bp, bpMax, 0.0f); }
    }

    /// <summary>
    /// 残りのボルト
    /// </summary>
    public int RestBp
    {
        // Clamped at 0: bp 12 with bpMax 10 gives 0.
        get { return Mathf.Max(0, bpMax - bp); }
    }

    /// <summary>
    /// 表示を変更する割合(MAX 0.0～1.0)
    /// </summary>
    private float DisplayProgress
    {
        // Uses the animated displayBp rather than bp, so it lags behind Progress while a slide
        // runs.
        get { return MathHelper.DivSafe(displayBp, bpMax, 0.0f); }
    }


    /// <summary>
    /// 残りのボルト
    /// </summary>
    private float DisplayRestBp
    {
        get { return Mathf.Max(0.0f, bpMax - displayBp); }
    }

    public int Bp
    {
        get
        {
            return this.bp;
        }
        set
        {
            this.bp = value;

            // In ToFull or Full the new value is only stored, and the Move that follows Full picks
            // it up.
            if (EnState.Idle == State || EnState.Move == State)
            {
                SwitchState(EnState.Move);
            }
        }
    }

    public int BpMax
    {

        get
        {
            return this.bpMax;
        }
        set
        {
            // Does not redraw; a new maximum shows on the next Move or ToFull step.
            this.bpMax = value;
        }
    }

    /// <summary>
    /// 色、文字をリフレッシュ
    /// </summary>
    public void Reflesh()
    {
        // Only the progress bar is updated; bpTm is not written here.
        ProgressBarValue = DisplayProgress;
    }

    private float progressBarValue;
    private float ProgressBarValue
    {
        get
        {
            return this.progressBarValue;
        }
        set
        {
            this.progressBarValue = value;
			this.progressBar.Value=this.progressBarValue*1.0f;
        }
    }

    public void Setup()
    {
        sm = new IngameStateMachine();

        sm.AddState(
                (int)EnState.Idle,
                EnState.Idle.ToString(),
                delegate()
                {
                }, // onEnter
                delegate()
                {
                }, // onExit
                delegate()
                {
                } ); // onStep

        sm.AddState(
                (int)EnState.Move,
                EnState.Move.ToString(),
                delegate()
                {
                    // The start point is captured on entry, so each slide begins from the value
                    // currently shown.
                    this.startDisplayBp = displayBp;
                }, // onEnter
                delegate()
                {
                }, // onExit
                delegate()
                {
                    int moveTime = IngameHelper.SecToFxFrame(0.2f);

                    float rate = MathHelper.DivSafe(sm.StateFrameCount, moveTime, 1.0f);

                    // Example: shown 2, bp 6; halfway through the slide the gauge shows 4.
                    this.displayBp = UnityEngine.Mathf.Lerp(
                            startDisplayBp,
                            bp,
                            rate
                    );

                    Reflesh();

                    if (1.0f <= rate)
                    {
                        SwitchState(EnState.Idle);
                    }
                } );    // onStep

        sm.AddState(
                (int)EnState.ToFull,
                EnState.ToFull.ToString(),
            delegate()
            {
                this.startDisplayBp = displayBp;
            }, // onEnter
            delegate()
            {
            }, // onExit
            delegate()
            {
                int moveTime = IngameHelper.SecToFxFrame(0.2f);
                float rate = MathHelper.DivSafe(sm.StateFrameCount, moveTime, 1.0f);
                // Targets bpMax regardless of bp, so the bar fills even when bp is lower.
                this.displayBp = UnityEngine.Mathf.Lerp(startDisplayBp, bpMax, rate);

                Reflesh();

                if (1.0f <= rate)
                {
                    SwitchState(EnState.Full);
                }
            } );    // onStep

        // 満タン（タメ実行中）
        sm.AddState(
                (int)EnState.Full,
                EnState.Full.ToString(),
                delegate()
                {
                }, // onEnter
                delegate()
                {
                }, // onExit
                delegate()
                {
                    // No redraw here: the bar holds at full for 1 s, then Move slides from bpMax
                    // back to the current bp.
                    int moveTime = IngameHelper.SecToFxFrame(1.0f);
                    float	rate = MathHelper.DivSafe(sm.StateFrameCount, moveTime, 1.0f);

                    if (1.0f <= rate)
                    {
                        SwitchState(EnState.Move);
                    }
                } );    // onStep

        // Starts Idle with displayBp at 0, so the first Move slides up from empty.
        SwitchState(EnState.Idle);
    }

    public void Step()
    {
        sm.Update();
    }

    /// <summary>
    /// Casts the machine's numeric state id back to EnState.
    /// </summary>
    public	EnState State { get { return (EnState)sm.StateId; } }

    public void SwitchState(EnState state)
    {
        sm.SwitchState((int)state);
    }

    public	void	SwitchStateIfOtherState(EnState state){
		sm.SwitchStateIfOtherState((int)state);
	}
}
