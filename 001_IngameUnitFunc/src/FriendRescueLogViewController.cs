/*
 * Shows rescue logs in two tabs switched by left and right buttons. On activation it loads the
 * friend result and rebuilds the shared friend manager. It then requests the rescue log and shows
 * wasRescueLogs in mode 2. The log is kept in logResult so that switching tabs redraws from it
 * without a new request, and tab presses do nothing until it arrives. Each banner can send a
 * friend request unless the friend count has reached its maximum.
 */
using System;
using Exceptions;
using UniRx;
using FriendOperation;
using FriendList;
using UnityEngine;

public class FriendRescueLogViewController : MenuViewController
{
	const int bannerSize = 110;
	
	[SerializeField]
	GameObject content;
	[SerializeField]
	GameObject leftButtonObj;
	[SerializeField]
	GameObject rightButtonObj;
	/// <summary>
	/// Cached in Awake from the serialized button objects.
	/// </summary>
	UITouchController leftButtonTouch;
	UITouchController rightButtonTouch;
	UIBrightnessController leftButtonBrightness;
	UIBrightnessController rightButtonBrightness;
	
	[SerializeField]
	tk2dUIScrollableArea area;
	[SerializeField]
	UISlideController titleSlide;
	[SerializeField]
	TextMesh RescueLogNoteLabel;
	
	FriendDetailController detail;
	FriendTakeMapController takeMap;
	FriendModel target;
	
	LogResult logResult;
	MenuTitleCotroller headerTitle;
	
	void Awake()
	{	
		leftButtonBrightness = GameObjectHelper.GetComponent<UIBrightnessController>(leftButtonObj);
		rightButtonBrightness = GameObjectHelper.GetComponent<UIBrightnessController>(rightButtonObj);
		leftButtonTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(leftButtonObj);
		rightButtonTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(rightButtonObj);
		// Both tabs use the short input lock to limit repeated presses.
		leftButtonTouch.onClick += TriggerLeft;
		rightButtonTouch.onClick += TriggerRight;
		leftButtonTouch.SetInputLockSecToShort();
		rightButtonTouch.SetInputLockSecToShort();
		
		//注釈ラベル
		RescueLogNoteLabel.text = TextHelper.Get(20029);
	}
	
	#region MenuViewController implementation
	public override void OnCreate()
	{	
		// Clearing logResult keeps the tabs inert until a fresh log is loaded.
		logResult = null;
	}

