/*
 * Fills a support player row: the leader icon through a nested icon prefab, the friend badge,
 * name, emblem title, support point ticket and the formatted login time span. Set keeps both
 * callbacks. TriggerSelect hands the friend id to the select callback when one exists, and the
 * icon callback goes directly to the icon controller.
 */
using UnityEngine;
using System;

namespace QuestSelect
{
	public class QuestSupportController : MonoBehaviour {
		[SerializeField]
		GameObject iconObj;
		PrefabInPrefab iconPrefab;
		[SerializeField]
		TextMesh nameText;
		[SerializeField]
		TextMesh emblemNameText;
		[SerializeField]
		TextMesh emblemSpNameText;
		[SerializeField]
		TextMesh loginText;
		[SerializeField]
		TextMesh pointText;
		[SerializeField]
		GameObject friendBadgeObj;
		[SerializeField]
		GameObject ticketObj;
		[SerializeField]
		tk2dSprite ticketSprite;

		QuestList.FriendModel model; 
		Action<int> whenSelect;
		Action<PlayerUnitModel> whenIcon;

		public void Set(GameObject content, QuestList.FriendModel _model,int offset, Action<int> _whenSelect ,Action<PlayerUnitModel> _whenIcon )
		{
			// A null content skips parenting and positioning, leaving the current transform as it
			// is.
			if (content != null) {
				this.transform.parent = content.transform;
				this.transform.localPosition = new Vector3(0, -offset, 0);
			}
			this.model = _model;
			this.iconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.iconObj);
			CommonIconController ciController = iconPrefab.GetComponentFromChild<CommonIconController>();
			ciController.Setup(model.leaderId, model.leaderLevel, model.leaderFusion, _whenIcon);
			// With no icon callback, the icon's trigger sound type is set to None.
			if( _whenIcon == null )	ciController.SetSeTypeIconTrigger(Types.SeType.None);
			
			if (model.friend) {	
				friendBadgeObj.SetActive(true);
			} else {
				friendBadgeObj.SetActive(false);
			}
			
			ciController.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
			ciController.ActiveOption(CommonIconController.CommonIconOption.Level, true);
			ciController.SetLayer(7, "Menu");

			this.nameText.text = model.name;
			// A locked emblem with a non-zero id uses the special label. The unused label is
			// cleared so a reused row shows no stale text.
			if (BoolHelper.ToBool(model.isLockEmblem) && model.emblemId != 0) {
				this.emblemSpNameText.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.level);
				this.emblemNameText.text = string.Empty;
			} else {
				this.emblemNameText.text = EmblemMasterManager.Instance.GetEmblemNameOrLvText(model.emblemId, model.level);
				this.emblemSpNameText.text = string.Empty;
			}
			
			// PT数が0以下の場合は, pt表示を非表示にする.
			if (_model.supportPoint <= 0) {
				this.ticketObj.SetActive(false);
			} else {
				this.ticketObj.SetActive(true);
				// For example, a supportPoint of 3 shows "×3".
				this.pointText.text = "×" + _model.supportPoint.ToString();
				BundleSpriteSwitcher.AddComponentTo(this.ticketSprite)
									.SwitchByItemSpriteName(SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(11).SpriteName, null);
			}
			
			this.whenSelect = _whenSelect;
			this.whenIcon = _whenIcon;
			
			TimeSpan loginTimeSpan = _model.GetLoginTimeSpan();
			this.loginText.text = DateTimeFormatHelper.ToAutoYMDHM(loginTimeSpan);
		}
		
		public void TriggerSelect()
		{
			// With no select callback, taps do nothing.
			if( whenSelect == null )	return;
			whenSelect(this.model.id);
		}
	}
}
