/*
 * Shows a player's data inheritance ID and code, with explanation texts and the code's creation
 * and expiry times. Awake finds the text controllers, Setup writes everything from the given
 * model, and the close trigger only hides the dialog.
 */
using System;
using UnityEngine;

using DynamicObject = System.Object;

public class InheritDialogController : DialogController {

	/* ==============================================================================
	 * CONSTANT MEMBERS
	 * ============================================================================== */
	private const int inviteLimitValue = 20;

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */

	[SerializeField] GameObject inheritIdObj;
	[SerializeField] GameObject inheritCodeObj;

	private TextMeshController inheritId;
	private TextMeshController inheritCode;

	[SerializeField] GameObject[] explainObjList;

	private TextMeshController[] explainList;
	
	private Action onCloase;

	private bool isLiftUp;
	
	/* ==============================================================================
	 * MONOBEHAVIOUR
	 * ============================================================================== */
	private void Awake() {
		this.inheritIdObj.GetComponent<TextMeshController>( out this.inheritId );
		this.inheritCodeObj.GetComponent<TextMeshController>( out this.inheritCode );
		
		// explainList mirrors explainObjList index for index. Setup writes indices 0 to 9, so ten
		// objects are needed.
		this.explainList = new TextMeshController[ this.explainObjList.Length ];
		for( int i = 0; i < this.explainObjList.Length; ++i ) {
			this.explainObjList[ i ].GetComponent<TextMeshController>( out this.explainList[ i ] );
		}
	}
	
	public void Setup( PlayerDataInheritBaseModel inherit ) {
		this.inheritId.Text = inherit.inheritId.ToString();
		this.inheritCode.Text = inherit.inheritCode;
		
		explainList[0].Text			= TextHelper.Get( 22035 );
		explainList[1].Text			= TextHelper.Get( 22036 );
		explainList[2].Text			= TextHelper.Get( 22037 );
		explainList[3].Text			= TextHelper.Get( 22038 );
		// Slots 4 and 5 hold times rather than fixed text: the model's creation time, and that
		// time moved forward by the root_Inherit_Limit setting in days.
		explainList[4].Text			= inherit.createAt.ToYMDHMS();
		// For example, with a limit of 30, a creation time of noon on day 1 gives noon on day 31,
		// because the time of day is kept.
		explainList[5].Text			= inherit.createAt.AddDays( SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_Inherit_Limit ).ToYMDHMS();
		explainList[6].Text			= TextHelper.Get( 22039 );
		explainList[7].Text			= TextHelper.Get( 22040 );
		explainList[8].Text			= TextHelper.Get( 22041 );
		explainList[9].Text			= TextHelper.Get( 22042 );
	}
	
	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	
	private	void TriggerClose() {
		// An empty delegate is passed to Hide instead of null, so no follow-up action runs.
		SingletonMonoBehaviour<DialogManager>.Instance.Hide( delegate() {
		} );
	}
}
