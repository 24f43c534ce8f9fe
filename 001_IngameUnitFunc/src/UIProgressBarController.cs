using UnityEngine;

/// <summary>
/// A gauge: a tk2dUIProgressBar for the value (0 to 1) and a highlight sprite over it whose colour
/// the owner fades while the value moves.
/// </summary>
public class UIProgressBarController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIProgressBar progressBar;
	[SerializeField]
	private tk2dBaseSprite highLightSprite;

	private float value;
	private Color highLightColor = Color.clear;

	private tk2dUIProgressBar ProgressBar
	{
		get
		{
			if (progressBar == null)
			{
				progressBar = gameObject.GetComponentInChildren<tk2dUIProgressBar>(true);
			}
			return progressBar;
		}
	}

	public float Value
	{
		get { return value; }
		set
		{
			this.value = Mathf.Clamp01(value);
			if (ProgressBar != null)
			{
				ProgressBar.Value = this.value;
			}
		}
	}

	public Color HighLightColor
	{
		get { return highLightColor; }
		set
		{
			highLightColor = value;
			if (highLightSprite != null)
			{
				highLightSprite.color = value;
			}
		}
	}
}
