/*
 * Shows a ticket draw dialog with a single-draw option and a ten-draw option, each shown either
 * usable or in a grayed shortage form. Setup decides which of the four button objects to show. It
 * looks at how many draws the held tickets cover and whether ten more units fit the unit box, and
 * it stores the three callbacks. The trigger methods pass the matching stored callback to
 * DialogManager.Hide. Awake must run before Setup, because Awake creates the callback array.
 */
using System;
using UnityEngine;

public class GachaTicketDialogController : DialogController {

	/* ==============================================================================
	 * SERIALIZE FIELD
	 * ============================================================================== */

	[SerializeField]
	private TextMesh text;

	[SerializeField]
	private GameObject gachaSingle;

	[SerializeField]
	private GameObject gachaMulti;

	[SerializeField]
	private GameObject shortageSingle;

	[SerializeField]
	private GameObject shortageMulti;

	[SerializeField]
	private TextMesh singlePrice;

	[SerializeField]
	private TextMesh singlePriceGray;

	[SerializeField]
	private TextMesh plurPrice;

	[SerializeField]
	private TextMesh plurPriceGray;

	[SerializeField]
	private TextMesh UnitMax;

	[SerializeField]
	private ShadowTextController title;

	/* ==============================================================================
	 * PRIVATE MEMBERS
	 * ============================================================================== */

	private Action[] whenButton;

	/* ==============================================================================
	 * MONOBEHAVIOUR
	 * ============================================================================== */

	private void Awake() {
		// The trigger methods fix the slots: 0 is the single draw, 1 the ten-draw and 2 cancel.
		this.whenButton = new Action[3];
	}

	public void Setup(string gachaTitle, string gachaText, string itemUnit, int gachaCost, int nowCount, Action whenDraw, Action whenPlurDraw, Action whenCancel) {
		this.title.Text = gachaTitle;
		// The text arrives with the literal sequence ¥n for line breaks, and each one becomes a
		// real newline.
		this.text.text	= gachaText.Replace("¥n", "\n");

		this.whenButton[0] = whenDraw;
		this.whenButton[1] = whenPlurDraw;
		this.whenButton[2] = whenCancel;

		// All four states are hidden first, so exactly one single-draw object and one multi-draw
		// object end up active.
		this.gachaSingle.SetActive(false);
		this.gachaMulti.SetActive(false);
		this.shortageSingle.SetActive(false);
		this.shortageMulti.SetActive(false);
		
		// This is the number of draws the tickets pay for, capped at 10 because only the
		// thresholds 1 and 10 are tested below. For example, a result of 8 enables the single draw
		// but leaves the ten-draw in its shortage form.
		int gachaCount = Mathf.Min(10, MathHelper.DivSafe(nowCount, gachaCost, 0));
		if (gachaCount < 1) {
			// 所持チケット不足
			this.shortageSingle.SetActive(true);
			this.singlePriceGray.text = string.Format(TextHelper.Get(19002), gachaCost, itemUnit);
		} else {
			// 所持チケット有り
			this.gachaSingle.SetActive(true);
			this.singlePrice.text = string.Format(TextHelper.Get(19002), gachaCost, itemUnit);
		}
		// The ten-draw is blocked either by fewer than 10 affordable draws or by a unit count plus
		// 10 that exceeds the box size. With 95 units in a box of 100, 105 > 100 blocks it even
		// with enough tickets.
		if (gachaCount < 10 || UserHelper.GetUnitCount() + 10 > UserHelper.GetUnitBox()) {
			// 所持チケット不足、あるいは、所持キング数10体オーバー
			this.shortageMulti.SetActive(true);
			this.plurPriceGray.text = string.Format(TextHelper.Get(19011), 10 * gachaCost, itemUnit);
			if (UserHelper.GetUnitCount() + 10 > UserHelper.GetUnitBox()) {
				this.UnitMax.text = TextHelper.Get(19012);
			} else {
				this.UnitMax.text = string.Empty;
			}
		} else {
			// 所持チケット有り
			this.gachaMulti.SetActive(true);
			this.plurPrice.text = string.Format(TextHelper.Get(19011), 10 * gachaCost, itemUnit);
		}
	}

	/* ==============================================================================
	 * UI TRIGGER
	 * ============================================================================== */

	private void TriggerDraw() {
		// A null callback makes this button do nothing and leaves the dialog open.
		if (this.whenButton[0] != null) {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(this.whenButton[0]);
		}
	}

	private void TriggerPlurDraw() {
		if (this.whenButton[1] != null) {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(this.whenButton[1]);
		}
	}

	private void TriggerCancel() {
		if (this.whenButton[2] != null) {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide(this.whenButton[2]);
		}
	}
}
