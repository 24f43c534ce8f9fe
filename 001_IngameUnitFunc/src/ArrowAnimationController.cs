/*
 * Loops an arrow in a fixed cycle: two out-and-back pushes along dir, each lasting MoveTime, then
 * a pause of MoveTime, so 1.5 s per cycle. The rest position is the local position read in Awake.
 */
using UnityEngine;

public class ArrowAnimationController : MonoBehaviour {
	private const float MoveTime = 0.5f; // 片道
	private const float WaitTime = 2f; // 往復時間

	[UnityEngine.SerializeField]
	Types.Dir4 dir;
	private UnityEngine.Vector3 originalPos;
	private float time = 0;
	private int state = 0; // 何秒前の状態か 0 => push, 1 => push + return, 2 => wait

	private UnityEngine.Vector3[] dirIdentities = new UnityEngine.Vector3[] {
		UnityEngine.Vector3.up, 
		UnityEngine.Vector3.down, 
		UnityEngine.Vector3.left, 
		UnityEngine.Vector3.right
	};

	[UnityEngine.SerializeField]
	float moveDistance = 30;

	void Awake() {
		originalPos = gameObject.transform.localPosition;
		time = 0;
	}

	void Update() {
		time += UnityEngine.Time.deltaTime;
		if (state < 2) {
			// When a push ends, the arrow snaps back to its rest position and time restarts from
			// 0, dropping the overshoot.
			if (MoveTime <= time) {
				UpdatePos(0);
				time = 0;
				state++;
			} else {
				UpdatePos(time / MoveTime);
			}
		} else {
			// The pause also lasts MoveTime, and then the cycle starts again from state 0.
			if (MoveTime <= time) {
				time = 0;
				state = 0;
			}
		}
	}

	void UpdatePos(float val) {
		// 1 - |cos(πv)| goes 0, then 1, then 0 as v goes 0, 0.5, 1. With moveDistance 30 the arrow
		// is 30 units out at mid-push.
		float delta = moveDistance * (1 - UnityEngine.Mathf.Abs(UnityEngine.Mathf.Cos(val * UnityEngine.Mathf.PI)));
		// The integer value of dir indexes dirIdentities, whose order is up, down, left, right.
		gameObject.transform.localPosition = originalPos + dirIdentities[(int)dir] * delta;
	}

}
