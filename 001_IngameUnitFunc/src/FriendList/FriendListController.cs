/*
 * Fills one row of a friend list: Set parents the row under a content object at a vertical offset,
 * then fills its labels and leader icon from a friend model. When the model is null it sets up a
 * placeholder icon only. Awake caches the TextMesh and PrefabInPrefab components that Set writes
 * to, so Set has to run after Awake. Set also stores the model and the selection callback, and
 * TriggerSelect hands that stored model back to the callback.
 */
namespace FriendList
{
	using UnityEngine;
	using System;
	
	public class FriendListController : MonoBehaviour
	{
		[SerializeField]
		private GameObject nameObj;
		[SerializeField]
		private GameObject emblemObj;
		[SerializeField]
		private GameObject lockEmblemObj;
		[SerializeField]
		private GameObject loginObj;
		[SerializeField]
		private GameObject iconObj;
		
		private TextMesh nameLabel;
		private TextMesh emblemLabel;
		private TextMesh lockEmblemLabel;
		private TextMesh loginLabel;
		private PrefabInPrefab iconPrefab;
		[SerializeField]
		private GameObject selectButtonObj;
		private Action<FriendOperation.FriendModel> whenSelect;
		private FriendOperation.FriendModel model;
		
		void Awake()
		{
			this.nameLabel = GameObjectHelper.GetComponent<TextMesh>(this.nameObj);
			this.emblemLabel = GameObjectHelper.GetComponent<TextMesh>(this.emblemObj);
			this.lockEmblemLabel = GameObjectHelper.GetComponent<TextMesh>(this.lockEmblemObj);
			this.loginLabel = GameObjectHelper.GetComponent<TextMesh>(this.loginObj);
			this.iconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.iconObj);
			
			// The select button's touch controller has its input lock shortened once here, before
			// any Set call.
			var constroller = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.selectButtonObj);
			constroller.SetInputLockSecToShort();
		}
		
		public void Set(GameObject content, int offset, FriendOperation.FriendModel _model, Action<FriendOperation.FriendModel> select = null)
		{
			this.model = _model;
			// Without a callback the select button is hidden, and any callback stored by an
			// earlier Set stays in whenSelect.
			if (select != null)
			{
				this.whenSelect = select;
			}
			else
			{
				this.selectButtonObj.SetActive(false);
			}
			
			if (content != null)
			{
				// The offset is negated so rows stack downward: an offset of 120 puts the row at y
				// = -120 in content's local space.
				base.transform.parent = content.transform;
				base.transform.localPosition = new Vector3(0, -offset, 0);
			}
			
			// A null model leaves the name, emblem and login labels untouched; only the icon is
			// set, and tapping it still opens unit detail.
			if (_model == null)
			{
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				
				// Blank Penont
				icon.Setup(10001, 1, Vector3.zero, (res) => {
					MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(res, null);
				});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				
				icon.SetLayer(7, "Menu");
			}
			else
			{
				nameLabel.text = _model.playerName;
				// Exactly one emblem label gets text and the other is blanked; the locked label is
				// used only when the lock flag is set and the emblem id is nonzero.
				if (BoolHelper.ToBool(model.isLockEmblem) && model.emblemId != 0)
				{
					lockEmblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.playerLevel);
					emblemLabel.text = string.Empty;
				}
				else
				{
					emblemLabel.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.playerLevel);
					lockEmblemLabel.text = string.Empty;
				}
				
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				icon.Setup(_model.leaderId, _model.leaderLevel, _model.leaderFusion, Vector3.zero, (res) => {
					MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(res, null);
				});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				icon.ActiveOption(CommonIconController.CommonIconOption.Level, true);
				
				TimeSpan span = _model.LoginTimeSpan;
				loginLabel.text = DateTimeFormatHelper.ToAutoYMDHM(span) + TextHelper.Get(10010);
				
				icon.SetLayer(7, "Menu");
			}
		}
		
		private void TriggerSelect()
		{
			// Selecting does nothing while no callback has been stored.
			if (this.whenSelect != null)
			{
				this.whenSelect.Invoke(model);
			}
		}
	}
}
