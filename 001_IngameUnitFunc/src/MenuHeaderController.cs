/*
 * Animates the menu title sprite when the title changes. SetTitle records the next sprite name.
 * Update then lowers progress to 0, which slides the sprite out to x = 200, swaps the sprite, and
 * raises progress back to 1, which brings it to x = 0. The sprite's x position is
 * cos(progress·π/2)·200.
 */
using UnityEngine;

/// <summary>
/// メニュータイトル制御申請
/// </summary>
public class MenuHeaderController : MonoBehaviour {

	/// <summary>
	/// タイトルオブジェクト
	/// </summary>
	[SerializeField]
	private GameObject titleObj;

	/// <summary>
	/// Cached in Awake, so SetTitle depends on Awake having run.
	/// </summary>
	private PrefabInPrefab titlePrefab;

	private tk2dSprite titleSprite;

	/// <summary>
	/// titleName is the sprite shown now. titleNameNext is the pending name, and it is emptied once
	/// the slide-in completes.
	/// </summary>
	private string titleName = string.Empty;
	private string titleNameNext = string.Empty;

	private float progress = 0.0f;

	/// <summary>
	/// Seconds for progress to move the whole distance between 0 and 1.
	/// </summary>
	private float durationTotal = 0.2f;

	private void Awake () {

		this.titlePrefab = GameObjectHelper.GetComponent<PrefabInPrefab>(this.titleObj);
	}

	private void Update () {
		if (this.titleSprite == null || !this.titleSprite.gameObject.activeSelf) {
			return;
		}

		if (string.IsNullOrEmpty(this.titleNameNext)) {
			return;
		}

		if (this.titleName != this.titleNameNext) {
			// Slides out first; the sprite is swapped only once progress reaches exactly 0.
			this.progress = Mathf.Max(this.progress - Time.deltaTime / this.durationTotal, 0.0f);
			if (this.progress == 0.0f) {
				this.titleName = this.titleNameNext;
				this.titleSprite.SetSprite(this.titleNameNext);
			}
		} else {
			// Slides back in after the swap, then clears the pending name, which stops Update
			// until the next SetTitle.
			this.progress = Mathf.Min(this.progress + Time.deltaTime / this.durationTotal, 1.0f);
			if (this.progress == 1.0f) {
				this.titleNameNext = string.Empty;
			}
		}

		this.UpdatePosition();
	}


	/// <summary>
	/// タイトル名設定
	/// </summary>
	/// <param name="name"> 名前 </param>
	public void SetTitle (string name) {

		// The title sprite is looked up again on each call from the nested prefab's status panel.
		this.titleSprite = this.titlePrefab.GetComponentFromChild<UserStatusPanelController>().TitleSprite;

		this.titleNameNext = name;
		this.titleSprite.gameObject.SetActive(true);

		this.UpdatePosition();
	}

	/// <summary>
	/// 文字の移動位置更新
	/// </summary>
	private void UpdatePosition () {

		if (this.titleSprite == null || !this.titleSprite.gameObject.activeSelf) {
			return;
		}

		// Progress 1 gives x = 0, 0.5 gives about 141, and 0 gives 200.
		TransformHelper.SetLocalPositionX(this.titleSprite.gameObject.transform, Mathf.Cos(this.progress * Mathf.PI / 2.0f) * 200.0f);
	}
}
