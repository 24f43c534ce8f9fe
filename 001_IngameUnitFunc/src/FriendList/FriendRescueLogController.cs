/*
 * Fills one rescue-log row in two modes. Set takes a friend rescue-log model, a log type and a
 * request callback. SetForDropView takes a QuestIngameConcepts.RescueModel, hides the request UI
 * and blanks the login text. Both modes parent the row under a content object at a negative
 * offset, and both show only a placeholder icon for a null model. Only Set stores the model and
 * callback that TriggerRequest later uses; Awake has to run first because it caches the components
 * that both modes write to.
 */
namespace FriendList
{
	using UnityEngine;
	using System;
	
	public class FriendRescueLogController : MonoBehaviour
	{
		[SerializeField]
		private GameObject nameObj;
		[SerializeField]
		private GameObject lockEmblemObj;
		[SerializeField]
		private GameObject emblemObj;
		[SerializeField]
		private GameObject loginObj;
		[SerializeField]
		private GameObject logObj;
		[SerializeField]
		private GameObject requestObj;
		[SerializeField]
		private GameObject iconObj;
		[SerializeField]
		private GameObject requestBtnObj;
		
		private TextMesh nameLabel;
		private TextMesh emblemLabel;
		private TextMesh lockEmblemLabel;
		private TextMesh loginLabel;
		private TextMesh logLabel;
		private PrefabInPrefab iconPrefab;
		private Action<FriendOperation.RescueLogModel> whenButton;
		private FriendOperation.RescueLogModel model;
		
		void Awake()
		{
			this.nameLabel = GameObjectHelper.GetComponent<TextMesh>(this.nameObj);
			this.emblemLabel = GameObjectHelper.GetComponent<TextMesh>(this.emblemObj);
			this.lockEmblemLabel = GameObjectHelper.GetComponent<TextMesh>(this.lockEmblemObj);
			this.loginLabel = GameObjectHelper.GetComponent<TextMesh>(this.loginObj);
			this.logLabel = GameObjectHelper.GetComponent<TextMesh>(this.logObj);
			this.iconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.iconObj);
		}
		
		public void Set(GameObject content, int offset, FriendOperation.RescueLogModel _model, int type, Action<FriendOperation.RescueLogModel> request)
		{
			if (content != null)
			{
				base.transform.parent = content.transform;
				base.transform.localPosition = new Vector3(0, -offset, 0);
			}
			
			if (_model == null)
			{
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				
				// Blank Penont
				icon.Setup(10001, 1, Vector3.zero, (res) => {});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				
				icon.IsShowCount(false);
				
				icon.SetLayer(7, "Menu");
			}
			else
			{
				nameLabel.text = _model.playerName;
				if (BoolHelper.ToBool(_model.isLockEmblem) && _model.emblemId != 0)
				{
					lockEmblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(_model.emblemId, _model.playerLevel);
					emblemLabel.text = string.Empty;
				}
				else
				{
					emblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(_model.emblemId, _model.playerLevel);
					lockEmblemLabel.text = string.Empty;
				}
				
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				icon.Setup(_model.leaderId, 1, Vector3.zero, (res) => {});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				icon.IsShowCount(false);
				
				icon.SetLayer(7, "Menu");
				
				var blockMaster = SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters[_model.blockId];
				// Type 1 picks the text for id 20027 and any other type picks 20028; the block's
				// name fills the {0} slot of either format.
				if (type == 1)
				{
					logLabel.text = string.Format(TextHelper.Get(20027), blockMaster.name);
				}
				else
				{
					logLabel.text = string.Format(TextHelper.Get(20028), blockMaster.name);
				}
				
				TimeSpan span = _model.LoginTimeSpan;
				loginLabel.text = DateTimeFormatHelper.ToAutoYMDHM(span) + TextHelper.Get(10010);
				// Only an isFriend value of 1 hides the request object; other values leave its
				// active state as it was.
				if (_model.isFriend == 1)
				{
					requestObj.SetActive(false);
				}
				
				this.model = _model;
				this.whenButton = request;
				// A null callback is still stored, and the request button is greyed out instead of
				// hidden.
				if (request == null)
				{
					GameObjectHelper.GetComponentWithAssert<UIButtonGrayout>(this.requestBtnObj).Grayout(true);
				}
			}
		}
		
		public void SetForDropView(GameObject content, int offset, QuestIngameConcepts.RescueModel _model)
		{
			if (content != null)
			{
				base.transform.parent = content.transform;
				base.transform.localPosition = new Vector3(0, -offset, 0);
			}
			
			if (_model == null)
			{
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				
				// Blank Penont
				icon.Setup(10001, 1, Vector3.zero, (res) => {});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				
				icon.IsShowCount(false);
				
				icon.SetLayer(7, "Menu");
			}
			else
			{
				// 取得済みtake済み後の場合サーバーから正しい値が帰ってこない
				// それを回避
				nameLabel.text = _model.playerName;
				// Negative levels are clamped to zero before building the emblem text: -1 becomes
				// 0, while 12 stays 12.
				var playerLevel = _model.playerLevel > 0 ? _model.playerLevel : 0;
				if (BoolHelper.ToBool(_model.isLockEmblem) && _model.emblemId != 0){
					lockEmblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(_model.emblemId, playerLevel);
					emblemLabel.text = string.Empty;
				}else{
					emblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(_model.emblemId, playerLevel);
					lockEmblemLabel.text = string.Empty;
				}
				
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				// The icon gets a null tap callback here, whereas Set passes an empty lambda.
				icon.Setup(_model.leaderId, 1, Vector3.zero, null);
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				icon.IsShowCount(false);
				
				icon.SetLayer(7, "Menu");
				
				// The drop view stores no model or callback, so TriggerRequest on such a row uses
				// whatever an earlier Set stored.
				requestObj.SetActive(false);
				loginLabel.text = string.Empty;
			}
		}
		
		private void TriggerRequest()
		{
			this.whenButton.Invoke(model);
		}
	}
}
