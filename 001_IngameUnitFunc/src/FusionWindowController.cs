/*
 * FusionSlotController drives one fusion slot: its background, star, "here" font and rank sprites,
 * its collider, and a click stream built from the slot's tk2dUIItem. FusionWindowController builds
 * its slot controllers once, on the first Setup call, and on every Setup puts each slot into one
 * of five states: invalid, locked, fused, selected or unselected. It decides the state from the
 * unit's star-fusion master and the unit model. Slot clicks report a 1-based slot number to the
 * callback given to the latest Setup. A limit message is shown when no slot ends up selected or
 * unselected.
 */
using System;
using UnityEngine;
using UniRx;

public class FusionSlotController : MonoBehaviour {
	[SerializeField] GameObject backObj;
	tk2dSprite backSprite;
	
	[SerializeField] GameObject starObj;
	tk2dSprite starSprite;
	UIBlinkController starBlink;
	
	[SerializeField] GameObject fontObj;
	tk2dSprite fontsprite;
	UIBlinkController fontBlink;
	
	[SerializeField] GameObject rankObj;
	tk2dSprite rankSprite;
	
	[SerializeField] GameObject rankToObj;
	
	tk2dUIItem uiItem;
	
	/// <summary>
	/// Built in Awake from the OnClick event; each subscription adds a handler to uiItem.OnClick.
	/// </summary>
	IObservable<UniRx.Unit> clickStream;
	public IObservable<UniRx.Unit> ClickStream { get { return clickStream; } }
	
	void Awake() {
		// 背景
		GameObjectHelper.GetComponent(backObj, out backSprite);
		
		// ブリンク群
		GameObjectHelper.GetComponent(starObj, out starSprite);
		GameObjectHelper.GetComponent(starObj, out starBlink);
		
		GameObjectHelper.GetComponent(fontObj, out fontsprite);
		GameObjectHelper.GetComponent(fontObj, out fontBlink);
		
		// ランクアイコンのみ
		GameObjectHelper.GetComponent(rankObj, out rankSprite);
		
		// クリックイベント
		GameObjectHelper.GetComponent(gameObject, out uiItem);
		clickStream = UniRx.Observable.FromEvent(
			h => uiItem.OnClick += h,
			h => uiItem.OnClick -= h);
		
		// UNLIMITエボルブ上限解放Lv
		if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.fusion_RankUnlimited == 0) {
			rankObj.SetActive(false);
			rankToObj.SetActive(false);
		}
	}
	
	public void SetBlinkTimer(Func<float> counter) {
		// Only the font blink follows the shared counter; the star blink keeps its own timing.
		fontBlink.ExternalCounter = counter;
	}
	
	public void SetupInvalid() {
		backSprite.SetSprite("fusion_impossible");
		
		starObj.SetActive(false);
		fontObj.SetActive(false);
		
		rankObj.SetActive(false);
		rankToObj.SetActive(false);
		
		GetComponent<Collider>().enabled = false;	// ターゲット不可にする
	}
	
	public void SetupLocked() {
		backSprite.SetSprite("fusion_icon_lock");
		
		starObj.SetActive(false);
		fontObj.SetActive(false);
		
		rankObj.SetActive(false);
		rankToObj.SetActive(false);
		
		GetComponent<Collider>().enabled = false;	// ターゲット不可にする
	}
	
	/// <summary>
	/// The collider is re-enabled here when the slot is at a fusion-eligible level, so a slot
	/// disabled earlier becomes targetable again when the window is set up again.
	/// </summary>
	public void SetupUnselected(UnitMasterModel unitMaster, bool blinking, bool fusionOk) {
		backSprite.SetSprite("fusion_icon_star_01");
		
		// 星表示なし
		starObj.SetActive(false);
		
		// 合成可能レベルならば「ここ」表示
		if (fusionOk) {
			GetComponent<Collider>().enabled = true;
			fontObj.SetActive(true);
			// The "here" font ends up visible only when fusionOk and blinking are both true, while
			// the collider is enabled whenever fusionOk is true.
			if (blinking) {
				fontBlink.Blinking = true;
			} else {
				fontObj.SetActive(false);
			}
			
		} else {
			fontObj.SetActive(false);
			GetComponent<Collider>().enabled = false;	// ターゲット不可にする
		}
		
		// ランクアイコン(設定によって)
		rankSprite.SetSprite(unitMaster.RankIconName);
	}
	
	public void SetupSelected(UnitMasterModel unitMaster) {
		backSprite.SetSprite("fusion_icon_star_01");
		
		// 星表示あり
		starObj.SetActive(true);
		starBlink.Blinking = true;
		
		// 「ここ」表示なし
		fontObj.SetActive(false);
		
		// ランクアイコン(設定によって)
		rankSprite.SetSprite(unitMaster.RankIconName);
	}
	
	public void SetupFused(UnitMasterModel unitMaster) {
		backSprite.SetSprite("fusion_icon_star_01");
		
		// 星はブリンクなし、白色で表示
		starSprite.color = Color.white;
		starBlink.Blinking = false;
		
		// 「ここ」表示なし
		fontObj.SetActive(false);
		
		// ランクアイコン(設定によって)
		rankSprite.SetSprite(unitMaster.RankIconName);
		
		GetComponent<Collider>().enabled = false;	// 設定によらず、ターゲット不可にする
	}
}

