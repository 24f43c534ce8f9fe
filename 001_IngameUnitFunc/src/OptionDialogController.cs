/*
 * Lets the player edit option settings (BGM and SE volume, game speed, move type, rotate type and
 * focus) in a dialog, and saves them when it closes. Awake copies the stored user config into the
 * now* working fields, points each toggle group and button row at them, and wires the buttons.
 * Button handlers only change those fields and redraw their row through ButtonStateUpdate. The two
 * volume scrollbars act on the sound manager at once, while TriggerClose writes the volumes and
 * every working value back to the config, saves, and hides with the callback given to Setup.
 * Speed, move and rotate values start at 1; focus is a bool mapped to 1 (true) or 2 (false).
 */
using System;
using UnityEngine;

// オプションタップ確認ダイアログ
public class OptionDialogController : DialogController
{
	/*****************************************
	**                Types                 **
	*****************************************/
	#region Types

	#endregion Types

	/*****************************************
	**               Variable               **
	*****************************************/
	#region Field

	// スクロールバー
	[SerializeField]
	private tk2dUIScrollbar[] scrollBarArray;
	// スピード切替
	[SerializeField]
	private tk2dUIToggleButtonGroup speedToggleGroup;

	/// <summary>
	/// Awake wires index 0, 1 and 2 to slow, normal and fast, so at least three entries are needed.
	/// </summary>
	[SerializeField]
	private UITouchController[] speedButtons;
	// 移動方法切替
	[SerializeField]
	private tk2dUIToggleButtonGroup moveTypeToggleGroup;

	/// <summary>
	/// Awake wires index 0 and 1 to swipe and tap, so at least two entries are needed.
	/// </summary>
	[SerializeField]
	private UITouchController[] moveTypeButtons;
	// 視点回転切替
	[SerializeField]
	private tk2dUIToggleButtonGroup rotateTypeToggleGroup;

	[SerializeField]
	private UITouchController[] rotateTypeButtons;
	// フォーカス切替
	[SerializeField]
	private tk2dUIToggleButtonGroup focusTypeToggleGroup;

	/// <summary>
	/// Index 0 sets focus to true and index 1 sets it to false.
	/// </summary>
	[SerializeField]
	private UITouchController[] focusTypeButtons;

	/// <summary>
	/// Background sprite of each button, cached in Awake in the same order as its button array, so
	/// ButtonStateUpdate can index both arrays together.
	/// </summary>
	private tk2dSlicedSprite[] speedBtnSprites;
	private tk2dSlicedSprite[] moveBtnSprites;
	private tk2dSlicedSprite[] focusBtnSprites;
	private tk2dSlicedSprite[] rotateBtnSprites;

	/// <summary>
	/// Child label sprite of each button, in the same order; its colour marks which entry is
	/// selected.
	/// </summary>
	private tk2dSprite[] speedBtnLabelSprites;
	private tk2dSprite[] moveBtnLabelSprites;
	private tk2dSprite[] focusBtnLabelSprites;
	private tk2dSprite[] rotateBtnLabelSprites;

	/// <summary>
	/// Working copies of the settings; the saved config keeps its old values until TriggerClose
	/// writes these back.
	/// </summary>
	private int nowSpeedType;
	private int nowMoveType;
	private int nowRotateType;
	private bool nowFocusType;

	/// <summary>
	/// Passed to Hide in TriggerClose; it stays null until Setup is called.
	/// </summary>
	private Action whenClose;
	/// <summary>
	/// Config object inside SaveManager's save data; TriggerClose edits it in place before calling
	/// Save.
	/// </summary>
	private UserConfigModel config;

