/*
 * Lists the rescue requests of friends and starts the matching quest from one of them. Unlike the
 * other friend views, it clears the cached friend result and loads it in OnCreate, while
 * OnActivated only registers the debug page. Tapping a rescue first checks for space in the unit
 * box. It then stores the rescuing friend and deck in MenuManager and fetches the quest list to
 * fill the shared quest selection model. Finally it pushes the detail view for the rescue's block,
 * or returns to the block list if that block is not listed.
 */
using System;
using System.Collections.Generic;
using Exceptions;
using UniRx;
using FriendOperation;
using FriendList;
using UnityEngine;

public class FriendRescueViewController : MenuViewController
{
	const int bannerSize = 110;
	
	[SerializeField]
	GameObject content;
	
	[SerializeField]
	tk2dUIScrollableArea area;
	
	FriendDetailController detail;
	FriendTakeMapController takeMap;
	FriendModel target;
	
	#region MenuViewController implementation
	public override void OnCreate()
	{	
		MenuManager.Instance.friendResult.clear();
		
		MenuManager.Instance.GetFriendResult()
			.Subscribe(
				(ListResult res) => {
					
					GameRuleManager.Instance.friendManager = new FriendSceneManager(res);
					CreateList(GameRuleManager.Instance.friendManager.rescues);
				},
				(Exception ex) => {
					TriggerBack();
				}
			);
	}

	public override void OnActivated(Action whenFinished)
	{
		DebugManager.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
		
		base.OnActivated(whenFinished);
	}
	
	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}
	#endregion

	void CreateList(List<RescueModel> list)
	{
		foreach (Transform child in content.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
		
		int pos = 0;
		foreach (var model in list) {
			// Entries with IsLimit set are skipped and take no slot, so the banners stay
			// contiguous; for example, 5 rescues with 3 limited give 2 banners and a length of
			// 220.
			if (model.IsLimit) {
				continue;
			}
			
			UIFactory.UIFriend.CreateFriendRescue().Set(content, pos, model, 
				(friendId, deckId, blockId) => {
					// A full unit box stops the rescue with a dialog before anything is stored or
					// requested.
					if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox()) {
						SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(18033), TextHelper.Get(18034), () => { return; });
						return;
					}	
					
					MenuManager.Instance.RescueFriendId = friendId;
					MenuManager.Instance.RescueDeck = deckId;
					
					WWWHelper.RequestQuestList()
						.Subscribe(
							(QuestList.ListOperationResult res) => {
						
								// 情報の構成
								var qsm = GameRuleManager.Instance.QuestSelect;
								// The model is cleared and rebuilt. The area master of the block
								// gives the quest type: 1 for normal and 2 for event.
								qsm.Clear();
								var qbm = SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters[blockId];
								var questType = SingletonMonoBehaviour<MasterManager>.Instance.QuestAreaMasters[qbm.areaId].questType;
								switch (questType) {
								case 1:
									qsm.questList = QuestSelectSceneModel.CreateNormalQuest();
									qsm.questType = 1;
									break;
								case 2:
									qsm.questList = QuestSelectSceneModel.CreateEventQuest();
									qsm.questType = 2;
									break;
								}
									
								qsm.friendList = res.friends;
								
								// チェックの確認
								bool isActiveBlock = false;
								// The callback returns false once blockId is found and true
								// otherwise, so isActiveBlock becomes true only if the block is in
								// qsm.questList.
								EnumerableHelper.Foreach(qsm.questList,
									(block) => {
										if (block.id == blockId) {
											isActiveBlock = true;
											return false;
										}
										return true;
									}
								);
								// The block is not in the current list, so after the notice the
								// player is sent to the block list of the same quest type.
								if (!isActiveBlock) {
									DialogHelper.ShowCommonDialog("クエスト不正", qbm.name + "は\n現在公開されていません",  () => { return; });
									// ブロック一覧に戻す
									switch (questType) {
									case 1:
										navigation.PushView(MenuFactory.CreateQuestSelectNormalView,  (view) => { return; });
										break;
									case 2:
										navigation.PushView(MenuFactory.CreateQuestSelectEventView,  (view) => { return; });
										break;
									}
								}
								else {
									// selectSector is read from activeQuest after selectQuest has
									// been set, and it takes the first sector.
									qsm.selectQuest = blockId;
									qsm.selectSector = qsm.activeQuest.sectors[0];
									// 通常かイベントか
									switch (questType) {
									case 1:
										navigation.PushView(MenuFactory.CreateQuestDetailNormalView, (view) => { return; });
										break;
									case 2:
										navigation.PushView(MenuFactory.CreateQuestDetailEventView, (view) => { return; });
										break;
									}
								}
							},
							(Exception ex) => {
						}
					);
					}
			);
			pos += bannerSize;
		}
		area.ContentLength = Mathf.Max(0, pos);
	}

	/// <summary>
	/// Header with the rescue icon and a back action.
	/// </summary>
	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menu = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menu.Setup("friend_messe_icon_05", TriggerBack, -10f);
	}
	
	/// <summary>
	/// Debug button: fills 20 rescue banners with no model and no handler.
	/// </summary>
	private void DrawDebugMenu()
	{
		if (GUILayout.Button("create dummy list")) {
			foreach (Transform child in content.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
			
			int pos = 0;
			for (int i = 0; i < 20; ++i) {
				UIFactory.UIFriend.CreateFriendRescue().Set(content, pos, null, null);
				pos += bannerSize;
			}
			area.ContentLength = Mathf.Max(0, pos);
		}
	}
}
