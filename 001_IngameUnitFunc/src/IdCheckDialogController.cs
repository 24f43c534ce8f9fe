/*
 * Shows the player's display ID in a dialog whose only action is to close.
 */
using UnityEngine;

public class IdCheckDialogController : DialogController {
	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */
	[SerializeField]
	private TextMeshController title;

	[SerializeField]
	private TextMeshController explain;

	[SerializeField]
	private TextMesh myIdLabel;

	private void Awake() {
		title.Text			= TextHelper.Get( 22005 );
		explain.Text		= TextHelper.Get( 22006 );
		// Adding 1000000000 pads the parsed ID to ten digits before grouping, and Remove(0, 2)
		// then drops the leading "1,". For example, 12345 becomes 1,000,012,345 and then
		// 000,012,345 with comma grouping. DisplayId must parse as an int.
		myIdLabel.text		= string.Format("{0:#,0}", ( 1000000000 + int.Parse( SingletonMonoBehaviour<UserManager>.Instance.DisplayId ) ) ).Remove( 0, 2 );
	}

	public void Setup () {
	}

	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	
	private void TriggerClose() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(null);
	}
}
