/*
 * Shows a text on a badge, hides its root when the text is empty, and hops the root in a loop: a
 * sine arc up and down over JumpTime, then a pause of JumpInterval. The rest position is taken
 * once and restored on each Setup, so repeated calls never let the hop drift the badge.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// A badge that shows a count (or a mark such as "!") and hops to draw the eye. A count of zero or
/// an empty text hides it.
/// </summary>
public class UICountJumpController : MonoBehaviour
{
	private const float JumpHeight = 10f;
	private const float JumpTime = 0.4f;
	private const float JumpInterval = 2.0f;

	[SerializeField]
	private GameObject rootObj;
	[SerializeField]
	private GameObject countTextObj;

	private Vector3 basePosition;
	private bool hasBasePosition;

	private GameObject Root { get { return rootObj != null ? rootObj : gameObject; } }

	public void Setup(int count)
	{
		// Zero or a negative count becomes the empty text, which hides the badge.
		Setup(0 < count ? count.ToString() : string.Empty);
	}

	public void Setup(string text)
	{
		bool show = !string.IsNullOrEmpty(text);
		if (show)
		{
			AnyTextMeshController.GetOrAddComponent(countTextObj != null ? countTextObj : gameObject).Text = text;
		}
		Root.SetActive(show);
		StopAllCoroutines();
		// Only taken on the first call, because a hop stopped midway leaves the root raised.
		if (!hasBasePosition)
		{
			basePosition = Root.transform.localPosition;
			hasBasePosition = true;
		}
		Root.transform.localPosition = basePosition;
		// StartCoroutine fails on an inactive object, so no hop starts there.
		if (show && gameObject.activeInHierarchy)
		{
			StartCoroutine(JumpRoutine());
		}
	}

	private IEnumerator JumpRoutine()
	{
		var root = Root.transform;
		while (true)
		{
			for (float time = 0f; time < JumpTime; time += Time.deltaTime)
			{
				// Half a sine wave, e.g. 0 at time 0, a peak of 10 at 0.2 s and back to 0 at 0.4
				// s.
				float height = Mathf.Sin(Mathf.PI * time / JumpTime) * JumpHeight;
				root.localPosition = basePosition + new Vector3(0f, height, 0f);
				yield return null;
			}
			root.localPosition = basePosition;
			yield return new WaitForSeconds(JumpInterval);
		}
	}
}
