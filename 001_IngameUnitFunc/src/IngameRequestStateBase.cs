using System;
using System.Collections;
using UniRx;

/// <summary>
/// A step of the fail flow that sends one request to the server and reports how it ended through
/// StateResCallback. IngameSceneController.ToState runs it.
/// </summary>
public abstract class IngameRequestStateBase
{
	public Action<SequenceResultType> StateResCallback;

	protected int DeckId
	{
		get { return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId; }
	}

	/// <summary>
	/// The request; it calls onOk when the server accepted it and onCancel otherwise.
	/// </summary>
	protected abstract void Request(Action onOk, Action onCancel);

	public IEnumerator Routine_Run()
	{
		bool isDone = false;
		var result = SequenceResultType.Cancel;
		SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
		Request(() => {
			result = SequenceResultType.Ok;
			isDone = true;
		}, () => {
			result = SequenceResultType.Cancel;
			isDone = true;
		});
		while (!isDone)
		{
			yield return null;
		}
		SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
		Util.Invoke(StateResCallback, result);
	}
}
