/*
 * Drives one unit thumbnail built from tk2d sprites. Awake caches the sprite, text and touch
 * components of the serialized child objects, and SetUnit, SetEmpty, SetUnknown and SetRemoveIcon
 * then switch those children on or off and pick their sprites for a filled, empty, not-owned or
 * removed slot. Colours are kept as three factors (base, frame and icon), which RefleshColor
 * combines whenever one changes, so Mask, IsAlive and the Set methods all recolour through it. The
 * label shows a stat chosen by LabelType, and SetFusedStarBlink can subscribe it to a ping-pong
 * stream shared by all icons, so it alternates between level and star text. Awake must run before
 * any member that uses the cached components.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

public class UnitIconController : MonoBehaviour
{
	// 背景
	[SerializeField]
	private GameObject bgObj = null;
	/// <summary>背景Sprite</summary>
	private tk2dBaseSprite bg = null;

	/// <summary>キャラ画像</summary>
	[SerializeField]
	private PrefabInPrefab uiUnitIconPrefab = null;
	private UIUnitIcon1Controller uiUnitIcon;

	/// <summary>レアリティ枠の色</summary>
	[SerializeField]
	private GameObject frameObj = null;
	/// <summary>レアリティ枠</summary>
	private tk2dBaseSprite frame = null;

	/// <summary>属性</summary>
	[SerializeField]
	private GameObject elemObj = null;
	/// <summary>属性Sprite</summary>
	private tk2dBaseSprite elem = null;

	/// <summary>レアリティ</summary>
	[SerializeField]
	private GameObject rarityObj = null;
	/// <summary>レアリティSprite</summary>
	private tk2dBaseSprite rarity = null;

	/// <summary>カーソル</summary>
	[SerializeField]
	private GameObject cursorObj = null;
	/// <summary>カーソルSprite</summary>
	private tk2dSprite cursor = null;

	/// <summary>ラベルベース</summary>
	[SerializeField]
	private GameObject labelObj = null;
	/// <summary>ラベル部</summary>
	private tk2dTextMesh label = null;
	/// <summary>
	/// Found on labelObj in Awake; BlinkLvStar fades the label through it.
	/// </summary>
	private AlphaAnimationController labelAlpha = null;
	/// <summary>labelの参照を切り替えるのに使います</summary>
	private Action<float> labelChanger = null;
	/// <summary>
	/// Subscription to the shared ping-pong stream, disposed on re-enable, on disable and in
	/// OnDestroy.
	/// </summary>
	private IDisposable labelChangerCancel = null;
	/// <summary>
	/// Length of one ping-pong cycle; BlinkLvStar splits it around its midpoint to time the Lv/star
	/// swap.
	/// </summary>
	private static readonly float LabelPingPongInterval = 1f;

	/// <summary>
	/// Small sprites shown beside the label: index 0 with Lv, 1 with SequenceNo and 2 with Star, so
	/// those label types need at least three entries.
	/// </summary>
	[SerializeField]
	private GameObject[] labelOptions = null;
	/// <summary>
	/// Sized and filled in Awake, parallel to labelOptions, so SortingOrder can reach the sprites
	/// without lookups.
	/// </summary>
	private tk2dSprite[] labelOptionSprites = null;

	// プレイヤーユニット番号表示部
	[SerializeField]
	private GameObject markObj = null;
	/// <summary>プレイヤーユニット番号表示sprite</summary>
	private tk2dSprite mark = null;

	// 汎用情報アイコン
	[SerializeField]
	private GameObject miscIconObj = null;
	/// <summary>汎用情報アイコンsprite</summary>
	private tk2dSprite miscIcon = null;

	// 汎用情報フォント（数字）
	[SerializeField]
	private GameObject miscFontObj = null;
	/// <summary>汎用情報フォント（数字）</summary>
	private tk2dTextMesh miscFont = null;

	// バツマーク
	[SerializeField]
	private GameObject crossMarkObj = null;
	/// <summary>選択解除フラグ</summary>
	private tk2dSprite crossMark = null;

	/// <summary>
	/// Index 0 is used for Normal and WaitingForRescue deck numbers, and index 1 for RescueDone.
	/// </summary>
	[SerializeField]
	private tk2dFontData[] fonts = null;

	// 合成アイコン
	[SerializeField]
	private GameObject fusionIconObj = null;

	/// <summary>ベースの表示の色（ベースの色変更を後でかける場合があるので、キーのみを持たない）</summary>
	private Color32 baseColor;
	/// <summary>枠の色（ベースの色変更を後でかける場合があるので、キーのみを持たない）</summary>
	private Color32 frameColor;
	/// <summary>キャラ部分の色</summary>
	private Color32 iconColor;

	public Color32 IconColor
	{
		set
		{
			iconColor = value;
			// The icon colour only shows after being combined with baseColor, so every change
			// recolours at once.
			RefleshColor();
		}
		get
		{
			return iconColor;
		}
	}
	public Color32 BaseColor
	{
		set
		{
			baseColor = value;
			RefleshColor();
		}
		get
		{
			return baseColor;
		}
	}
	public Color32 LabelColor
	{
		set
		{
			// Colours the text and every label option sprite, whether or not they are active.
			label.color = value;
			foreach (var obj in labelOptions)
			{
				GameObjectHelper.GetComponent<tk2dSprite>(obj).color = value;
			}
		}
	}
	private void RefleshColor()
	{
		// The frame and rarity share baseColor×frameColor, so darkening frameColor in SetUnknown
		// dims both; the character sprite uses iconColor instead.
		frame.color = ColorHelper.Mul(baseColor, frameColor);
		rarity.color = ColorHelper.Mul(baseColor, frameColor);
		uiUnitIcon.Sprite.color = ColorHelper.Mul(baseColor, iconColor);
	}

	// 各種ボタンハンドラ
	private UITouchController uiTouch = null;

	private Action onTouch = null;
	public Action OnTouch
	{
		set { onTouch = value; }
		get { return onTouch; }
	}

	private Action onHold = null;
	public Action OnHold
	{
		set { onHold = value; }
		get { return onHold; }
	}

	/// <summary>このオブジェクトが現在表示しているPlayerUnitModel</summary>
	private PlayerUnitModel unitModel = null;
	public PlayerUnitModel UnitModel
	{
		get { return unitModel; }
		private set { unitModel = value; }
	}
	public bool IsEmpty
	{
		get { return UnitModel == null; }
	}

	/// <summary>レイヤー変更</summary>
	public void SetLayer(int baseLayer, string sortingLayer)
	{
		// Sorting order 0 is passed, so a later SortingOrder assignment is needed for any other
		// order.
		IngameHelper.SetLayerParams(gameObject, baseLayer, sortingLayer, 0);
	}

	/// <summary>
	/// ソーティングオーダー設定
	/// </summary>
	public int SortingOrder
	{
		set
		{
			// bg, the character sprite, frame, elem, rarity, cursor, mark and crossMark are set
			// without null checks, so all of them must have been found in Awake; only label and
			// the misc parts are optional here.
			bg.SortingOrder = value;
			uiUnitIcon.Sprite.SortingOrder = value;
			frame.SortingOrder = value;
			elem.SortingOrder = value;
			rarity.SortingOrder = value;
			cursor.SortingOrder = value;
			if (label != null)
			{
				label.SortingOrder = value;
			}
			mark.SortingOrder = value;
			crossMark.SortingOrder = value;
			if (miscIcon != null)
			{
				miscIcon.SortingOrder = value;
			}
			if (miscFont != null)
			{
				miscFont.SortingOrder = value;
			}
			for (int i = 0; i < labelOptions.Length; ++i)
			{
				labelOptionSprites[i].SortingOrder = value;
			}
		}
		get
		{
			// Reads only bg, on the basis that the setter keeps every part at the same order.
			return bg.SortingOrder;
		}
	}

	/// <summary>
	/// カーソル
	/// </summary>
	public bool Cursor
	{
		set
		{
			if (cursorObj == null)
			{
				return;
			}
			cursorObj.SetActive(value);
		}
		get
		{
			return cursorObj.activeSelf;
		}
	}

	private bool mask = false;
	/// <summary>
	/// マス色を使うためのフラグ
	/// </summary>
	public bool Mask
	{
		set
		{
			mask = value;
			// Switching the mask only swaps baseColor between the two constants; the BaseColor
			// setter then recolours frame, rarity and character.
			BaseColor = mask ? Constants.Colors.DeactiveColor : Constants.Colors.ActiveColor;
		}
		get
		{
			return mask;
		}
	}

	/// <summary>
	/// マーク
	/// </summary>
	public bool Mark
	{
		set
		{
			if (markObj == null)
			{
				return;
			}
			markObj.SetActive(value);
		}
		get
		{
			return markObj.activeSelf;
		}
	}

	/// <summary>
	/// バツ
	/// </summary>
	public bool CrossMark
	{
		set
		{
			if (crossMarkObj == null)
			{
				return;
			}
			crossMarkObj.SetActive(value);
		}
		get
		{
			return crossMarkObj.activeSelf;
		}
	}

	public bool MiscIcon
	{
		set
		{
			if (miscIconObj == null)
			{
				return;
			}
			miscIconObj.SetActive(value);
			miscFontObj.SetActive(value);
			// The number text is cleared on every toggle, so callers that show a count
			// (SetDeckedMark) set it after enabling.
			miscFont.text = "";
		}
		get
		{
			return miscIconObj.activeSelf;
		}
	}

	/// <summary>
	/// レアリティ表示
	/// </summary>
	public bool RarityVisible
	{
		set
		{
			rarityObj.SetActive(value);
		}
		get
		{
			return rarityObj.activeSelf;
		}
	}

	/// <summary>
	/// ラベル表示
	/// </summary>
	public bool LabelVisible
	{
		set
		{
			labelObj.SetActive(value);
			if (!value)
			{
				// Hiding the label also hides its option sprites; showing it again does not
				// restore them, which SetLabelText does.
				for (int i = 0; i < labelOptions.Length; ++i)
				{
					labelOptions[i].SetActive(false);
				}
			}
		}
		get
		{
			return labelObj.activeSelf;
		}
	}

	/// <summary>
	/// 合成アイコン
	/// </summary>
	public bool FusionIcon
	{
		set
		{
			fusionIconObj.SetActive(value);
		}
		get
		{
			return fusionIconObj.activeSelf;
		}
	}

	/// <summary>
	/// 表示するラベルのタイプ
	/// </summary>
	private Types.UnitLabelType labelType = default(Types.UnitLabelType);
	public Types.UnitLabelType LabelType
	{
		set
		{
			labelType = value;
			// The type is still stored when there is no label, so LabelType reads back correctly
			// on label-less icons.
			if (label == null) { return; }
			SetLabelText(labelType);
		}
		get
		{
			return labelType;
		}
	}
	public void SetLabelTypeBySortType(Types.SortType sortType)
	{
		switch (sortType)
		{
		case Types.SortType.Seq:
			LabelType = Types.UnitLabelType.SequenceNo;
			break;
		case Types.SortType.Star:
			LabelType = Types.UnitLabelType.Star;
			break;
		case Types.SortType.Hp:
			LabelType = Types.UnitLabelType.Hp;
			break;
		case Types.SortType.Ap:
			LabelType = Types.UnitLabelType.Ap;
			break;
		case Types.SortType.Atk:
			LabelType = Types.UnitLabelType.Atk;
			break;
		case Types.SortType.Def:
			// Def maps to the Dfs label; any sort type not listed falls back to the level label.
			LabelType = Types.UnitLabelType.Dfs;
			break;
		default:
			LabelType = Types.UnitLabelType.Lv;
			break;
		}
	}
	private void SetLabelText(Types.UnitLabelType labelType)
	{
		// Every option sprite is hidden first, so at most one stays visible after the switch
		// below.
		for (int i = 0; i < labelOptions.Length; ++i)
		{
			labelOptions[i].SetActive(false);
		}
		if (UnitModel == null)
		{
			// An empty slot shows blank text and no option sprite.
			label.SetText("");
			return;
		}
		switch (labelType)
		{
		case Types.UnitLabelType.Hp:
			// Hp, Ap, Atk and Dfs show the bare number from UnitWithLv with no option sprite.
			label.SetText(UnitModel.UnitWithLv.HpMax.ToString());
			break;
		case Types.UnitLabelType.Ap:
			label.SetText(UnitModel.UnitWithLv.Ap.ToString());
			break;
		case Types.UnitLabelType.Atk:
			label.SetText(UnitModel.UnitWithLv.Atk.ToString());
			break;
		case Types.UnitLabelType.Dfs:
			label.SetText(UnitModel.UnitWithLv.Dfs.ToString());
			break;
		case Types.UnitLabelType.Lv:
			labelOptions[0].SetActive(true);
			label.SetText(UnitModel.LvInView.ToString());
			break;
		case Types.UnitLabelType.SequenceNo:
			labelOptions[1].SetActive(true);
			label.SetText(UnitModel.Master.seq.ToString());
			break;
		case Types.UnitLabelType.Star:
			labelOptions[2].SetActive(true);
			label.SetText(UnitModel.UnitWithLv.StarCnt.ToString());
			break;
		// These types, and any value not listed, leave the label blank.
		case Types.UnitLabelType.None:
		case Types.UnitLabelType.Rank:
		case Types.UnitLabelType.Elem:
		default:
			label.SetText("");
			break;
		}
	}

	private bool isAlive;
	public bool IsAlive
	{
		set
		{
			isAlive = value;
			// Before Awake has found the character icon only the flag is stored; the colour is
			// applied the next time IsAlive is set.
			if (uiUnitIcon == null)
			{
				return;
			}
			Color32 col = new Color32(255, 255, 255, 255);
			if (isAlive)
			{
				IconColor = col;
			}
			else
			{
				// Blends 60% toward black: each channel is 255 + (0 − 255) × 0.6 = 102, giving
				// (102,102,102,255), while alpha stays 255.
				IconColor = Color32.Lerp(col, new Color32(0, 0, 0, 255), 0.6f);
			}
		}
		get { return isAlive; }
	}

	private static IObservable<float> labelPingPong;
	private static IObservable<float> LabelPingPong
	{
		get
		{
			// Created once and kept in a static field, so every icon subscribes to the same
			// sequence; Publish().RefCount() starts the source on the first subscriber and stops
			// it when the last one disposes, and a later subscribe starts it again.
			return labelPingPong = labelPingPong ?? UniRxHelper.PingPongValue(LabelPingPongInterval)
			.Publish()
			.RefCount();
		}
	}

	#region アウトゲーム用参照
	private void Awake()
	{
		baseColor = new Color32(255, 255, 255, 255);
		frameColor = new Color32(255, 255, 255, 255);
		iconColor = new Color32(255, 255, 255, 255);
		// Must run before the loop below writes into it by index.
		labelOptionSprites = new tk2dSprite[labelOptions.Length];

		// The background, frame, element and rarity objects are looked up without null checks, so
		// they are required in the prefab; the rest are optional and guarded.
		bgObj.GetComponent<tk2dBaseSprite>(out bg);
		frameObj.GetComponent<tk2dBaseSprite>(out frame);
		elemObj.GetComponent<tk2dBaseSprite>(out elem);
		rarityObj.GetComponent<tk2dBaseSprite>(out rarity);

		if (cursorObj != null)
		{
			cursorObj.GetComponent<tk2dSprite>(out cursor);
		}
		if (labelObj != null)
		{
			labelObj.GetComponent<tk2dTextMesh>(out label);
			labelObj.GetComponent<AlphaAnimationController>(out labelAlpha);
		}
		if (markObj != null)
		{
			markObj.GetComponent<tk2dSprite>(out mark);
		}
		if (miscIconObj != null)
		{
			miscIconObj.GetComponent<tk2dSprite>(out miscIcon);
		}
		if (miscFontObj != null)
		{
			miscFontObj.GetComponent<tk2dTextMesh>(out miscFont);
		}
		if (crossMarkObj != null)
		{
			crossMarkObj.GetComponent<tk2dSprite>(out crossMark);
		}
		for (int i = 0; i < labelOptions.Length; ++i)
		{
			labelOptions[i].GetComponent<tk2dSprite>(out labelOptionSprites[i]);
		}

		uiUnitIcon = uiUnitIconPrefab.GetComponentFromChild<UIUnitIcon1Controller>();
		// Puts the character icon on this object's layer and on the background's sorting layer, so
		// it draws together with the other parts.
		IngameHelper.SetLayerParams2(uiUnitIcon.gameObject, gameObject.layer, bg.GetComponent<Renderer>().sortingLayerName, 0);

		gameObject.GetComponent<UITouchController>(out uiTouch);
		uiTouch.SetInputLockSecToShort();

		// Runs last, because the IsAlive setter goes through IconColor into RefleshColor, which
		// needs frame, rarity and uiUnitIcon to be assigned.
		IsAlive = true;
	}

	/// <summary>
	/// UnitIconController実態作成
	/// </summary>
	/// <param name="unitWithLv">tk2dunitをセットしようとしているモデル</param>
	public void SetUnit(IUnitWithLvModel unitWithLv)
	{
		// Only the id and level are copied into a new model; everything else the icon reads comes
		// from what PlayerUnitModel derives from those.
		var model = new PlayerUnitModel();
		model.unitId = unitWithLv.UnitId;
		model.level = unitWithLv.Lv;
		SetUnit(model);
	}
	public void SetUnit(PlayerUnitModel _unitModel)
	{
		if (_unitModel == null)
		{
			SetEmpty();
			return;
		}

		// Must be assigned before LabelType is set below, since SetLabelText reads UnitModel.
		UnitModel = _unitModel;

		//キャラ背景
		bgObj.SetActive(true);

		// キャラ
		uiUnitIcon.gameObject.SetActive(true);
		uiUnitIcon.UnitImageId = IUnitWithLvModelExt.GetImg(UnitModel.UnitWithLv).imageId;

		// レアリティ枠の色
		frameObj.SetActive(true);
		frame.SetSprite(UnitModel.FrameName);

		// 属性
		elemObj.SetActive(true);
		elem.SetSprite(UnitModel.ElementName);

		// レアリティ
		rarityObj.SetActive(true);
		rarity.SetSprite(UnitModel.RarityName);

		// カーソルは通常Offに
		Cursor = false;

		// マスキングフラグはOffに
		Mask = false;

		// マークはOffに
		Mark = false;
		CrossMark = false;

		// 汎用情報はOffに
		MiscIcon = false;

		// ラベルをOnに
		if (label != null)
		{
			labelObj.SetActive(true);
			// Through the LabelType setter this shows the level number with option sprite 0.
			LabelType = Types.UnitLabelType.Lv;
		}

		// 合成アイコンオフに
		FusionIcon = false;

		// 枠アイコン暗くならないように
		frameColor = Color.white;
		RefleshColor();
	}
	public void SetUnit(UnitMasterModel unitMaster)
	{
		var model = new PlayerUnitModel();
		model.unitId = unitMaster.id;
		// A master entry is shown at its maximum level.
		model.level = unitMaster.lvMax;
		SetUnit(model);
	}

	/// <summary>空き枠</summary>
	public void SetEmpty()
	{
		UnitModel = null;

		//キャラ背景
		bgObj.SetActive(false);

		// キャラ
		uiUnitIcon.gameObject.SetActive(false);
		// Clearing the image id as well as hiding the object stops the slot from keeping the
		// previous unit's image.
		uiUnitIcon.UnitImageId = 0;

		// レアリティ枠の色
		frameObj.SetActive(false);

		// 属性アイコン
		elemObj.SetActive(false);

		// レアリティ
		rarityObj.SetActive(false);

		// ラベルをOffに
		if (labelObj != null)
		{
			labelObj.SetActive(false);
			for (int i = 0; i < labelOptions.Length; ++i)
			{
				labelOptions[i].SetActive(false);
			}
		}

		// マスキングフラグはOffに
		Mask = false;

		// マークはOffに
		Mark = false;
		CrossMark = false;

		// 汎用情報(プラスアイコン)を表示
		if (miscIcon != null)
		{
			// MiscIcon = false hides both the icon and the number and clears the text; only the
			// icon object is then re-enabled, so the plus sprite appears without a stray number.
			MiscIcon = false;
			miscIconObj.SetActive(true);
			miscIcon.SetSprite(ResourceHelper.LoadCommonSpriteCollectionData(), "unit_organize_icon_07");
		}

		// 合成アイコンオフに
		FusionIcon = false;
	}

	/// <summary>未所持</summary>
	/// <param name="frameType">0以外で背景と枠を表示</param>
	public void SetUnknown(int frameType = 0, int rarityId = 1)
	{
		UnitModel = null;

		// Example: SetUnknown() hides the background, frame and rarity; SetUnknown(1, 3) shows
		// them, with the rarity sprite for id 3.
		var visible = (frameType != 0);

		// キャラ背景
		bgObj.SetActive(visible);

		// キャラ画像
		uiUnitIcon.gameObject.SetActive(false);
		uiUnitIcon.UnitImageId = 0;

		// レアリティ枠、レアリティ
		frameObj.SetActive(visible);
		rarityObj.SetActive(visible);

		// 属性アイコン
		elemObj.SetActive(false);

		if (visible)
		{
			frame.SetSprite("common_icon_35");
			rarity.SetSprite(ResourceHelper.GetUnitRarityName(rarityId));
		}

		// ラベルをOffに
		if (labelObj != null)
		{
			labelObj.SetActive(false);
			for (int i = 0; i < labelOptions.Length; ++i)
			{
				labelOptions[i].SetActive(false);
			}
		}

		for (int i = 0; i < labelOptions.Length; ++i)
		{
			labelOptions[i].SetActive(false);
		}

		// マスキングフラグはOffに
		Mask = false;

		// マークはOffに
		Mark = false;
		CrossMark = false;

		// 汎用情報(未所持アイコン)を表示
		if (miscIcon != null)
		{
			miscIconObj.SetActive(true);
			miscIcon.SetSprite(ResourceHelper.LoadCommonSpriteCollectionData(), "picturebook_icon_02_01");
			// The not-owned icon is tinted light grey; the other slot states never reset
			// miscIcon.color.
			miscIcon.color = new Color32(211, 211, 211, 255);
		}

		// 合成アイコンオフに
		FusionIcon = false;

		// 枠、キャラのアイコン暗くなるように
		frameColor = Color.gray;
		RefleshColor();
	}

	/// <summary>
	/// アイコン除外時の表示
	/// </summary>
	public void SetRemoveIcon()
	{
		UnitModel = null;

		//キャラ背景
		bgObj.SetActive(false);

		// キャラ
		uiUnitIcon.gameObject.SetActive(false);
		uiUnitIcon.UnitImageId = 0;

		// レアリティ枠の色
		frameObj.SetActive(false);

		// レアリティ
		rarityObj.SetActive(false);

		// ラベルをOffに
		if (labelObj != null)
		{
			labelObj.SetActive(false);
			for (int i = 0; i < labelOptions.Length; ++i)
			{
				labelOptions[i].SetActive(false);
			}
		}

		// マスキングフラグはOffに
		Mask = false;

		// マークはOffに
		Mark = false;
		CrossMark = false;

		// 汎用情報(X印アイコン)を表示
		if (miscIcon != null)
		{
			// Same sequence as SetEmpty: hide icon, number and text, then show only the icon with
			// the X sprite.
			MiscIcon = false;
			miscIconObj.SetActive(true);
			miscIcon.SetSprite(ResourceHelper.LoadMenu2SpriteCollectionData(), "common_icon_04_07");
		}

		// 合成アイコンオフに
		FusionIcon = false;
	}

	/// <summary>
	/// Targetマーク表示設定
	/// </summary>
	public void SetTargetMark()
	{
		Mark = true;
		CrossMark = false;
		// The blink component is added on first use and reused afterwards; blinking is turned off
		// in case an earlier SetNoMarkAndExpup left it running.
		UIBlinkController markBlink = markObj.GetOrAddComponent<UIBlinkController>();
		markBlink.Blinking = false;
		mark.SetSprite(ResourceHelper.LoadCommonSpriteCollectionData(), "common_font_02");
	}

	/// <summary>
	/// No.マーク表示設定
	/// </summary>
	/// <param name="no">番号</param>
	public void SetNoMark(int no)
	{
		Mark = true;
		CrossMark = false;
		UIBlinkController markBlink = markObj.GetOrAddComponent<UIBlinkController>();
		markBlink.Blinking = false;
		// "D02" pads to two digits: no 3 selects "common_font_01_03", 12 stays "12", and 123 gives
		// "123".
		mark.SetSprite(ResourceHelper.LoadLocalSpriteCollectionData("unit_thumb_opts_SpriteCollection"), "common_font_01_" + no.ToString("D02"));
	}

	/// <summary>
	/// No.マークと×マーク表示設定
	/// </summary>
	/// <param name="no">番号</param>
	public void SetNoMarkAndExpup(int no, Func<float> counterFunc)
	{
		Mark = true;
		CrossMark = true;
		UIBlinkController markBlink = markObj.GetOrAddComponent<UIBlinkController>();
		UIBlinkController crossMarkBlink = crossMarkObj.GetOrAddComponent<UIBlinkController>();
		markBlink.Blinking = true;
		crossMarkBlink.Blinking = true;
		// The two marks blink in opposite phase: if counterFunc returns 0.3, the number mark uses
		// 0.3 and the cross 0.7. counterFunc is called each time a counter is read, not captured
		// as a value.
		markBlink.ExternalCounter = () => { return counterFunc(); };
		crossMarkBlink.ExternalCounter = () => { return 1f - counterFunc(); };
		mark.SetSprite(ResourceHelper.LoadLocalSpriteCollectionData("unit_thumb_opts_SpriteCollection"), "common_font_01_" + no.ToString("D02"));
		crossMark.SetSprite(ResourceHelper.LoadLocalSpriteCollectionData("unit_thumb_opts_SpriteCollection"), "unit_box_icon_04");
	}

	/// <summary>
	/// デッキ表示用
	/// </summary>
	public void SetDeckedMark(int deckId, Types.RescueType rescue)
	{
		Mark = false;
		CrossMark = false;
		if (miscIcon != null)
		{
			miscIconObj.SetActive(true);
			miscFontObj.SetActive(true);
			var resCol = ResourceHelper.LoadLocalSpriteCollectionData("unit_thumb_opts_SpriteCollection");
			// A rescue type not listed here keeps the previous sprite and font and only updates
			// the number.
			switch (rescue)
			{
				case Types.RescueType.Normal:
					miscIcon.SetSprite(resCol, "unit_box_icon_01");
					miscFont.font = fonts[0];
					break;
				case Types.RescueType.WaitingForRescue:
					miscIcon.SetSprite(resCol, "unit_box_icon_02");
					miscFont.font = fonts[0];
					break;
				case Types.RescueType.RescueDone:
					miscIcon.SetSprite(resCol, "unit_box_icon_03");
					miscFont.font = fonts[1];
					break;
			}
			// Set after MiscIcon handling, since toggling MiscIcon clears this text.
			miscFont.text = deckId.ToString();

			UIBlinkController iconBlink = miscIconObj.GetOrAddComponent<UIBlinkController>();
			UIBlinkController fontBlink = miscFontObj.GetOrAddComponent<UIBlinkController>();
			iconBlink.Blinking = true;
			fontBlink.Blinking = true;
		}
	}

	private void LabelChanger(float val)
	{
		// Indirection through a field, so the subscription stays the same while the handler can be
		// cleared to null.
		Util.Invoke(labelChanger, val);
	}
	private void BlinkLvStar(float val)
	{
		if (UnitModel == null) { return; }
		var starNum = UnitModel.StarCnt;
		// Units with no stars keep their current label and are not blinked.
		if (starNum == 0) { return; }

		// LV表示
		if (val < LabelPingPongInterval / 2 - 0.1f)
		{
			labelAlpha.SetAlpha(1f);
			label.SetText("Lv." + UnitModel.LvInView.ToString());
			return;
		}
		// After this subtraction val is the time since the fade-out began.
		val -= LabelPingPongInterval / 2 - 0.1f;

		// フェード
		if (val <= 0.1f)
		{
			label.SetText("Lv." + UnitModel.LvInView.ToString());
			labelAlpha.SetAlpha(1f - (val / 0.1f));
			return;
		}
		// After this subtraction val is the time since the star text took over.
		val -= 0.1f;

		// 合成進化表示
		label.SetText(TextHelper.Get(18002) + starNum.ToString());

		// フェード
		if (val <= 0.1f)
		{
			labelAlpha.SetAlpha(val / 0.1f);
			return;
		}
		labelAlpha.SetAlpha(1f);
	}
	public void SetFusedStarBlink(bool bEnable)
	{
		if (bEnable)
		{
			labelChanger = BlinkLvStar;
			// The old subscription is disposed first, so enabling twice does not stack two
			// handlers on one label.
			Util.Dispose(labelChangerCancel);
			labelChangerCancel = LabelPingPong.Subscribe(val => LabelChanger(val));
		}
		else
		{
			// Called while labelChanger is still BlinkLvStar: val 0 falls in the first phase, so
			// the level text is restored at full alpha before the handler is dropped.
			LabelChanger(0f);
			labelChanger = null;
			Util.Dispose(labelChangerCancel);
		}
	}
	private void OnDestroy()
	{
		// Ends this icon's share of the ping-pong stream; the RefCount stops the source once no
		// icon is subscribed.
		Util.Dispose(labelChangerCancel);
	}
	/// <summary>
	/// 合成進化表示設定
	/// </summary>
	public void SetFusedStar()
	{
		Mark = false;
		if (miscIcon != null)
		{
			miscIconObj.SetActive(true);
			miscIcon.SetSprite(ResourceHelper.LoadMenu2SpriteCollectionData(), "");
		}
	}
	/// <summary>
	/// 選択カーソル
	/// </summary>
	public void SetCheckCursor()
	{
		if (cursor != null)
		{
			// Only the sprite changes; whether the cursor is shown is still controlled by the
			// Cursor property.
			cursor.SetSprite("unit_organize_icon_10");
		}
	}
	#endregion
	#region ユーザーID→ハンドラを結びつける（ナンチャッテ内部ハンドリング）
	private void TriggerIcon()
	{
		// Without a handler, a touch does nothing.
		if (onTouch != null)
		{
			onTouch();//UnitIconControllerをクリックされたときの処理を外部からボタンを渡すと全部記述させられてしまうので、こういうする。
		}
	}
	private void TriggerHold()
	{
		// Without a handler, a long press does nothing.
		if (onHold != null)
		{
			onHold();//長押しハンドリングを外部でしてもしょうがないので、隠ぺいする
		}
	}
	#endregion
}
