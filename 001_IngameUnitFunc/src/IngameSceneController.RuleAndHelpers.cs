/*
 * Holds per-floor quest state (IngameRule), which is copied into and out of an
 * IngameProgressModel. It also moves a camera target ahead of the player unit, builds debug GUI
 * closures that place pieces or enemies on the cell in front of the player, and runs coroutines
 * for dress effects and the fail-dialog loop. Read builds ConceptModel before it seeds the random
 * generators from FloorModel, so Read must run before any floor-dependent member is used. The
 * debug menu closures keep their selection and result text between GUI frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public partial class IngameSceneController : SceneController
{
  #region IngameRule

  public partial class IngameRule
  {
    public int turnIndex;
    public int standActCount;
    public int comboCount;
    public int playerExp;
    public int dropCoin;
    public int rescuePlayerId;
    public byte rescueDeckId;
    public int trade;
    public int deadEnemyCount;
    public int score;
    public EnEndFlags endFlags;
    public EnWaitFlags waitFlags;
    public int floorIndex;
    /// <summary>
    /// In Read, rnd, rndForTileset and rndForEffect all get the same pseed, so they start with
    /// identical sequences but advance independently; rndFloor is seeded from fseed.
    /// </summary>
    public RandomWrapper rnd;
    public RandomWrapper rndFloor;
    public RandomWrapper rndForTileset;
    public RandomWrapper rndForEffect;
    public int lastStagePieceId;
    public int lastStageUnitGroupId;
    public int playerFastMoveCount;

    public List<IngameProgress.DropedItem> dropedItems = new List<IngameProgress.DropedItem>();
    public List<QuestResult.ItemTradeModel> trades = new List<QuestResult.ItemTradeModel>();
    public List<int> playerAttackedIds = new List<int>();
    /// <summary>
    /// Readonly, so Read and Write copy contents in and out with CopyFrom instead of replacing the
    /// list.
    /// </summary>
    public readonly List<int> deadPieceIds = new List<int>();

    public QuestIngameConcepts.RescueModel rescueData;

    /// <summary>
    /// Reads the live user coin total from UserManager each time; Coin adds this floor run's
    /// dropCoin, e.g. 500 + 30 = 530.
    /// </summary>
    public int BeforCoin
    {
      get
      {
        return SingletonMonoBehaviour<UserManager>.Instance.User.coin;
      }
    }

    public int Coin
    {
      get
      {
        return BeforCoin + dropCoin;
      }
    }

    /// <summary>
    /// Goes through ConceptModel, so it only works after ConceptModel is assigned, as Read does.
    /// </summary>
    public int floorCount
    {
      get
      {
        return ConceptModel.FloorCount;
      }
    }

    public SectorConceptModel ConceptModel { get; set; }
    public QuestIngameConcepts.FloorModel FloorModel
    {
      get
      {
        return ConceptModel.GetFloor();
      }
    }

    public bool IsFirstFloorInSector
    {
      get
      {
        return floorIndex == 0;
      }
    }

    /// <summary>
    /// True as soon as any end flag bit is set.
    /// </summary>
    public bool IsFloorEnd
    {
      get
      {
        return endFlags != EnEndFlags.None;
      }
    }

    /// <summary>
    /// True when any of the requested bits is set, not all of them; passing two combined flags
    /// returns true if only one is present.
    /// </summary>
    public bool HasEndFlags(EnEndFlags flags)
    {
      return (endFlags & flags) != 0;
    }

    public bool HasWaitFlags()
    {
      return waitFlags != EnWaitFlags.None;
    }
    /// <summary>
    /// Same any-bit rule as HasEndFlags, applied to waitFlags.
    /// </summary>
    public bool HasWaitFlags(EnWaitFlags flags)
    {
      return (waitFlags & flags) != 0;
    }

    /// <summary>
    /// Writes counters and lists into the quest section and dead piece ids into the floor section,
    /// so baseModel.floor must be non-null here. The flags, random generators, rescueData,
    /// turnIndex and playerFastMoveCount are not written.
    /// </summary>
    public void Write(IngameProgressModel baseModel)
    {
      var self = this;
      baseModel.quest.floorIndex = self.floorIndex;
      baseModel.quest.dropCoin = self.dropCoin;
      baseModel.quest.standActCount = self.standActCount;
      baseModel.quest.comboCount = self.comboCount;
      baseModel.quest.score = self.score;
      baseModel.quest.trade = self.trade;
      baseModel.quest.trades.CopyFrom(self.trades);
      baseModel.quest.deadEnemyCount = self.deadEnemyCount;
      baseModel.quest.dropedItems.CopyFrom(self.dropedItems);
      baseModel.quest.rescuePlayerId = self.rescuePlayerId;
      baseModel.quest.rescueDeckId = self.rescueDeckId;
      baseModel.quest.playerExp = self.playerExp;
      baseModel.quest.lastStagePieceId = self.lastStagePieceId;
      baseModel.quest.lastStageUnitGroupId = self.lastStageUnitGroupId;
      baseModel.floor.deadPieceIds.CopyFrom(self.deadPieceIds);
    }

    public void Read(IngameProgressModel baseModel)
    {
      var self = this;
      // Flags are always cleared on load, so a restored state starts with no pending end or wait.
      self.endFlags = EnEndFlags.None;
      self.waitFlags = EnWaitFlags.None;
      self.floorIndex = baseModel.quest.floorIndex;
      self.dropCoin = baseModel.quest.dropCoin;
      self.standActCount = baseModel.quest.standActCount;
      self.comboCount = baseModel.quest.comboCount;
      self.score = baseModel.quest.score;
      self.trade = baseModel.quest.trade;
      // Replaces a null trades list on the model itself, so Read can modify the model it reads.
      if (baseModel.quest.trades == null)
      {
        baseModel.quest.trades = new List<QuestResult.ItemTradeModel>();
      }
      self.trades.CopyFrom(baseModel.quest.trades);
      self.deadEnemyCount = baseModel.quest.deadEnemyCount;
      self.dropedItems.CopyFrom(baseModel.quest.dropedItems);
      self.rescuePlayerId = baseModel.quest.rescuePlayerId;
      self.rescueDeckId = baseModel.quest.rescueDeckId;
      self.playerExp = baseModel.quest.playerExp;
      self.lastStagePieceId = baseModel.quest.lastStagePieceId;
      self.lastStageUnitGroupId = baseModel.quest.lastStageUnitGroupId;
      // Must come before the seeding below, because FloorModel resolves through
      // ConceptModel.GetFloor().
      self.ConceptModel = new SectorConceptModel(baseModel.playSector, self);
      self.roomHistogram.result = baseModel.roomHistogram;
      // When floor is null, deadPieceIds keep whatever contents they already had.
      if (baseModel.floor != null) {
        self.deadPieceIds.CopyFrom(baseModel.floor.deadPieceIds);
      }
      self.rnd = RandomWrapper.CreateXorshift(FloorModel.pseed);
      self.rndFloor = RandomWrapper.CreateXorshift(FloorModel.fseed);
      self.rndForTileset = RandomWrapper.CreateXorshift(FloorModel.pseed);
      self.rndForEffect = RandomWrapper.CreateXorshift(FloorModel.pseed);
    }

  }
  #endregion



  #region PlayerCamera
	public class PlayerCamera
	{
    /// <summary>
    /// Counted down once per Step before it is checked, so setting it to 3 zeroes the look-ahead
    /// for two steps, and the third step uses the full distance.
    /// </summary>
    public int lockViewPointFrame;

    private Vector2I prevDir;

    private float viewPointDistance1;
    private float viewPointDistance2;

		#region Step
		/// <summary>
		/// Returns early on a null unit, which also leaves the lock counter undecremented.
		/// </summary>
		public void Step(Transform cameraTarget, IngameUnitPieceController unit)
		{
			if (unit == null)
			{
				return;
			}

			if (lockViewPointFrame > 0) {
				lockViewPointFrame--;
			}

			var cm = SubInstanceOf<GameRuleManager, ConfigModel>.Instance;

			if (lockViewPointFrame > 0) {
				viewPointDistance1 = 0;
			} else {
				viewPointDistance1 = cm.unitViewPointDistance;
			}
			// Target = group view position + facing dir * look-ahead distance + Vector3.forward *
			// unitViewPointOffsetY, recomputed from config on each call.
			cameraTarget.position = unit.Group.View.transform.position
					+ unit.UnitBody.dir * viewPointDistance1
					+ Vector3.forward * cm.unitViewPointOffsetY;
		}

    #endregion
	}
  #endregion






  #region DrawDebugMenu_EtcPiece
	/// <summary>
	/// Returns a closure that is drawn every GUI frame; itemIndex and result are captured, so they
	/// persist across frames.
	/// </summary>
	private Action DrawDebugMenu_EtcPiece()
	{
		var items = new List<string> {
			"RoomCloser",
			"Grave",
		};
		var itemIndex = 0;
		var result = string.Empty;
		return delegate {
			var item = items[itemIndex];
			GUILayout.Label("piece " + item);
			var m = GUILayoutHelper.SignButton2();
			// Adding Count keeps the modulo non-negative: with two items, stepping -1 from index 0
			// gives (0 + 2 - 1) % 2 = 1, the last item.
			itemIndex = (itemIndex + items.Count + m) % items.Count;
			if (GUILayout.Button("Try Put To Forward")) {
				var unit = this.unitManager.ownUnit;
				var pos = unit.GridPos + unit.GridDir;
				// The cell ahead must be a treasure-putable cell and lie inside a room; otherwise
				// nothing is created.
				if (!stage.treasurePutableCellMatcher.IsMatch(pos) || !stage.IsInRoom(pos)) {
					result = "NG";
				} else {
					IngamePieceController piece = null;
					switch (item) {
					case "RoomCloser":
						piece = new IngameRoomCloserPieceController();
						piece.Setup();
						break;
					case "Grave":
						piece = new IngameGravePieceController();
						piece.Setup();
						// Uses the rescue data from the current stage preparation, falling back to
						// fixed dummy data when there is none.
						this.rule.rescueData = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.rescue;
						if (rule.rescueData == null) {
              // Dummy
							this.rule.rescueData = new QuestIngameConcepts.RescueModel() {
								playerName = "DUMMY",
								playerId = 1,
								playerLevel = 12,
								deckId = 0,
								leaderId = 10001,
								emblemId = 0,
								itemId = 12,
								itemNum = 5,
								isLockEmblem = BoolHelper.ToByte(true),
							};
						}
						break;
					}
					// Stays null only when item matches neither case.
					if (piece == null) {
						result = "NG nullpo";
					} else {
						// The piece is registered and positioned before stage.PutPiece, and the
						// result text reports its StagePieceId after these steps.
						unitManager.RegisterPiece(piece);
						piece.StartGridPos = pos;
						piece.GridPos = pos;
						stage.PutPiece(piece);
						piece.View_MoveToGridCenter();
						RefleshIngameProgressForDebug();
						result = "OK - " + item + " - " + piece.StagePieceId;
					}
				}
			}
			GUILayout.Label("result: " + result);
		};
	}
  #endregion



  #region DrawDebugMenu_Enemy
	/// <summary>
	/// Cycles through all unit masters and a level; the level is clamped against unitMaster.lvMax
	/// on each frame.
	/// </summary>
	private Action DrawDebugMenu_Enemy()
	{
		var itemIndex = 0;
		var lv = 1;
		var items = CollectionHelper.ToList(SingletonMonoBehaviour<UnitManager>.Instance.BunitMasters.Values);
		var isCreateByFunc = true;
		var result = string.Empty;
		return delegate {
			var unitMaster = items[itemIndex];
			GUILayout.Label("piece " + unitMaster.id + ", " + unitMaster.name);
			var m = GUILayoutHelper.SignButton2();
			itemIndex = (itemIndex + items.Count + m) % items.Count;
			GUILayout.Label("lv: " + lv);
			var n = GUILayoutHelper.SignButton2();
			// unitMaster was taken before itemIndex changed this frame, so after switching masters
			// the level is clamped to the new lvMax on the next frame.
			lv = Mathf.Clamp(lv + n, 1, unitMaster.lvMax);
			GUILayoutHelper.BoolChanger("isCreateByFunc", ref isCreateByFunc);
			if (GUILayout.Button("Try Put To Forward")) {
				var player = unitManager.ownUnit;
				var startPos = player.GridPos + player.GridDir;
				if (!stage.treasurePutableCellMatcher.IsMatch(startPos) || !stage.IsInRoom(startPos)) {
					result = "NG";
				} else {
					var enemyModel = new EnemyUnitModel { unitId = unitMaster.id, level = lv };
					var rnd = RandomWrapper.DefaultInstance;
					var gridPos = startPos;
					// Any enemy whose level data reports a replaceable trap id is refused with NG.
					var replasableTrapId = enemyModel.UnitWithLv.GetReplasableTrapId();
					var hasTrap = replasableTrapId != 0;
					if (hasTrap) {
						result = "NG";
					} else {
						var enemy = unitManager.CreateSoloUnit(enemyModel, IngameUnitWorkType.Enemy);
						if (hasTrap) {
							gridPos = startPos;
							enemy.SpawnTriggerType = UnitSpawnTriggerType.Summon;
							var treasure = new IngameTreasurePieceController();
							treasure.SummonUnitStageId = enemy.StagePieceId;
							treasure.Setup(0, 0, true);
							unitManager.RegisterPiece(treasure);
							treasure.GridPos = gridPos;
							var pos = treasure.GridRect;
							stage.pieceSheet.pieceIdGrid.SafeSet(ref pos, treasure.StagePieceId);
							treasure.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos(treasure.GridRect);
						}
						if (replasableTrapId == 0) {
							enemy.SpawnTriggerType = UnitSpawnTriggerType.Infroor;
						}
						enemy.IsCreateByFunc = isCreateByFunc;
						enemy.StartRoomId = player.CurStageRoomId;
						enemy.StartGridPos = gridPos;
						enemy.GridPos = gridPos;
						enemy.GridDir = rnd.GetAtRandom(IngameHelper.Around4Grid);
						// The spawn state follows the trigger type, and the render flag is set
						// from the resulting IsSpawned.
						if (enemy.SpawnTriggerType == UnitSpawnTriggerType.Infroor) {
							enemy.SpawnState = IngameUnitSpawnState.Spawned;
						} else {
							enemy.SpawnState = IngameUnitSpawnState.Sleep;
						}
						enemy.SetRenderFlag(IngamePieceRenderFlags.Spawned, enemy.IsSpawned);
						// The view's direction and position are synced before the unit is put into
						// the unit sheet.
						enemy.Group.View.SyncDir();
						enemy.Group.View.SyncPos();
						stage.unitSheet.PutUnit(enemy);
						RefleshIngameProgressForDebug();
						result = "OK - " + unitMaster.id + ", " + unitMaster.name;
					}
				}
			}
			GUILayout.Label("result: " + result);
		};
	}
  #endregion



  /// <summary>
  /// Ignores key and always returns a new empty list.
  /// </summary>
  private static IList<EnemyUnitModel> CreateEmptyEnemyModels(int key)
  {
    return new List<EnemyUnitModel>();
  }

  /// <summary>
  /// p is a by-value parameter, so passing it by ref to the matcher cannot change the caller's
  /// value.
  /// </summary>
  private bool IsPlaneTile(Vector2I p)
  {
    return stage.tileMap.planeTileMatcher.IsMatch(ref p);
  }

  private static IList<EnemyUnitModel> CreateEmptyEnemyModelsForKey(int key)
  {
    return new List<EnemyUnitModel>();
  }

  /// <summary>
  /// True only when the damage has an actor and its target is a unit in the player's own group.
  /// </summary>
  private bool IsDamageToOwnGroup(DamageInfo di)
  {
    if (di.actor == null)
    {
      return false;
    }

    var unit = di.to.AsUnit;
    if (unit == null)
    {
      return false;
    }

    if (unit.Group != unitManager.ownUnitGroup)
    {
      return false;
    }

    return true;
  }

  private void AddHeaderScoreEffect()
  {
    hud.AddHeaderScoreWithEffect(rule.score);
  }

  private void HideOwnUnitElemIcons()
  {
    var owns = unitManager.ownUnitGroup.units;
    foreach (var own in owns)
    {
      if (own.UnitBody.IsElemIcon)
      {
        own.UnitBody.IsElemIcon = false;
      }
    }
  }

  /// <summary>
  /// Maps x to the first argument and y to the third, with 0 in the middle.
  /// </summary>
  private static QuestResult.DropModel ToDropModel(Vector2I item)
  {
    return new QuestResult.DropModel(
      item.x,
      0,
      item.y
    );
  }



  #region ShowDressIcon
	/// <summary>
	/// Does nothing when the source unit is not found. Otherwise it fires the one-shot effect,
	/// shows a flying dress text, refreshes the body dress icon unless the dress is a parameter
	/// change, and updates HUD plates for player-side units. Only the non-party text path waits
	/// across frames.
	/// </summary>
	private IEnumerator ShowDressIcon(IngameSequence.BaseClipEvent baseClip)
	{
		// A clip of any other event type makes this cast throw.
		var addDressClip = (IngameSequence.BaseClipEvent.AddDress)baseClip;
		var unit = unitManager.GetUnit(addDressClip.srcStageUnitId);
		var dress = addDressClip.dress;
		var dressType = addDressClip.dressType;
		var dividePerGroup = IngameUnitFunc.Dress.IsGroupDress(dressType);
		var partyEffect = addDressClip.isPartyEffect;
		if (unit != null) {
			var effectId = DressType.GetOneShotDressEffectId(dressType);
			FireUnitEffect(addDressClip.srcStageUnitId, effectId);
			if (UnitFuncConst.DressMatcherNegativeGroup1(dressType)) {
				unit.UnitBody.Damage();
			}
			var dressTextName = DressType.GetDressTextName(dress);
			if (!string.IsNullOrEmpty(dressTextName)) {
				// fly text prefab
				var prefab = GameObjectHelper.GetPrefab("Effects/dress_text_effect");
				if (prefab != null) {
					// effect
					var effect = GameObjectHelper.Instantiate(prefab);
					var controller = effect.GetComponentWithAssert<AnimationBaseController>();
					IngameHelper.SetLayerParams2(effect, "Ingame", "Ingame", 69);
					var label = effect.GetComponent<tk2dSprite>();
					if (label.SetSprite(dressTextName)) {
						var isDownhill = false;
						if (partyEffect) {
							// For party effects the text is shown only when the unit's last
							// selected action was not Move, attached to the group Leader.
							var isLeader = unit.LastSelectedActionType != UnitFuncConst.ActionType.Move;
							if (isLeader) {
								// parent unit instance
								effect.transform.parent = unit.Leader.BodyObj.transform;
								effect.transform.localPosition = new Vector3(0, 0, 150);
								effect.transform.localRotation = Quaternion.Euler(90, 0, 0);
							} else {
								// do not show at party members
								UnityEngine.Object.Destroy(effect);
							}
						} else {
							// parent unit instance
							effect.transform.parent = unit.BodyObj.transform;
							effect.transform.localPosition = new Vector3(0, 0, 90);
							effect.transform.localRotation = Quaternion.Euler(90, 0, 0);

							// until finish to flow text array animation
							isDownhill = true;
							// The animation clears isDownhill through this callback; the wait loop
							// below also ends if the effect object is destroyed first.
							controller.WhenDownhill = () => {
								isDownhill = false;
							};

							while (effect != null && isDownhill) {
								// wait downhill
								yield return null;
							}

							// clear downhill function
							controller.WhenDownhill = null;
						}
					}
				}
			}

			// dress icon
			var isParamChange = DressType.IsParamChange(dressType);
			if (!isParamChange) {
				// The group dresser is passed only when this unit is the group leader.
				unit.UnitBody.dressIcon.RefleshDress(
					unit.Dresser, unit.IsGroupLeader ? unit.Group.Dresser : null
				);
			}

			// hud state plate update
			if (unit.IsPlayerSide) {
				// ui starts as the source unit's plate; in the group case it is reassigned for
				// each member.
				var ui = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(addDressClip.srcStageUnitId);

				if (dividePerGroup) {
					// 全員にかかっていて、effectも全員で発生している
					foreach (var member in unit.GroupMembers) {
						ui = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(member.StagePieceId);
						ui.RefleshDisplayDressIcon(member, false);
					}
				} else {
					// リーダーにのみかかっていて、effectもリーダーのみから発生している
					ui.RefleshDisplayDressIcon(unit, false);
				}
			}
		}
  }
  #endregion



  #region IngameFailDialogController
	/// <summary>
	/// Loops until a successful continue, a successful rescue or a retire; a failed continue or
	/// rescue shows the dialog again. onComplete runs only on those three exits, and a dialog error
	/// is rethrown instead.
	/// </summary>
	private IEnumerator<object> ShowIngameFailDialogAndContinueFlow(IngameFailDialogController.LayoutFlags failDialogLayoutFlags, Action<IngameFailDialogController.ResultType> onComplete)
	{
		while (true) {
			var result = IngameFailDialogController.ResultType.Continue;
			Exception error = null;
			var isDialogShowing = true;
			// Finally clears isDialogShowing whether the observable completes or errors, so the
			// wait below always ends.
			SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameFailDialog(failDialogLayoutFlags)
				.Finally(() => isDialogShowing = false)
				.Subscribe(res => result = res, ex => error = ex);

			while (isDialogShowing) {
				yield return null;
			}
			ExceptionHelper.ThrowIfNotNull(error);

			switch (result) {
			case IngameFailDialogController.ResultType.Continue:
				var continued = false;
				var continueRoutine = this.Routine_ContinueFlow(delegate(bool b) {
					continued = b;
				});
				// Drives the nested routine by hand, spending one frame per step; the values it
				// yields are discarded.
				while (continueRoutine.MoveNext()) {
					yield return null;
				}
				if (continued) {
					onComplete(result);
					yield break;
				}
				break;
			case IngameFailDialogController.ResultType.Rescue:
				var rescued = false;
				var rescueRoutine = this.Routine_RescueFlow(delegate(bool b) {
					rescued = b;
				});
				while (rescueRoutine.MoveNext()) {
					yield return null;
				}
				if (rescued) {
					onComplete(result);
					yield break;
				}
				break;
			case IngameFailDialogController.ResultType.Retire:
				onComplete(result);
				yield break;
			}
		}
  }
  #endregion
}
