using System;
using UniRx;

/// <summary>
/// Screen fades between screens and scenes, drawn by OverlayManager's fader.
/// </summary>
public class FadeManager : SingletonMonoBehaviour<FadeManager>
{
	/// <summary>True while the fader is up (covered or fading).</summary>
	public bool IsActive
	{
		get { return SingletonMonoBehaviour<OverlayManager>.Instance.Exists(OverlayManager.OverlayType.Fader); }
	}

	/// <summary>Covers the screen at once.</summary>
	public void ShowFader()
	{
		SingletonMonoBehaviour<OverlayManager>.Instance.ShowFader();
	}

	/// <summary>Uncovers the screen; onComplete runs at the end.</summary>
	public void Fadein(Action onComplete = null)
	{
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadein(onComplete);
	}

	/// <summary>Covers the screen; onComplete runs once it is covered.</summary>
	public void Fadeout(Action onComplete = null)
	{
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(onComplete);
	}

	/// <summary>
	/// Fades out when subscribed, then emits once and completes.
	/// </summary>
	public IObservable<Unit> FadeoutStream()
	{
		return Observable.Create<Unit>(observer =>
		{
			Fadeout(() =>
			{
				observer.OnNext(Unit.Default);
				observer.OnCompleted();
			});
			return Disposable.Empty;
		});
	}
}