	public override void OnActivated(Action whenFinished)
	{
		MenuManager.Instance.GetFriendResult()
			.Subscribe( 
				(ListResult res) => {
					
					GameRuleManager.Instance.friendManager = new FriendSceneManager(res);
					// The log request is nested inside the friend result so the friend manager
					// exists before CreateList checks the friend count.
					WWWHelper.RequestFriendLog()
					.Subscribe(
						(LogResult result ) => {
							logResult = result;
							CreateList(result.wasRescueLogs, 2);
					},
						(Exception ex) => {
							TriggerBack();
					});
					
					// Base activation runs as soon as the log request starts, without waiting for
					// the log.
					base.OnActivated(whenFinished);
				},
				(Exception ex) => {
					TriggerBack();
				}
			);
		
		DebugManager.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
	}
	
	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}
	#endregion

	/// <summary>
	/// t chooses the tab state: 1 for rescueLogs on the right tab, 2 for wasRescueLogs on the left
	/// tab.
	/// </summary>
	void CreateList(RescueLogModel[] list, int t)
	{
		foreach (Transform child in content.transform) {
			UnityEngine.Object.Destroy(child.gameObject);
		}
		
		int pos = 0;
		foreach (var model in list) {
			// Once friends reach friendMax, for example 30 of 30, banners get no handler, so no
			// friend request can be sent from them.
			if (GameRuleManager.Instance.friendManager.friends.Count >= GameRuleManager.Instance.friendManager.friendMax) {
				UIFactory.UIFriend.CreateFriendRescueLog().Set(content, pos, model, t, null);	
			}else{
				UIFactory.UIFriend.CreateFriendRescueLog().Set(content, pos, model, t, (logModel) => { 
					WWWHelper.RequestFriendRequest(logModel.playerId)
					.Subscribe(
						(RequestResult res) => {
						
						// Each server result code shows its own dialog. Codes 3 and 4 also clear
						// the cached friend result. Any other code shows nothing.
						switch( res.result ){
						case 1 :
							//成功
							SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20017), logModel.playerName), null, null);
							break;
						case 5 :
							//申請成功
							SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(6, string.Format(TextHelper.Get(20013), logModel.playerName), null, null);
							break;
						case 2 :
							//既に申請済み
							SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(6, TextHelper.Get(20012), null, null);
							break;
						case 3 :
							SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(5, string.Format(TextHelper.Get(20014), logModel.playerName), null, null);
							MenuManager.Instance.friendResult.clear();
							break;
						case 4:
							SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(6, string.Format(TextHelper.Get(20021), logModel.playerName), null, null);
							MenuManager.Instance.friendResult.clear();
							break;
						}
					},
						(Exception baseEx) => {
							// Errors are converted and then dropped, with no dialog shown.
							AppException ex = AppException.Get(baseEx);
					});
				});
			}
			pos += bannerSize;
		}
		area.ContentLength = Mathf.Max(0, pos);
		
		// The active tab's button is dimmed to 0.5 with its collider off, and the other is set to
		// full brightness, so the current tab cannot be pressed again. Other t values, such as the
		// debug 0, leave the buttons as they are.
		switch( t ){
		case 1 :
			rightButtonBrightness.SetBrightness(0.5f);
			rightButtonObj.GetComponent<Collider>().enabled = false;
			leftButtonBrightness.SetBrightness(1);
			leftButtonObj.GetComponent<Collider>().enabled = true;
			break;
		case 2 :
			leftButtonBrightness.SetBrightness(0.5f);
			leftButtonObj.GetComponent<Collider>().enabled = false;
			rightButtonBrightness.SetBrightness(1);
			rightButtonObj.GetComponent<Collider>().enabled = true;
			break;
		}
	}


	/// <summary>
	/// The left tab shows wasRescueLogs in mode 2, which is also the list shown on activation.
	/// </summary>
	void TriggerLeft()
	{
		if (logResult == null) {
			return;
		}

		CreateList(logResult.wasRescueLogs, 2);
		//ヘッダ
		ReSetHeader("rescue_title_02");
	}
	
	void TriggerRight()
	{
		if (logResult == null) {
			return;
		}

		CreateList(logResult.rescueLogs, 1);
		//ヘッダ
		ReSetHeader("rescue_title_01");
	}

	#region used dependency gameObject
	/// <summary>
	/// The initial title matches the initial left tab; ReSetHeader changes it when the tab
	/// switches.
	/// </summary>
	void OnCreateHeader(GameObject menuHeaderObj)
	{
		headerTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		headerTitle.Setup("rescue_title_02", TriggerBack, -10f);
	}
	
	//再設定
	void ReSetHeader(string titleName){
		
		//ヘッダ左端寄せ
		headerTitle.HeaderChange(titleName, new Vector3(-700f,0f,0f));
	}
	
	#endregion
	/// <summary>
	/// Debug button: fills 20 rescue log banners with no model, mode 0 and no handler.
	/// </summary>
	private void DrawDebugMenu()
	{
		if (GUILayout.Button("create dummy list")) {
			foreach (Transform child in content.transform) {
				UnityEngine.Object.Destroy(child.gameObject);
			}
			
			int pos = 0;
			for (int i = 0; i < 20; ++i) {
				UIFactory.UIFriend.CreateFriendRescueLog().Set(content, pos, null, 0, null);
				pos += bannerSize;
			}
			area.ContentLength = Mathf.Max(0, pos);
		}
	}
}
