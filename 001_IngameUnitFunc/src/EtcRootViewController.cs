/*
 * Builds and runs the scrolling root list of the "other" menu: a navigator character with a
 * message, plus buttons that push sub-views, open dialogs or send server requests. Awake fills in
 * the navigator and creates the list once. Each activation refreshes the unread badges, registers
 * the debug pages, and then either plays the first-time list motion or slides the list back in.
 * Deactivation slides the list out and drops the debug pages. The menuListItems list is shared by
 * creation, the effect resets and the motions, and isListSetupFinish decides which entry animation
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UniRx;


public class EtcRootViewController : MenuViewController
{
	[SerializeField] GameObject		listAnchor		= null;
	[SerializeField] tk2dUIScrollableArea	scrollArea				= null;
	[SerializeField] TextMesh		navigatorMessage	= null;
	[SerializeField] TextMesh		navigatorName		= null;
	[SerializeField] tk2dSprite		navigatorSprite		= null;
	[SerializeField] tk2dSprite		navigatorFaceSprite	= null;
	
	/// <summary>
	/// Slide animator found on listAnchor in Awake; it drives the cut-in on later activations and
	/// the cut-out on every deactivation.
	/// </summary>
	UISlideController slide	= null;
	
	
	/// <summary>
	/// Stays false until the first list motion has finished, so only the first activation runs
	/// Routine_MenuStart and later ones use the slide cut-in instead.
	/// </summary>
	bool isListSetupFinish		= false;
	
	
	List<MenuListItemController> menuListItems		= new List<MenuListItemController>();
	
	/// <summary>
	/// Kept so OnActivated can show badge counts or marks; actmissionItem and eventItem stay null
	/// when CreateList skipped them.
	/// </summary>
	MenuListItemController emblemItem		= null;
	MenuListItemController actmissionItem		= null;
	MenuListItemController eventItem		= null;
	
	/// <summary>
	/// Cursor and lazily filled cache for the theater debug page.
	/// </summary>
	int debug_storyIndex		= 0;
	TheaterStoryMasterModel[] debug_stories		= null;
	
	//===========================================================================
	#region System
	//===========================================================================
	
	void Awake(){
		// Runs before CreateList; the slide is looked up afterwards from the same listAnchor that
		// the items are created under.
		SettingNavigator();
		
		CreateList();
		
		if (this.slide == null) {
			this.slide	= GameObjectHelper.GetComponent<UISlideController>( listAnchor );
		}
	}
	
	public override void OnCreate() {
		// ヘッダー用クラスにタイトルを簡単にセットする処理はないので生成時に呼ぶ(Viewの切り替え時点でそうするかどうか)
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuHeader.SetTitle("other_icon_01");
	}
	
	
	public override void OnActivated( Action whenFinished ){
		// This is the same setting that decided in CreateList whether actmissionItem was created,
		// so the item is touched only when the setting still has that value.
		if( SettingManager.Instance.Settings.root_IsEnableActmission ){
			actmissionItem.ShowCount( UserManager.Instance.User.unreadActmissionCount );
		}
		
		emblemItem.ShowCount( UserManager.Instance.User.CountUnreadEmblems());
		
		// Pages are keyed by this gameObject and removed by RemovePages in OnDeactivated, so each
		// activation adds them fresh.
		DebugManager.Instance.AddPageWithSelect( gameObject, DrawDebugMenu_General);
		DebugManager.Instance.AddPage( gameObject, DrawDebugMenu_Theater);
		DebugManager.Instance.SetDebugMenuRectByRate( new Rect( 0.5f, 0f, 0.5f, 0.3f));
		
		// The item exists only when events were being shown at creation; the "!" mark depends on
		// the events that are open now, which is a different query.
		if( eventItem != null && SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsOpenNow().Count > 0 ){
			eventItem.ShowText( "!" );
		}
		
		// whenFinished is invoked before the entry animation starts, so the caller is not held up
		// by the coroutine.
		base.OnActivated( delegate{
			
			Util.Invoke( whenFinished );
			Observable.FromCoroutine( Routine_AfterActivated ).Subscribe();
			
		});
	}
	
	IEnumerator Routine_AfterActivated(){
		// Clears any leftover item effects before the list appears again.
		foreach( MenuListItemController item in menuListItems ){
			item.ResetEffect(false);
		}
		
		if( isListSetupFinish ){
			slide.StartCutin( new Vector3( 700.0f, 0.0f, 0.0f ), Constants.MenuInDuration, null, 0.0f );
		}
		
		// First entry only: input is locked while the staggered list motion plays, then the flag
		// is set so later activations take the slide branch above.
		if( ! isListSetupFinish ){
			InputManager.Instance.LockInput();
			IEnumerator routine = Routine_MenuStart();
			while( routine.MoveNext() ) yield return routine.Current;
			
			isListSetupFinish	= true;
			InputManager.Instance.UnlockInput();
		}
	}
	
	public override void OnDeactivated( Action whenFinished )
	{
		DebugManager.Instance.RemovePages( gameObject );
		
		// Mirror of the cut-in: the list moves by 700 on x over the out duration.
		slide.StartCutout( new Vector3( 700.0f, 0.0f, 0.0f ), Constants.MenuOutDuration, null, 0.0f );
		
		base.OnDeactivated( whenFinished );
	}
	
	public void SettingNavigator(){
		navigatorName.text		= SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster( 22000 );
		// The message text is wrapped by the helper with a width of 10 before display.
		navigatorMessage.text	= StringHelper.InsertReternForMultiLine( SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster( 22001 ), 10 );
		
		// スプライト設定
		string codeName		= "story_chara_004";
		// The face sprite is the navigator's code name with "_smile" appended, taken from the same
		// collection as the body sprite.
		string faceSprite = codeName + "_smile";
		string nomalCollection = ResourceHelper.GetNpcSpriteCollectionName( codeName );
		
		BundleSpriteSwitcher.AddComponentTo( navigatorSprite ).SwitchJust( nomalCollection, codeName );
		
		NpcMasterModel npcMaster	= SingletonMonoBehaviour<MasterManager>.Instance.GetNpcMaster( 4 );
		// The face offset comes from the faceX and faceY of NPC master entry 4, with z set to -1.
		navigatorFaceSprite.gameObject.transform.localPosition		= new Vector3( npcMaster.faceX, npcMaster.faceY, -1f );
		BundleSpriteSwitcher.AddComponentTo( navigatorFaceSprite ).SwitchJust( nomalCollection, faceSprite );
	}
	
	void CreateList(){
		
		const int itemHeight	= 120;
		const int itemWidth		= 800;
		
		// All three optional entries share one condition, Host.apple == 0, so they appear or hide
		// together.
		bool showCode			= SingletonMonoBehaviour<WWWManager>.Instance.Host.apple == 0;
		bool showReview			= SingletonMonoBehaviour<WWWManager>.Instance.Host.apple == 0;
		bool showInvite			= SingletonMonoBehaviour<WWWManager>.Instance.Host.apple == 0;
		
		// Starts at -1 and every add pre-increments it, so the factory receives indices 0, 1, 2
		// and so on with no gaps, even when optional items are skipped.
		int i	= -1;
		
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "ショップ", TriggerShop ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "ヘルプ", TriggerHelp ));
		
		// The same code is passed again in TriggerToCapture; the entry is added only when this
		// check returns 1.
		int RecommendPageCode = CaptureSdkHelper.CheckRecommendPage(CaptureCodeModel.getCodeFromSectoreId(0));
		
		if(RecommendPageCode == 1){
			menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "攻略情報", TriggerToCapture ));
		}
		
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "アイテム一覧", TriggerItem ));
		
		// The event and ranking entries both need at least one event being shown now, in addition
		// to their own page setting.
		if( SettingManager.Instance.Settings.root_EtcEventPageActive && SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsShowNow().Count > 0 ){
			MenuListItemController item = UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "イベント", TriggerEventView );
			eventItem	= item;
			
			menuListItems.Add( item );
		}
		
		if( SettingManager.Instance.Settings.root_EtcRankingPageActive && SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsShowNow().Count > 0 ){
			MenuListItemController item = UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "ランキング", TriggerRankingView );
			menuListItems.Add( item );
		}
		
		MenuListItemController emblems = UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "称号", TriggerEmblemView );
		emblemItem	= emblems;
		menuListItems.Add( emblems );
		
		if( SettingManager.Instance.Settings.root_IsEnableActmission ){
			var item = UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "チャレンジ", TriggerActmissionView );
			this.actmissionItem	= item;
			menuListItems.Add( item );
		}

		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "シナリオモード", TriggerScenarioMode ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "システム", TriggerSystemMenuView ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "その他", TriggerEtcView ));
		
		if( showCode ){
			menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "シリアルコード入力", TriggerCode ));
		}
		
		if( showReview	){
			menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "レビューを書く", TriggerReview ));
		}
		
		if( showInvite	){
			menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "招待", TriggerInvite ));
		}
		
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "タイトルへ戻る", TriggerToTitle ));
		
		// Only items whose gameObject is active count toward the scroll length; for example, 12
		// active items give 12 * 120 + 40 = 1480.
		int count		= 0;
		foreach( MenuListItemController item in menuListItems ){
			if( item.gameObject.activeSelf ){
				count++;
			}
		}
		scrollArea.ContentLength	= count * itemHeight + 40;
	}
	
	IEnumerator Routine_MenuStart(){
		// A pause of 0.2 seconds before the items animate in.
		yield return new WaitForSeconds( 0.2f );

		IEnumerator routine = Routine_ListMotion( menuListItems, listAnchor.transform, new Vector3( 0.0f, -90.0f, 0.0f ) );
		while( routine.MoveNext() ) yield return routine.Current;
	}
	
	void Update(){
		// While a dialog is hiding, every item's effect is reset on each frame, so no item keeps
		// its effect while the dialog closes.
		if( DialogManager.Instance.IsHiding ){
			foreach( MenuListItemController item in menuListItems ){
				item.ResetEffect(false);
			}
		}
	}
	
	#endregion
	#region Trigger

	void TriggerItem(){
		Navigation.PushView( MenuFactory.CreateAllUserItemBoxView );
	}
	
	void TriggerEmblemView(){
		Navigation.PushView( MenuFactory.CreateEmblemListView );
	}
	
	void TriggerActmissionView(){
		Navigation.PushView( MenuFactory.CreateActmissionListView );
	}
	
	void TriggerScenarioMode(){
		Navigation.PushView( MenuFactory.CreateScenarioModeView );
	}
	
	void TriggerSystemMenuView(){
		Navigation.PushView( MenuFactory.CreateSystemMenuView );
	}
	
	void TriggerEtcView(){
		Navigation.PushView( MenuFactory.CreateEtcView );
	}
	
	void TriggerShop(){
		Navigation.PushView( MenuFactory.CreateShopView );
	}
	
	void TriggerCode(){
		DialogHelper.ShowInputDialog(
			( serialCode	) => {
				
				// Sends the entered serial code. An AppException is swallowed into an empty
				// stream, so the subscriber and its success dialog run only when the request
				// succeeds.
				WWWHelper.CommonRequestWithRetryAndCancelStream<SerialCodeOperation, WWWModel>(
					( ope ) => {
						ope.Setup( serialCode );
					}
				).Catch(( Exceptions.AppException ex	) => {
					return Observable.Empty<WWWModel>();
				}).Subscribe(( res )=> {
					DialogHelper.ShowCommonDialog( TextHelper.Get( 22009), TextHelper.Get( 22011 ));
				});
			}
		);
	}
	
	void TriggerToTitle(){
		
		DialogManager.Instance.ShowYesNoDialog(
			TextHelper.Get( 22002 ),
			TextHelper.Get( 22003 ),
			() => {
				
				// The home result is cleared and input is locked before the reboot; input is not
				// unlocked here.
				SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
				
				InputManager.Instance.LockInput();
				GameRuleManager.Instance.Reboot();
			}
		);
	}
	
	void TriggerInvite(){
		
		DialogHelper.ShowInviteDialog(
			(inviteCode)=>{
				
				WWWHelper.CommonRequestWithRetryAndCancelStream<InviteCodeOperation, WWWModel>(
					( ope ) => {
						// Uses the YesNoOrTitle retry dialog type; closing the success dialog
						// clears the home result.
						ope.Setup (inviteCode, Types.RetryDialogType.YesNoOrTitle);
					}
				).Subscribe(( res ) => {
					DialogHelper.ShowCommonDialog( TextHelper.Get( 22016 ), TextHelper.Get( 22017 ),()=>{SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();});
				});
			}
		);
		
	}
	
	void TriggerHelp(){
		
		DialogManager.Instance.ShowHelpDialog();
	}
	
	void TriggerReview(){
		
		DialogHelper.ShowYesNo(
			TextHelper.Get( 22029 ),
			TextHelper.Get( 22030 ),
			(  ) => {
				// The review page opens on every confirmation as long as a URL is set, but the
				// request is sent only while reviewed is 0.
				if( SettingManager.Instance.appReviewUrl  != null ){
					
					Application.OpenURL( SettingManager.Instance.appReviewUrl );
					
					if(UserManager.Instance.User.reviewed == 0){
						WWWHelper.CommonRequestWithRetryAndCancelStream<ReviewOperation, WWWModel> (
							( ope ) => {
								ope.Setup (Types.RetryDialogType.YesNoOrTitle);
							}
						).Subscribe(( res ) => {
							DialogHelper.ShowCommonDialog(
								TextHelper.Get( 22031 ),
								TextHelper.Get( 22032 ),
								()=>{
									SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
								}
							);
							// Marked locally after the request succeeds, so later confirmations
							// open the page without sending the request again.
							UserManager.Instance.User.reviewed = 1;
						});
					}
				}
			},
			() => {}
		);
	}
	
	void TriggerToCapture(){
		CaptureSdkHelper.ShowRecommendPage( CaptureCodeModel.getCodeFromSectoreId(0) );
	}
	
	void TriggerEventView(){
		navigation.PushView( MenuFactory.CreateEventListView );
	}
	
	void TriggerRankingView(){
		navigation.PushView( MenuFactory.CreateCommonListView<RankingTopViewController> );
	}

	/// <summary>
	/// The debug URL is built from "debug/" plus the user's uid and opens either in a web-view
	/// dialog or in the external browser, with the screen sizes listed below.
	/// </summary>
	void DrawDebugMenu_General(){
		
		GUILayout.Label( "---- EtcRootView" );
		
		var page	= WWWHelper.UrlGenerator( "debug/" + GameRuleManager.Instance.Uid );
		if( GUILayout.Button( "Debug Page ( WebView )" ) ){
			DialogManager.Instance.ShowWebOpenDialog( page );
		}
		
		if( GUILayout.Button( "Debug Page ( Browser )" ) ){
			Application.OpenURL( page );
		}
		
		StringBuilder sb = new StringBuilder();
		sb.AppendLine( "NativeScreenSize: " + ScreenManager.Instance.NativeScreenSize );
		sb.AppendLine( "ScreenPixels: " + ScreenManager.Instance.ScreenPixels );
		
		GUILayout.Label( sb.ToString());
	}
	
	void DrawDebugMenu_Theater(){
		
		GUILayout.Label( "---- theater" );
		
		
		if( debug_stories == null ){
			// Filled once on the first draw from the theater story masters and reused afterwards.
			debug_stories	= CollectionHelper.ToArray<TheaterStoryMasterModel>( SingletonMonoBehaviour<MasterManager>.Instance.TheaterStoryMasters.Values );
		}
		
		if( debug_stories.Length <= 0 ){
			return;
		}
		
		// Taken before the index changes, so the id and the Show button in this frame refer to the
		// story that was selected before the click.
		TheaterStoryMasterModel curr	= debug_stories[ debug_storyIndex ];
		
		int diff	= GUILayoutHelper.SignButton2();
		if( diff != 0 ){
			debug_storyIndex	+= diff;
			
			// Wraps both ways: with 5 stories, stepping past 4 gives 0, and stepping below 0 gives
			// 4.
			if( debug_storyIndex >= debug_stories.Length ){
				debug_storyIndex	= 0;
			}
			
			if( debug_storyIndex < 0 ){
				debug_storyIndex	= debug_stories.Length - 1;
			}
		}
		
		StringBuilder sb = new StringBuilder();
		sb.AppendLine( "index: " + debug_storyIndex );
		sb.AppendLine( "id: " + curr.id );
		sb.AppendLine( "triggerType: " + curr.triggerType );
		
		GUILayout.Label( sb.ToString());
		
		if( GUILayout.Button( "Show" ) ){
			DialogManager.Instance.ShowTheaterDialog( curr.id );
		}
	}

	#endregion
}
