/*
 * Slides this object with ease-out motion, taking its Awake local position as a home point.
 * StartCutin starts at toPos offset by fromPos and ends at toPos. StartCutout starts at fromPos
 * and ends at fromPos offset by toPos, so the first Vector3 of each is an offset. The short
 * overloads use the home point as the fixed end. Both activate the object first, because a
 * coroutine cannot start on an inactive object.
 */
using System;
using UnityEngine;
using System.Collections;

public class CutinController : MonoBehaviour
{
	Vector3 originalPosition;

	void Awake()
	{
		originalPosition = gameObject.transform.localPosition;
	}

	public void ResetPosition()
	{
		gameObject.transform.localPosition = originalPosition;
	}
	
	public void StartCutin(Vector3 fromPos, Vector3 toPos,
	                       float duration, Action whenEnd, float delay = 0)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		StartCoroutine(CutinAction(toPos + fromPos, toPos,
									duration, whenEnd, delay, SetLocalPosition));
	}
	
	public void StartCutin(Vector3 fromPos, float duration, Action whenEnd
		, float delay = 0)
					{ StartCutin(fromPos, originalPosition, duration, whenEnd, delay); }
	
	public void StartCutout(Vector3 toPos, Vector3 fromPos,
	                       float duration, Action whenEnd, float delay = 0)
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);
		StartCoroutine(CutinAction(fromPos, fromPos + toPos,
									duration, whenEnd, delay, SetLocalPosition));
	}
	
	public void StartCutout(Vector3 toPos, float duration, Action whenEnd
		, float delay = 0)
					{ StartCutout(toPos, originalPosition, duration, whenEnd, delay); }
	
	
	
	void SetLocalPosition(Vector3 pos) { gameObject.transform.localPosition = pos; }
	
	/// <summary>
	/// Places the start point before waiting out the delay, then moves every frame until time
	/// reaches duration. The eased fraction sin(t·π/2) rises fast then slows; t 0.5 gives about
	/// 0.707. A duration of 0 or less snaps to the end on the first frame. whenEnd runs after the
	/// final position is set.
	/// </summary>
	public static IEnumerator CutinAction(Vector3 fromPos, Vector3 toPos,
		float duration, Action whenEnd, float delay, Action<Vector3> whenPositionChanged)
	{
		float time = 0;

		whenPositionChanged(fromPos);
		if (0 < delay)
			yield return new WaitForSeconds(delay);
		while (true)
		{
			yield return null;
			time = Mathf.Min(time + Time.deltaTime, duration);
			if (duration <= time)
			{
				whenPositionChanged(toPos);
				if (whenEnd != null)
					whenEnd();
				break;
			}
			float t = time / duration;
			float r = Mathf.Sin(t * Mathf.PI / 2.0f);
			whenPositionChanged(Vector3.Lerp(fromPos, toPos, r));
		}
	}
}
