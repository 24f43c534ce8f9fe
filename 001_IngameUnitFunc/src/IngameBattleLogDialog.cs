/*
 * Shows the whole battle log as one scrollable text. Setup stores a return action and takes the
 * HUD log controller's list itself rather than a copy. Each OnAppear joins the list's entries into
 * the text mesh, sizes the scroll area and the thumb from the line count, and jumps to the bottom.
 * Closing runs the return action, if there is one, through DialogManager.Hide.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class IngameBattleLogDialog : DialogController {
	/* ==============================================================================
	 * PRIVATE MEMBERS
	 * ============================================================================== */
	private System.Action returnDialog;
	// ログ全体を貯めておくリスト.
	List<string> battleAllLog = new List<string>();

	// ログ表示のオブジェクト.
	[SerializeField]
	GameObject logTextObj = null;

	// ログ表示のTextMeshのインスタンス.
	TextMesh logText;
	// ログ表示のTextMeshControllerのインスタンス.
	TextMeshController textMeshContoroller;

	// スクロールバーを制御するオブジェクト.
	[SerializeField]
	GameObject scrollBarObj = null;

	[SerializeField]
	tk2dSlicedSprite scrollBarBtnSprite = null;

	// スクロールバーのTK2DをもたせたオブジェクトのTK2Dのインスタンス.
	tk2dUIScrollbar scrollBar;

	[SerializeField]
	tk2dUIScrollableArea scrollArea = null;

	// スクロールできる最少の高さ.
	public float scrollBarBtnDefaultSize = 16f;

	// 1行に表示できる文字列の最大量
	int limitCharValue = 24;
	/* ==============================================================================
	 * LIFE CYCLE
	 * ============================================================================== */
	public override void OnAppear () {
		base.OnAppear();
	
		// The order matters because CalcScrollArea counts the newlines in the text that AllLogDraw
		// has just written.
		AllLogDraw();
		CalcScrollArea();
	}

	/* ==============================================================================
	 * SET UP/UPDATE/DESTROY
	 * ============================================================================== */
	private void Awake () {
		logText = logTextObj.GetComponent<TextMesh>();
		textMeshContoroller = logTextObj.GetComponent<TextMeshController>();
		scrollBar = scrollBarObj.GetComponent<tk2dUIScrollbar>();
	}

	public void Setup (System.Action _returnDialog) {
		returnDialog = _returnDialog;
		
		battleAllLog = IngameSceneController.Instance.hud.logController.battleAllLog;
	}	

	// ログの全体を描画.
	void AllLogDraw ()
	{
		// オブジェクトに書き込むログの全文をつくる.
		StringBuilder sb = new StringBuilder();

		foreach (string log in battleAllLog) {
			if (string.IsNullOrEmpty(log)) {
				continue;
			}
			// AppendLine ends each nonempty entry with a newline, which CalcScrollArea counts as a
			// line.
			sb.AppendLine(log.InsertReternForRichText(limitCharValue));
		}
		
		logText.text = sb.ToString();
	}
	
	// ある文字列の中に別の文字列が入っている数を計算する
	int CountStringInString (string originalString, string countTarget)
	{
		// Removing every match and comparing the lengths gives the true count only for a
		// one-character target, since a longer target yields the count times its length. For
		// example, a, newline, b, newline gives 4 - 2 = 2.
		return originalString.Length - originalString.Replace(countTarget, string.Empty).Length;
	}
	
	// 表示領域とスクロールバーのサイズ計算
	void CalcScrollArea ()
	{
	
		// 改行数カウント.
		int TwoLineDrag = CountStringInString(logText.text, "\n");
		// 一行の高さを仮定してサイズ計算
		float totalLineHigh = textMeshContoroller.Size * 1.2f +  logText.lineSpacing;

		//全文の長さをセット
		scrollArea.ContentLength = totalLineHigh * TwoLineDrag;
		
		if (scrollArea.ContentLength > scrollArea.VisibleAreaLength) {
			//文章のほうが長いとき
			scrollBarObj.SetActive(true);
			
			// 比率.
			float visibleRatio = scrollArea.VisibleAreaLength / scrollArea.ContentLength;
			// スクロールバーのサイズを変動する.
			scrollBar.thumbLength *= visibleRatio;
			// スクロールバーの見た目のサイズを変動する.
			scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x , scrollBarBtnSprite.dimensions.y * visibleRatio);

			// The thumb is never left shorter than scrollBarBtnDefaultSize, however long the log
			// is.
			if (scrollBar.thumbLength <= scrollBarBtnDefaultSize) {
				//スクロールバーのサイズがゼロにならないように
				scrollBar.thumbLength = scrollBarBtnDefaultSize;
				//スクロールバーの見た目も
				scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x ,scrollBarBtnDefaultSize);
			}
		} else {
			scrollBarObj.SetActive(false);
		}
		
		// スクロールバーを一番下へ
		scrollBar.SetScrollPercentWithoutEvent(1f);
		scrollArea.SetScrollPercentWithoutEvent(1f);
	}	

	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	private	void TriggerClose() {
		if (returnDialog == null) {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(null);
		} else {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
				returnDialog();
			});
		}
	}
}
