/*
 * Tweens one tk2d sprite's color over time, between a given color and the color the sprite had in
 * Awake. Both entry points write shared fields and restart one coroutine that is started by name,
 * so only the latest request runs.
 */
using UnityEngine;
using System.Collections;

public class ColorAnimationController : MonoBehaviour {
	tk2dBaseSprite sprite;

	Color originalColor;

	Color fromColor;
	Color toColor;
	float productionTime;
	System.Action whenEnd;

	void Awake() {
		sprite = GameObjectHelper.GetComponent<tk2dBaseSprite>(gameObject);
		// This color is captured once and is the fixed end point of every tween.
		originalColor = sprite.color;
	}

	public void ChangeFrom(Color from, float time, System.Action _whenEnd) {
		fromColor = from; 
		toColor = originalColor;
		productionTime = time;
		whenEnd = _whenEnd;
		if (gameObject.activeInHierarchy) {
			// The fields are shared, so a running change is stopped before the new one starts.
			StopCoroutine("ChangeAction");
			// Starting the coroutine by name lets StopCoroutine(string) find it. A stopped run
			// never calls its whenEnd, because whenEnd has already been replaced.
			StartCoroutine("ChangeAction");
		}
	}

	public void ChangeTo(Color to, float time, System.Action _whenEnd) {
		fromColor = originalColor; 
		toColor = to;
		productionTime = time;
		whenEnd = _whenEnd;
		// If the object is inactive the fields are still overwritten, but nothing animates and
		// whenEnd is not called.
		if (gameObject.activeInHierarchy) {
			StopCoroutine("ChangeAction");
			StartCoroutine("ChangeAction");
		}
	}

	public void SetColor(Color color) {
		sprite.color = color;
	}

	IEnumerator ChangeAction() {
		for (float time = 0; time < productionTime; time += Time.deltaTime) {
			var val = time / productionTime;
			// Halfway through, e.g. time 0.05 of 0.1, gives the 0.5 mix of the two colors.
			SetColor(Color.Lerp(fromColor, toColor, val));
			yield return null;
		}
		// The exact target is set after the loop, so the last color does not depend on frame
		// timing. A time of 0 or less jumps straight there.
		SetColor(toColor);
		if (whenEnd != null) {
			whenEnd();
		}
	}
}
