using UnityEngine;

/// <summary>
/// A shared blink clock: GetCounter runs from 0 up to 1 and back down to 0 once a Period, so
/// everything given the same counter blinks in step.
/// </summary>
public class UICounter : MonoBehaviour
{
	private const float Period = 1.0f;

	private float time;

	void Update()
	{
		time = (time + Time.deltaTime) % Period;
	}

	public float GetCounter()
	{
		return Mathf.PingPong(time * 2f / Period, 1f);
	}
}