public class FusionWindowController : MonoBehaviour {
	[SerializeField] GameObject[] fusionSlotObjs;	// 常に三つ
	FusionSlotController[] fusionSlots;
	
	// 合成上限到達時のテキスト文表示
	[SerializeField] GameObject fusionLimitObj;
	
	UICounter uiCounter;
	
	Action<int> onUnitSelected;
	
	void Awake() {
		uiCounter = GameObjectHelper.GetComponent<UICounter>(gameObject);
	}
	
	// 最初の一度だけインスタンシエート
	void Init() {
		// The first slot comes from the children of the first anchor object. Every other slot is a
		// clone of that slot's object, placed at the local origin of its own anchor.
		fusionSlots = new FusionSlotController[fusionSlotObjs.Length];
		fusionSlots[0] = GameObjectHelper.GetComponentInChildren<FusionSlotController>(fusionSlotObjs[0]);
		fusionSlots[0].ClickStream.Subscribe(_ => OnUnitSelected(1));
		fusionSlots[0].SetBlinkTimer(uiCounter.GetCounter);
		for (int slot = 1 ; slot < fusionSlots.Length ; slot++) {
			// The 1-based number is copied per iteration so each lambda keeps its own value: index
			// 1 reports 2 and index 2 reports 3, while slot 0 hard-codes 1.
			int _slot = slot + 1;
			var obj = GameObjectHelper.Clone(fusionSlots[0].gameObject);
			obj.transform.SetParent(fusionSlotObjs[slot].transform);
			obj.transform.localPosition = Vector3.zero;
			fusionSlots[slot] = GameObjectHelper.GetComponent<FusionSlotController>(obj);
			fusionSlots[slot].ClickStream.Subscribe(_ => OnUnitSelected(_slot));
			fusionSlots[slot].SetBlinkTimer(uiCounter.GetCounter);
		}
	}
	
	public void Setup(PlayerUnitModel unitModel, int materialSlot, long materialUid, Action<int> _onUnitSelected) {
		// サーバー上のデータのみ
		onUnitSelected = _onUnitSelected;
		
		// 初初期化
		if (fusionSlots == null) Init();
		
		// データ取得
		var fusionMaster = UnitHelper.GetStarFusionMaster(unitModel.unitId);
		bool fusionOk = false;
		for (int slot = 0 ; slot < fusionSlots.Length ; slot++) {
			// The master's fusion units are numbered from 1, so array index 0 asks for unit 1.
			int fusionUnitId = fusionMaster.GetFusionUnit(slot + 1);	// index --> slot
			if (fusionUnitId == Constants.INVALID_UNIT_ID) {				// スロットなし
				fusionSlots[slot].SetupInvalid();
			} else if (fusionUnitId == Constants.FusionLockedUnitId) {	// ロック中
				fusionSlots[slot].SetupLocked();
			} else {
				// Fused is checked before selected, so a slot that is fused shows as fused even
				// when materialSlot names it.
				if (unitModel.HasBeenFused(slot + 1)) {	// 合成済み
					fusionSlots[slot].SetupFused(
						UnitHelper.GetMaster(fusionMaster.GetFusionUnit(slot + 1)));
				} else if (materialSlot == slot + 1) {		// 選択中
					fusionSlots[slot].SetupSelected(
						UnitHelper.GetMaster(fusionMaster.GetFusionUnit(slot + 1)));
					fusionOk = true;	// 合成上限フラグリセット
				} else {								// 未選択
					// The level needed is lvMax times the release percentage, divided by 100 and
					// rounded up. With lvMax 70 at 50 the result is exactly 35. With lvMax 75 at
					// 50 it is 37.5, which becomes 38.
					int fusionThreshold = (int)Mathf.Ceil(
						(float)unitModel.Master.lvMax *
						SingletonMonoBehaviour<SettingManager>.Instance.Settings.fusion_ReleaseLevel / 100.0f);
					bool levelOk = unitModel.level >= fusionThreshold;
					// A materialSlot of 0 means no slot is chosen, and only then does the font
					// blink on every unselected slot.
					bool blinking = materialSlot == 0;	// 全部未選択の時のみ全スロットで「ここ」が点滅する
					fusionSlots[slot].SetupUnselected(
						UnitHelper.GetMaster(fusionMaster.GetFusionUnit(slot + 1)),
						blinking, levelOk);
					fusionOk = true;	// 合成上限フラグリセット
				}
			}
		}
		
		// 合成上限到達フラグによって制限メッセージを出す
		fusionLimitObj.SetActive(!fusionOk);
	}
	
	void OnUnitSelected(int slot) {		// 1-based
		Util.Invoke(onUnitSelected, slot);
	}
}
