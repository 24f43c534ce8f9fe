/*
 * Shows the in-game failure dialog with Continue, Rescue and Retire buttons and reports the
 * player's choice as an observable. Awake builds a button array indexed by ResultType and wires
 * each button to OnClick. Setup fills the texts, shows the gem and rescue counts, grays out
 * buttons the player cannot afford, masks the buttons the layout flags leave out, and then returns
 * the stream. A click hides the dialog and, in the hide callback, emits that button's ResultType
 * once and completes, so this class only ever produces Continue, Rescue or Retire.
 */
using System;
using UniRx;
using UnityEngine;

public class IngameFailDialogController : DialogController {

	[Flags]
	public enum LayoutFlags {
		None	= 0,
		Continue	= (1<<0),
		Rescue		= (1<<1),
		Resume		= (1<<2),	// the fail flow's Rescue layout: DialogManager.ShowFailDialog shows the rescue for it
		Recover		= (1<<3),	// a recovery item of the player's is used on continue
		SelfSale	= (1<<4),	// the player brought an item to sell by oneself
	}
	/// <summary>
	/// Values before IndexCount index uiTouches, so they must stay contiguous from 0, with
	/// IndexCount after them as the array size.
	/// </summary>
	public enum ResultType {
		Continue,
		Rescue,
		Retire,
		IndexCount,
		// Rescue under the Resume layout, as DialogManager.ShowFailDialog hands it on to the scene's
		// fail flow: a rescue that already came is taken (RescueContinue), or one is asked for (RescueResume).
		RescueResume,
		RescueContinue,
	}

	[SerializeField]
	private GameObject					titleObj;
	private AnyTextMeshController		titleTm;

	[SerializeField]
	private GameObject					continueMemoObj;
	private AnyTextMeshController		continueMemoTm;

	[SerializeField]
	private GameObject					continueMaskObj;

	[SerializeField]
	private GameObject					rescueMaskObj;

	[SerializeField]
	private GameObject					continueMaskMemoObj;
	private AnyTextMeshController		continueMaskMemoTm;

	[SerializeField]
	private GameObject					rescueMaskMemoObj;
	private AnyTextMeshController		rescueMaskMemoTm;

	[SerializeField]
	private GameObject					rescueMemoObj;
	private AnyTextMeshController		rescueMemoTm;

	[SerializeField]
	private GameObject					rescueNoticeObj;
	private AnyTextMeshController		rescueNoticeTm;

	[SerializeField]
	private GameObject					retireNoticeObj;
	private AnyTextMeshController		retireNoticeTm;

	[SerializeField]
	private GameObject					continueBtnObj;
	[SerializeField]
	private GameObject					rescueBtnObj;
	[SerializeField]
	private GameObject					retireBtnObj;

	[SerializeField]
	private PrefabInPrefab				uiItemCountBoxPrefab;
	private UIItemCountBox				uiItemCountBox;

	[SerializeField]
	private PrefabInPrefab				uiRescueCountBoxPrefab;
	private UIRescueCountBox			uiRescueCountBox;

	private UITouchController[]			uiTouches;

	private Subject<ResultType>			clickStream;

	LayoutFlags							layoutFlags;

	// 指定されたレイアウトフラグが有効か判定する
	private bool IsEnableLayout( LayoutFlags flag ) {
		// This is true when any bit of flag is set, so a combined argument such as Continue |
		// Rescue passes if either one is enabled.
		return ( ( layoutFlags & flag ) != 0 );
	}
	
	/* ==============================================================================
	 * LIFE CYCLE
	 * ============================================================================== */