	#endregion Field

	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	private void Awake()
	{
		// コンフィグセットアップ
		this.config = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig;

		// 初期化
		this.nowSpeedType	= config.GetSpeedType();
		this.nowMoveType	= config.GetMoveType();
		this.nowRotateType	= config.GetRotateType();
		this.nowFocusType	= config.isNearEnemyFocus;

		// 選択状態の更新
		this.speedToggleGroup.SelectedIndex		= this.nowSpeedType - 1;
		// Toggle groups count from 0 while the stored types start at 1, so type 2 selects index 1.
		this.moveTypeToggleGroup.SelectedIndex	= this.nowMoveType - 1;
		this.rotateTypeToggleGroup.SelectedIndex= this.nowRotateType - 1;

		// Focus true selects the first toggle and false the second, the same order as the 1 : 2
		// value given to ButtonStateUpdate.
		focusTypeToggleGroup.SelectedIndex	= nowFocusType ? 0 : 1;

		// ボタンする情報数取得
		this.speedBtnSprites	= new tk2dSlicedSprite[this.speedButtons.Length];
		this.speedBtnLabelSprites = new tk2dSprite[this.speedButtons.Length];

		this.moveBtnSprites		= new tk2dSlicedSprite[this.moveTypeButtons.Length];
		this.moveBtnLabelSprites= new tk2dSprite[this.moveTypeButtons.Length];

		this.rotateBtnSprites	= new tk2dSlicedSprite[this.rotateTypeButtons.Length];
		this.rotateBtnLabelSprites = new tk2dSprite[this.rotateTypeButtons.Length];

		this.focusBtnSprites	= new tk2dSlicedSprite[this.focusTypeButtons.Length];
		this.focusBtnLabelSprites = new tk2dSprite[this.focusTypeButtons.Length];

		// 値セットアップ
		for (var i = 0; i < 2; i++)
		{
			// Sets each bar's position from the saved volume without raising its scroll event;
			// channel 0 is BGM and channel 1 is SE, as in TriggerReset.
			this.scrollBarArray[i].SetScrollPercentWithoutEvent( (float)SaveManager.Instance.SaveData.userConfig.GetVolume(i)  );
		}

		// ボタン作成
		{
			var speedButtons = this.speedButtons;

			// スピード選択
			speedButtons[0].onClick += this.OnSlowButton;
			speedButtons[1].onClick += this.OnNormalButton;
			speedButtons[2].onClick += this.OnFastButton;

			for(int i = 0; i < speedButtons.Length ; ++ i)
			{
				GameObject go = speedButtons[i].gameObject;

				// Speed and focus buttons use the short input lock, while move and rotate buttons
				// use none.
				speedButtons[i].SetInputLockSecToShort();

				// キャッシュ
				this.speedBtnSprites[i] = GameObjectHelper.GetComponent<tk2dSlicedSprite>(go);

				// テキスト
				this.speedBtnLabelSprites[i] = GameObjectHelper.GetComponentInChildren<tk2dSprite>(go);
			}

			// Paints the row once, so the stored value shows as selected before any tap.
			this.ButtonStateUpdate( this.nowSpeedType, this.speedBtnSprites ,this.speedBtnLabelSprites );

			// 移動方法選択
			var moveButtons = this.moveTypeButtons;
			moveButtons[0].onClick += this.OnSwipeMoveButton;
			moveButtons[1].onClick += this.OnTapMoveButton;

			for(int i = 0; i < moveButtons.Length ; ++ i)
			{
				GameObject go = moveButtons[i].gameObject;

				moveButtons[i].SetInputLockSecToNone();

				// キャッシュ
				this.moveBtnSprites[i] = go.GetComponent<tk2dSlicedSprite>();

				// テキスト
				this.moveBtnLabelSprites[i] = GameObjectHelper.GetComponentInChildren<tk2dSprite>(go);
			}

			this.ButtonStateUpdate( this.nowMoveType, this.moveBtnSprites ,this.moveBtnLabelSprites );

			// 視点回転方法選択
			var rotateButtons = this.rotateTypeButtons;
			rotateButtons[0].onClick += this.OnSwipeRotateButton;
			rotateButtons[1].onClick += this.OnTapRotateButton;

			for(int i = 0; i < rotateButtons.Length ; ++ i)
			{
				var go = rotateButtons[i].gameObject;

				rotateButtons[i].SetInputLockSecToNone();

				// キャッシュ
				this.rotateBtnSprites[i] = go.GetComponent<tk2dSlicedSprite>();

				// テキスト
				this.rotateBtnLabelSprites[i] = GameObjectHelper.GetComponentInChildren<tk2dSprite>(go);
			}

			this.ButtonStateUpdate( this.nowRotateType, this.rotateBtnSprites ,this.rotateBtnLabelSprites );

			// フォーカス方法選択
			var focusButtons = this.focusTypeButtons;
			focusButtons[0].onClick += this.OnAllFocus;
			focusButtons[1].onClick += this.OnFarOnlyFocus;

			for(int i = 0; i < focusButtons.Length ; ++ i)
			{
				var go = focusButtons[i].gameObject;

				focusButtons[i].SetInputLockSecToShort();

				// キャッシュ
				this.focusBtnSprites[i] = go.GetComponent<tk2dSlicedSprite>();

				// テキスト
				this.focusBtnLabelSprites[i] = GameObjectHelper.GetComponentInChildren<tk2dSprite>(go);
			}

			// Focus true maps to value 1 and false to 2, matching the buttons wired at index 0 and
			// 1.
			this.ButtonStateUpdate(this.nowFocusType ? 1 : 2, this.focusBtnSprites ,this.focusBtnLabelSprites );
		}
	}

	/// <summary>
	/// Stores the callback that runs after TriggerClose hides the dialog; Awake has already loaded
	/// the config by the time this is called.
	/// </summary>
	public void Setup( Action _whenClose )
	{
		this.whenClose = _whenClose;
	}




	private void OnBgmBarScroll()
	{
		this.SoundVolumeChange( 0 );
	}

	void OnSeBarScroll()
	{
		this.SoundVolumeChange( 1 );
	}

