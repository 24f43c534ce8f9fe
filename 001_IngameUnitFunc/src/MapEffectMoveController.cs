/*
 * Tints a particle effect while keeping each system's alpha, then moves it with iTween from start
 * to end in local space, starting after a one-second delay and taking moveTime. When the move
 * ends, Complete starts a routine that sets particle alpha over moveTime and then destroys the
 * object.
 */
using UnityEngine;
using System.Collections;

public class MapEffectMoveController : MonoBehaviour
{

	const float delayTime = 1f;
	const float moveTime = 0.5f;

	ParticleSystem[] particles;

	public void Setup(Vector3 start, Vector3 end, Color col)
	{
		particles = gameObject.GetComponentsInChildren<ParticleSystem>(true);
		foreach(ParticleSystem particle in particles) {
			float alpha = particle.startColor.a;
			particle.startColor = new Color (col.r, col.g, col.b, alpha);
		}
		transform.localPosition = start;
		// The oncomplete name must match the Complete method, because iTween calls it by name on
		// this object.
		iTween.MoveTo(gameObject, iTween.Hash("islocal", true, "position", end, "time", moveTime, "oncomplete", "Complete", "oncompletetarget", gameObject, "easeType", "linear", "delay", delayTime));
	}
	
	void Complete()
	{
		StartCoroutine(Routine_Destory());
	}
	
	IEnumerator Routine_Destory()
	{
		float totalTime = 0f;
		float maxTime = moveTime;
		
		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			float lerp = Mathf.Min(1f, totalTime / maxTime);
			foreach(ParticleSystem particle in particles) {
				// Alpha rises from 0 toward 1: at 0.25 s of the 0.5 s, alpha is 0.5.
				float a = lerp;
				Color col = particle.startColor;
				particle.startColor = new Color (col.r, col.g, col.b, a);
			}
			yield return null;
		}
		Destroy(gameObject);
		yield break;
	}
}
