/*
 * Drives one unit's HUD panel: its thumbnail, work-type badge, HP and SP gauges, an optional BP
 * gauge, an optional experience gauge and a row of dress icons. Setup wires the subcomponents once
 * and copies the unit's ids. Reflesh then pushes the unit's current values into the gauges, and
 * FixedUpdate steps the gauge animators, so Setup has to run before either. The nested
 * UIUnit2HpController animates a numeric gauge through highlight and value tweens, while Update
 * pulses the HP background when HP is low.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIUnit2BaseController : MonoBehaviour
{
	/// <summary>
	/// Both ids are copied from the unit in Setup and again in every Reflesh.
	/// </summary>
	public	int ingroupIndex;
	public	int stageUnitId;

	[SerializeField]
	HpGaugeBgParams	hpGaugeBgParams=new HpGaugeBgParams();
	[SerializeField]
	private	tk2dBaseSprite	frameSprite;
	[SerializeField]
	private PrefabInPrefab uiUnitThumbnailPrefab;
	/// <summary>
	/// Resolved in the first Setup; the BaseColor setter and ExpTargetTr read it, so they need
	/// Setup to have run.
	/// </summary>
	private UnitIconController uiUnitThumbnail;

	[SerializeField]
	UIProgressBarController	hpGauge;
	public	tk2dBaseSprite	hpGaugeBar;
	[SerializeField]
	private	tk2dBaseSprite	hpGaugeBg;
	[SerializeField]
	private	tk2dTextMesh	hpTextMesh;

	[SerializeField]
	UIProgressBarController	spGauge;
	[SerializeField]
	private	tk2dBaseSprite	spGaugeBar;
	[SerializeField]
	private	tk2dTextMesh	spTextMesh;
	[SerializeField]
	public	Animation		spTextMeshAnimation;
	[SerializeField]
	public	GameObject	spCrossObj;

	[SerializeField]
	UIUnit2BpController		uiBp;
	[SerializeField]
	UIUnit2BpController		uiExp;
	[SerializeField]
	GameObject	expGaugeObj;

	[SerializeField]
	private PrefabInPrefab uiUnitGroupWorkTypePrefab;
	private UIUnitGroupWorkTypeController uiUnitGroupWorkType;

	/// <summary>
	/// Created in the first Setup; uiHp drives the HP gauge, and uiAp drives the SP gauge with the
	/// unit's Ap.
	/// </summary>
	public	UIUnit2HpController	uiHp;
	public	UIUnit2HpController	uiAp;
	public	IngameHudController.UIButtonEnableController	uiEnable;
	public	bool	isEnableTap;
	public	bool	isEnableDrag;

	[SerializeField]
	private	GameObject	iconAnchor;
	[SerializeField]
	private	IngameUIDressIconController	dressIconForUiUnitPrefab;
	/// <summary>
	/// Recomputed on every RefleshDisplayDressIcon: 6 for a group leader or when isLimitMax is set,
	/// otherwise 1.
	/// </summary>
	private	int	iconDisplayLimit;

	/// <summary>
	/// Fixed by the first Setup from the stage rule; each exp method returns early while it is
	/// false.
	/// </summary>
	public	bool	IsExpGaugeActive{get;private set;}

	void Awake(){
		this.isEnableTap=true;
		this.isEnableDrag=true;
	}
	
	public	Vector3	HomeLocalPosition;

	/// <summary>
	/// Limits the wiring part of Setup to the first call, while later calls still re-copy the ids
	/// and the color.
	/// </summary>
	bool	isInited;
	[SerializeField]
	UITouchController	uiTouch;
	public UITouchController UITouch {
		get {
			return this.uiTouch;
		}
	}
	public	Transform ExpTargetTr {
		get {
			return this.uiUnitThumbnail.transform;
		}
	}

	private	Color32	baseColor;
	/// <summary>
	/// Setting it recolors the frame sprite and the thumbnail as well.
	/// </summary>
	public	Color32 BaseColor{
		get{
			return this.baseColor;
		}
		set{
			this.baseColor=value;
			this.frameSprite.color=value;
			this.uiUnitThumbnail.BaseColor=value;
		}
	}

	/// <summary>
	/// Set in Reflesh: true only when both the unit itself and its group allow an exchange.
	/// </summary>
	public	bool CanUnitExchange{get;set;}

	public	void SetElement(Types.ElementType element){
	}

	// 死んでいたり、ドレス・デバフを受けていない場合はListの要素数を0で返す
	private List<IngameUIDressIconController> dressIconList=new List<IngameUIDressIconController>();

	public	void Setup(IngameUnitPieceController unit){
		if( !this.isInited){
			this.isInited=true;
			string	layerName="IngameUI";
			string	shaderLayerName="Default";
			this.uiUnitGroupWorkType=this.uiUnitGroupWorkTypePrefab.GetComponentFromChild<UIUnitGroupWorkTypeController>();
			this.uiUnitThumbnail=this.uiUnitThumbnailPrefab.GetComponentFromChild<UnitIconController>();
			this.uiUnitThumbnail.GetComponent<Collider>().enabled=false;
			IngameHelper.SetLayerParams2(this.gameObject,layerName,shaderLayerName,0);
				if( this.uiBp!=null){
					this.uiBp.Setup();
				}

			// Gauges start with a fully transparent highlight, and UIUnit2HpController tweens from
			// there.
			this.hpGauge.HighLightColor=Color.clear;
			this.spGauge.HighLightColor=Color.clear;
			this.uiHp=new UIUnit2HpController();
			this.uiHp.Setup(
				this.hpGauge,
				AnyIntTextMeshController.GetOrAddComponent(this.hpTextMesh.gameObject)
			);
			this.uiAp=new UIUnit2HpController();
			this.uiAp.Setup(
				this.spGauge,
				AnyIntTextMeshController.GetOrAddComponent(this.spTextMesh.gameObject)
			);

			this.uiEnable=IngameHudController.UIButtonEnableController.AddComponent(this.uiTouch	,false);

			// Read once; later Setup calls skip this block, so a rule change afterwards does not
			// show or hide the exp gauge.
			this.IsExpGaugeActive=GameRuleManager.Instance.StagePrepare.IsEnableRealtimeLvup;
			if( this.IsExpGaugeActive){
				this.uiExp.Setup();
			}
				if( this.expGaugeObj!=null){
					this.expGaugeObj.SetActive(this.IsExpGaugeActive);
				}
		}
		this.stageUnitId=unit.StagePieceId;
		this.ingroupIndex=unit.ingroupIndex;
		// Runs on every call and needs uiUnitThumbnail, which the first call has already assigned.
		this.BaseColor=Color.white;
	}

	/// <summary>
	/// Copies the unit's current state into the panel. With isWithEffect, the HP and AP gauges
	/// animate to the new values and do nothing if the target is unchanged; otherwise they jump
	/// straight to them.
	/// </summary>
	public void Reflesh(IngameUnitPieceController unit,bool isWithEffect)
	{
		IngamePlayerUnitPieceController	plUnit=unit.PlayerUnit;
		this.stageUnitId=unit.StagePieceId;
		this.ingroupIndex=unit.ingroupIndex;
		SetElement(unit.ElemType);


		// Guest or friend takes precedence over leader, so a guest who leads still shows the Guest
		// badge.
		if( unit.IngameWorkType.IsGestOrFriendPlayer()){
			uiUnitGroupWorkType.WorkType=UnitGroupWorkType.Guest;
		}else if( unit.IsGroupFirstLeader){
			uiUnitGroupWorkType.WorkType=UnitGroupWorkType.Leader;
		}else{
			uiUnitGroupWorkType.WorkType=UnitGroupWorkType.Normal;
		}
		uiUnitThumbnail.SetUnit(unit.unitWithLv);
		Color32	baseColor=unit.ImageColor;
		uiUnitThumbnail.IsAlive=unit.IsAlive;

		// The maximum is set before the target so the next redraw divides by the new maximum.
		this.uiHp.ValueMax=plUnit.HpMax;
		if( isWithEffect){
			this.uiHp.SetTargetValueWithAutoEffect(plUnit.Hp);
		}else{
			this.uiHp.SetTargetValueWithoutEffect(plUnit.Hp);
		}

		this.uiAp.ValueMax=plUnit.ApMax;
		if( isWithEffect){
			this.uiAp.SetTargetValueWithAutoEffect(plUnit.Ap);
		}else{
			this.uiAp.SetTargetValueWithoutEffect(plUnit.Ap);
		}
		if( this.uiBp!=null){
			uiBp.Bp=unit.Bp;
			uiBp.BpMax=unit.BpMax;
		}
		if( this.IsExpGaugeActive){
			// Shows experience inside the current level against the amount needed for the next
			// level.
			uiExp.Bp=UnitTechquestLevelHelper.GetExpInLevel(plUnit.Unit);
			uiExp.BpMax=UnitTechquestLevelHelper.GetNecessaryExpOfLevel(plUnit.Unit.level+1,plUnit.Unit.Master.expType);
		}

		// Example: Hp 30 of HpMax 100 gives 0.3, which picks the _02 bar sprite.
		float hpGaugeValue = (float)plUnit.Hp/plUnit.HpMax;
		SetHpGaugeSprite(hpGaugeValue);

		this.SetElement(unit.PlayerUnit.Unit.Master.Element);
		this.CanUnitExchange=unit.CanUnitExchangeSelf && unit.Group.CanUnitExchange;
	}

	public void RefleshDisplayDressIcon(IngameUnitPieceController unit, bool isLimitMax = false, bool? isDead = null)
	{
		List<IngameUnitFunc.Dress> dressList = new List<IngameUnitFunc.Dress>();
		// A dead unit keeps an empty list, so all of its icons are removed below.
		// isDead, when given, is taken in place of the unit's own state (false: listed even if dead).
		if( !(isDead ?? !unit.IsAlive)){
			// Gathers the unit's own active dresses plus those of its leader's group, then filters
			// them below.
			dressList.CopyFrom(unit.Dresser.activeDresses);
			bool isGroupDressExists=(unit.Leader.Group.Dresser.activeDresses.Count) > 0;
			if( isGroupDressExists){
				dressList.AddRange(unit.Leader.Group.Dresser.activeDresses);
			}

			// Walks backwards so RemoveAt does not shift entries not yet visited; only dresses
			// whose type is known, has an icon and is not an ability remain.
			for(int i = dressList.Count-1; i >= 0; i--)
			{
				IngameUnitFunc.Dress dress=dressList[i];
				DressType dressType=DressType.GetById(dress.dressType);
				bool isRemove=true;
				if( null!=dressType && dressType.HasIcon && !dress.isAbility)
				{
					isRemove=false;
				}
				if( isRemove){
					dressList.RemoveAt(i);
				}
			}
		}

		// アイコンはリーダーだけ特殊
		if(null!=unit && unit.IsGroupLeader || isLimitMax){
			iconDisplayLimit=6;
		}else{
			iconDisplayLimit=1;
		}

		// 足りなければ追加
		if(dressIconList.Count < dressList.Count)
		{
			// Creates only the missing icons and stops at iconDisplayLimit: a non-leader with 3
			// dresses and no icons gets 1.
			int	num=dressList.Count-dressIconList.Count;
			for(int i = 1; i <= num; i++)
			{
				if(dressIconList.Count >= iconDisplayLimit){
					break;
				}

				IngameUIDressIconController uiDressIcon=GameObjectHelper.Instantiate<IngameUIDressIconController>( dressIconForUiUnitPrefab);
				// New icons sit at the anchor's origin on the panel's UI layer until
				// SortDisplayDressList places them.
				uiDressIcon.transform.parent = this.iconAnchor.transform;
				uiDressIcon.transform.localPosition = Vector3.zero;
					IngameHelper.SetLayerParams2(uiDressIcon.gameObject,"IngameUI","Default",0);
				dressIconList.Add(uiDressIcon);
			}
		}
		// 余ってたら削除
		else if(dressIconList.Count > dressList.Count)
		{
			// Removes surplus icons from the end until the icon count equals the dress count.
			for(int i = dressIconList.Count-1; i >= dressList.Count; i--)
			{
				dressIconList[i].RemoveUiDressIcon();
				dressIconList.RemoveAt(i);
			}
		}
		
		// After the branches above the icon count never exceeds the dress count, so each icon has
		// a dress at its index.
		if(dressIconList.Count > 0){
			SortDisplayDressList(dressList);
		}
	}

	/// <summary>
	/// Orders dresses with a positive restTime first in ascending order, and the rest after them in
	/// descending order: rest times 0, 3, 1 become 1, 3, 0. The first dressIconList.Count dresses
	/// are then assigned to the icons in that order.
	/// </summary>
	private void SortDisplayDressList(List<IngameUnitFunc.Dress> dressList) {
		dressList.Sort(delegate(IngameUnitFunc.Dress a, IngameUnitFunc.Dress b) {
			int aRestTime=a.restTime;
			int bRestTime=b.restTime;
			if( aRestTime<=0 || bRestTime<=0){
				return bRestTime-aRestTime;
			}
			return aRestTime-bRestTime;
		});

		// Icons are laid out left to right 35 units apart, so the third icon sits at x = 70.
		int	space=35;
		for( int i=0 ; i < dressIconList.Count ; i++){
			IngameUIDressIconController	icon=dressIconList[i];
			icon.SetIconSprite(dressList[i]);
			icon.transform.localPosition = new Vector3(0 + ( i * space), 0, 0);

			// Only a dress with exactly 1 left flashes; flashing is turned off for every other
			// icon.
			if( dressList[i].restTime == 1){
				icon.IsFlashing( true);
			}else{
				icon.IsFlashing( false);
			}
		}
	}

    /// <summary>
    /// Tears down every icon object and empties the list, so the next refresh rebuilds from zero.
    /// </summary>
    public void AllClearDisplayDressIcon()
    {
        for(int i = 0; i < dressIconList.Count; i++)
		{
			dressIconList[i].RemoveUiDressIcon();
		}
		dressIconList.Clear();
    }

	/// <summary>
	/// Advances the gauge state machines once per physics step; uiHp and uiAp exist only after
	/// Setup.
	/// </summary>
	void FixedUpdate () {
		if(uiBp!=null){
			uiBp.Step();
		}
		this.uiHp.Step();
		this.uiAp.Step();
		if( this.IsExpGaugeActive){
			this.uiExp.Step();
		}

	}

	[Serializable]
	public	class	HpGaugeBgParams{
		public	float	cycleSec=0.5f;
		public	Color32	color1=new Color32(0x00,0x00,0x00,255);
		public	Color32	color2=new Color32(0xFF,0x00,0x00,255);
		public	Color32	baseColor=new Color32(0x30,0x30,0x30,255);
	}

	void Update () {
		// Low HP means a gauge value strictly between 0 and 0.25; an empty gauge or a higher value
		// shows baseColor.
		bool	isThreshold=(0.0f<this.hpGauge.Value && this.hpGauge.Value<0.25f);
		if( isThreshold){
			if(0.0f<this.hpGaugeBgParams.cycleSec){
				this.hpGaugeBg.gameObject.SetActive(true);
				// PingPong over cycleSec, divided by cycleSec, swings from 0 to 1 and back. With
				// cycleSec 0.5 and Time.time 0.75 it yields 0.5, an even mix of color1 and color2.
				// A cycleSec of 0 or less leaves the color as it was.
				Color32	c=Color32.Lerp( this.hpGaugeBgParams.color1,this.hpGaugeBgParams.color2,Mathf.PingPong(Time.time,this.hpGaugeBgParams.cycleSec)/this.hpGaugeBgParams.cycleSec);
				this.hpGaugeBg.color=c;
			}
		}else{
			this.hpGaugeBg.gameObject.SetActive(true);
			this.hpGaugeBg.color=this.hpGaugeBgParams.baseColor;
		}
	}

	/// <summary>
	/// Picks the bar sprite by HP fraction: above 1 gives _04, above 0.5 the plain sprite, above
	/// 0.2 _02, otherwise _03. At 0 or below the sprite is left unchanged.
	/// </summary>
	public void SetHpGaugeSprite(float hpGaugeValue){
		string spriteName = string.Empty;
		if(hpGaugeValue > 0){
			if(hpGaugeValue > 1){
				spriteName = "unitparameter_leader_gauge_bar_hp_04";
			}
			else if(hpGaugeValue > 0.5f){
				spriteName = "unitparameter_leader_gauge_bar_hp";
            }
            else if (hpGaugeValue > 0.2f)
            {
                spriteName = "unitparameter_leader_gauge_bar_hp_02";
            }
            else
            {
                spriteName = "unitparameter_leader_gauge_bar_hp_03";
            }
            hpGaugeBar.SetSprite(spriteName);
        }
	}

    /// <summary>
    /// BPゲージ.
    /// </summary>
    /// <param name="bp"></param>
    public void ChangeBp(int bp)
    {
        if (null == uiBp)
        {
            return;
        }
        // The BP gauge animates toward this value only when it is idle or already moving; during
        // the full animation the value is just stored.
        uiBp.Bp = bp;
    }


    /// <summary>
    /// BPMax到達エフェクト.
    /// </summary>
    /// <param name="bp"></param>
    public void FullBp(int bp)
    {
        if (null == uiBp)
        {
            return;
        }
        // Switches to ToFull before setting Bp, so the Bp setter does not send the gauge back to
        // Move.
        uiBp.SwitchState(UIUnit2BpController.EnState.ToFull);
        uiBp.Bp = bp;

        // 玉.
        var prefabPathName = 73;
        // The ball effect is created on this panel's layer and parented to it, then flown from the
        // BP text to the SP gauge bar.
        EffectContainer effect = SubInstanceOf<GameRuleManager, EffectManager>.Instance.CreateEffect(
                              prefabPathName,
                              false,
                              gameObject.layer
                            );
        effect.transform.parent = this.transform;
		// Start and end share one z, 20 below the panel's, so the tween moves only in x and y.
		float	z=this.transform.position.z-20;
		Vector3	startPos=this.uiBp.BpBallStartTr.position;
		Vector3	endPos		=this.spGaugeBar.transform.position;
		startPos.z	=endPos.z=z;
        effect.transform.position = startPos;

        // iTween moves it over 0.5 s with sine easing in and out.
        iTween.MoveTo(
            effect.gameObject,
            iTween.Hash(
                "time", 0.5f,
				"position", endPos,
                "easetype", iTween.EaseType.easeInOutSine
            )
        );

        effect.SetDestroyHandler(1.0f, null);
    }


    public void ChangeExp(PlayerUnitModel plUnit)
    {
        if( ! this.IsExpGaugeActive){
            return;
        }
        // Unlike Reflesh, only the current-level experience is updated here; the gauge maximum
        // stays as last set.
        uiExp.Bp=UnitTechquestLevelHelper.GetExpInLevel(plUnit);
    }
    public void FullExp(PlayerUnitModel plUnit)
    {
        if( ! this.IsExpGaugeActive){
            return;
        }
        // Same order as FullBp: ToFull comes first, so the Bp setter leaves the full animation
        // running.
        uiExp.SwitchState(UIUnit2BpController.EnState.ToFull);
        uiExp.Bp=UnitTechquestLevelHelper.GetExpInLevel(plUnit);
    }



    public void ChangeAp(int ap)
    {
        if (null == this.uiAp)
        {
            return;
        }
        // Always restarts the animation, even when ap equals the current target.
        this.uiAp.SetTargetValueWithEffect(ap);
    }


	/// <summary>
	/// Animates one gauge and its number: ToMove tweens the highlight over 0.1 s, Move slides the
	/// shown value over 0.2 s, ToIdle fades the highlight back over 0.1 s, and Idle redraws the
	/// final value.
	/// </summary>
	public	class	UIUnit2HpController{
		public enum EnState {
			Idle,				// アイドル
			ToMove,			// 移動(HighLightの色を調整)
            Move,
			ToIdle,			// 次へ
		}

		static readonly Color HighLightColor1 = new Color32(255, 255, 255, 0);
		static readonly Color HighLightColor2 = new Color32(255, 255, 255, 192);
        static readonly Color HighLightColor3 = new Color32(0, 0, 0, 64);

		UIProgressBarController pb;
		AnyIntTextMeshController tm;
		IngameStateMachine sm;
		float valueMax;
		float targetValue;
		float startDisplayValue;
		float displayValue;
		Color startHighLightColor;
		Color targetHighLightColor;
		public float ValueMax{
			get{
				return valueMax;
			}
			set {
				valueMax = value;
			}
		}
		public float TargetValue {
			get {
				return this.targetValue;
			}
		}
		// 段々反映されます
		public	void	SetTargetValueWithAutoEffect( float value) {
			// An unchanged target is ignored, so repeated refreshes do not restart the animation.
			if( this.targetValue==value){
				return;
			}
			SetTargetValueWithEffect(value);
		}
		public	void	SetTargetValueWithoutEffect( float value) {
			// Jumps straight to the value and redraws it, without changing the state.
			this.targetValue = value;
			this.displayValue = this.targetValue;
			Reflesh();
		}
		public	void	SetTargetValueWithEffect(float value) {
			targetValue = value;
			SwitchState(EnState.ToMove);
		}
		public	void	Setup(UIProgressBarController _pb,AnyIntTextMeshController _tm){
			pb=_pb;
			tm=_tm;
			sm=new IngameStateMachine();
			sm.AddState((int)EnState.Idle,EnState.Idle.ToString(),
						delegate(){
							Reflesh();
						},
						delegate{},
						delegate{
						});
			sm.AddState((int)EnState.ToMove,EnState.Move.ToString(),
						delegate(){
							this.startHighLightColor=this.pb.HighLightColor;
							// Rising or equal values get the white highlight with alpha 192;
							// falling values get the transparent one.
							if(this.displayValue<=this.targetValue ){
	                            this.targetHighLightColor = HighLightColor2;
							}else{
	                            this.targetHighLightColor = HighLightColor1;
							}
						},
						delegate(){
							// Leaving the state snaps to the target color, so an interrupted tween
							// still ends at its target.
							this.pb.HighLightColor=this.targetHighLightColor;
						},
						delegate(){
							int	toMoveTime=IngameHelper.SecToFxFrame(0.1f);
							// rate grows from 0 with the frames spent in this state and reaches 1
							// after 0.1 s worth of frames.
							float	rate=MathHelper.DivSafe(this.sm.StateFrameCount,toMoveTime,1.0f);
							this.pb.HighLightColor=Color.Lerp( this.startHighLightColor,this.targetHighLightColor,rate);
							if(rate>=1.0f){
								SwitchState(EnState.Move);
							}
						});
			sm.AddState((int)EnState.Move,EnState.Move.ToString(),
						delegate(){
							// Captures the shown value on entry so the slide runs from where the
							// gauge actually was.
							this.startDisplayValue=this.displayValue;
						},
						delegate{},
						delegate{
							int	moveTime=IngameHelper.SecToFxFrame(0.2f);
							float	rate=MathHelper.DivSafe(this.sm.StateFrameCount,moveTime,1.0f);
							// Example: shown 100, target 40; halfway through the 0.2 s the gauge
							// shows 70.
							this.displayValue=Mathf.Lerp(this.startDisplayValue, this.targetValue, rate);
							Reflesh();
							if(rate>=1.0f){
								SwitchState(EnState.ToIdle);
							}
						});
			sm.AddState((int)EnState.ToIdle,EnState.Move.ToString(),
						delegate(){
							this.startHighLightColor=this.pb.HighLightColor;
							this.targetHighLightColor=HighLightColor1;
						},
						delegate(){
							this.pb.HighLightColor=this.targetHighLightColor;
						},
						delegate{
							int	toMoveTime=IngameHelper.SecToFxFrame(0.1f);
							float rate=MathHelper.DivSafe( this.sm.StateFrameCount,toMoveTime,1.0f);
							this.pb.HighLightColor=Color.Lerp( this.startHighLightColor,this.targetHighLightColor,rate);
							if( rate>=1.0f){
								SwitchState(EnState.Idle);
							}
						});
			SwitchState(EnState.Idle);
		}

		public void Reflesh() {
			// The text shows the value truncated: a shown 41.7 prints 41.
			pb.Value = MathHelper.DivSafe(displayValue, valueMax, 0.0f);
			tm.Value = (int)displayValue;
		}
		
		public void Step () {
			sm.Update();
		}

		public	EnState State{
			get{
				return (EnState)sm.StateId;
			}
		}
		public void SwitchState(EnState state){
			sm.SwitchState((int)state);
		}

		public	void	SwitchStateIfOtherState(EnState state){
			sm.SwitchStateIfOtherState((int)state);
		}

	}

}
