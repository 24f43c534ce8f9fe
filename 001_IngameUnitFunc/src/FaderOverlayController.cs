/*
 * Fades an overlay in or out with two animation clips, driven by a four-state machine ticked from
 * Update. Show and Hide queue a completion callback and enter the matching transition state, which
 * waits until the clip passes its end; the resting state then pins the last frame and runs the
 * queued callbacks once. Reversing a fade first flushes the callbacks queued for the earlier
 * direction.
 */
using System;

using UnityEngine;

public class FaderOverlayController : OverlayController
{
	enum EnState
	{
		ToHid,
		Hid,
		ToShowed,
		Showed,
	}
	
	[SerializeField]
	private Animation anim;
	private AnimationState animStateHide;
	private AnimationState animStateShow;
	private AnimationState curAnimState;
	
	private IngameStateMachine sm;
	/// <summary>
	/// Pending callbacks; += merges several requests into one delegate that runs at the next
	/// resting state.
	/// </summary>
	private Action handler;
	
	private void Awake()
	{
		animStateHide = anim["fader_hide"];
		animStateShow = anim["fader_show"];
		
		sm = new IngameStateMachine();
        sm.verbose = false;
		AddState(EnState.ToHid, StateToHid_Enter, StateToHid_Update);
		AddState(EnState.Hid, StateHid_Enter, StateHid_Update);
		AddState(EnState.ToShowed, StateToShowed_Enter, StateToShowed_Update);
		AddState(EnState.Showed, StateShowed_Enter, StateShowed_Update);
	}
	
	private EnState State {
		get { return (EnState)sm.StateId; }
	}
	
	private void AddState(EnState state, Action onEnter, Action onUpdate)
	{
		sm.AddState((int)state, state.ToString(), onEnter, null, onUpdate);
	}
	
	private void StateToHid_Enter()
	{
		curAnimState = animStateHide;
		anim.Play(curAnimState.name);
		// Rewinding to 0 and sampling applies the first frame at once, before the next animation
		// tick.
		curAnimState.normalizedTime = 0;
		anim.Sample();
	}
	
	private void StateToHid_Update()
	{
		if (1f < curAnimState.normalizedTime) {
			sm.SwitchState((int)EnState.Hid);
		}
	}
	
	private void StateHid_Enter()
	{
		curAnimState = animStateHide;
		anim.Play(curAnimState.name);
		// Sampling at time 1 and then stopping leaves the final frame applied with no clip
		// playing.
		curAnimState.normalizedTime = 1;
		anim.Sample();
		anim.Stop();
		
		InvokeHandler();
	}
	
	private void StateHid_Update()
	{
		// Do nothing
	}
	
	private void StateToShowed_Enter()
	{
		curAnimState = animStateShow;
		anim.Play(curAnimState.name);
		curAnimState.normalizedTime = 0;
		anim.Sample();
	}
	
	private void StateToShowed_Update()
	{
		if (1f < curAnimState.normalizedTime) {
			sm.SwitchState((int)EnState.Showed);
		}
	}
	
	private void StateShowed_Enter()
	{
		curAnimState = animStateShow;
		anim.Play(curAnimState.name);
		curAnimState.normalizedTime = 1;
		anim.Sample();
		anim.Stop();
		
		InvokeHandler();
	}
	
	private void StateShowed_Update()
	{
		// Do nothing
	}
	
	private void InvokeHandler()
	{
		Action handler = this.handler;
		if (handler != null) {
			// Cleared before the call, so a callback that calls Show or Hide queues into a fresh
			// delegate and is not rerun.
			this.handler = null;
			Util.Invoke(handler);
		}
	}
	
	/// <summary>
	/// Entering Showed directly still applies the end frame and runs any pending callbacks.
	/// </summary>
	public void JustShow()
	{
		// 中間状態はスルーして表示状態にする
		sm.SwitchState((int)EnState.Showed);
	}
	
	public void Show(Action onComplete)
	{
		// 前回呼んだハンドラをここで呼ばないと永久にハンドラが呼ばれないケースが発生する
		if (State == EnState.Hid || State == EnState.ToHid) InvokeHandler();
		
		handler += onComplete;

		if (State == EnState.Showed) {
			InvokeHandler();
		} else {
			sm.SwitchState((int)EnState.ToShowed);
		}
	}
	
	public void Hide(Action onComplete)
	{
		// 前回呼んだハンドラをここで呼ばないと永久にハンドラが呼ばれないケースが発生する
		if (State == EnState.Showed || State == EnState.ToShowed) InvokeHandler();
		
		handler += onComplete;
		
		if (State == EnState.Hid) {
			InvokeHandler();
		} else {
			sm.SwitchState((int)EnState.ToHid);
		}
	}
	
	private void Update()
	{
		sm.Update();
	}
}
