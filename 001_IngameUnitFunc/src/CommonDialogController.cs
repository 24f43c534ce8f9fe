/*
 * A general message dialog with two setups. Setup hides the first two buttons and stores whenEnd
 * in slot 1. SetupYesNo stores No in slot 0 and Yes in slot 1, hides the third button and picks
 * the Yes button sprite. TriggerButton1 and TriggerButton2 hide the dialog with the callback in
 * slot 0 or 1. Before appearing, the dialog hides any loading overlay and watches for loading to
 * end; if loading has not ended when the dialog disappears, the overlay is shown again.
 */
using UnityEngine;
using System;
using UniRx;

public class CommonDialogController : DialogController
{
    [SerializeField]
    private GameObject titleObj;
    private ShadowTextController titleLabel;

    [SerializeField]
    private GameObject explainObj;
    private TextMeshController explainLabel;
    private ShadowTextController shadowExplainLabel;

    [SerializeField]
    private GameObject[] buttonObjs;
    private Action[] whenButton;

    [SerializeField]
    private tk2dSlicedSprite yesButtonSprite;

    private IDisposable loadingWatcher;

    /// <summary>
    /// The labels are resolved once here, so the Setup methods work only after Awake has run.
    /// whenButton gets one slot per button object.
    /// </summary>
    private void Awake() {
        titleLabel = GameObjectHelper.GetComponent<ShadowTextController>(titleObj);
        explainLabel = GameObjectHelper.GetComponent<TextMeshController>(explainObj);
        shadowExplainLabel = explainObj.GetComponent<ShadowTextController>();

        whenButton = new Action[buttonObjs.Length];
    }

    public void Setup(string title, string explain, Action whenEnd)
    {
        titleLabel.Text = title;
        // If the explanation object carries a shadow label, the text goes there; otherwise it goes
        // to the plain TextMeshController.
        if (shadowExplainLabel != null)
        {
            shadowExplainLabel.Text = explain;
        }
        else
        {
            explainLabel.Text = explain;
        }
		// Only the third button stays visible. The callback goes into slot 1, which TriggerButton2
		// uses.
		buttonObjs[0].SetActive(false);
        buttonObjs[1].SetActive(false);
        whenButton[1] = whenEnd;

    }

    public void SetupYesNo(string title, string explain, Action whenYes, Action whenNo, bool isWarningChoice)
    {
        titleLabel.Text = title;
        if (shadowExplainLabel != null)
        {
            shadowExplainLabel.Text = explain;
        }
        else
        {
            explainLabel.Text = explain;
        }
        whenButton[0] = whenNo;
        whenButton[1] = whenYes;
        buttonObjs[2].SetActive(false);

        // Yes/Noのスプライトを入れ替える
        if(isWarningChoice)
        {
            yesButtonSprite.SetSprite("common_icon_12_03");// 危険な選択肢用スプライトに切り替え
        }
        else
        {
            yesButtonSprite.SetSprite("common_icon_12_01");// 通常の選択肢用スプライトに切り替え
        }
    }

    void TriggerButton1() {
        DialogManager.Instance.Hide(whenButton[0]);
    }
    
    void TriggerButton2() {
        DialogManager.Instance.Hide(whenButton[1]);
    }

	public override void OnPreAppear()
	{
		base.OnPreAppear();

		// ローディング中ならローディングを消して表示する
		if (OverlayManager.Instance.GetLoading() != null)
		{
			OverlayManager.Instance.HideLoading();

			// ローディングが終了したときに再びローディングを出すようにする
			loadingWatcher = OverlayManager.Instance.OnLoadingHideStream.First ()
				.Subscribe (_ => loadingWatcher = null)
				.AddTo(gameObject);
		}
	}

	public override void OnDisappear()
	{
		base.OnDisappear();

		// Disposing the watcher stops the watch, and the overlay that OnPreAppear hid is shown
		// again.
		if (loadingWatcher != null)
		{
			loadingWatcher.Dispose();
			OverlayManager.Instance.ShowLoading();
		}
	}
}
