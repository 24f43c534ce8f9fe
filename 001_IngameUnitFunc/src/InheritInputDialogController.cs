/*
 * Collects an inheritance ID and code from two text inputs and hands them to a submit callback.
 * Each input's change handler strips disallowed characters and writes the filtered text back when
 * something was removed. The handler then enables the submit button only when both fields hold
 * text. Update raises the dialog while either input has focus and puts it back when neither does.
 * Setup must run to store the callbacks and to start with submit disabled.
 */
using UnityEngine;

using DynamicObject = System.Object;
using System.Text.RegularExpressions;
using System;

public class InheritInputDialogController : DialogController {

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */
	[SerializeField] GameObject[] explainObjList;

	private TextMeshController[] explainList;

	[SerializeField] GameObject idInputObj;
	[SerializeField] GameObject idTextObj;
	private tk2dUITextInput idInput;
	private TextMeshController idText;

	[SerializeField] GameObject codeInputObj;
	[SerializeField] GameObject codeTextObj;
	private tk2dUITextInput codeInput;
	private TextMeshController codeText;

	[SerializeField] GameObject submitButtonObj;
	
	ColoredObjectCollection submitButtonColor;
	
	private	System.Action<string, string> onSubmit;
	private	System.Action onCanceled;

	private bool isLiftUp;
	
	/* ==============================================================================
	 * MONOBEHAVIOUR
	 * ============================================================================== */
	private void Awake() {
		this.idInputObj.GetComponent<tk2dUITextInput>( out this.idInput );
		this.codeInputObj.GetComponent<tk2dUITextInput>( out this.codeInput );

		this.idTextObj.GetComponent<TextMeshController>( out this.idText );
		this.codeTextObj.GetComponent<TextMeshController>( out this.codeText );
		
		idInput.OnTextChange = this.OnTextChangeID;
		// The ID accepts only digits and the code accepts letters and digits, and each keyboard
		// type matches its filter.
		idInput.KeyboardType = TouchScreenKeyboardType.NumberPad;

		codeInput.OnTextChange = this.OnTextChangeCode;
		codeInput.KeyboardType = TouchScreenKeyboardType.ASCIICapable;
		
		// ボタンの色
		submitButtonColor = this.submitButtonObj.GetOrAddComponent<ColoredObjectCollection>();

		this.explainList = new TextMeshController[ this.explainObjList.Length ];
		for( int i = 0; i < this.explainObjList.Length; ++i ) {
			this.explainObjList[ i ].GetComponent<TextMeshController>( out this.explainList[ i ] );
		}
	}

	private void Update() {
		// The ID field lifts the dialog by 100 units and the code field by 200. The lift happens
		// only once while isLiftUp is set, so moving focus straight from the ID to the code keeps
		// the 100 offset.
		if (idInput.IsFocus) {
			InputObjectLiftUp(100f);
		} else if (codeInput.IsFocus) {
			InputObjectLiftUp(200f);
		} else {
			InputObjectLiftDown();
		}
	}
	
	public void Setup( Action<string, string> _onSubmit, Action _onCanceled ) {
		this.onSubmit					= _onSubmit;
		this.onCanceled					= _onCanceled;
		
		this.SetButtonEnable( false );

		explainList[0].Text				= TextHelper.Get( 11019 );
		explainList[1].Text				= TextHelper.Get( 11020 );
		explainList[2].Text				= TextHelper.Get( 11021 );
	}

	private void OnTextChangeID( tk2dUITextInput ti ) {
		Regex reg = new Regex(@"[^0-9]");
		// For example, 12a3 becomes 123 in the display text and, since it differs from the input,
		// is written back to the input.
		if( string.IsNullOrEmpty( ti.Text ) ) {
			idText.Text = string.Empty;
		} else {
			idText.Text = reg.Replace( ti.Text, string.Empty );
			
			if( string.Compare( ti.Text, idText.Text ) != 0 ) {
				idInput.Text = idText.Text;
			}
		}
		// Submit needs both displayed texts to be nonempty. The other field's last value is
		// reused, so clearing either field disables the button.
		this.SetButtonEnable( !string.IsNullOrEmpty( idText.Text ) && !string.IsNullOrEmpty( codeText.Text ) );
	}

	private void OnTextChangeCode( tk2dUITextInput ti ) {
		// Removes anything that is not an ASCII letter or digit, so ab-C1 becomes abC1.
		Regex reg = new Regex(@"[^0-9a-zA-Z]");
		
		if( string.IsNullOrEmpty( ti.Text ) ) {
			codeText.Text = string.Empty;
		} else {
			codeText.Text = reg.Replace( ti.Text, string.Empty );

			if( string.Compare( ti.Text, codeText.Text ) != 0 ) {
				codeInput.Text = codeText.Text;
			}
		}
		this.SetButtonEnable( !string.IsNullOrEmpty( idText.Text ) && !string.IsNullOrEmpty( codeText.Text ) );
	}
	
	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	
	private	void TriggerCancel() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(this.onCanceled);
	}
	private	void TriggerSubmit() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
			// The input texts are read in the Hide callback, and any stripped characters have
			// already been written back into them.
			Util.Invoke( this.onSubmit, this.idInput.Text, this.codeInput.Text );
		});
	}
	
	
	private	void SetButtonEnable( bool enable ) {
		this.submitButtonColor.SetColor( enable ? Constants.Colors.ActiveColor : Constants.Colors.DeactiveColor );
		// Turning the collider off is what keeps the disabled button from being touched, while the
		// color only shows the state.
		this.submitButtonObj.GetComponent<Collider>().enabled = enable;
	}
	
	
	private void InputObjectLiftUp(float f) {
		if (!this.isLiftUp) {
			this.gameObject.transform.localPosition += Vector3.up * f;
			this.isLiftUp = true;
		}
	}
	
	private void InputObjectLiftDown() {
		if (this.isLiftUp) {
			// Resets to the local origin instead of subtracting the lift, so the dialog is assumed
			// to rest at localPosition zero.
			this.gameObject.transform.localPosition = Vector3.zero;
			this.isLiftUp = false;
		}
	}
}
