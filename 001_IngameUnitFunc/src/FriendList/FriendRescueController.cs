/*
 * Fills one rescue-request row: Set parents the row under a content object at a negative vertical
 * offset, then shows the player, area, leader icon and time left from a rescue model, or only a
 * placeholder icon when the model is null. Awake caches the label components and creates a
 * one-slot callback array. Set fills that slot, and TriggerRescue passes the stored model's
 * player, deck and block ids to the callback.
 */
namespace FriendList
{
	using UnityEngine;
	using System;
	
	public class FriendRescueController : MonoBehaviour
	{
		[SerializeField]
		private GameObject nameObj;
		[SerializeField]
		private GameObject levelObj;
		[SerializeField]
		private GameObject areaObj;
		[SerializeField]
		private GameObject limitObj;
		[SerializeField]
		private GameObject iconObj;
		
		private TextMesh nameLabel;
		private TextMesh levelLabel;
		private TextMesh areaLabel;
		private TextMesh limitLabel;
		private PrefabInPrefab iconPrefab;
		private Action<int, int, int>[] whenButton;
		private FriendOperation.RescueModel model;
		
		// Use this for initialization
		void Awake()
		{
			this.nameLabel = GameObjectHelper.GetComponent<TextMesh>(this.nameObj);
			this.levelLabel = GameObjectHelper.GetComponent<TextMesh>(this.levelObj);
			this.areaLabel = GameObjectHelper.GetComponent<TextMesh>(this.areaObj);
			this.limitLabel = GameObjectHelper.GetComponent<TextMesh>(this.limitObj);
			this.iconPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.iconObj);
			
			// Slot 0 is the only one; Set writes the rescue callback there.
			this.whenButton = new Action<int, int, int>[1];
		}
		
		public void Set(GameObject content, int offset, FriendOperation.RescueModel _model, Action<int, int, int> rescue)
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
				levelLabel.text = "Lv." + _model.playerLevel.ToString();
				// The area name comes from the quest block master indexed by the model's block id.
				var blockMaster = SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters[_model.blockId];
				areaLabel.text = blockMaster.name;
				
				var icon = iconPrefab.GetComponentFromChild<CommonIconController>();
				icon.Setup(_model.leaderId, 1, Vector3.zero, (res) => {});
				
				icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
				icon.IsShowCount(false);
				
				icon.SetLayer(7, "Menu");
				
				TimeSpan span = _model.LimitTimeSpan;
				// The limit is shown in the largest nonzero unit: 1 day 5 hours shows 1 with the
				// day suffix, 0 days 3 hours shows 3 with the hour suffix, and 0 days 0 hours 45
				// minutes shows 45. A span with no positive days or hours falls through to
				// minutes.
				if (span.Days > 0)
				{
					limitLabel.text = TextHelper.Get(10009) + span.Days + TextHelper.Get(10003);
				}
				else if (span.Hours > 0)
				{
					limitLabel.text = TextHelper.Get(10009) + span.Hours + TextHelper.Get(10004);
				}
				else
				{
					limitLabel.text = TextHelper.Get(10009) + span.Minutes + TextHelper.Get(10005);
				}
				
				// The model and callback are stored only in this branch, so a row set with a null
				// model keeps whatever an earlier Set stored.
				this.model = _model;
				this.whenButton[0] = rescue;
			}
		}
		
		private void TriggerRescue()
		{
			// The ids are passed in the order player, deck, block.
			this.whenButton[0].Invoke(model.playerId, model.deckId, model.blockId);
		}
	}
}
