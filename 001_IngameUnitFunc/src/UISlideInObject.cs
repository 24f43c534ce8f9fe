using System.Collections;
using UnityEngine;

/// <summary>
/// Result-screen entrance: after waitSec the object slides from offset to its own local position in
/// timeSec. Callers wait timeSec + waitSec for the slide to be over.
/// </summary>
public class UISlideInObject : MonoBehaviour
{
	public float timeSec = 0.3f;
	public float waitSec = 0f;
	[SerializeField]
	private Vector3 offset = new Vector3(700f, 0f, 0f);

	public void PlayEffect()
	{
		var to = transform.localPosition;
		transform.localPosition = to + offset;
		StartCoroutine(SlideRoutine(to + offset, to));
	}

	private IEnumerator SlideRoutine(Vector3 from, Vector3 to)
	{
		if (0f < waitSec)
		{
			yield return new WaitForSeconds(waitSec);
		}
		for (float time = 0f; time < timeSec; time += Time.deltaTime)
		{
			transform.localPosition = Vector3.LerpUnclamped(from, to, EasingFuncs.EaseOutCubic(0f, 1f, time / timeSec));
			yield return null;
		}
		transform.localPosition = to;
	}
}
