/*
 * Plays the effect_01 animation on Setup. Once the animator stops, it deactivates its GameObject
 * and passes itself to OnEffectEnd.
 */
using System;
using UnityEngine;

public class IngameWorldEffectController : MonoBehaviour
{
	[SerializeField]
	public Transform node;
	[SerializeField]
	public tk2dSprite sprite;
	[SerializeField]
	public tk2dSpriteAnimator spriteAnimator;
	public Action<IngameWorldEffectController> OnEffectEnd;

	public void Setup()
	{
		spriteAnimator.Play("effect_01");
	}

	void Update()
	{
		if (!spriteAnimator.Playing)
		{
			gameObject.SetActive(false);
			if (OnEffectEnd != null)
			{
				OnEffectEnd(this);
			}
		}
	}
}
