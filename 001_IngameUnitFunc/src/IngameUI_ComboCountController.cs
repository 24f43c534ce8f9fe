/*
 * Animates an on-screen combo counter using a small state machine stepped once per FixedUpdate.
 * The counter appears when SetValue receives 2 or more: it slides from x=240 to x=0 over 0.2 s and
 * then waits in Idle. Fix starts a one-second countdown, and when it runs out the counter slides
 * back out and deactivates. A new combo during the slide-out restarts the slide-in.
 */
using UnityEngine;
using Extensions;

public class IngameUI_ComboCountController : MonoBehaviour
{
	[SerializeField]
	Transform comboCountTr;
	[SerializeField]
	tk2dTextMesh ValueTextMesh;

	/// <summary>
	/// The ids are distinct single-bit values.
	/// </summary>
	public static class StateId
	{
		public const int Inactive = 0x2;	// 0b000010
		public const int StartShow = 0x4;		// 0b000100
		public const int StartHide = 0x8;	// 0b001000
		public const int Idle = 0x10;		// 0b010000
	}

	static Vector3 pos1 = new Vector3(240f, 0f);
	static Vector3 pos2 = new Vector3(0f, 0f);

	public int curValue;

	IngameStateMachine sm;

	int killFrameCount;

	void Awake()
	{
		sm = new IngameStateMachine();
		
		// Inactive does nothing each tick; it only waits for SetValue to restart the show.
		sm.AddState(StateId.Inactive, "Inactive", ()=>{ }, ()=>{ });

		sm.AddState(StateId.StartShow, "StartShow", update:()=>{
			var maxframe = IngameHelper.SecToFxFrame(0.2f);
			// Progress is the state's frame count divided by the frame total; at half the frames t
			// is 0.5 before the ease-out curve is applied.
			comboCountTr.localPosition = VectorHelper.Lerp(pos1, pos2, (float)sm.StateFrameCount / maxframe, EasingFuncs.EaseOutSine);

			if(maxframe <= sm.StateFrameCount)
			{
				comboCountTr.gameObject.SetActive(true);
				sm.SwitchState(StateId.Idle);
			}
		});

		sm.AddState(StateId.StartHide, "StartHide", update:()=>{
			var maxframe = IngameHelper.SecToFxFrame(0.2f);
			comboCountTr.localPosition = VectorHelper.Lerp(pos2, pos1, (float)sm.StateFrameCount / maxframe, EasingFuncs.EaseOutSine);

			if(maxframe <= sm.StateFrameCount)
			{
				comboCountTr.gameObject.SetActive(false);
				sm.SwitchState(StateId.Inactive);
			}
		});

		sm.AddState(StateId.Idle, "Idle", update:()=>{
			// The countdown only ticks while Idle. At zero it means "never hide", so the counter
			// stays up until Fix arms it.
			if(0 < killFrameCount)
			{
				killFrameCount--;

				if(killFrameCount <= 0){
					sm.SwitchState(StateId.StartHide);
				}
			}
		});

		sm.SwitchState(StateId.Inactive);
	}

	void FixedUpdate()
	{ sm.Update(); }

	/// <summary>
	/// A value of 1 is ignored completely, not even stored, so a single hit never shows the
	/// counter.
	/// </summary>
	public void SetValue(int value)
	{
		if(value == 1){
			return;
		}
		else if(2 <= value)
		{
			if(sm.StateId == StateId.Inactive || sm.StateId == StateId.StartHide){
				// The countdown is reset when the counter is shown again, so a Fix made before the
				// reshow has no effect.
				killFrameCount = 0;
				comboCountTr.gameObject.SetActive(true);
				sm.SwitchState(StateId.StartShow);
			}
		}

		curValue = value;
		ValueTextMesh.text = curValue.ToString("F0");
	}
	public void Fix()
	{
		// The countdown is measured in the same fixed-step frames that Idle decrements.
		killFrameCount = IngameHelper.SecToFxFrame(1);
	}

}
