using System.Collections;
using UnityEngine;

/// <summary>
/// The skill cut-in: the unit's picture sweeping across the screen with the skill's name. Load
/// builds it for a unit and a skill and starts the animation; when that is over the cut-in
/// destroys its object, which also ends the effect container holding it.
/// </summary>
public class IngameCutinController : MonoBehaviour
{
	[SerializeField]
	Transform unitAnchor;
	[SerializeField]
	tk2dTextMesh skillNameText;
	[SerializeField]
	tk2dTextMesh unitNameText;
	[SerializeField]
	Animation cutinAnimation;

	/// <summary>
	/// How long the cut-in stays at least, and the whole time when it has no animation.
	/// </summary>
	[SerializeField]
	float showSec = 1.2f;

	/// <summary>
	/// A looping animation never ends by itself, so the cut-in goes after this at the latest.
	/// </summary>
	const float MaxShowSec = 5f;

	bool isShowing;
	float shownSec;

	public IEnumerator Load(IUnitWithLvModel unit, UnitActMasterModel sAct)
	{
		this.isShowing = false;
		var anchor = (this.unitAnchor != null) ? this.unitAnchor : this.transform;

		var master = SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(unit.UnitId);
		if (master != null)
		{
			var picture = UIFactory.CreateUnitThumbnail(master);
			if (picture != null)
			{
				picture.transform.SetParent(anchor);
				picture.transform.ResetLocal();
				var scale = master.Img.CutinScale;
				// The offset is scaled with the picture, so it stays in proportion.
				picture.transform.SetLocalPositionXY(master.Img.CutinOffset * scale);
				picture.transform.SetLocalScale(scale);
				GameObjectHelper.SetLayerRecursively(picture, this.gameObject.layer);
			}
		}

		if (this.unitNameText != null)
		{
			this.unitNameText.text = unit.Name;
		}
		if (this.skillNameText != null)
		{
			this.skillNameText.text = (sAct != null) ? sAct.name : string.Empty;
		}

		// One frame for the picture to settle before it shows.
		yield return null;

		var anim = (this.cutinAnimation != null) ? this.cutinAnimation : GetComponent<Animation>();
		if (anim != null)
		{
			anim.Play();
		}
		this.shownSec = 0f;
		this.isShowing = true;
	}

	void Update()
	{
		if (!this.isShowing)
		{
			return;
		}
		this.shownSec += Time.deltaTime;

		var anim = (this.cutinAnimation != null) ? this.cutinAnimation : GetComponent<Animation>();
		var isAnimating = anim != null && anim.isPlaying;
		if ((this.showSec <= this.shownSec && !isAnimating) || MaxShowSec <= this.shownSec)
		{
			this.isShowing = false;
			Destroy(this.gameObject);
		}
	}
}
