using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blinks the sprites and texts under this object by their alpha. The alpha follows ExternalCounter
/// when one is given (0 to 1), else a clock of its own. Turning Blinking off shows them fully.
/// </summary>
public class UIBlinkController : MonoBehaviour
{
	private const float Period = 1.0f;

	private bool blinking;
	private float time;
	private List<tk2dBaseSprite> sprites;
	private List<tk2dTextMesh> texts;

	public Func<float> ExternalCounter { get; set; }

	public bool Blinking
	{
		get { return blinking; }
		set
		{
			blinking = value;
			if (!blinking)
			{
				time = 0f;
				SetAlpha(1f);
			}
		}
	}

	void Update()
	{
		if (!blinking)
		{
			return;
		}
		time = (time + Time.deltaTime) % Period;
		float alpha = ExternalCounter != null ? ExternalCounter() : Mathf.PingPong(time * 2f / Period, 1f);
		SetAlpha(alpha);
	}

	private void SetAlpha(float alpha)
	{
		if (sprites == null)
		{
			sprites = new List<tk2dBaseSprite>(gameObject.GetComponentsInChildren<tk2dBaseSprite>(true));
			texts = new List<tk2dTextMesh>(gameObject.GetComponentsInChildren<tk2dTextMesh>(true));
		}
		foreach (var sprite in sprites)
		{
			Color color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, alpha);
		}
		foreach (var text in texts)
		{
			Color color = text.color;
			text.color = new Color(color.r, color.g, color.b, alpha);
			text.Commit();
		}
	}
}
