/*
 * Two-button dialog for a quest map limit; each button hides the dialog through DialogManager and
 * then runs the matching callback from Setup.
 */
using System;
using UnityEngine;

public class QuestMapLimitDialogController : DialogController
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

	private Action[] whenButton;

	#endregion Field

	#region Function

	/*****************************************
	**               Function               **
	*****************************************/
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		// 通知ナンバーとの関連付けテーブル
		whenButton = new Action[2];
	}

	/// <summary>
	/// Buy goes in slot 0 and cancel in slot 1; the array comes from Awake, so Setup has to follow
	/// it.
	/// </summary>
	public void Setup(Action whenBuy , Action whenCancel)
	{
		whenButton[0] = whenBuy;
		whenButton[1] = whenCancel;
	}

	/// <summary>
	/// 購入ボタンを押した時に呼ばれる
	/// </summary>
	private void TriggerBuy()
	{
		// If no buy callback was given, tapping does nothing and the dialog remains shown.
		if (whenButton[0] !=null)
		{
			DialogManager.Instance.Hide(whenButton[0]);
		}
	}

	/// <summary>
	/// NOボタンを押した時に呼ばれる
	/// </summary>
	private void TriggerCancel()
	{
		// The same null check applies to cancel.
		if (whenButton[1] != null)
		{
			DialogManager.Instance.Hide(whenButton[1]);
		}
	}

	#endregion Function
}

// EOF
