/*
 * Shows the player found by the friend search, held in friendManager.serarchResult, and sends a
 * friend request to them. OnCreate fills the list controller and greys the request button when the
 * target is the current user or canRequest is 0. TriggerRequest greys the button, sends the
 * request and shows a dialog chosen by the result code, whose confirm action returns to the
 * previous view.
 */
using UnityEngine;

using System;
using System.Collections;

using System.Collections.Generic;

using UniRx;
using FriendList;
using FriendOperation;

public class FriendSearchResultViewController : MenuViewController
{
	[SerializeField]
	private GameObject friendObj;
	private FriendListController friendCtr;

	[SerializeField]
	private UIButtonGrayout requestGrayout;



	public override void OnCreate ()
	{
		friendCtr = GameObjectHelper.GetComponent<PrefabInPrefab>(friendObj).GetComponentFromChild<FriendListController>();
		// Only the search result is passed; the first two arguments are null and 0.
		friendCtr.Set(null, 0, GameRuleManager.Instance.friendManager.serarchResult);
		
		if(
			(GameRuleManager.Instance.Uid == GameRuleManager.Instance.friendManager.serarchResult.playerId)	// 自分
			||
			(GameRuleManager.Instance.friendManager.canRequest == 0)	// 申請できない
		  )
		{
			requestGrayout.Grayout(true);
		}
	}

	void TriggerRequest()
	{
		// Greyed before sending, and no branch here re-enables it, so a request is sent at most
		// once per visit.
		requestGrayout.Grayout(true);
		var sr = GameRuleManager.Instance.friendManager.serarchResult;

		WWWHelper.RequestFriendRequest(sr.playerId)
			.Subscribe(res => {
				// Codes 3 and 4 also clear friendResult; a code outside 1 to 5 shows no dialog.
				switch(res.result)
				{
				case 1:	// 申請済み
					DialogManager.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20017), sr.playerName), TriggerCancel, null);
					break;
				case 5:	// 承認済み
					DialogManager.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20013), sr.playerName), TriggerCancel, null);
					break;
				case 2:	//（申請済み該当無し）フレンド対象者が申請不可能な状態
					DialogManager.Instance.ShowFriendDialog(6, TextHelper.Get(20012) , TriggerCancel, null);
					break;
				case 3:	//（テーブルにユーザIDが無い） フレンド対象者が申請不可能な状態
					DialogManager.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20014), sr.playerName) , TriggerCancel, null);

					SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.clear();
					break;
				case 4:	// フレンド申請可能状態（上限他）
					DialogManager.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20021), sr.playerName) , TriggerCancel, null);

					SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.clear();
					break;
				}
			}, ex => {
				var exception = Exceptions.AppException.Get(ex);
			});
	}
	void TriggerCancel()
	{
		Navigation.TriggerBack();
	}
	
	void TriggerIcon()
	{
		var sr = GameRuleManager.Instance.friendManager.serarchResult;
		// Builds a unit model from the target's leader ID, level and fusion to show its detail
		// without the favourite option.
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(new PlayerUnitModel(sr.playerId, sr.leaderId, sr.leaderLevel, sr.leaderFusion), null);
    }
	
    IEnumerator ShowDetail(PlayerUnitModel model)
    {
		// Waits one second before opening the detail view with an empty callback.
		yield return new WaitForSeconds(1.0f);

        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model, () =>
        {
        });
    }

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menuHeader = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		// Sets the header's title sprite and binds its back action.
		menuHeader.Setup("frd_search_icon_01", TriggerBack);
	}
}
