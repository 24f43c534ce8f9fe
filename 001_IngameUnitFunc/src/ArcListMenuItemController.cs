/*
 * One item on the arc menu. Setup fills in its title, button image, depth and callbacks.
 * SetArcPositions fixes which slice of the shared curve it travels, and UpdatePosition, driven by
 * the menu each frame, places it on that slice through SeeNavigationFunc. Awake expects Button to
 * carry both a tk2dSprite and a UITouchController.
 */
using UnityEngine;
using System;

/**
 * データリストの要素のコントロール
 */
public class ArcListMenuItemController : MonoBehaviour {
	[SerializeField] TextMesh ItemTitle;													//!< 項目のタイトル
	[SerializeField] GameObject Button;														//!< ボタンのGameObject
	
	tk2dSprite ButtonImage;																	//!< ボタンの背景
	UITouchController ButtonController;														//!< ボタンのコントローラ

	public Func<float,Vector3> SeeNavigationFunc;											//!< 弧状の動きに関するdeligate

	Action WhenSelect;																		//!< ボタン選択時に呼ばれるdeligate

	/// <summary>
	/// start and end stay -1 until SetArcPositions runs, so SetArcPositions should come before the
	/// first UpdatePosition.
	/// </summary>
	float start = -1;																		//!< 弧状の動きの開始ポイント
	float end = -1;																			//!< 弧状の動きの終点

	private readonly string[] ItemImageNames = { 											//!< ボタン画像の名前(灰と赤)
			"common_menubutton_gray",
			"common_menubutton_red"
		};

	void Awake() {
		ButtonImage = GameObjectHelper.GetComponent<tk2dSprite>(Button);
		ButtonController = GameObjectHelper.GetComponent<UITouchController>(Button);
	}

	/**
	 * リストの一つの要素の初期化ための関数
	 * @args itemTitle 項目のタイトル(テキストマスターから持ってくる)
	 * @args itemImage 項目の画像(0か1か)
	 * @arsgs z 弧上のリストが前後に重なってしまうのでその調整を行うための引数
	 * @args select ボタン選択時に反応するデリゲート
	 * @args down ボタン押下時に反応するデリゲート
	 */
	public void Setup(int itemTitle,int itemImage,float z,Action select,Action down = null) {
		Vector3 pos = Button.transform.localPosition;
		pos.z = z;
		Button.transform.localPosition = pos;
		WhenSelect = select;
		ItemTitle.text = SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(itemTitle);
		// itemImage indexes ItemImageNames directly: 0 is gray, 1 is red, and any other value
		// throws.
		ButtonImage.SetSprite(ItemImageNames[itemImage]);
		// Each call adds down to onDown again and does not remove handlers added before.
		ButtonController.onDown += down;
	}

	/**
	 * 弧上の動きの開始ポイントと終点を指定
	 * @args _start 開始ポイント
	 * @args _end 終点
	 */
	public void SetArcPositions(float _start,float _end) {
		start = _start;
		end = _end;
	}

	/**
	 * 弧上の動きの現在ポイントを指定しオブジェクトの座標を更新
	 * @args t
	 */
	public void UpdatePosition(float t) {
		if (SeeNavigationFunc != null) {
			// Linear interpolation inside this item's slice, e.g. start 0.2, end 0.6 and t 0.5
			// give curve parameter 0.4.
			float p = start + (end - start) * t;
			gameObject.transform.position = SeeNavigationFunc(p);
		}
	}

	void TriggerSelect() {
		// Does nothing until Setup has supplied a select callback.
		if (WhenSelect != null) {
			WhenSelect();
		}
	}

}
