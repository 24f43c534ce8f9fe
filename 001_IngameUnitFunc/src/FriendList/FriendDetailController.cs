/*
 * Runs a friend's detail popup, with buttons for unit detail, map list, mark toggle, friend
 * removal and close. Awake caches every button's UITouchController and wires its click. Set shows
 * the friend's banner, stores the four action callbacks and the close callback, draws the mark
 * state and scales the popup in. The action buttons pass their stored callback to
 * DialogManager.Hide. Close and background taps scale the popup out and run the close callback.
 */
using System;
using UnityEngine;

namespace FriendList {

	public class FriendDetailController : MonoBehaviour {
		[SerializeField] tk2dSprite markIconSprite;

		[SerializeField] GameObject unitDetailButtonObj;
		[SerializeField] GameObject mapListButtonObj;
		[SerializeField] GameObject markSetButtonObj;
		[SerializeField] GameObject friendRemoveButtonObj;
		[SerializeField] GameObject closeButtonObj;
		[SerializeField] GameObject bgButtonObj;

		UITouchController unitDetailButton;
		UITouchController mapListButton;
		UITouchController markSetButton;
		UITouchController friendRemoveButton;
		UITouchController closeButton;
		UITouchController bgButton;

		[SerializeField] tk2dSprite markSetButtonSprite;
		[SerializeField] TextMeshController title;

		ScaleController scale;

		[SerializeField] GameObject bannerAnhor;

		Action[] whenSelect;

		Action whenClose;

		FriendOperation.FriendModel model;


		void Awake() {
			scale = GameObjectHelper.GetComponent<ScaleController>(gameObject);
			unitDetailButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(unitDetailButtonObj);
			mapListButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(mapListButtonObj);
			markSetButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(markSetButtonObj);
			friendRemoveButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(friendRemoveButtonObj);
			closeButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(closeButtonObj);
			bgButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(bgButtonObj);

			unitDetailButton.onClick += TriggerDetail;
			mapListButton.onClick += TriggerOpenMapList;
			markSetButton.onClick += TriggerSetMark;
			friendRemoveButton.onClick += TriggerRemoveFriend;
			closeButton.onClick += TriggerClose;
			// The close and background buttons both close the popup, each with a short input lock.
			closeButton.SetInputLockSecToShort();
			bgButton.onClick += TriggerClose;
			bgButton.SetInputLockSecToShort();

			// Slots follow Set's parameter order: 0 unit detail, 1 map list, 2 mark, 3 remove
			// friend.
			whenSelect = new Action[4];
		}

		public void Set(FriendOperation.FriendModel friend,
		                Action unitDetail, Action mapList, Action mark, Action removeFriend,
		                Action close) {
			model = friend;

			title.Text = TextHelper.Get(20026);

			FriendListController list = UIFactory.UIFriend.CreateFriendList();
			// The banner is a friend list row created under bannerAnhor for the same friend, then
			// moved onto the Menu and Overlay layers.
			list.Set(bannerAnhor, 0, friend, null);
			IngameHelper.SetLayerParams2(list.gameObject, "Menu", "Overlay", 14);

			whenClose = close;
			whenSelect[0] = unitDetail;
			whenSelect[1] = mapList;
			whenSelect[2] = mark;
			whenSelect[3] = removeFriend;
			// Only isMark 0 counts as unmarked; any other value shows the marked sprites.
			if(friend.isMark == 0) {
				markIconSprite.SetSprite("frd_list_icon_02");
				markSetButtonSprite.SetSprite("frd_list_font_04");
			}else{
				markIconSprite.SetSprite("frd_list_icon_01");
				markSetButtonSprite.SetSprite("frd_list_font_05");
			}

			scale.StartScaleIn(Vector3.zero, Constants.MenuInDuration);
		}

		public void TriggerClose() {
			SingletonMonoBehaviour<SoundManager>.Instance.PlayCloseWindow();
			// whenClose is handed to the scale-out, so the close callback goes with the closing
			// animation.
			scale.StartScaleOut(Vector3.zero, Constants.MenuInDuration, whenClose);
		}

		/// <summary>
		/// Flips only the local model's isMark between 0 and 1 and swaps both sprites; a nonzero
		/// value such as 2 becomes 0.
		/// </summary>
		public void ToggleMark() {
			if(model.isMark == 0) {
				model.isMark = 1;
				markIconSprite.SetSprite("frd_list_icon_01");
				markSetButtonSprite.SetSprite("frd_list_font_05");
			}else{
				model.isMark = 0;
				markIconSprite.SetSprite("frd_list_icon_02");
				markSetButtonSprite.SetSprite("frd_list_font_04");
			}
		}

		public void SetUnitDetail() {
			// Builds the leader unit from the friend's player and leader fields.
			PlayerUnitModel unitModel = new PlayerUnitModel(model.playerId, model.leaderId, model.leaderLevel, model.leaderFusion);
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(unitModel, null);
		}

		void TriggerDetail() {
			// Each trigger passes its slot's callback to DialogManager.Hide.
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenSelect[0]);
		}
		void TriggerOpenMapList() {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenSelect[1]);
		}
		void TriggerSetMark() {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenSelect[2]);
		}
		void TriggerRemoveFriend() {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenSelect[3]);
		}
	}
}
