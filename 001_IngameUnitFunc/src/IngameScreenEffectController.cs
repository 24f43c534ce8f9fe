/*
 * Starts a screen effect by activating its object and playing every listed sprite animator plus
 * any Animation; IsPlaying stays true while any of them plays.
 */
using UnityEngine;

public class IngameScreenEffectController : MonoBehaviour
{
	[SerializeField]
	private tk2dSpriteAnimator[] animatedSprites;

	public void Play()
	{
		gameObject.SetActive(true);

		foreach (var sprite in animatedSprites)
			sprite.Play();

		if (GetComponent<Animation>() != null)
			GetComponent<Animation>().Play();
	}

	public bool IsPlaying
	{
		get
		{
			foreach (var sprite in animatedSprites)
			{
				if (sprite.Playing)
					return true;
			}

			if (GetComponent<Animation>() != null)
				return GetComponent<Animation>().isPlaying;

			return false;
		}
	}
}
