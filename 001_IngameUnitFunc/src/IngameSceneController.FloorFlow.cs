/*
 * Coroutines and helpers for the ingame scene's floor flow: per-unit presentation events, floor
 * teardown and build, the floor-start show, and the failure, continue and rescue dialogs.
 * Routine_FloorStart runs Routine_LoadFloorStart through a UniRx observable and polls until a
 * FloorStartOption arrives. It then plays the floor notice, the sector-start gate sequence and any
 * story, and hands control to the state machine or a recovery method. The two countdown routines
 * share UnitBody.countDownEffectObj: either creates it when missing, and it is destroyed when the
 * countdown fails or finishes. Routine_StageFail builds dialog layout flags and chains dialog
 * coroutines through callbacks, waiting on a local flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using Global = Defs;
using IngameSliceParam = BattleManager.IngameSliceParam;
using IngameOwnLeaderParam = BattleManager.IngameOwnLeaderParam;

public partial class IngameSceneController : SceneController 
{	
	#region EventSequence

	/// <summary>
	/// Shows a damage-up or damage-down text over the target from the summed element bonuses of
	/// both sides. The routine never waits, so it ends within one step. If the sum is zero, it
	/// destroys the new effect and stops; for example, an attack +20 and a defence -20 give 0 and
	/// no text.
	/// </summary>
	IEnumerator Routine_ElemTextEffect(IngameSequence.BaseClipEvent baseEvt)
	{
		var evt = (IngameSequence.BaseClipEvent.ElemTextEffect)baseEvt;

		// data pickup
		var actor = unitManager.GetPiece(evt.actorStageId);
		var target = unitManager.GetUnit(evt.targetStageId);

		var targetElem = evt.targetElemType;
		var actorElem = evt.actorElemType;
		var actorFuncElem = evt.actorFuncElemType;

		// 属性相性テキストエフェクトの生成
		var textEffectPrefab = GameObjectHelper.GetPrefab("Effects/elem_text_effect");
		if (textEffectPrefab != null) {
			var textEffect = GameObjectHelper.Instantiate(textEffectPrefab) as GameObject;

			// レイヤ設定
			IngameHelper.SetLayerParams2(textEffect, "Ingame", "Ingame", 68);

			// 各パーツの取得
			var animCtrl = textEffect.GetComponent<Animation>();
			var effectSprite = GameObjectHelper.GetComponentInChildren<tk2dSprite>(textEffect);

			// コンポーネントの初期化
			string spriteName = string.Empty;
			string animeName = string.Empty;

			// ダミーユニットに必要な属性判定

			bool isNeedFuncElemType = MathHelper.IsInRange((int)actorFuncElem, 1, 5);
			// The master unit for the function element supplies the attack bonus only when the
			// event's actor element differs from the piece's current element and the function
			// element is in range; otherwise the piece's own attack map is used.
			bool isNeedDummy = actorElem == actor.ElemType ? false : isNeedFuncElemType;

			// 属性相性の数値

			// 受ける側

			int dfsElemBonus = 0;
			if (isNeedFuncElemType) {
				dfsElemBonus = target.ElemDfsDamageRevMap.GetPercent(actorFuncElem);
			} else {
				dfsElemBonus = target.ElemDfsDamageRevMap.GetPercent(actorElem);
			}

			// 攻める側

			int atkElemBonus = 0;
			// The master is looked up by the function element's integer value; if none is found,
			// the attack bonus stays 0.
			if (isNeedDummy) {
				// ダミーユニットによる計算
				var dummy = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert(
					(int)actorFuncElem
				);

				if (dummy != null) {
					atkElemBonus = dummy.ElemAtkDamageRevMap.GetPercent(targetElem);
				}
			} else {
				// 本来の能力
				atkElemBonus = actor.ElemAtkDamageRevMap.GetPercent(targetElem);
			}

			// Only the sum of the two percents matters: positive picks the up text, negative the
			// down text, and zero leaves both names empty.
			bool isAdvantage = (atkElemBonus + dfsElemBonus > 0);
			bool isWeak = (atkElemBonus + dfsElemBonus < 0);

			// エフェクトの指定
			if (isAdvantage) {
				// 有利
				spriteName = "elem_text_damage_up";
				animeName = "advantage_effect";

			} else if (isWeak) {
				// 不利
				spriteName = "elem_text_damage_down";
				animeName = "weak_effect";
			}

			// Both names are set together, so this branch is taken exactly when the bonus sum is
			// zero.
			if (StringHelper.isNullOrEmpty(animeName)
			&& StringHelper.isNullOrEmpty(spriteName)) {
				UnityEngine.Object.Destroy(textEffect);
				yield break;
			}

			// エフェクトのセットアップ
			textEffect.transform.parent = target.UnitBody.transform;

			// 座標
			bool isBigUnit = VectorHelper.GetAbsMax(target.GridSize) > 1;
			if (isBigUnit) {
				textEffect.transform.localPosition = new Vector3(0, 0, 150f);
			} else {
				textEffect.transform.localPosition = Vector3.zero;
			}
			textEffect.transform.localRotation = Quaternion.Euler(90, 0, 0);

			// スプライトの設定
			effectSprite.SetSprite(spriteName);

			// アニメの再生
			animCtrl.Play(animeName);
		}
	}

	/// <summary>
	/// Plays one tick of a unit's countdown icon; turnValue is the value before the tick and
	/// nextTrun the value after. With turnValue 3, the icon shows 3, pulses to 2, plays End and is
	/// hidden. With turnValue 2, nextTrun is 1, so an extra sound plays, End is skipped and the
	/// icon stays up in the Alert state. With 1 or less, the icon is removed and a log line is
	/// shown instead.
	/// </summary>
	IEnumerator Routine_UnitCountDown(IngameSequence.BaseClipEvent baseEvt)
	{
		var evt = (IngameSequence.BaseClipEvent.CountDown)baseEvt;

		var target = this.unitManager.GetUnitWithAssert(evt.srcStageUnitId);

		//アビリティが発動しなくなる所
		if (target != null && evt.turnValue <= 1)
		{
			if (target.UnitBody.countDownEffectObj != null)
			{
				UnityEngine.Object.Destroy(target.UnitBody.countDownEffectObj);
				target.UnitBody.countDownEffectObj = null;
			}
			this.hud.ShowLog(string.Format(TextHelper.Get(15159), target.RichName));
			yield break;
		}

		// IDゴーストなら何もしない（HPはOKだけどSideIDとかStageIDとか得られない）
		if (target == null || target.IsDead)
		{
			yield break;
		}

		int nextTrun = evt.turnValue - 1;
		bool isBigUnit = VectorHelper.GetAbsMax(target.GridSize) > 1;
		bool isLastEffect = nextTrun == 1;

		// ------------------------------
		// エフェクト生成
		// ------------------------------
		var iconObj = target.UnitBody.countDownEffectObj;
		// The icon is kept on the unit body across ticks and is only instantiated when absent, so
		// every tick reuses one object.
		if (target.UnitBody.countDownEffectObj == null)
		{
			var iconPrefab = GameObjectHelper.GetPrefab("Effects/count_down_icon");
			target.UnitBody.countDownEffectObj = GameObjectHelper.Instantiate (iconPrefab);
			iconObj = target.UnitBody.countDownEffectObj;
			IngameHelper.SetLayerParams2(iconObj, "Ingame", "Ingame", 72);

			iconObj.transform.parent = target.UnitBody.transform;
			iconObj.transform.localPosition = Vector3.zero;
		}

		var ctrl = GameObjectHelper.GetComponentWithAssert<IngameCountDownEffectController>(iconObj);

		// Units larger than one cell on either axis use the second countdown effect prefab.
		string effectName = (!isBigUnit) ? "Effects/effect_countdown_01" : "Effects/effect_countdown_02";
		var effectPrefab = GameObjectHelper.GetPrefab(effectName);
		if (effectPrefab != null)
		{
			var effect = GameObjectHelper.Instantiate(effectPrefab);
			IngameHelper.SetLayerParams2(effect, "Ingame", "Ingame", 71);

			effect.transform.parent = target.UnitBody.transform;
			effect.transform.localPosition = Vector3.zero;

			// The icon first shows the pre-tick value; the post-tick value is set only inside the
			// pulse below.
			iconObj.SetActive(true);
			ctrl.SetValue(evt.turnValue);

			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3131);

			// 初回はエフェクト遅延時間 & マジカルエフェクト（拡縮）無し
			if (!evt.isFirstCountDown)
			{
				// エフェクト遅延時間
				yield return IngameHelper.SecToFxFrame(0.30f);

				// 最後の檄のみこちらを再生
				if (isLastEffect)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3132);
				}

				// マジカルエフェクト（拡縮）
				int frame = IngameHelper.SecToFxFrame(0.2f);

				Vector3 startScale = Vector3.one;
				Vector3 mostScale = new Vector3(1.7f, 1.7f, 1.0f);
				float pingTime = frame / 2.0f;

				ctrl.SetValue(nextTrun);
				for (int frameI = 0; frameI < frame; ++frameI)
				{					
					ctrl.AnchorScale = VectorHelper.Lerp(startScale, mostScale, Mathf.PingPong(frameI, pingTime) / pingTime, EasingFuncs.Linear);
					yield return null;
				}
			}

			// The End animation plays on the first tick after a 0.6 s wait, and on every non-last
			// tick after 0.3 s; the last tick skips it.
			if (evt.isFirstCountDown || !isLastEffect)
			{
				float waitTime = 0.30f;
				if (evt.isFirstCountDown) { waitTime = 0.60f; }
				yield return IngameHelper.SecToFxFrame(waitTime);

				ctrl.PlayAnimationByState(IngameCountDownEffectController.AnimState.End);
			}

			// 最後の演出が完了するまで、Disableを無し
			while (ctrl.IsPlayAnimation)
			{
				yield return null;
			}

			// On the last tick, the icon stays active in the Alert state so that
			// Routine_FinishCountDown can play its finish on the same object.
			if (!isLastEffect) {
				iconObj.SetActive(false);
			} else {

				// 激攻撃アニメーション再生
				ctrl.PlayAnimationByState(IngameCountDownEffectController.AnimState.Alert);
			}
		}
	}

	/// <summary>
	/// Ends a unit's countdown. On failure, it plays End, destroys the icon and logs the same
	/// message as a stopped countdown. On success, it shows 0, plays Finish and spawns a burst
	/// effect when the icon's animation reaches its downhill point. It then clears that hook and
	/// destroys the icon. The icon is created here too if no tick ever created it.
	/// </summary>
	IEnumerator Routine_FinishCountDown(IngameSequence.BaseClipEvent baseEvt)
	{
		var evt = (IngameSequence.BaseClipEvent.SoloUnit)baseEvt;

		// ------------------------------
		// 実行ゴーストを起動
		// ------------------------------
		var target = this.unitManager.GetUnitWithAssert(evt.srcStageUnitId);

		// IDゴーストなら何もしない（HPはOKだけどSideIDとかStageIDとか得られない）
		if (target == null || target.IsDead) {
			yield break;
		}

		// ------------------------------
		// エフェクト生成
		// ------------------------------

		var iconObj = target.UnitBody.countDownEffectObj;
		if (target.UnitBody.countDownEffectObj == null)
		{
			var iconPrefab = GameObjectHelper.GetPrefab("Effects/count_down_icon");
			target.UnitBody.countDownEffectObj = GameObjectHelper.Instantiate (iconPrefab);
			iconObj = target.UnitBody.countDownEffectObj;
			IngameHelper.SetLayerParams2(iconObj, "Ingame", "Ingame", 72);

			iconObj.transform.parent = target.UnitBody.transform;
			iconObj.transform.localPosition = Vector3.zero;
		}

		var ctrl = GameObjectHelper.GetComponentWithAssert<IngameCountDownEffectController>(target.UnitBody.countDownEffectObj);
		var animBase = GameObjectHelper.GetComponentWithAssert<AnimationBaseController>(target.UnitBody.countDownEffectObj);

		// 失敗
		if (target.IsSuccessFuncByCountDown == false) 
		{
			ctrl.PlayAnimationByState(IngameCountDownEffectController.AnimState.End);
			while (ctrl.IsPlayAnimation)
			{
				yield return null;
			}

			UnityEngine.Object.Destroy(target.UnitBody.countDownEffectObj);
			target.UnitBody.countDownEffectObj = null;
			this.hud.ShowLog(string.Format(TextHelper.Get(15159), target.RichName));
			yield break;
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3133);

		// 激エフェクトの終了時生成
		var effectPrefab = GameObjectHelper.GetPrefab("Effects/effect_countdown_03");
		if (effectPrefab != null)
		{
			animBase.WhenDownhill = (()=>{
				var effect = GameObjectHelper.Instantiate(effectPrefab);
				IngameHelper.SetLayerParams2(effect, "Ingame", "Ingame", 71);

				effect.transform.parent = target.UnitBody.transform;
				effect.transform.localPosition = Vector3.zero;
			});
		}

		// 激終了アニメーション再生
		ctrl.SetValue(0);
		iconObj.SetActive(true);
		ctrl.PlayAnimationByState(IngameCountDownEffectController.AnimState.Finish);
		while(ctrl.IsPlayAnimation)
		{
			yield return null;
		}
		animBase.WhenDownhill = null;

		UnityEngine.Object.Destroy(iconObj);
		target.UnitBody.countDownEffectObj = null;
	}

	/// <summary>
	/// Frees every piece whose SideId is not 1 by marking it and calling FreeFreeables. It then
	/// clears counter-attack pieces, rooms and the tile map before unloading assets. Because the
	/// objects are released first, their assets are no longer referenced when
	/// Resources.UnloadUnusedAssets runs.
	/// </summary>
	IEnumerator Routine_FloorClear()
	{
		foreach (var unit in unitManager.pieces.Values)
		{
			if (unit.SideId == 1) { continue; }

			unit.IsNeedFree = true;
		}
		unitManager.FreeFreeables();
		unitManager.counterAttackPieces.Clear();

		this.stage.startRoom = null;
		this.stage.rooms.Clear();
		tileMap.UnloadTileMap();

		//階層でメモリ経由でメモリを開放するのは時間がかかるのでオブジェクトだけ開放したあとに
		SingletonMonoBehaviour<AssetBundleManager>.Instance.GC();

		yield return Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Carries the load result from Routine_LoadFloorStart to Routine_FloorStart;
	/// isNeedUnitStartEffect is filled in the load routine's finally block.
	/// </summary>
	public class FloorStartOption
	{
		public bool isNeedUnitStartEffect { get; set; }
		public bool isResumePlayerPosition = true;
	}

	/// <summary>
	/// Loads assets, builds the floor, settles the end-room drop and treasure room, starts the
	/// floor and reports through the observer. The finally block sets isEndFloorLoad and emits the
	/// option followed by OnCompleted, whether the body ends normally or throws.
	/// </summary>
	IEnumerator Routine_LoadFloorStart(IObserver<FloorStartOption> onComplete)
	{
		var startOption = new FloorStartOption();
		try{
			IngameHelper.AppLog("Routine_LoadFloorStart");
			var pm = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;

			// ------------------------------
			// アセットロード系
			// ------------------------------

			if (rule.IsFirstFloorInSector) {

				stage.LoadTileMapAlways(tileMap, rule.roomResIds);

				// セクター開始時にロード
				rule.ownLeaderParam = new IngameOwnLeaderParam(pm.GetOwnLeaderUnitId());
				string resourcePath = GameBalance.IngameMapObjectResourcePath(rule.ownLeaderParam.attribute);

				// 両方でなくてはならない。消滅ステートもフロアで完結する処理で弾けなくない
				TextAsset prefabConfigText = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters[(int)rule.ownLeaderParam.attribute].IsEnableSearchOpenApper ? 
					SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters[(int)rule.ownLeaderParam.attribute].GetSearchOpenAppearCfgText() : 
					null;
				
				// マップにスロット設置
				this.unitManager.LoadMapObjectPrefabsAlways(resourcePath, prefabConfigText);
			}

			// ユニットはフロアスタートで読む
			unitManager.LoadUnits(rule.loadUnitResourceSet);

			// フロア生成: a boss floor has its own generation; both build from the floor's seeds
			// and the ids the floor was first built from; a resumed floor then takes back its save
			SetFloorBaseIds(pm);
			// A positive bossFloorIndex selects boss floor generation. The nested enumerator is
			// stepped by hand and each Current is re-yielded, so its waits pass through this
			// routine.
			var setupFloor = rule.FloorModel.bossFloorIndex > 0 ? SetupBossFloor() : SetupConceptFloor();
			while (setupFloor.MoveNext()) { yield return setupFloor.Current; }
			// Saved progress is read back only after generation, so that a resumed floor overrides
			// the freshly built state before its rooms are copied to rule.rooms.
			if (GameState.StateIngameExit.IsDone) { ReadIngameProgress(); }
			rule.rooms.Set(stage.rooms);
			
			// ------------------------------
			// スロットフロアの判定
			// ------------------------------

			// フロアクリア前
			rule.isMapLimitedDrop = pm.IsMapLimitedDrop(rule.floorIndex);

			IngameHelper.AppLog("LoadFloorStart : FloorClearBefore");

			// ラスト部屋
			var endRoom = IngameState.FloorArguments.endRoom;
			// Writes the end room's drop from either the map-limited slot or the backup slot. It
			// is called below when resuming and is also handed to rule.FloorStart. It only
			// registers drop data; no slot object is created here.
			System.Action<int, IngameSliceParam, IngameSliceParam> allowaedGotSlot = (bonusItemId, mapLimitedSlot, backupSlot) =>
			{
				// ボスドロップ後は時限入手を強制
				var floorIndex = rule.floorIndex;
				var rules = SingletonMonoBehaviour<GameRuleManager>.Instance;
				var progress = rules.StagePrepare.progress;
				var pql = progress.PlayerQuestLog;
				// When resuming, a floor whose limited item is not yet recorded is marked as got,
				// and floorIndex + 1 is applied as cleared. The record check makes this happen
				// once per floor.
				if (GameState.StateIngameExit.IsDone && !pql.MapLimitedItemGotRecord.IsCleard(floorIndex))
				{
					pql.MapLimitedItemGotRecord.SetGot(floorIndex);
					progress.ApplyClearedFloor(floorIndex + 1);
				}

				// スロット生成予定の部屋へ既定のドロップ情報を登録する
				{
					//練習モードの場合
					var isAllgeedIsHasItem = true;
					// In training mode, the current wave's condition decides whether the limited
					// slot may be used. playingWaveNum is 1-based, hence the -1 index.
					if(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.IsTrainingMode)
					{
						var trainingData = SingletonMonoBehaviour<MasterManager>.Instance.training;

						{
							//アビリティの使用回数
							var setTrainingWave = trainingData.wave[progress.PlayerQuestState.playingWaveNum - 1];

							// For ability conditions, conditionPrm3 is a comma-separated id list,
							// and every id must be in the unit's active ability list. For example,
							// "12,15" against a list holding only 12 fails at 15 and breaks out
							// with false. int.Parse throws on a non-numeric entry.
							if((setTrainingWave.conditionType== Global.TrainingQuestType.ABILITY_ACTIVE_COUNT) || (setTrainingWave.conditionType == Global.TrainingQuestType.ACTIVE_ABILITY_IDENTIFICATION))
							{
								var hasActiveAbilityIdList = this.rule.ownUnit.GetActiveAbilityIdList();
								var conditionActiveAbilityIdList = setTrainingWave.conditionPrm3.Split(',');
								var isHasActiveAbility = false;

								//アビリティで アイテム入手条件
								foreach(var id in conditionActiveAbilityIdList)
								{
									if ( hasActiveAbilityIdList.Contains(int.Parse(id)))
									{
										isHasActiveAbility = true;
									}
									else
									{
										isHasActiveAbility = false;
										break;
									}
								}

								//変なものが取得クエスト指定になっている
								if(!isHasActiveAbility)
								{
									SLogger.Log(string.Format("[{0}]は不正な値です。取得アクティブアビリティが指定ユニットと一致していません", string.Join(",",conditionActiveAbilityIdList)));
									isAllgeedIsHasItem = false;
								}
							}
							else
							{
								//アイテム入手条件
								isAllgeedIsHasItem = int.Parse(setTrainingWave.conditionPrm3) > 0;
							}
						}
					}


					//アイテムを入手できるクエストではない場合はドロップをさせない

					if (isAllgeedIsHasItem)
					{
						// 取得可能なら少し豪華な演出
						var itemKind = mapLimitedSlot.bonusKind;
						
						// A safety chest button is switched to the PLUSV visual on the slot itself
						// before being copied into the end room.
						if (mapLimitedSlot.button.itemKind == Types.ItemKind.safetyChest)
							mapLimitedSlot.button.visual = Global.BonusBoxVisual.PLUSV;

						endRoom.bonusItemId = mapLimitedSlot.button.itemId;
						endRoom.bonusItemNum = mapLimitedSlot.bonusNum;
						endRoom.bonusKind = itemKind;
						endRoom.button = mapLimitedSlot.button;

						endRoom.handleList = mapLimitedSlot.button.handleList;
					}
					else
					{
						var itemKind = backupSlot.bonusKind;

						if (backupSlot.button.itemKind == Types.ItemKind.safetyChest)
							backupSlot.button.visual = Global.BonusBoxVisual.PLUSV;

						endRoom.bonusItemId = backupSlot.button.itemId;
						endRoom.bonusItemNum = backupSlot.bonusNum;
						endRoom.bonusKind = itemKind;
						endRoom.button = backupSlot.button;

						endRoom.handleList = backupSlot.button.handleList;
						
					}
					// The colour type comes from the final button. transformValue is the fixed box
					// count for Item drops and the bonus number for any other kind.
					endRoom.colorType = Types.ItemKind.GetColorType(endRoom.button.itemKind, endRoom.button.itemId);
					endRoom.transformValue = (endRoom.bonusKind == MapBonusKind.Item) ? MapConst.BONUS_BOX_ITEM_CNT : endRoom.bonusItemNum;
				}

				// The room with the end room's id in the stage info gets the same button, so that
				// stage info and end room agree.
				rules.StagePrepare.stageInfo.roomsInfo.Map(
					(r) =>{
						if(r.roomId==endRoom.uref.roomId)
						{
							r.button = endRoom.button;
						}
						return r;
					}
				);

				// ここではまだ階層スロットのオブジェクトは生成しません
			};
			// On resume, both slots are built from the end room's own button and differ only in
			// visual (the current one versus the backup), so the chosen branch only affects
			// appearance.
			if (GameState.StateIngameExit.IsDone) {
				// 再開モードかつ初クリアなら、ポイントに関する演出を開始
				allowaedGotSlot(
					endRoom.bonusItemId,
					new IngameSliceParam(endRoom.button, endRoom.button.visual),
					new IngameSliceParam(endRoom.button, endRoom.GetBackupVisual())
				);
			}

			// ------------------------------
			// フロアクリア：お宝座標の確定と階層スロットの生成
			// ------------------------------
			bool isTreasureGet = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.TreasureGotFloorIndex == rule.floorIndex;

			// Runs once per rule because of dropSlotDecided, and only when the absolute floor
			// FloorBase + floorIndex has been reached. For example, FloorBase 10, floorIndex 2 and
			// currentFloor 12 decide now; currentFloor 11 waits.
			if (!rule.dropSlotDecided && pm.FloorBase + rule.floorIndex <= pm.PlayerQuestState.currentFloor)
			{				
				rule.dropSlotDecided = true;

				// きせき ドロップ部屋
				if (isTreasureGet == false)
				{
					var usedRooms = new List<int>();

					// Rooms already listed under the concept's slot label are excluded from the
					// treasure search; if no room qualifies, treasureDropRoomId keeps its previous
					// value.
					string label = rule.ConceptModel.SlotLabel;
					if (rule.roomHistogram.result.ContainsKey(label)) {
						foreach (var key in rule.roomHistogram.result[label])
						{
							
							usedRooms.Add(key);
						}
					}
					var dropRoom = rule.rooms.FindCanSpawnTreasureRoom(usedRooms);
					if (dropRoom != null)
						rule.treasureDropRoomId = dropRoom.uref.roomId;
				}

			}
			
			// ------------------------------
			// 階層開始
			// ------------------------------
			IngameHelper.AppLog("LoadFloorStart : FloorStart");
			// FloorStart receives the drop callback, so it can also register end-room drops.
			rule.FloorStart(stage, unitManager, allowaedGotSlot);
			// ------------------------------
			// 友人情報
			// ------------------------------
			unitManager.SetUnitCameraRefData(unitManager.ownUnit.Leader.UnitBodyEffect.effect2.targetCamera, this.canvasCamera);
			RefleshUnitHud();
		}
		finally
		{
			isEndFloorLoad = true;

			// The unit start effect is needed only when the start room's location effect is
			// Concentrate.
			startOption.isNeedUnitStartEffect = this.stage.startRoom.locationEffectType == IngameState.RoomLocationEffectType.Concentrate;
			onComplete.OnNext (startOption);
			onComplete.OnCompleted ();
		}
		yield break;
	}

	/// <summary>
	/// Runs the floor-start presentation after loading, then hands control to continue, rescue, the
	/// fail routine or state 1, based on progress state.
	/// </summary>
	IEnumerator Routine_FloorStart()
	{
		// クエスト開始時（エフェクト再生前に表示が必要なので）にカメラ制御をUI用に変更	
		int beforeMask = uiCamera.cullingMask;
		uiCamera.cullingMask = 1<<LayerMask.NameToLayer("Overlay");

		this.isEndFloorLoad = false;
		FloorStartOption startOption = null;

		// An exception from loading shows the reboot dialog and replaces the stream with an empty
		// one; a normal result stores the option that the loop below waits for.
		UniRxHelper
			.FromCoroutine<FloorStartOption>((onComplete)=>{
				return Routine_LoadFloorStart(onComplete);
			})
			.Catch((Exception ex)=>{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowRebootDialog(ex, null);
				return UniRx.Observable.Empty<FloorStartOption>();
			})
			.Subscribe((res)=>{
				startOption = res;
				this.isEndFloorLoad = true;
		})
		;

		while(startOption==null)
		{
			yield return null;
		}


		var pm = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
		var concept = rule.ConceptModel;

		// A floor without the unit start effect counts as a resumed game.
		IsGameResume = !startOption.isNeedUnitStartEffect;
		// ------------------------------
		// ユニットの見た目調整
		// ------------------------------

		// フロアの始まり
		if (rule.IsFirstFloorInSector && startOption.isNeedUnitStartEffect)
		{
			Color clearColor = new Color(1, 1, 1, 0);
			foreach(var unit in unitManager.ownUnitGroup.units)
			{
				unit.UnitBody.BodyColor.SetColor(0, (Color32)clearColor);
				unit.UnitBody.shadow.color = clearColor;
				unit.UnitBody.IsAnime = false;
			}
		}
		RefleshUnitHud();

		if (Global.QuestType.IsEnableScore(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType))
		{
			hud.scoreEffectController.SetComboDisplayWithoutoEffect((int)rule.comboCount);
		}


		// ------------------------------
		// 階層開始アニメーション・演出
		// ------------------------------
		yield return IngameHelper.SecToFxFrame(0.5f);

		RecoverBgm();

		// HUD設定
		var floorNoticeEffectPrefab = GameObjectHelper.GetPrefab("Effects/floor_notice_effect");
		GameObject floorNoticeEffect = null;
		IngameFloorNoticeController floorNoticeController = null;

		if (floorNoticeEffectPrefab != null) {
			floorNoticeEffect = GameObjectHelper.Instantiate(floorNoticeEffectPrefab) as GameObject;
			floorNoticeController = floorNoticeEffect.GetComponent<IngameFloorNoticeController>();

			// 直前に進んだフロアは 1 番目のフロアから始まるか進んだフロア数で
			int startFloor = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart;
			int nextFloor = rule.floorIndex + SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart;
			int beforeFloor = Mathf.Max(rule.floorIndex - 1 + startFloor, startFloor);
			if (pm.State == IngameProgressStates.Continue) {
				beforeFloor = nextFloor;
			}

			floorNoticeController.Setup(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.blockName, nextFloor, beforeFloor);

			// UserInterfaceSettings.Set() → ログインダイアログ や OverlayManager.On と同じ
			floorNoticeEffect.transform.parent = SingletonMonoBehaviour<OverlayManager>.Instance.ViewRoot.transform;
			floorNoticeEffect.transform.localPosition = Vector3.forward * 3.0f;

			IngameHelper.SetLayerParams2(floorNoticeEffect, "Overlay", "Overlay", 0);
		}
		// The notice stays for 1.5 s before the overlay fades in; the routine waits for the fade
		// callback and 0.1 s more before ending the notice.
		yield return IngameHelper.SecToFxFrame(1.5f);
		bool isGoNext = false;
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadein(()=>{
			isGoNext = true;
		});
		while(!isGoNext)
		{
			yield return null;
		}
		yield return IngameHelper.SecToFxFrame(0.1f);

		floorNoticeController.EffectEnd(null);

		// ゲート開始演出
		if (rule.IsFirstFloorInSector && startOption.isNeedUnitStartEffect)
		{
			var ownUnit = unitManager.ownUnit.Leader;
			var ownMembers = unitManager.ownUnit.GroupMembers;

			// ユニット復活
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3104);

			// The magic circle grows from zero to full scale over 0.1 s of frames, under the own
			// unit group's view.
			GameObject effectOrigMagic = GameObjectHelper.GetPrefab("Effects/magic_circle");
			GameObject effectMagic = GameObjectHelper.Instantiate(effectOrigMagic) as GameObject;
			IngameHelper.SetLayerParams2(effectMagic, "Ingame", "Ingame", 34);
			effectMagic.transform.parent = unitManager.ownUnitGroup.View.transform;
			effectMagic.transform.localPosition = Vector3.zero;
			effectMagic.transform.localScale = Vector3.zero;
			effectMagic.gameObject.SetActive(true);

			int effectFrame = IngameHelper.SecToFxFrame(0.1f);
			for (int frameI = 0; frameI < effectFrame; ++frameI)
			{
				effectMagic.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, ((float)frameI) / ((float)effectFrame));
				yield return null;
			}

			int ownUnitOriginLayer = ownUnit.PieceView.bodySprite.SortingOrder;
			int delayFrame = IngameHelper.SecToFxFrame(0.2f);
			// Members run from the last index to the first. Each starts its own
			// Routine_UnitGameStart in parallel, then waits delayFrame. delayFrame starts at 0.2 s
			// and becomes 0.7 s when the next member to come is the leader; it is not reset
			// afterwards.
			for (int existI = ownMembers.Count - 1; existI >= 0; --existI)
			{
				var exist = ownMembers[existI];
				StartCoroutine(this.Routine_UnitGameStart(exist.StagePieceId, 0.5f));

				if (!exist.IsGroupLeader)
				{
					bool isNextLeader = (ownMembers.Count > 1 && ownMembers[existI - 1].IsGroupLeader && !exist.IsGroupLeader);

					// もし、リーダーの次が先頭ユニットなら復活に時間をかける
					if (isNextLeader)
					{
						delayFrame = IngameHelper.SecToFxFrame(0.7f);
					}
				}

				// リーダー復活時にカメラ演出
				else
				{
					float zoomFactor = IngameWorldCameraController.GridSizeToSaleFactor(ownUnit.GridSize);
					ownUnit.PieceView.bodySprite.SortingOrder = 71;

					worldCamera.targetZoomFactor = zoomFactor;
					grayScreen.FadeOutGray(0.25f, ownUnit.Group.View.transform, 0.5f);
				}
				yield return delayFrame;
			}

			// 終了
			yield return IngameHelper.SecToFxFrame(0.2f);
			// The circle shrinks from its current scale to zero over 0.07 s before it is
			// destroyed.
			effectFrame = IngameHelper.SecToFxFrame(0.07f);
			Vector3 startScale = effectMagic.transform.localScale;
			for (int frameI = 0; frameI < effectFrame; ++frameI)
			{
				effectMagic.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, ((float)frameI) / ((float)effectFrame));
				yield return null;
			}
			Destroy(effectMagic);

			ownUnit.UnitBody.IsAnime = true;

			// チュートリアル開始
			List<string> unitText = new List<string>();
			// The leader's sector-start line is shown in a simple text dialog, and the routine
			// waits until the dialog's close callback sets the flag.
			unitText.Add(ownUnit.unitWithLv.GetText().SectorStart);
			string unitName = ownUnit.unitWithLv.Name;

			bool isTheaterEnd = false;
			SingletonMonoBehaviour<DialogManager>.Instance.ShowSimpleTextDialog(
				unitName, unitText, Constants.Facial._01, ()=> { isTheaterEnd = true; }, false
			);

			while(!isTheaterEnd) {
				yield return null;
			}

			// ユニットが揃ったので、グレー画面を消す
			grayScreen.FadeInGray(0.25f, ownUnit.Group.View.transform);

			// The leader's motion is reset one frame before the other members are re-animated and
			// reset.
			ownUnit.UnitBody.motionPlayer.ResetMotion();
			yield return null;
			foreach (var unit in ownMembers)
			{
				if (!unit.IsGroupLeader)
				{
					unit.UnitBody.IsAnime = true;
					unit.UnitBody.motionPlayer.ResetMotion();
				}
			}

			worldCamera.targetZoomFactor = 1.6666666f;

			// バトル開始演出
			yield return IngameHelper.SecToFxFrame(0.5f);

			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3106);

			GameObject effectOrigStart = GameObjectHelper.GetPrefab("Effects/effectGameStart");
			GameObject effectStart = GameObjectHelper.Instantiate(effectOrigStart) as GameObject;
			IngameHelper.SetLayerParams2(effectStart, "Overlay", "Ingame", 71);
			effectStart.transform.parent = screenEffectAnchorObj.transform;
			effectStart.transform.localPosition = Vector3.zero;
			effectStart.gameObject.SetActive(true);

			// Unity's overloaded null comparison becomes true once the start effect has been
			// destroyed, so this loop waits for the effect to remove itself.
			while(effectStart.gameObject != null)
			{
				yield return null;
			}

			ownUnit.PieceView.bodySprite.SortingOrder = ownUnitOriginLayer;
		}

		// リバ転
		if (!rule.IsFirstFloorInSector && this.nextFloorRoot)
		{
			StairsHealParty();
		}

		// 階層開始時テキスト表示
		var routine = SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(new TheaterStoryTriggerChecker[] {
			new TheaterStoryTriggerChecker(301, (S)=> {

				// HACK: S.triggerPrm1 は小区画 id
				var cluster = concept.GetCluster();
				return cluster.id == S.triggerPrm1 && cluster.clusterId == S.triggerPrm2;
			})
		});
		while (routine.MoveNext())
		{
			yield return routine.Current;
		}

		this.uiCamera.cullingMask = beforeMask;
		// Branch order sets priority: continue, then rescue recovery, then the failed menu, then
		// normal play in state 1.
		if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsInContinue) {
			RecoverByContinue ();
		} else if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsInRescueRecover) {
			RecoverByRescue();
		} else if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.State == IngameProgressStates.FailedMenu) {
			ToWaitRoutine(Routine_StageFail());
		} else {
			sm.SwitchState(1);
		}
	}

	/// <summary>
	/// Shows the fail dialog and waits until its callback runs; onComplete is invoked inside that
	/// callback, before the wait loop sees the flag.
	/// </summary>
	IEnumerator Routine_FailFlow(IngameFailDialogController.LayoutFlags failDialogLayoutFlags, Action<IngameFailDialogController.ResultType> onComplete)
	{
		var comp = false;

		SingletonMonoBehaviour<DialogManager>.Instance.ShowFailDialog(failDialogLayoutFlags, SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.AutoSaleSetting, (type)=>{
			comp = true;
			onComplete(type);
		});
		while(!comp)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Asks whether to continue, with continuedCnt formatted into the text. It waits until no
	/// dialog is showing rather than on a callback, so the answer stays false unless the yes
	/// callback ran.
	/// </summary>
	IEnumerator Routine_ContinueFlow(Action<bool> onComplete)
	{
		bool isYes = false;
		string contents = string.Format (TextHelper.Get (5115), SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.continuedCnt);
		SingletonMonoBehaviour<DialogManager>.Instance.ShowConfirmDialog(true, contents, ()=>{
			isYes = true;	
		}, ()=>{
			isYes = false;
		}, false);

		while(SingletonMonoBehaviour<DialogManager>.Instance.IsShowing())
		{
			yield return null;
		}

		onComplete(isYes);
	}

	/// <summary>
	/// Same pattern as Routine_ContinueFlow, with the rescue cost formatted into the message.
	/// </summary>
	IEnumerator Routine_RescueFlow(Action<bool> onComplete)
	{
		bool isOk = false;
		string resumeMessage = string.Format(TextHelper.Get(5100), SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.rescueCost);

		SingletonMonoBehaviour<DialogManager>.Instance.ShowConfirmDialog(
			true, resumeMessage, 
			()=>{
				isOk = true;
			}, ()=>{
				isOk = false;
		}, false);

		while(SingletonMonoBehaviour<DialogManager>.Instance.IsShowing())
		{
			yield return null;
		}

		onComplete(isOk);
	}

	IEnumerator Routine_StageFail()
	{
		// Outside PvP, Resume is offered when rescue recovery is possible, and Continue only when
		// it is not; the two flags never appear together.
		var enabledFailDialogLayoutFlags = IngameFailDialogController.LayoutFlags.None;
		if (!SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsPvp)
		{
			if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsEnableRescueRecover()) {
				enabledFailDialogLayoutFlags |= IngameFailDialogController.LayoutFlags.Resume;
			} else if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsEnableContinue()) {
				enabledFailDialogLayoutFlags |= IngameFailDialogController.LayoutFlags.Continue;
			}
		}
		// Unless the layout is Resume, score quests with a usable POTION2 count get Recover and
		// store an automatic use model. A selected STATUS_ABILITY_POTION adds SelfSale.
		if (enabledFailDialogLayoutFlags != IngameFailDialogController.LayoutFlags.Resume) {

			if (Defs.QuestType.IsEnableScore(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType))
			{
				// d2rank potion = 2
				var targetItemKind = Defs.ScoreBoostType.POTION2;

				var useNum = rule.personalItemManager.IsUseItem(targetItemKind);
				if (0 < useNum)
				{
					StagePrepareModel.UseItemModel useItemModel;
					useItemModel.itemId = 0;
					useItemModel.itemKind = (int)targetItemKind;
					useItemModel.itemNum = useNum;
					enabledFailDialogLayoutFlags |= IngameFailDialogController.LayoutFlags.Recover;

					SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.scoreResultModel.autoUseRecoverItem = useItemModel;
				}
			}

			if (rule.selectedItemMap.ContainsKey(Defs.GameItemKind.STATUS_ABILITY_POTION))
			{
				enabledFailDialogLayoutFlags |= IngameFailDialogController.LayoutFlags.SelfSale;
			}
		}

		var isOpenFailDialog = true;

		// クルルクリアラーはフェイル時ダイアログを開かないように（またコンティニューできないように）
		if (Global.QuestType.IsClearAll == SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType) {
			isOpenFailDialog = false;
		}

		if (isOpenFailDialog) {

			bool isEnd = false;

			//フェールダイアログのコルーチン
			// The routine updater steps no nested routine, so the dialog runs on its own.
			StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType)=>{
				switch(resultType)
				{
					// Any result without its own case, such as giving up, ends the run with the
					// result flow.
					default:
						{
							isEnd=true;
							OnResultOver();
						}
						break;
					// Continue: a confirm dialog comes first. Yes enters the continue state, whose
					// Cancel reopens the fail dialog, and any choice there ends the run.
					// Otherwise, the Continue state is set, continuedCnt rises if continuing is
					// still allowed, units revive, progress is saved, the game-over flag is
					// cleared and the continue state starts.
					case IngameFailDialogController.ResultType.Continue:
						{
							//戦闘値は保持したまま最後から継続するかどうかを問いかけ、yesで進めばいいとのこと
							StartCoroutine(Routine_ContinueFlow((isOk)=>{
								if (isOk) {
									var st = new IngameContinueStateRescue(true);
									st.StateResCallback = (startResult)=>{
										if(startResult == SequenceResultType.Cancel)
										{
											// Cupsule Item からのコンテニューを失敗した（アイテムを使わなかった）
											StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType2)=>{
												isEnd=true;
												OnResultOver();
											}));

										}else{
											//Continue
											SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.SetState(IngameProgressStates.Continue);

											if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsEnableContinue())
											{
												SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.continuedCnt ++;

												IngameHelper.AppLog("CanContinueCheck After isOk");
											}

											// The party comes back to life, as in RecoverByContinue.
											RecoverOwnUnits();
											RefleshIngameProgress();
											SaveResumeModel();
											rule.endFlags &= ~IngameSceneController.EnEndFlags.IsGameOvering;
											IngameSceneState continueState = new IngameContinueState();
											sm.SwitchStateWithUpdate(continueState.GetState());

											RefleshUnitHud();
										}
									};
									this.ToState(st);
								}else{
									StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType2)=>{
										isEnd=true;
										OnResultOver();
									}));
								}
							}));
						}
						break;
					// RescueResume: cancelling the rescue state reopens the fail dialog, and any
					// choice there ends the run; otherwise, progress is set to WaitRescue and the
					// run ends.
					case IngameFailDialogController.ResultType.RescueResume:
						{
							var st = new IngameRescueStateRescue();
							st.StateResCallback = (result)=>{
								//「この先どうしますか？」にもどるなら
								if(result == SequenceResultType.Cancel)
								{
									StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType2)=>{
										isEnd=true;
										OnResultOver();
									}));
								}else{
									//もどらないなら
									SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.SetState(IngameProgressStates.WaitRescue);
									isEnd = true;
									OnResultOver();
								}
							};
							this.ToState(st);
						}
						break;
					// RescueContinue: after the rescue-cost confirm, the rescue state runs; a
					// confirmed rescue sets Continue, refreshes progress and calls
					// RecoverByRescue, while a cancel or a no reopens the fail dialog, and any
					// choice there ends the run.
					case IngameFailDialogController.ResultType.RescueContinue:
						{
							StartCoroutine(Routine_RescueFlow((isOk)=>{
								if (isOk) {
								var st = new IngameRescueStateRescue();
								st.StateResCallback = (result)=>{
									if(result == SequenceResultType.Cancel)
									{
										StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType2)=>{
											isEnd=true;
											OnResultOver();
										}));
									}else{
										SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.SetState(IngameProgressStates.Continue);
										RefleshIngameProgress();
										RecoverByRescue();
									}
								};
									this.ToState(st);
								}else{
									StartCoroutine(Routine_FailFlow(enabledFailDialogLayoutFlags, (resultType2)=>{
										isEnd=true;
										OnResultOver();
									}));
								}
							}));
						}
						break;
				}
			}));

			//終了まで待機
			while(!isEnd)
			{
				yield return null;
			}


		} else {
			IngameHelper.AppLog("失敗時処理 : 本編クルルクリアチャレンジのため、アイテムによるコンティニューを行えない様にします(ダイアログも出ない)");
			RefleshIngameProgress();
			OnResultOver();
		}
	}

	/// <summary>
	/// 失敗 → リザルト
	/// </summary>
	IEnumerator Routine_ToFailResult()
	{
		bool isNeedWait = true;
		// Fades the screen out and waits for the fade callback before building the failed result
		// with the deck id and starting the Result scene.
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(()=>{
			isNeedWait = false;
		});
		while(isNeedWait)
		{
			yield return null;
		}
		SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult = CreateResult(false);
		SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.deckId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId;
		SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);
	}

	void RecoverBgm()
	{
		// Uses the concept's BGM unless the own unit stands in a closable room in state 2 or 4,
		// which switches to that room's close BGM; a position outside the room sheet gives null
		// and keeps the concept BGM.
		var bgmId = rule.ConceptModel.BgmId;
		var pos = unitManager.ownUnit.GridPos;
		var room = stage.roomSheet.GetOr(ref pos, null);

		if (room != null && room.isClosable) {
			if (room.state == 2 || room.state == 4) {
				bgmId = room.CloseBgmId;
			}
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(bgmId);
	}

	void RecoverOwnUnits()
	{
		// Restores HP and AP to their maxima and revives the body of each unit in the group's
		// first form.
		foreach (var e in unitManager.ownUnitGroup.firstForm) {
			e.Hp = e.HpMax;
			e.Ap = e.ApMax;
			e.UnitBody.Revival();
		}
	}

	/// <summary>
	/// コンティニューによる復帰
	/// </summary>
	void RecoverByContinue()
	{
		// Restores continuedCnt from the saved quest state, sets Continue, refreshes progress and
		// saves the resume model before the state switch, so the saved data already holds the
		// Continue state.
		RecoverOwnUnits();

		var pm = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
		pm.continuedCnt = pm.PlayerQuestState.continuedCnt;
		pm.SetState(IngameProgressStates.Continue);
		RefleshIngameProgress();
		SaveResumeModel();
		rule.endFlags &= ~IngameSceneController.EnEndFlags.IsGameOvering;
		sm.SwitchStateWithUpdate(1);
		RefleshUnitHud();
	}

	/// <summary>
	/// 救助申請指定
	/// </summary>
	void RecoverByRescue()
	{
		// Same sequence as RecoverByContinue, except that rescueState is taken from the deck's
		// rescue value instead of restoring continuedCnt.
		RecoverOwnUnits();

		var pm = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
		pm.rescueState = pm.GetDeck().rescue;
		pm.SetState(IngameProgressStates.Continue);
		RefleshIngameProgress();
		SaveResumeModel();
		rule.endFlags &= ~IngameSceneController.EnEndFlags.IsGameOvering;
		sm.SwitchStateWithUpdate(1);
		RefleshUnitHud();
	}
	#endregion
}
