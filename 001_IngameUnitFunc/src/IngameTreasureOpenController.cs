using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The chest-opening effect. Its sprite is switched by the scene to the skin of the opened chest,
/// and its routine plays the opening, hands the launch point to the caller when the lid is up
/// (the scene fires the item or coins from there) and ends with the animation. The routine runs
/// on this controller's own updater, stepped at the physics rate like IngameEffectContainer.
/// </summary>
public class IngameTreasureOpenController : MonoBehaviour
{
	[SerializeField]
	public tk2dBaseSprite sprite;

	/// <summary>
	/// Where the contents fly out from; the effect object itself when unset.
	/// </summary>
	[SerializeField]
	GameObject fireAnchor;

	[SerializeField]
	Animation openAnimation;

	/// <summary>
	/// From the start of the opening to the moment the lid is up.
	/// </summary>
	[SerializeField]
	float openSec = 0.3f;

	public SingleCoroutineUpdater coroutineUpdater = new SingleCoroutineUpdater();

	void FixedUpdate()
	{
		this.coroutineUpdater.UpdateCoroutine();
	}

	public IEnumerator Routine_Start(Action<GameObject> whenOpened)
	{
		var anim = (this.openAnimation != null) ? this.openAnimation : GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
		}

		yield return IngameHelper.SecToFxFrame(this.openSec);

		if (whenOpened != null)
		{
			whenOpened((this.fireAnchor != null) ? this.fireAnchor : this.gameObject);
		}

		while (anim != null && anim.isPlaying)
		{
			yield return null;
		}
	}
}
