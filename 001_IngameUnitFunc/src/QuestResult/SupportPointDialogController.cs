/*
 * Dialog shown after a quest for the support unit that was used. It draws that unit, shows either
 * the friend block or the request block, and offers yes and no. Awake fills three texts and
 * creates the callback array; Setup, called after it, stores the yes and no callbacks, builds the
 * support user view from the stage's active friend, and adjusts the title. Each trigger hides the
 * dialog with its callback.
 */
using System;
using UnityEngine;
using QuestSelect;

namespace QuestResult
{
	/// <summary>
	/// サポート申請ポイント獲得ダイアログコントローラ
	/// </summary>
	public class SupportPointDialogController : DialogController
	{
		/*****************************************
		**                Types                 **
		*****************************************/
		#region Types

		#endregion Types

		/*****************************************
		**               Field                  **
		*****************************************/
		#region Fields

		private Action[] whenButton;

		[SerializeField]
		private GameObject supportAnchor;

		[SerializeField]
		private GameObject setRequest;

		[SerializeField]
		private GameObject setFriend;

		[SerializeField]
		private GameObject screenEffectAnchorObj = null;

		[SerializeField]
		private TextMeshController requestTitle;

		[SerializeField]
		private TextMeshController requestExplain;

		[SerializeField]
		private TextMeshController afterRequestExplain;

		#endregion Fields

		/*****************************************
		**               Function               **
		*****************************************/
		#region Function

		/// <summary>
		/// 初期化
		/// </summary>
		private void Awake()
		{
			// 通知ナンバーとの関連付けテーブル
			whenButton = new Action[2];
			requestTitle.Text = TextHelper.Get(15007);
			requestExplain.Text = TextHelper.Get(15008);
			afterRequestExplain.Text = TextHelper.Get(15009);
		}

		public void Setup(Action whenYes, Action whenNo)
		{
			// Slot 0 is yes and slot 1 is no; TriggerYes and TriggerNo read them.
			whenButton[0] = whenYes;
			whenButton[1] = whenNo;

			// サポートユニットの表示
			var questSupportController = UIFactory.CreateQuestSupportUser(
				this.supportAnchor, 
				GameRuleManager.Instance.StagePrepare.progress.preStartInfo.activeFriend, 
				0);
			// Friend units show setFriend with title 15123; other units show setRequest with title
			// 15007, the same title Awake set.
			if (GameRuleManager.Instance.StagePrepare.progress.preStartInfo.activeFriend.friend)
			{
				setFriend.SetActive(true);
				requestTitle.Text = TextHelper.Get(15123);
			}
			else
			{
				setRequest.SetActive(true);
				requestTitle.Text = TextHelper.Get(15007);
			}

			// ユニットのレイヤを更新するための関数
			IngameHelper.SetLayerParams(
				questSupportController.gameObject,
				this.gameObject.layer,
				"Dialog",
				0
			);
		}

		/// <summary>
		/// はいボタンを押した時に呼ばれる
		/// </summary>
		private void TriggerYes()
		{
			// A null callback leaves this button without effect and the dialog open.
			if (whenButton[0] != null)
			{
				DialogManager.Instance.Hide(whenButton[0]);
			}
		}

		/// <summary>
		/// いいえボタンを押した時に呼ばれる
		/// </summary>
		private void TriggerNo()
		{
			// The no button follows the same rule.
			if (whenButton[1] != null)
			{
				DialogManager.Instance.Hide(whenButton[1]);
			}
		}
		#endregion Function
	}
}
