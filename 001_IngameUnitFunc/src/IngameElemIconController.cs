/*
 * Shows one element matchup icon on a unit, either weak or advantage, and plays its animation.
 * Each setter hides the other icon and resets colors, anchor position and scales through
 * RefreshIcon. It then plays the hit or the normal clip. SetAnchorPosition picks the resting
 * anchor offset from the unit size, and RefreshIcon puts the anchor back there.
 */
using UnityEngine;

public class IngameElemIconController : MonoBehaviour {
	[SerializeField] private GameObject anchorObj;
	[SerializeField] private GameObject weakIcon;
	[SerializeField] private GameObject advantageIcon;
	private Animation weakIconAnimation;
	private Animation advantageIconAnimation;
	[SerializeField] private IngameColorAnimController[] iconColors;

	/// <summary>
	/// Resting anchor offset; it stays zero until SetAnchorPosition runs, so the RefreshIcon call
	/// in Awake puts the anchor at the origin.
	/// </summary>
	private Vector3 iconLocalPos;

	private void Awake() {
		this.weakIconAnimation = this.weakIcon.GetComponent<Animation>();
		this.advantageIconAnimation = this.advantageIcon.GetComponent<Animation>();

		this.RefreshIcon();
	}

	public void SetWeakElemIcon(bool isBattle) {
		this.advantageIcon.SetActive(false);
		if (!this.weakIcon.activeSelf) {
			this.weakIcon.SetActive(true);
		}

		this.RefreshIcon();

		string animName = string.Empty;
		if (isBattle) {
			// In battle the anchor is moved to zero after RefreshIcon restored the stored offset,
			// so the hit clip plays from the origin.
			this.anchorObj.transform.localPosition = Vector3.zero;
			animName = "elem_icon_weak_hit";
		}
		else {
			animName = "elem_icon_weak_normal";
		}

		weakIconAnimation.Play(animName);
	}

	public void SetAdvantageElemIcon(bool isBattle) {
		this.weakIcon.SetActive(false);
		if (!this.advantageIcon.activeSelf) {
			this.advantageIcon.SetActive(true);
		}
		this.RefreshIcon();

		string animName = string.Empty;
		if (isBattle) {
			this.anchorObj.transform.localPosition = Vector3.zero;
			animName = "elem_icon_advantage_hit";
		}
		else {
			animName = "elem_icon_advantage_normal";
		}

		advantageIconAnimation.Play(animName);
	}

	private void RefreshIcon() {
		for (int i = 0; i < this.iconColors.Length; i++) {
			this.iconColors[i].Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}

		this.anchorObj.transform.localPosition = this.iconLocalPos;
		this.weakIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		this.advantageIcon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	public void SetAnchorPosition(Vector2I unitSize) {
		int unitMax = VectorHelper.GetAbsMax(unitSize);
		Vector3 localPos = new Vector3(0.0f, 0.0f, 0.0f);
		// A value of 2 or more from GetAbsMax selects the larger offset (-80, 80); anything
		// smaller gets (-50, 40).
		if (unitMax >= 2) {
			localPos = new Vector3(-80.0f, 80.0f, 0.0f);
		}
		else {
			localPos = new Vector3(-50.0f, 40.0f, 0.0f);
		}

		this.iconLocalPos = localPos;
		this.anchorObj.transform.localPosition = localPos;
	}
}
