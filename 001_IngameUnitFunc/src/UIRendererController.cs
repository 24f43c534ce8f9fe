using System;
using UniRx;
using UnityEngine;

/// <summary>
/// Shows or hides every renderer under this object, at once or when the returned observable is
/// subscribed.
/// </summary>
public class UIRendererController : MonoBehaviour
{
	public void SetVisible(bool visible)
	{
		foreach (var renderer in gameObject.GetComponentsInChildren<Renderer>(true))
		{
			renderer.enabled = visible;
		}
	}

	/// <summary>
	/// Sets the visibility on subscription, then sends one value and completes.
	/// </summary>
	public IObservable<Unit> SetVisibleObservable(bool visible)
	{
		return Observable.Defer(() =>
		{
			SetVisible(visible);
			return Observable.Return(Unit.Default);
		});
	}
}