	/// <summary>
	/// Sends the bar value for channel 0 (BGM) or 1 (SE) straight to the sound manager; the config
	/// only receives it in TriggerClose.
	/// </summary>
	private void SoundVolumeChange(int soundChannel)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.SetSoundVolume( soundChannel, this.scrollBarArray[soundChannel].Value );
	}

	void CheckSe()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
	}

	/// <summary>
	/// Puts both channels back to half volume in the sound manager and moves the bars to match;
	/// nothing is saved until TriggerClose.
	/// </summary>
	void TriggerReset()
	{
		// BGM
		SingletonMonoBehaviour<SoundManager>.Instance.SetSoundVolume( 0 ,0.5f );
		scrollBarArray[0].Value = 0.5f;
		// SE
		SingletonMonoBehaviour<SoundManager>.Instance.SetSoundVolume( 1 ,0.5f );
		scrollBarArray[1].Value = 0.5f;
	}

	/// <summary>
	/// ボタンを押した時に呼ばれる - ゲームスピード
	/// </summary>
	private void OnSlowButton()
	{
		this.nowSpeedType = 1;
		
		// ボタンの見た目だけ切り替える
		this.ButtonStateUpdate( this.nowSpeedType, this.speedBtnSprites ,this.speedBtnLabelSprites );
	}

	private void OnNormalButton()
	{
		this.nowSpeedType = 2;

		this.ButtonStateUpdate( this.nowSpeedType, this.speedBtnSprites ,this.speedBtnLabelSprites );
	}

	private void OnFastButton()
	{
		// スピードタイプ更新
		this.nowSpeedType = 3;

		// ボタンの見た目だけ切り替える
		this.ButtonStateUpdate( this.nowSpeedType, this.speedBtnSprites ,this.speedBtnLabelSprites );
	}

	private void OnSwipeMoveButton()
	{
		// Swipe is move type 1 and tap is type 2; each button's index in moveTypeButtons is one
		// less than its type.
		this.nowMoveType = 1;
		
		this.ButtonStateUpdate( this.nowMoveType, this.moveBtnSprites ,this.moveBtnLabelSprites );
	}

	private void OnTapMoveButton()
	{
		this.nowMoveType = 2;

		this.ButtonStateUpdate( this.nowMoveType, this.moveBtnSprites ,this.moveBtnLabelSprites );
	}

	private void OnSwipeRotateButton()
	{
		// Swipe is rotate type 1 and tap is type 2, mirroring the move buttons.
		this.nowRotateType = 1;

		this.ButtonStateUpdate( this.nowRotateType, this.rotateBtnSprites ,this.rotateBtnLabelSprites );
	}

	private void OnTapRotateButton()
	{
		this.nowRotateType = 2;

		this.ButtonStateUpdate( this.nowRotateType, this.rotateBtnSprites ,this.rotateBtnLabelSprites );
	}

	private void OnAllFocus()
	{
		this.nowFocusType = true;

		this.ButtonStateUpdate(this.nowFocusType ? 1 : 2, this.focusBtnSprites ,this.focusBtnLabelSprites );
	}

	private void OnFarOnlyFocus()
	{
		this.nowFocusType = false;

		this.ButtonStateUpdate(this.nowFocusType ? 1 : 2, this.focusBtnSprites ,this.focusBtnLabelSprites );
	}

	/// <summary>
	/// OKボタンを押した時のイベント
	/// </summary>
	void TriggerClose()
	{
		// ボリューム更新
		for (int i = 0; i < 2; i++)
		{
			// Reads the bars' current values, so changes made by scrolling or by TriggerReset are
			// saved here.
			this.config.SetVolume(i, this.scrollBarArray[i].Value);
		}

		// やっつける用にスピードを更新
		SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_SpeedType = this.nowSpeedType;

		// コンフィグを更新し保存
		config.speedType = this.nowSpeedType;
		config.SetMoveType( this.nowMoveType );
		config.SetRotateType( this.nowRotateType );
		config.isNearEnemyFocus = this.nowFocusType;
		// Saves the whole save data after all config fields above are set and before Hide is
		// called.
		SaveManager.Instance.Save();

		Hide( this.whenClose );
	}

	/// <summary>
	/// Marks one button in a row as selected. nowValue starts at 1, so value 3 gives sprIndex 2:
	/// button 2 gets the selected sprite and a white label, and buttons 0 and 1 get the other
	/// sprite and a grey (100,100,100) label. btnSprites and labelSprites must have the same length
	/// and order.
	/// </summary>
	void ButtonStateUpdate(int nowValue,tk2dSlicedSprite[] btnSprites, tk2dSprite[] labelSprites)
	{
		// A nowValue of 0 or one above the row length matches no index, which leaves every button
		// unselected.
		int sprIndex = nowValue - 1;

		for (int i = 0; i < btnSprites.Length; i++)
		{
			var spr = btnSprites[i];
			var labelSpr = labelSprites[i];
			if (i == sprIndex)
			{
				spr.SetSprite("common_icon_12_04");
				labelSpr.color = new Color32(255, 255, 255, 255);
			}
			else
			{
				spr.SetSprite("common_icon_12_02");
				labelSpr.color = new Color32(100, 100, 100, 255);
			}
		}
	}
	#endregion Function
}

// EOF
