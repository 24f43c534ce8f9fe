/*
 * Fades all tk2d sprites, tk2d text meshes and Unity TextMeshes under this object together by
 * changing their alpha. Awake collects them once, and SetAlpha is the one place where their colors
 * change. Each coroutine steps a 0 to 1 fraction by Time.deltaTime, then sets the exact final
 * value before it calls its completion callback or completes the observer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static EasingFuncs;
using UniRx;
using UnityEngine;

public class AlphaAnimationController : MonoBehaviour {
	private const float AppearTime = 0.1f;
	private const float DisappearTime = 0.1f;

	private List<tk2dBaseSprite> sprites = new List<tk2dBaseSprite>();
	/// <summary>
	/// Holds the starting alpha for the sprite at the same index in sprites. SetAlpha multiplies by
	/// it, so a sprite that starts at 0.5 fades between 0 and 0.5.
	/// </summary>
	private List<float> spritesOriginal = new List<float>();

	private List<tk2dTextMesh> texts = new List<tk2dTextMesh>();
	private List<TextMesh> textMeshes = new List<TextMesh>();

	System.Action<float> onUpdate;
	public Action<float> OnUpdate {
		set {
			onUpdate = value;
		}
	}

	// Use this for initialization
	void Awake() {
		// Children are gathered only here, so sprites or texts added later are not faded.
		var sprites = gameObject.GetComponentsInChildren<tk2dBaseSprite>();
		foreach (var sprite in sprites) {
			this.sprites.Add(sprite);
			spritesOriginal.Add(sprite.color.a);
		}

		{
			var textMeshes = gameObject.GetComponentsInChildren<tk2dTextMesh>();
			if (textMeshes != null) {
				foreach (var textMesh in textMeshes) {
					texts.Add(textMesh);
				}
			}
		}
		{
			var textMeshes = gameObject.GetComponentsInChildren<TextMesh>();
			if (textMeshes != null) {
				foreach (var textMesh in textMeshes) {
					this.textMeshes.Add(textMesh);
				}
			}
		}
	}

	public void StartAppear(float time, System.Action whenEnd) {
		// Alpha is forced to 0 first, so nothing shows at full opacity before the coroutine's
		// first frame.
		SetAlpha(0);
		StartCoroutine(AppearAction(time, whenEnd, SetAlpha));
	}
	public void StartAppear(System.Action whenEnd) {
		StartAppear(AppearTime, whenEnd);
	}

	public void StartDisappear(float time, System.Action whenEnd) {
		// If the object is inactive, no coroutine starts and whenEnd is not called.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(DisappearAction(time, whenEnd, SetAlpha));
		}
	}
	public void StartDisappear(System.Action whenEnd) {
		StartDisappear(DisappearTime, whenEnd);
	}

	public void SetAlpha(float alpha) {
		// color を更新
		var spriteEnumrator = sprites.GetEnumerator();
		var originalEnumrator = spritesOriginal.GetEnumerator();
		// The two enumerators move together, so each sprite is paired with its own starting alpha.
		// Both lists are filled in the same Awake loop, so they have the same length.
		while (spriteEnumrator.MoveNext() && originalEnumrator.MoveNext()) {
			var sprite = spriteEnumrator.Current;
			float originalAlpha = originalEnumrator.Current;

			Color color = sprite.color;
			sprite.color = new Color(color.r, color.g, color.b, originalAlpha * alpha);
		}
		// color を更新
		foreach (var text in texts) {
			Color color = text.color;
			// Text alpha is set to alpha itself, not scaled by a stored start value. Commit pushes
			// the new color into the tk2d mesh.
			text.color = new Color(color.r, color.g, color.b, alpha);
			text.Commit();
		}

		foreach (var textMesh in textMeshes) {
			Color color = textMesh.color;
			textMesh.color = new Color(color.r, color.g, color.b, alpha);
		}
		if (onUpdate != null) {
			onUpdate(alpha);
		}
	}

	private IEnumerator AppearAction(float productionTime, System.Action whenEnd, System.Action<float> whenAlphaChanged) {
		// With productionTime 0.1 and frames of 0.033 s, the steps are 0, 0.33, 0.66 and 0.99,
		// then exactly 1 after the loop. A time of 0 or less skips straight to 1.
		for (float time = 0; time < productionTime; time += Time.deltaTime) {
			whenAlphaChanged(time / productionTime);
			SetAlpha(time / productionTime);
			yield return null;
		}
		whenAlphaChanged(1);
		SetAlpha(1);
		if (whenEnd != null) {
			whenEnd();
		}
	}

	private IEnumerator DisappearAction(float productionTime, System.Action whenEnd, System.Action<float> whenAlphaChanged) {
		for (float time = 0; time < productionTime; time += Time.deltaTime) {
			float alpha = 1 - time / productionTime;
			whenAlphaChanged(alpha);
			yield return null;
		}
		whenAlphaChanged(0);
		if (whenEnd != null) {
			whenEnd();
		}
	}

	private IEnumerator ChangeCoroutine(IObserver<Unit> observer, EasingFunc easingFunc, float productionTime) {
		for (float time = 0; time < productionTime; time += Time.deltaTime) {
			SetAlpha(easingFunc(0, 1, time / productionTime));
			yield return null;
		}
		// Progress 1 is passed after the loop, so the eased end value is reached even when the
		// last frame fell short of it.
		SetAlpha(easingFunc(0, 1, 1));
		observer.OnCompleted();
	}

	/// <summary>
	/// The coroutine runs for each subscription. The stream emits no values and only completes when
	/// the fade ends.
	/// </summary>
	public IObservable<Unit> ChangeAlphaObservable(EasingFunc easingFunc, float time) {
		return Observable.FromCoroutine(observer =>
			ChangeCoroutine(observer, easingFunc, time)
		);
	}
}
