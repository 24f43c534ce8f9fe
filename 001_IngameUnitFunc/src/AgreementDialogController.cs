/*
 * Shows an agreement prompt whose title and explanation are fetched by text id. Setup stores three
 * callbacks, and each trigger method closes the dialog through DialogManager, passing the matching
 * callback.
 */
using UnityEngine;
using System;

public class AgreementDialogController : DialogController
{
	[SerializeField]
	TextMeshController title;
	[SerializeField]
	TextMeshController explain;

	Action onAgree;
	Action onDisagree;
	Action onWebView;
	
	public void Setup(Action _onAgree, Action _onDisagree, Action _onWebView)
	{
		title.Text = TextHelper.Get(11000);
		explain.Text = TextHelper.Get(11001);

		onAgree = _onAgree;
		onDisagree = _onDisagree;
		onWebView = _onWebView;
	}

	void TriggerAgree() {
		DialogManager.Instance.Hide(onAgree);
	}

	void TriggerDisagree() {
		DialogManager.Instance.Hide(onDisagree);
	}

	void TriggerWebView() {
		DialogManager.Instance.Hide(onWebView);
	}
}
