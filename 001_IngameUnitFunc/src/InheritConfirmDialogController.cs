/*
 * Shows a confirmation dialog for data inheritance, with six explanation texts and three actions.
 * Awake collects a text controller for each explain object and creates the three-slot callback
 * array. Setup fills the texts and stores the callbacks, and the use, help and close triggers pass
 * those callbacks to DialogManager.Hide.
 */
using System;
using UnityEngine;

using DynamicObject = System.Object;

public class InheritConfirmDialogController : DialogController {

	/* ==============================================================================
	 * CONSTANT MEMBERS
	 * ============================================================================== */
	private const int inviteLimitValue = 20;

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */


	[SerializeField] GameObject[] explainObjList;

	private TextMeshController[] explainList;
	
	Action[]	whenButton;

	private bool isLiftUp;
	
	/* ==============================================================================
	 * MONOBEHAVIOUR
	 * ============================================================================== */
	private void Awake() {
		// explainList mirrors explainObjList index for index.
		this.explainList = new TextMeshController[ this.explainObjList.Length ];
		for( int i = 0; i < this.explainObjList.Length; ++i ) {
			this.explainObjList[ i ].GetComponent<TextMeshController>( out this.explainList[ i ] );
		}

		// The slots are 0 for use, 1 for help and 2 for close.
		this.whenButton			= new Action[ 3 ];
	}
	
	public void Setup( Action whenUse, Action whenHelp, Action whenClose ) {		

		// Setup writes indices 0 to 5, so at least six explain objects must be assigned or this
		// throws IndexOutOfRangeException.
		explainList[0].Text		= TextHelper.Get( 11013 );
		explainList[1].Text		= TextHelper.Get( 11014 );
		explainList[2].Text		= TextHelper.Get( 11015 );
		explainList[3].Text		= TextHelper.Get( 11016 );
		explainList[4].Text		= TextHelper.Get( 11017 );
		explainList[5].Text		= TextHelper.Get( 11018 );
		
		this.whenButton[0]		= whenUse;
		this.whenButton[1]		= whenHelp;
		this.whenButton[2]		= whenClose;
	}
	
	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	
	private	void TriggerUse() {
		// There is no null check here, so the stored callback is passed to Hide as it is.
		SingletonMonoBehaviour<DialogManager>.Instance.Hide( this.whenButton[0] );
	}
	
	private	void TriggerHelp() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide( this.whenButton[1] );
	}
	
	private	void TriggerClose() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide( this.whenButton[2] );
	}
}
