/*
 * Shows a home shortcut dialog with an optional banner and a fixed set of buttons that
 * AddShortcutAction fills in order. Setup must run first. It makes the background button close the
 * dialog and looks up the banner button and sprite that SetBanner later uses, leaving the banner
 * blank and untouchable. Every button closes the dialog through DialogManager.Hide, passing its
 * action when it has one.
 */
using UnityEngine;

public class HomeShortcutDialogController : DialogController {

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */

	[SerializeField]
	private GameObject screenBtnObj;

	[SerializeField]
	private TextMeshController windowLabel;
	
	[SerializeField]
	private GameObject[] btnObjs;

	/// <summary>
	/// This is the next free slot in btnObjs, and AddShortcutAction advances it.
	/// </summary>
	private int index;

	[SerializeField]
	private GameObject bannerBtnObj;

	private UITouchController bannerBtn;

	[SerializeField]
	private GameObject bannerSpriteObj;

	private tk2dBaseSprite bannerSprite;

	private BundleSpriteSwitcher bannerSpriteSwitcher;

	public void Setup () {
		this.index = 0;


		this.screenBtnObj.GetComponentWithAssert<UITouchController>().onClick += () => {
			this.TriggerClose();
		};

		// バナー
		this.bannerBtn = this.bannerBtnObj.GetComponentWithAssert<UITouchController>();
		this.bannerSprite = this.bannerSpriteObj.GetComponentWithAssert<tk2dBaseSprite>();
		this.bannerSpriteSwitcher = BundleSpriteSwitcher.AddComponentTo(this.bannerSprite);

		bannerBtn.enabled = false;

		// The banner stays empty and disabled unless SetBanner is given a nonzero id.
		bannerSpriteSwitcher.SwitchEmpty();
	}

	public void AddShortcutAction (string buttonName, System.Action whenButton) {
		// Calls beyond the number of button slots are ignored, so a fourth action with three slots
		// is dropped.
		if (this.index >= this.btnObjs.Length) {
			return;
		}

		UITouchController uiTouch = this.btnObjs[this.index].GetComponentWithAssert<UITouchController>();
		TextMeshController textMesh = GameObjectHelper.GetComponentInChildren<TextMeshController>(this.btnObjs[this.index]);
		OutlineTextController outlineText = textMesh.gameObject.GetComponent<OutlineTextController>();

		uiTouch.onClick += () => {
			this.TriggerClose(whenButton);
		};

		// The label is set on both the text mesh and its outline component so the two show the
		// same text.
		textMesh.Text = buttonName;
		outlineText.Text = buttonName;

		this.index++;
	}

	public void SetBanner (HomeOperation.HomeBannerModel bannerModel, System.Action whenBanner) {
		// A zero bannerId means no banner, so the blank, disabled state from Setup is kept.
		if (bannerModel.bannerId == 0) {
			return;
		}

		string imageName = ResourceHelper.GetHomeBannerName(bannerModel.bannerId);

		bannerSpriteSwitcher.SwitchForSingleSprite(imageName);

		bannerBtn.onClick += () => {
			this.TriggerClose(whenBanner);
		};
		
		bannerBtn.enabled = true;
	}


	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */

	private void TriggerClose(System.Action whenClose = null) {
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(whenClose);
	}
}
