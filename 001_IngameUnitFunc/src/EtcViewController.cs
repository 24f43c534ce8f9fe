/*
 * Shows a fixed list of four document entries (terms, privacy policy, business notice and
 * credits), each opening a text viewer dialog from a pair of text ids. The list is created once in
 * Awake. On the first activation, input is locked while the list motion plays; later activations
 * and all deactivations slide the list in and out by 700 on x. The menuListItems list and the
 * isListSetupFinish flag are shared across these steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


public class EtcViewController : MenuViewController
{
	[SerializeField] GameObject		listAnchor		= null;
	
	UISlideController slide	= null;
	
	/// <summary>
	/// False until the first list motion finishes; it chooses between the first-time motion and the
	/// slide cut-in.
	/// </summary>
	bool isListSetupFinish		= false;
	
	
	List<MenuListItemController> menuListItems		= new List<MenuListItemController>();
	
	//===========================================================================
	#region System
	//===========================================================================
	
	void Awake(){
		CreateList();
		
		if (this.slide == null) {
			this.slide	= GameObjectHelper.GetComponent<UISlideController>( listAnchor );
		}
	}
	
	void CreateList(){
		
		const int itemWidth		= 800;
		
		int i	= -1;
		
		// Pre-incremented from -1, so the four items get indices 0 to 3.
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "利用規約", TriggerTerms ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "プライバシーポリシー", TriggerPrivacy ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "特定商取引に基づく表記", TriggerBusinessExposition ));
		menuListItems.Add( UIFactory.CreateMenuListItem( listAnchor, ++i, itemWidth, "クレジット", TriggerCredit ));

	}

	public override void OnActivated( Action whenFinished )
	{
		base.OnActivated(
			delegate{
				
				// whenFinished runs before the entry coroutine starts.
				Util.Invoke( whenFinished );
				Observable.FromCoroutine( Routine_AfterActivated ).Subscribe();
				
				
			}
		);
	}
	
	IEnumerator Routine_AfterActivated(){
		foreach( MenuListItemController item in menuListItems ){
			item.ResetEffect(false);
		}
		
		if( isListSetupFinish ){
			slide.StartCutin( new Vector3( 700.0f, 0.0f, 0.0f ), Constants.MenuInDuration, null, 0.0f );
		}
		
		// Input stays locked until the motion completes, then the flag switches later activations
		// to the cut-in.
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
		slide.StartCutout( new Vector3( 700.0f, 0.0f, 0.0f ), Constants.MenuOutDuration, null, 0.0f );
		
		base.OnDeactivated( whenFinished );
	}
	
	void Update(){
		if( DialogManager.Instance.IsHiding ){
			foreach( MenuListItemController item in menuListItems ){
				item.ResetEffect(false);
			}
		}
	}
	
	#endregion
	#region Trigger
	
	void TriggerTerms(){
		
		DialogManager.Instance.ShowTextViewerDialog(
			TextHelper.Get( 22021 ),
			TextHelper.Get( 22022 ),
			null,
			22
		);
	}
	
	void TriggerPrivacy(){
		
		DialogManager.Instance.ShowTextViewerDialog(
			TextHelper.Get( 22023 ),
			TextHelper.Get( 22024 ),
			null,
			22
		);
	}
	
	void TriggerBusinessExposition(){
		
		DialogManager.Instance.ShowTextViewerDialog(
			TextHelper.Get( 22025 ),
 			TextHelper.Get( 22026 ),
			null,
			22
		);
	}
	
	/// <summary>
	/// Unlike the other three entries, the credits viewer passes 35 and an extra true argument.
	/// </summary>
	void TriggerCredit(){
		
		DialogManager.Instance.ShowTextViewerDialog(
			TextHelper.Get( 22027 ),
 			TextHelper.Get( 22028 ),
			null,
			35,
			true
		);
	}
	
	void OnCreateHeader( GameObject menuHeaderObj ){
		
		MenuTitleCotroller titleCotroller	= GameObjectHelper.GetComponent<MenuTitleCotroller>( menuHeaderObj );
		// Sets the header title sprite and the back action, with an offset of -10.
		titleCotroller.Setup( "menu_sub_title_etc_02", TriggerBack, -10.0f );
	}
	
	IEnumerator Routine_MenuStart(){
		
		// Runs the list motion directly, with no pause before it.
		IEnumerator routine = Routine_ListMotion( menuListItems, listAnchor.transform, new Vector3( 0.0f, -90.0f, 0.0f ) );
		while( routine.MoveNext() ) yield return routine.Current;
	}

	#endregion
}
