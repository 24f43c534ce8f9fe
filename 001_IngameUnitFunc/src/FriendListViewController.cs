/*
 * Shows the player's friends as a scrolling column of banners and lets one friend be opened in a
 * detail panel. On activation it fetches the friend result, rebuilds the shared FriendSceneManager
 * from it, fills the list and the count label, and only then calls the base activation. Tapping a
 * banner creates the detail panel, disables scrolling and shows the close object. The panel's
 * callbacks show unit details, push a friend map view, toggle a mark through the server, or remove
 * the friend. The fields target and detail are shared by these callbacks, and a non-null detail
 * means a panel is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Exceptions;
using UniRx;
using FriendOperation;
using FriendList;
using UnityEngine;

public class FriendListViewController : MenuViewController
{
	/// <summary>
	/// Vertical step between banners, so the content length is the friend count times 110; for
	/// example, 5 friends give 550.
	/// </summary>
	const int bannerSize = 110;
	
	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject close;
	[SerializeField]
	tk2dUIScrollableArea area;

	Transform myAnchor;
	FriendDetailController detail;

	FriendModel target;
	
	UIMenuCountController friendCount;

	#region MenuViewController implementation
	public override void OnCreate()
	{	
		myAnchor = transform.FindChild("Anchor");
		// friendCount must already be assigned by OnCreateFriendCount. It stays hidden until the
		// friend result arrives and fills it in.
		friendCount.gameObject.SetActive(false);
	}

	public override void OnActivated(Action whenFinished)
	{	
		DebugManager.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
	
		MenuManager.Instance.GetFriendResult()
			.Subscribe(
				(ListResult res) => {
					
					// Replaces the shared friend manager, which CreateList, TriggerClose and the
					// remove callback all read from afterwards.
					GameRuleManager.Instance.friendManager = new FriendSceneManager(res);
					CreateList(GameRuleManager.Instance.friendManager.friends);
					
					friendCount.gameObject.SetActive(true);
					friendCount.SetTitle(TextHelper.Get(20030));
					// Shown as current/max; for example, 12 friends and a maximum of 30 give
					// "12/30".
					friendCount.SetCount(GameRuleManager.Instance.friendManager.friends.Count + "/" + GameRuleManager.Instance.friendManager.friendMax);
					friendCount.SetLayer (8, "Menu");
					
					// Base activation runs only on success; on error the view backs out instead
					// and whenFinished is never passed on.
					base.OnActivated(whenFinished);
				},
				(Exception ex) =>
					{
						TriggerBack();
					}
				);
	
		// Reopens the detail for the last selected friend when the view is activated again; this
		// does not wait for the friend result callback.
		if (target != null) {
			whenSelect(target);
		}
	}
	
	public override void OnDeactivated(Action whenFinished)
	{
		if (detail != null) {
			detail.TriggerClose();
		}
		
		base.OnDeactivated(whenFinished);
	}
	#endregion

	/// <summary>
	/// Destroys the old banners, then creates one banner per friend at an offset that grows by
	/// bannerSize, with whenSelect as the tap handler; an empty list gives a content length of 0.
	/// </summary>
	void CreateList(List<FriendModel> list) {
		foreach (Transform child in content.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
		
		int pos = 0;
		foreach (var model in list) {
			UIFactory.UIFriend.CreateFriendList().Set(content, pos, model, whenSelect);
			pos += bannerSize;
		}
		area.ContentLength = Mathf.Max(0, pos);
	}


	void whenSelect(FriendModel model)
	{
		// Only one panel at a time; taps are ignored while detail is set.
		if (detail != null) {
			return;
		}
		
		target = model;
		
		detail = UIFactory.UIFriend.CreateFriendDetail();
		// Parenting to Anchor at z -1 places the panel in front of the list.
		detail.transform.parent = myAnchor;
		detail.transform.localPosition = new Vector3(0f, 0f, -1f);
		
		detail.Set(
			model, 
			() => { 
				detail.SetUnitDetail();
			},
			() => { 
				// The friend map view reads the friend's player id and questType 3 from the shared
				// quest selection model, so both are set before the push.
				QuestSelectSceneModel qsm = GameRuleManager.Instance.QuestSelect;
				qsm.selectMapFriend = model.playerId;
				qsm.questType = 3;	
				this.navigation.PushView(MenuFactory.CreateMapFriendMapView, null);
			},
			() => {		
				FriendMark(() => {
					detail.ToggleMark();
				});
			},
			() => {		
				// A friend with isMark 1 cannot be removed; only a notice dialog is shown.
				if( target.isMark == 1 ){
					DialogManager.Instance.ShowFriendDialog(7, TextHelper.Get(20022), null, null);
				}else{
					DialogManager.Instance.ShowFriendDialog(4, string.Format(TextHelper.Get(20009), target.playerName),
					() => {},
					() => {		
						// After the server confirms removal, the friend is dropped locally, the
						// list is rebuilt, the panel closes, a dialog reports it and the count
						// updates; the cached friend result is then cleared.
						FriendRemove(() => {
							GameRuleManager.Instance.friendManager.friends.Remove(target);
							CreateList(GameRuleManager.Instance.friendManager.friends);
							StartCoroutine(CloseDetail());
								
							//ダイアログ
							DialogManager.Instance.ShowFriendDialog(4, string.Format(TextHelper.Get(20020), target.playerName), null, null);
							
							friendCount.SetCount(GameRuleManager.Instance.friendManager.friends.Count + "/" + GameRuleManager.Instance.friendManager.friendMax);
							
							MenuManager.Instance.friendResult.clear();
						});
					});
				}
			},
			() => {	
				TriggerClose();
			});
			
		// Scrolling stays off while the panel is open; TriggerClose and CloseDetail turn it back
		// on.
		area.enabled = false;
		close.SetActive(true);
	}

	/// <summary>
	/// Immediate close used by the panel's close callback: it rebuilds the list, hides the close
	/// object, re-enables scrolling and destroys the panel.
	/// </summary>
	void TriggerClose()
	{	
		CreateList (GameRuleManager.Instance.friendManager.friends);
		close.SetActive(false);
		area.enabled = true;
		GameObjectHelper.SafeDestroyComponent<FriendDetailController>(ref detail);
	}
	
	/// <summary>
	/// Unlike TriggerClose, this lets the panel run its own close first and destroys it one second
	/// later.
	/// </summary>
	IEnumerator CloseDetail(){
			detail.TriggerClose();
			close.SetActive(false);
			area.enabled = true;
			yield return new WaitForSeconds(1f);
			GameObjectHelper.SafeDestroyComponent<FriendDetailController>(ref detail);
	}
	/// <summary>
	/// attempt is declared null first so the lambda can call itself. It shows a loading overlay and
	/// sends the mark request for target. action runs only on success. On error a yes/no dialog
	/// either retries with retry set to true or clears the OperationManager.
	/// </summary>
	void FriendMark(Action action)
	{
		Action<bool> attempt = null;
		attempt = (retry) => {
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
			WWWHelper.RequestFriendMark(target.playerId, 
			                            (res) => { 
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				if(action != null) {
					action();
				}
				
			}, 
			                            (errorCode) => { 
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading(); 
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(
					"retry", 
					"retry",
					() => {attempt(true); }, 
					() => {
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
				}, true);
				
			}, retry);
		};
		attempt(false);
		return;
	}
	
	/// <summary>
	/// Same retry pattern as FriendMark, but it sends the remove request for target.
	/// </summary>
	void FriendRemove(Action action)
	{
		Action<bool> attempt = null;
		attempt = (retry) => {
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
			WWWHelper.RequestFriendRemove(target.playerId, 
			                            (res) => { 
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				if(action != null) {
					action();
				}
				
			}, 
			                            (errorCode) => { 
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading(); 
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(
					"retry", 
					"retry",
					() => {attempt(true); }, 
					() => {
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
				}, true);
				
			}, retry);
		};
		attempt(false);
		return;
	}

	#region used dependency gameObject
	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menu = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menu.Setup("frd_list_icon_01", TriggerBack, -10f);
	}
	/// <summary>
	/// Stores the count controller that OnCreate and OnActivated use.
	/// </summary>
	void OnCreateFriendCount(GameObject obj)
	{
		friendCount = GameObjectHelper.GetComponent<UIMenuCountController>(obj);
	}
	#endregion
	/// <summary>
	/// Debug button: fills the list with 20 banners that have no model and no tap handler.
	/// </summary>
	private void DrawDebugMenu()
	{
		if (GUILayout.Button("create dummy list")) {
			foreach (Transform child in content.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
			
			int pos = 0;
			for (int i = 0; i < 20; ++i) {
				UIFactory.UIFriend.CreateFriendList().Set(content, pos, null, null);
				pos += bannerSize;
			}
			area.ContentLength = Mathf.Max(0, pos);
		}
	}
}