	protected override void Awake() {
		base.Awake();

		// テキストメッシュの初期化
		this.titleTm                = AnyTextMeshController.GetOrAddComponent( this.titleObj );
		this.rescueMemoTm			= AnyTextMeshController.GetOrAddComponent( this.rescueMemoObj );
		this.rescueNoticeTm			= AnyTextMeshController.GetOrAddComponent( this.rescueNoticeObj );
		this.rescueMaskMemoTm		= AnyTextMeshController.GetOrAddComponent( this.rescueMaskMemoObj );
		this.continueMemoTm			= AnyTextMeshController.GetOrAddComponent( this.continueMemoObj );
		this.continueMaskMemoTm		= AnyTextMeshController.GetOrAddComponent( this.continueMaskMemoObj );
		this.retireNoticeTm			= AnyTextMeshController.GetOrAddComponent( this.retireNoticeObj );
		
		// レスキューポイント
		this.uiItemCountBox			= this.uiItemCountBoxPrefab.GetComponentFromChild<UIItemCountBox>();
		this.uiRescueCountBox		= this.uiRescueCountBoxPrefab.GetComponentFromChild<UIRescueCountBox>();
		
		// ボタン群初期化
		this.uiTouches				= new UITouchController[ (int)ResultType.IndexCount ];
		this.uiTouches[(int)ResultType.Continue]	= this.continueBtnObj.GetComponentWithAssert<UITouchController>();
		this.uiTouches[(int)ResultType.Rescue]		= this.rescueBtnObj.GetComponentWithAssert<UITouchController>();
		this.uiTouches[(int)ResultType.Retire]		= this.retireBtnObj.GetComponentWithAssert<UITouchController>();
		// ボタン押下ハンドラ
		for( int rtIndex = 0; rtIndex < this.uiTouches.Length; rtIndex++ ) {
			// The per-iteration copy is needed because the lambda would otherwise capture the
			// single loop variable. After the loop ends, every button would then report 3, the
			// IndexCount value.
			ResultType rt = (ResultType)rtIndex;
			UITouchController uiTouch = this.uiTouches[rtIndex];
			uiTouch.onClick += () => { this.OnClick( rt ); };
		}

		// 結果戻しストリーム初期化
		this.clickStream			= new Subject<ResultType>();
	}

	private void OnClick( ResultType resultTypeIndex ) {
		// Emitting inside the Hide callback ties the result to the hide. OnCompleted follows, so
		// subscribers see one value and then completion.
		this.Hide( () => {
			this.clickStream.OnNext( resultTypeIndex );
			this.clickStream.OnCompleted();
		} );
	}

	public IObservable<ResultType> Setup( LayoutFlags _layoutFlags ) {
		this.layoutFlags = _layoutFlags;
		
		// テキストの初期化
		this.titleTm.Text				= TextHelper.Get( 15106 );
		// The continue cost from settings is filled into this memo. This memo and the rescue memo
		// are both wrapped at 21 characters by InsertReternForRichText.
		this.continueMemoTm.Text		= string.Format( TextHelper.Get( 15107 ), SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem ).InsertReternForRichText( 21 );
		this.continueMaskMemoTm.Text	= TextHelper.Get( 15108 );
		this.rescueMemoTm.Text			= TextHelper.Get( 15109 ).InsertReternForRichText( 21 );
		this.rescueNoticeTm.Text		= TextHelper.Get( 15110 );
		this.rescueMaskMemoTm.Text		= TextHelper.Get( 15111 );
		this.retireNoticeTm.Text		= TextHelper.Get( 15112 );

		// リソース表示部分
		int gemItemId					= 1;
		this.uiItemCountBox.ItemCount	= SingletonMonoBehaviour<UserManager>.Instance.User.gem;
		this.uiItemCountBox.ItemSpriteName	= SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster( gemItemId ).SpriteName;

		int rescueRemain				= SingletonMonoBehaviour<UserManager>.Instance.GetRescueRequestRemain();
		this.uiRescueCountBox.RescueCount	= rescueRemain;

		// The rescue button is grayed only when exactly zero requests remain.
		if( rescueRemain == 0 ) {
			GameObjectHelper.GetComponent<UIButtonGrayout>( this.rescueBtnObj ).Grayout( true );
		}
		
		// コンティニューが不可能
		bool cannotContinue	= ( SingletonMonoBehaviour<UserManager>.Instance.User.gem < SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem );
		if( cannotContinue ) {
			GameObjectHelper.GetComponent<UIButtonGrayout>( this.continueBtnObj ).Grayout( true );
		}

		// 各ボタンの有効無効
		bool isEnableContinue	= this.IsEnableLayout( LayoutFlags.Continue );
		bool isEnableRescue		= this.IsEnableLayout( LayoutFlags.Rescue );
		
		// Each button is shown only when its layout flag is set, and otherwise its mask object is
		// shown in its place. The retire button is left as it is.
		this.continueMaskObj.SetActive( !isEnableContinue );
		this.rescueMaskObj.SetActive( !isEnableRescue );

		this.continueBtnObj.SetActive( isEnableContinue );
		this.rescueBtnObj.SetActive( isEnableRescue );
		
		// Callers must subscribe before the player clicks, because a Subject passes on only the
		// values sent after subscribing.
		return clickStream;
	}
}
