using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen menu effect (fusion, reinforcement, evolution). Its animation events raise
/// WhenDownhill and WhenEnd through the base class. finish skips to the end: it raises both, once.
/// An effect left alone finishes by itself after playTime seconds. Hide removes the effect.
/// </summary>
public class ScreenEffectController : AnimationBaseController
{
	[SerializeField]
	private float playTime = 3.0f;

	private bool finished;

	protected virtual void Start()
	{
		StartCoroutine(Routine_AutoFinish());
	}

	private IEnumerator Routine_AutoFinish()
	{
		yield return new WaitForSeconds(playTime);
		finish();
	}

	public void finish()
	{
		if (finished)
		{
			return;
		}
		finished = true;
		var downhill = WhenDownhill;
		var end = WhenEnd;
		WhenDownhill = null;
		WhenEnd = null;
		Util.Invoke(downhill);
		Util.Invoke(end);
	}

	public void Hide(Action onHide = null)
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
		Util.Invoke(onHide);
	}

	/// <summary>
	/// Puts the unit's picture on the sprite.
	/// </summary>
	protected static void SetUnitImage(tk2dSprite sprite, UnitMasterModel unit)
	{
		if (sprite == null || unit == null)
		{
			return;
		}
		var imageId = unit.Img.imageId;
		BundleSpriteSwitcher.AddComponentTo(sprite).Switch(ResourceHelper.GetUnitThumbnailSpriteCollectionName(imageId), ResourceHelper.GetUnitThumbnailName(imageId), null);
	}
}
