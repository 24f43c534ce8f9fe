/*
 * Fills one sector row of the quest list and routes its buttons. Set positions the row and hides
 * chips that do not match questState. It greys out start when the cost exceeds the level's stamina
 * cap or a limited event block has no plays left, and greys out missions when there are none. It
 * then shows the recommend value and the optional score panel. TriggerStart sends a new sector
 * that has a capture code to the mission callback instead of start.
 */
using UnityEngine;
using System;

namespace QuestSelect
{
	public class QuestSectorController : MonoBehaviour 
	{
		[SerializeField]
		TextMesh stamina;
		[SerializeField]
		TextMesh floor;
		[SerializeField]
		GameObject newObj;
		[SerializeField]
		GameObject clearObj;
		[SerializeField]
		GameObject startObj;
		[SerializeField]
		GameObject closeObj;
		[SerializeField]
		GameObject missionObj;
		tk2dSprite startSprite;
		tk2dSprite closeSprite;
		[SerializeField]
		GameObject recommendObj;
		[SerializeField]
		GameObject recommendParent;
		TextMesh recommendLabel;
		
		// QuestTechQuestを使用するときのみ
		// true : QuestScoreInfoControllerをアクティブにする
		// false : QuestSumInfoControllerをアクティブにする
		public bool IsScoreInfoActive { get; set; }
		[SerializeField]
		QuestSectorScoreController scoreController;

		QuestList.SectorModel model; 
		Action<QuestList.SectorModel> whenMission;
		Action<QuestList.SectorModel> whenStart;
		
		// Iteに当てるためのStartBtn.
		// 本来はQuestControllerではなく, このControllerが管理するのがセオリーかも.
		public GameObject StartBtnObj { get { return this.startObj; } }
		
		public void Set(GameObject content, QuestList.SectorModel _model,int offset, Action<QuestList.SectorModel> _whenMission, Action<QuestList.SectorModel> _whenStart)
		{
			this.transform.parent = content.transform;
			this.transform.localPosition = new Vector3(0, -offset, 0);

			this.model = _model;

			// チュートリアル進行中断なら進行可能クエストを先頭にもってきて開く
			if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId < Defs.TutorialStepId.Finish && offset == 0) {
				// Only the first row (offset 0) is forced to state 2, so the chip checks below
				// keep the clear chip and hide the new one.
				this.model.questState = 2; // 0:new, 1:open, 2:clear
			}

			// clear
			if (model.questState != 2) {
				// クリアステータスが選択したクエストeventIdと一致していない場合は, chipを非表示にする.
				clearObj.SetActive(false);
			}
			// new
			if (model.questState != 0) {
				// newステータスが選択したクエストeventIdと一致していない場合は, chipを非表示にする.
				newObj.SetActive(false);
			}

			this.closeObj.SetActive(false);

			stamina.text = string.Format(TextHelper.Get(16001), model.stamina);
			floor.text = string.Format(TextHelper.Get(16000), model.start, model.end);

			var lackOfStamina = false;
			var staminaMax = LevelHelper.GetStaminaMax(SingletonMonoBehaviour<UserManager>.Instance.GetLevel());
			// This compares against the maximum stamina for the user's level, not current stamina:
			// a cap of 50 and a cost of 60 greys out start.
			if (staminaMax < model.stamina) {
				lackOfStamina = true;
			}

			// イベントのブロックの進行可能値が0以下か判断.(ベスコスは常に落ちない前提.)
			// ※イベントクエストであるかの判断は暫定.
			if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.QuestFormatType == Types.QuestFormatType.StoryOrEvent 
			    && model.GetBlock().isPlayLimit 
			    && model.GetBlock().getCountRemain == 0) {
				// Zero remaining plays reuse the same flag, so they also grey out start.
				lackOfStamina = true;
			}
			
			// スタミナが足りない場合またはプレイ回数が0の時は挑戦ボタンをグレーアウトする
			if (lackOfStamina) {
				var ugl = GameObjectHelper.GetComponent<UIButtonGrayout>(this.startObj);
				ugl.Grayout(true);
			}

			this.whenMission = _whenMission; 
			this.whenStart = _whenStart;

			// ミッションリスト取得
			var missions = SingletonMonoBehaviour<UserManager>.Instance.User.GetMissionsByQuestSectorId(_model.GetXquestSectorId());
			// ミッションがない場合はミッションボタンをグレーアウトする
			if (missions.Count <= 0) {
				var ugl = this.missionObj.GetComponent<UIButtonGrayout>();
				ugl.Grayout(true);
			}	
			
			if (model.recommend > 0) {
				// recommendLabel is fetched only here, when a recommend value exists; a value of 0
				// or less hides the whole parent instead.
				GameObjectHelper.GetComponent<TextMesh>(recommendObj, out recommendLabel);
				recommendLabel.text = string.Format(TextHelper.Get(16031), model.recommend);
			} else {
				this.recommendParent.SetActive(false);
			}

			// ステータス確認ボタン設定
			this.scoreController.gameObject.SetActive(this.IsScoreInfoActive);
			// IsScoreInfoActive must be set before Set, which reads it once to show the panel and
			// load the tech-quest state.
			if (this.IsScoreInfoActive) {
				this.scoreController.SetupState(model.GetXquestSectorId().GetTechquestId());
			}
		}
		
		public void TriggerMission()
		{
			whenMission(model);
		}
		
		public void TriggerStart()
		{
			// クリアしていなく, チップを持っている場合である.
			if (model.questState == 0 && CaptureCodeModel.getCodeFromSectoreId(model.id) != null) {
				whenMission(model);
				return;
			}

			whenStart(model);
		}
	}
}
