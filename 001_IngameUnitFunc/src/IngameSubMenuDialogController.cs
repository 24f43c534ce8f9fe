/*
 * Shows the in-game submenu, with battle log, option, retire and suspend buttons wired in Awake.
 * Setup stores the retire and suspend callbacks. Each button hides this menu and opens another
 * dialog. Every way back calls DialogManager.ShowIngameSubMenuDialog with the same two callbacks,
 * so the menu reappears ready for the same actions. The stored callback runs only when the player
 * confirms Yes in the retire or suspend prompt.
 */
using UnityEngine;

public class IngameSubMenuDialogController : DialogController {

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */

	[SerializeField]
	private TextMeshController title;

	/// <summary>
	/// These are kept so that every return path can reopen the submenu with them.
	/// </summary>
	private System.Action whenRetire;
	private System.Action whenSuspend;
	
	[SerializeField]
	private GameObject logBtnObj;
	
	[SerializeField]
	private GameObject optionBtnObj;
	
	[SerializeField]
	private GameObject retireBtnObj;
	
	[SerializeField]
	private GameObject breakBtnObj;
	
	/* ==============================================================================
	 * PRIVATE MEMBERS
	 * ============================================================================== */
	// ボタンから派生するイベントのハンドラ
	private UITouchController logBtn;
	private UITouchController optionBtn;
	private UITouchController retireBtn;
	private UITouchController breakBtn;

	/* ==============================================================================
	 * MONOBEHAVIOUR
	 * ============================================================================== */
	private void Awake () {
		this.logBtn = this.logBtnObj.GetComponentWithAssert<UITouchController>();
		this.optionBtn = this.optionBtnObj.GetComponentWithAssert<UITouchController>();
		this.retireBtn = this.retireBtnObj.GetComponentWithAssert<UITouchController>();
		this.breakBtn = this.breakBtnObj.GetComponentWithAssert<UITouchController>();

		logBtn.onClick += this.TriggerBattleLog;
		optionBtn.onClick += this.TriggerOption;
		retireBtn.onClick += this.TriggerRetire;
		breakBtn.onClick += this.TriggerSuspend;
	}
	
	/// <summary>
	/// This override is empty and does not call base.OnDisappear, so whatever the base class does
	/// on disappearing is skipped for this dialog.
	/// </summary>
	public override void OnDisappear () {
	}
	
	/* ==============================================================================
	 * DIALOG PUBLIC
	 * ============================================================================== */
	
	public void Setup (System.Action _whenRetire, System.Action _whenSuspend) {		
		this.title.Text = TextHelper.Get(15000);
		
		whenRetire	= _whenRetire;
		whenSuspend	= _whenSuspend;
	}
	
	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */
	
	private void TriggerBattleLog() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
			// The callback passed to ShowIngameBattleLogDialog reopens this submenu and carries
			// the stored callbacks along.
			SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameBattleLogDialog(delegate() {
				SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameSubMenuDialog(this.whenRetire, this.whenSuspend);
			});			
		});
	}
	
	private void TriggerOption() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
			SingletonMonoBehaviour<DialogManager>.Instance.ShowOptionDialog(delegate() {
				SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameSubMenuDialog(this.whenRetire, this.whenSuspend);
				// オプションを閉じた後にスピードを反映させる.
				IngameSceneController.Instance.hud.RefleshSpeedBtnSprite();
				// The move type sprite is refreshed too, for the same reason.
				IngameSceneController.Instance.hud.RefleshMoveTypeBtnSprite();
			});
		});
	}
	
	private void TriggerRetire() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
			string title = TextHelper.Get(15001);
			string explain = TextHelper.Get(15002);
			
			// Yes runs the retire callback and does not reopen the menu, while No goes back to the
			// submenu.
			SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(title, explain, delegate() {
				Util.Invoke(this.whenRetire);
			}, delegate() {
					SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameSubMenuDialog(this.whenRetire, this.whenSuspend);
			}, true);
		});
	}
	
	private void TriggerSuspend() {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate() {
			string title = TextHelper.Get(15124);
			string explain = TextHelper.Get(15125);
			
			// This follows the same flow as retire with the suspend texts: Yes runs whenSuspend
			// and No reopens the submenu.
			SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(title, explain, delegate() {
				Util.Invoke(this.whenSuspend);
			}, delegate() {
				SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameSubMenuDialog(this.whenRetire, this.whenSuspend);
			}, true);
		});
	}
	
	private void TriggerClose() {
		// Hides the menu with no follow-up action, so neither stored callback runs.
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(null);
	}
}
