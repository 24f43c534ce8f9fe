/*
 * Tints a particle effect to a given color while keeping each particle system's own alpha, and
 * places it. OnComplete switches to a looping animation; Hide fades every particle system out over
 * delayTime and then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MapEffectCircleController : MonoBehaviour
{
	const float delayTime = 1f;
	const float moveTime = 0.5f;

	ParticleSystem[] particles;

	public void Setup(Vector3 start, Color col)
	{
		// Includes inactive children; the array is kept for the fade, so Setup must run before
		// Hide.
		particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem particle in particles) {
			float alpha = particle.startColor.a;
			particle.startColor = new Color (col.r, col.g, col.b, alpha);
		}
		transform.localPosition = start;
	}
	
	void OnComplete()
	{
		GetComponent<Animation>().Play("MapEffectCircleLoop");
	}

	public void Hide()
	{
		StartCoroutine(Routine_Destory());
	}

	IEnumerator Routine_Destory()
	{
		float totalTime = 0f;
		float maxTime = delayTime;
		
		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			// Alpha falls linearly from 1: after 0.25 s of the 1 s delay, alpha is 0.75.
			float lerp = Mathf.Min(1f, totalTime / maxTime);
			foreach(ParticleSystem particle in particles) {
				float a = 1f - lerp;
				Color col = particle.startColor;
				particle.startColor = new Color (col.r, col.g, col.b, a);
			}
			yield return null;
		}
		Destroy(gameObject);
		yield break;
	}
}
