/*
 * Steps one IEnumerator by hand on each UpdateCoroutine call. Yielding an int skips that many
 * following calls, and StartCoroutine runs the first step immediately.
 */
using UnityEngine;
using System.Collections;

public class SingleCoroutineUpdater : ICoroutineUpdater
{
	IEnumerator routine;

	int routineWaitFrame = 0;

	public void UpdateCoroutine()
	{
		var r = routine;
		if (0 < routineWaitFrame) {
			routineWaitFrame--;
			return;
		}
		if (routine == null) {
			return;
		}
		if (r.MoveNext()) {
			if( r.Current is int )
			{
				routineWaitFrame = (int)routine.Current;
			}
		} else {
			// Clears the routine only if StartCoroutine did not replace it during MoveNext.
			if (r == routine) {
				routine = null;
			}
		}
	}

	public void StartCoroutine(IEnumerator _routine)
	{
		//ここで終わっていれば即終わる
		routine = _routine;
		routineWaitFrame = 0;
		UpdateCoroutine ();
	}

	public bool IsEnd
	{
		get { return routine == null; }
	}
}
