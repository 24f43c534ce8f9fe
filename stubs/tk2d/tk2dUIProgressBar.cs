// Stand-in for 2D Toolkit's tk2dUIProgressBar: keeps its value, clamped to 0..1; draws nothing.
using UnityEngine;

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;

	public float Value
	{
		get { return value; }
		set { this.value = Mathf.Clamp01(value); }
	}
}
