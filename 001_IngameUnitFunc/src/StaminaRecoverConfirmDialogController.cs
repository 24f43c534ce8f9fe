/*
 * Offers two ways to recover stamina, a recovery item or crystals, plus a close button. Awake
 * caches the labels, takes the two item count boxes from their nested prefabs, and sizes the
 * callback array. Setup fills the texts and counts, adds a tap handler to each button that hides
 * the dialog with that choice's callback, and greys any choice the user cannot afford.
 */
using System;
using UnityEngine;

// スタミナ回復アイテムを使用するか、クリスタルを使用するか選択して回復
public class StaminaRecoverConfirmDialogController : DialogController
{
	// どのボタンを使っているか
	const int RecoverItem = 0;
	/// <summary>
	/// These constants index uiItemCountBox, uiItemCountBoxPrefab and buttonObjs alike, so all
	/// three arrays must keep this order.
	/// </summary>
	const int Crystal = 1;

	/*****************************************
	**                Types                 **
	*****************************************/
	#region Types

	#endregion Types

	/*****************************************
	**               Variable               **
	*****************************************/
	#region Field

	// タイトル(ストーリー名)用オブジェクト
	[SerializeField]
	private GameObject titleObj;

	[SerializeField]
	private GameObject[] uiItemCountBoxes;

	private ShadowTextController titleLabel;
	private UIItemCountBox[] uiItemCountBox;

	[SerializeField]
	private PrefabInPrefab[] uiItemCountBoxPrefab;

	// 説明用オブジェクト
	[SerializeField]
	private GameObject explainObj;
	private TextMeshController explainLabel;

	// ボタン群
	[SerializeField]
	private GameObject[] buttonObjs;

	private Action[] whenButton;

	#endregion Field


	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	protected override void Awake()
	{
		base.Awake();

		titleObj.GetComponent(out titleLabel);
		explainObj.GetComponent(out explainLabel);

		// The array is sized from uiItemCountBoxes but filled from uiItemCountBoxPrefab, so both
		// need at least two entries.
		uiItemCountBox = new UIItemCountBox[uiItemCountBoxes.Length];
		uiItemCountBox[RecoverItem] = uiItemCountBoxPrefab[RecoverItem].GetComponentFromChild<UIItemCountBox>();
		uiItemCountBox[Crystal] = uiItemCountBoxPrefab[Crystal].GetComponentFromChild<UIItemCountBox>();

		this.whenButton = new Action[this.buttonObjs.Length];
	}


	public void Setup(string title, string explain,Action whenItem , Action whenCrystal,Action whenClose)
	{
		titleLabel.Text = title;
		explainLabel.Text = explain;
		// クリスタル
		uiItemCountBox[Crystal].ItemCount = SingletonMonoBehaviour<UserManager>.Instance.User.gem;
		// The crystal box shows the user's gem count with the sprite of item master 1; the box
		// below uses item 14 for both count and sprite.
		uiItemCountBox[Crystal].ItemSpriteName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(1).SpriteName;
		
		// 回復アイテム
		uiItemCountBox[RecoverItem].ItemCount = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(14);
		uiItemCountBox[RecoverItem].ItemSpriteName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(14).SpriteName;

		// ボタン設定
		var uiItem = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.buttonObjs[RecoverItem]);
		// Each handler is added with +=, so calling Setup again adds a further hide per tap.
		uiItem.onClick += () => { DialogManager.Instance.Hide(whenItem); };

		var uiCrystal = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.buttonObjs[Crystal]);
		uiCrystal.onClick += () => { DialogManager.Instance.Hide(whenCrystal); };

		// The close button is always the last entry of buttonObjs, whatever its length.
		var uiButton = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.buttonObjs[this.buttonObjs.Length - 1]);
		uiButton.onClick += () => { DialogManager.Instance.Hide(whenClose); };

		// A count of zero or less greys the item button.
		if (uiItemCountBox[RecoverItem].ItemCount <= 0)
		{
			GameObjectHelper.GetComponent<UIButtonGrayout>(this.buttonObjs[RecoverItem]).Grayout(true);
		}
		// Greyed when the crystal cost in settings is above the user's gems: a cost of 5 with 3
		// gems greys it, while 5 with 5 does not.
		if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.stamina_RecoverGem > SingletonMonoBehaviour<UserManager>.Instance.User.gem)
		{
			GameObjectHelper.GetComponent<UIButtonGrayout>(this.buttonObjs[Crystal]).Grayout(true);
		}
	}

	#endregion Function
}

// EOF
