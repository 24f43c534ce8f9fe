/*
 * Shows a text message with either one button or a yes/no pair, and holds back a visible loading
 * overlay while shown. Setup and SetupYesNo write the text and fill whenButton, which
 * TriggerButton1 and TriggerButton2 pass to DialogManager.Hide. OnPreAppear hides the loading
 * overlay, and OnDisappear shows it again unless it was hidden in the meantime.
 */
using System;
using UniRx;
using UnityEngine;

/// <summary>
/// シンプルなメッセージを1行もしくわ2行で表示するダイアログ
/// </summary>
public class SimpleDialogController : DialogController
{
	/*****************************************
	**                Types                 **
	*****************************************/
	#region Types

	#endregion Types

	/*****************************************
	**               Variable               **
	*****************************************/
	#region Field

	// 説明用オブジェクト
	[SerializeField]
	private GameObject explainObj;
	private TextMeshController explainLabel;
	private ShadowTextController shadowExplainLabel;

	// ボタン群
	[SerializeField]
	private GameObject[] buttonObjs;

	private Action[] whenButton;

	[SerializeField]
	private tk2dSlicedSprite yesButtonSprite;

	private IDisposable loadingWatcher;

	#endregion Field


	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	private void Awake()
	{
		this.explainLabel = GameObjectHelper.GetComponent<TextMeshController>(explainObj);
		this.shadowExplainLabel = explainObj.GetComponent<ShadowTextController>();
		// One callback slot per button; the setup methods touch indices 0 to 2, so at least three
		// buttons are needed.
		this.whenButton = new Action[this.buttonObjs.Length];
	}

	public void Setup(string explain, Action whenEnd)
	{
		// The shadowed label wins when both components exist; explainLabel is used only when there
		// is no ShadowTextController.
		if (shadowExplainLabel != null)
		{
			// 縁取りが存在する場合
			shadowExplainLabel.Text = explain;
		}
		else
		{
			// 旧タイプ
			explainLabel.Text = explain;
		}

		// Single-button mode hides the first two buttons, and the callback goes into slot 1, the
		// one TriggerButton2 uses.
		this.buttonObjs[0].SetActive(false);
		this.buttonObjs[1].SetActive(false);

		whenButton[1] = whenEnd;
	}

	public void SetupYesNo(string explain, Action whenYes , Action whenNo , bool isWarningChoice)
	{
		if (shadowExplainLabel != null)
		{
			// 縁取りが存在する場合
			shadowExplainLabel.Text = explain;
		}
		else
		{
			// 旧タイプ
			explainLabel.Text = explain;
		}


		// No goes into slot 0 for TriggerButton1 and yes into slot 1 for TriggerButton2; the third
		// button is hidden.
		this.whenButton[0] = whenNo;
		this.whenButton[1] = whenYes;
		this.buttonObjs[2].SetActive(false);

		if (isWarningChoice)
		{
			this.yesButtonSprite.SetSprite("common_icon_12_03");
		}
		else
		{
			this.yesButtonSprite.SetSprite("common_icon_12_01");
		}
	}

	private void TriggerButton1()
	{
		DialogManager.Instance.Hide(whenButton[0]);
	}

	private void TriggerButton2()
	{
		DialogManager.Instance.Hide(whenButton[1]);
	}

	public override void OnPreAppear()
	{
		base.OnPreAppear();

		if (OverlayManager.Instance.GetLoading() != null)
		{
			OverlayManager.Instance.HideLoading();
			// loadingWatcher stays set until the first loading-hide event clears it, and AddTo
			// ties the subscription to this GameObject's lifetime.
			loadingWatcher = OverlayManager.Instance.OnLoadingHideStream.First().Subscribe(_ => loadingWatcher = null);
			loadingWatcher.AddTo(gameObject);
		}
	}

	public override void OnDisappear()
	{
		base.OnDisappear();

		// A watcher that is still set means no loading-hide event arrived, so the overlay hidden
		// in OnPreAppear is shown again.
		if (loadingWatcher != null)
		{
			loadingWatcher.Dispose();
			OverlayManager.Instance.ShowLoading();
		}
	}

	#endregion Function
}

// EOF
