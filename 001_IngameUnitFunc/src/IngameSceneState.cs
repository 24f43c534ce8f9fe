/*
 * Handles the player's input for one turn, frame by frame, as a small state machine. Update runs
 * one of four handlers (Normal, Dir, WaitDialog, UnitExchange), chosen by inputState. These
 * handlers read queued HUD requests and touch taps, flicks and swipes, and turn them into moves,
 * attacks, facing changes, skill use or a leader swap on the scene. Any action that ends the turn
 * goes through ToNextState, which sets IsEndInput and IsNextWithUpdate; Enter clears IsEndInput at
 * the start of each turn. Tap-to-move keeps its goal, its flags and a cached path in fields that
 * outlive a turn, so GetBestDir gives one step per turn. GetBestDir uses a capped A*-style search
 * over NodeStatus nodes when no path is cached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Base state object for the in-game scene; GetState is virtual and returns EnState.None here.
/// </summary>
public class IngameSceneState
{
	/// <summary>
	/// The scene state (IngameSceneController.EnState) the scene switches to for this state.
	/// </summary>
	public virtual int GetState()
	{
		return IngameSceneController.EnState.None;
	}

	/// <summary>
	/// Input sub-state for the player's turn. It must be given the scene controller, and it reads
	/// and changes that controller's hud, unitManager, stage and touchScreen directly.
	/// </summary>
	public class WaitInputSubState
	{
		/// <summary>
		/// Search node for GetBestDir. ParentNode links each node back to the start node so the
		/// path can be rebuilt. Score is the GetAbsMax distance to the goal plus Cost.
		/// </summary>
		public class NodeStatus
		{
			/// <summary>
			/// Open marks a node still waiting to be expanded; Close marks one already expanded,
			/// which GetMinScoreNodes and the expand loop skip.
			/// </summary>
			public enum CheckStatus
			{
				None,
				Open,
				Close
			}

			public CheckStatus Status { get; set; }
			public Vector2I Pos { get; set; }
			public NodeStatus ParentNode { get; set; }
			public int Score { get; set; }
			public int Cost { get; set; }

			/// <summary>
			/// Sets every property in one call; nodes are built with the default constructor and
			/// then filled by this method.
			/// </summary>
			public void Create(CheckStatus _status, Vector2I _pos, NodeStatus _parentNode, int _score, int _cost)
			{
				Status = _status;
				Pos = _pos;
				ParentNode = _parentNode;
				Score = _score;
				Cost = _cost;
			}
		}

		/// <summary>
		/// Selects which handler Update runs this frame; each handler may switch it for the next
		/// frame.
		/// </summary>
		private enum EnInputState
		{
			Normal = 1,
			Dir = 2,
			WaitDialog = 3,
			UnitExchange = 4,
		}

		private IngameSceneController scene;
		private IngameUnitPieceController tapStartUnit;
		private EnInputState inputState;
		/// <summary>
		/// Set true at the start of every Update, so in the tap branch a tap on any unit always
		/// takes the turn-and-attack path.
		/// </summary>
		private bool dirChangeOnEnemyTap;
		/// <summary>
		/// True while a tap-to-move trip is running. Enter does not clear it, so the trip continues
		/// one step per turn until arrival, a floor change, being targeted, a blocked step or
		/// standing on a piece cell.
		/// </summary>
		private bool isTapMove;
		/// <summary>
		/// Stays false until the first successful tap-move step. Because of that, a group that is
		/// already targeted when the trip starts is not stopped before it moves.
		/// </summary>
		private bool isNeedCheckTargeted;
		/// <summary>
		/// Floor index saved when the tap-move trip starts; a different floor index later cancels
		/// the trip.
		/// </summary>
		private int nowFloor;
		/// <summary>
		/// Number of swipe moves made during the current press; it is reset only while the screen
		/// is not pressed, and the one-move lock for weak swipes uses it.
		/// </summary>
		private int inSwipeMoveCount;
		private bool isRotateMode;
		/// <summary>
		/// Auto-move counterpart of isNeedCheckTargeted: being targeted only stops auto-move after
		/// at least one auto step has succeeded.
		/// </summary>
		private bool isNeedCheckTargetedForAuto;
		/// <summary>
		/// Goes up by one on every successful move. Its parity picks which axis is dropped from a
		/// diagonal swipe when 8-direction movement is disabled, so repeated moves alternate
		/// between the two axes.
		/// </summary>
		private int zigzagCounter;
		/// <summary>
		/// Runs the leader-swap animation coroutine; only StateUnitExchange advances it.
		/// </summary>
		private SingleCoroutineUpdater coroutineUpdater = new SingleCoroutineUpdater();
		private Vector2I tapMoveGoalPos = new Vector2I(0, 0);
		/// <summary>
		/// Remaining tap-move path cells, in walking order, with the start cell left out.
		/// GetBestDir shifts one cell off per step, and the list is cleared whenever the trip ends.
		/// </summary>
		private List<Vector2I> cachedPathList = new List<Vector2I>();

		/// <summary>
		/// Becomes true only through ToNextState and is cleared in Enter; it signals that this
		/// turn's input is finished.
		/// </summary>
		public bool IsEndInput { get; private set; }
		/// <summary>
		/// True after a move and false after an attack, a skill or a skip; it is passed on through
		/// ToNextState.
		/// </summary>
		public bool IsNextWithUpdate { get; private set; }

		public WaitInputSubState(IngameSceneController _scene)
		{
			scene = _scene;
		}

		/// <summary>
		/// Counts living enemies whose room id equals the unit's room id. A unit with room id 0
		/// gets 0 without scanning. Example: two living enemies in room 3, plus a dead one there,
		/// give 2 for a unit in room 3.
		/// </summary>
		public int CalcSameRoomEnemyCount(IngameUnitPieceController ownUnit)
		{
			if (ownUnit.CurStageRoomId == 0)
			{
				return 0;
			}

			var count = 0;

			foreach (var e in scene.unitManager.GetEnemyUnits())
			{
				if (!e.IsAlive) continue;
				if (ownUnit.CurStageRoomId == e.CurStageRoomId) count++;
			}

			return count;
		}

		/// <summary>
		/// Resets per-turn input state. Tap-move and auto-move fields are left alone, so movement
		/// that started earlier goes on in this turn.
		/// </summary>
		public void Enter()
		{
			tapStartUnit = null;
			inputState = EnInputState.Normal;
			scene.hud.ClearBtnRequest();

			IsEndInput = false;

			var ownUnit = scene.unitManager.ownUnit;
			ownUnit.Group.InturnUnitExchangeCount = 0;

			var hud = scene.hud;
			hud.UINeutralMenu.attackBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Default, true);

			// Skip is forced on when the group can do nothing at all. The checks below then turn
			// it off again if the group can still move, or if SkipCount has reached 255. Example:
			// CanAnyAct false, CanMove false, SkipCount 10: skip stays on, and StateNormal ends
			// the turn on its first frame.
			if ((!ownUnit.Group.CanAnyAct)) hud.IsSkipEnabled = true;

			if (hud.IsSkipEnabled)
			{
				if (ownUnit.Group.CanMove)
				{
					hud.IsSkipEnabled = false; // skip時にスキップできない状態になったら強制解除
				}
				else if (hud.SkipCount >= 255)
				{
					hud.IsSkipEnabled = false; // skipの上限を超えていたら解除
				}
			}
		}

		public void Exit()
		{
		}

		public void Update()
		{
			// Reset every frame, before any handler reads it.
			dirChangeOnEnemyTap = true;

			switch (inputState)
			{
				case EnInputState.Normal:
					StateNormal();
					break;
				case EnInputState.Dir:
					StateDir();
					break;
				case EnInputState.WaitDialog:
					StateWaitDialog();
					break;
				case EnInputState.UnitExchange:
					StateUnitExchange();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Waits for the dialog to change state. With rotate-with-navigation active and the
		/// navigation stack non-empty it goes back to Dir; without it, it goes back to Normal once
		/// the stack is empty. Otherwise it stays here.
		/// </summary>
		private void StateWaitDialog()
		{
			// 念のため方向チェンジ待機に戻す
			if (scene.hud.IsRotateWithNavigation)
			{
				if (!scene.hud.Navigation.IsNoStack)
				{
					inputState = EnInputState.Dir;
					return;
				}
			}
			else
			{
				if (scene.hud.Navigation.IsNoStack)
				{
					inputState = EnInputState.Normal;
					return;
				}
			}
		}

		/// <summary>
		/// Advances the swap animation each frame and does nothing else until the coroutine ends.
		/// </summary>
		private void StateUnitExchange()
		{
			// コルーチンのアップデート
			coroutineUpdater.UpdateCoroutine();

			if (coroutineUpdater.IsEnd)
			{
				// The turn ends unless the new leader still has both its in-turn move and its
				// in-turn act; otherwise input goes back to Normal for the same turn.
				var hasTurnAction = scene.unitManager.ownUnit.HasInturnMove && scene.unitManager.ownUnit.HasInturnAct;
				if (!hasTurnAction)
				{
					ToNextState(false);
				}
				else
				{
					inputState = EnInputState.Normal;
				}
			}
		}

		/// <summary>
		/// Handles one frame in this order: skip, one queued HUD request, an open navigation stack,
		/// the fast-move reset, auto-move, entry to rotation mode, flick, swipe, tap, then the next
		/// tap-move step. Each earlier branch that acts returns, so only one of these acts per
		/// frame.
		/// </summary>
		private void StateNormal()
		{
			var hud = scene.hud;
			var unitManager = scene.unitManager;
			var ts = scene.touchScreen;
			var ownUnit = unitManager.ownUnit;
			var ownUnitGroup = unitManager.ownUnitGroup;
			if (ownUnit == null) return;

			if (hud.IsSkipEnabled)
			{
				// While skip is on, each frame ends the turn and counts one more skip; Enter turns
				// skipping off once the count reaches 255.
				hud.SkipCount++;
				ToNextState(false);
				return;
			}

			// Only one request is taken per frame, and the frame then returns, so touches are
			// ignored while requests are queued.
			if (hud.requests.Count > 0)
			{
				var request = ListHelper.Shift(hud.requests);
				if (request is IngameUIRequest.UnitChange)
				{
					var unitChange = (IngameUIRequest.UnitChange)request;
					if (ownUnitGroup.CanUnitExchange)
					{
						// The exchange counter goes up once CanUnitExchange passes, even if the
						// chosen unit then fails CanUnitExchangeSelf.
						ownUnitGroup.InturnUnitExchangeCount++;

						var targetUnit = ownUnitGroup.GetByStagePieceId(unitChange.stagePieceId);
						if (targetUnit == null)
						{
							// ユニットチェンジ要求が無いときは、チェンジ対象を指定する。
							var firstFormIndex = ownUnitGroup.Leader.ingroupFirstIndex + 1;
							// Picks the next living unit after the leader in firstForm order,
							// wrapping around. Example: 3 units, leader index 2: indices 0, 1,
							// then 2 are tried, so the leader itself comes last.
							for (var i = 0; i < ownUnitGroup.units.Count; i++)
							{
								var formIndex = (firstFormIndex + i) % ownUnitGroup.units.Count;
								var u = ownUnitGroup.firstForm[formIndex];
								if (!u.IsAlive) continue;

								targetUnit = u;
								break;
							}
						}

						if (targetUnit.CanUnitExchangeSelf)
						{
							// Leader change, unit sheet update and range markers come before the
							// animation starts. State then moves to UnitExchange so that later
							// frames play it.
							ownUnitGroup.SetLeaderByFirstFormIndex(targetUnit.ingroupFirstIndex);

							scene.stage.unitSheet.PutUnit(ownUnitGroup.Leader);
							scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

							// 切替えアニメーション
							coroutineUpdater.StartCoroutine(scene.Routine_UnitExchange(ownUnitGroup));
							inputState = EnInputState.UnitExchange;
						}
					}
					// The formation UI is refreshed whether or not a swap happened.
					hud.UINeutralMenu.uiUnitGroup.SetFormation(ownUnitGroup);
				}
				else if (request is IngameUIRequest.ShowUnitMenu)
				{
					var showUnitMenu = (IngameUIRequest.ShowUnitMenu)request;
					var skillUnit = unitManager.GetPlayerUnit(showUnitMenu.stagePieceId);

					hud.ClearBtnRequest();

					// With no matching player unit, the only effect is the cleared button requests
					// above.
					if (skillUnit == null)
					{
						;
					}
					else
					{
						// Pushing the menu fills the navigation stack, so on the next frame the
						// else branch below sends input to WaitDialog.
						scene.waitInput_cameraUnzoomStartSec = 0.0f;

						// 行動メニュー生成
						scene.hud.Navigation.PushView(
							scene.hud.CreateUnitMenu,
							(baseView) =>
							{
								var view = (IngameUIUnitMenuController)baseView;
								view.Setup(skillUnit);
							});
					}
				}
				else if (request is IngameUIRequest.DoSAct)
				{
					var doCommand = (IngameUIRequest.DoSAct)request;
					var skillUnit = unitManager.GetUnit(doCommand.stagePieceId);
					// The skill runs and the turn always ends, without an update step.
					scene.UnitLogicSkillForward(skillUnit);

					ToNextState(false);
				}
				else if (request is IngameUIRequest.ShowNActRange)
				{
					var showNActRange = (IngameUIRequest.ShowNActRange)request;
					var targetUnit = ownUnit;
					// A stagePieceId of 0 means the current own unit; any other id is looked up in
					// the own group.
					if (showNActRange.stagePieceId != 0) targetUnit = ownUnitGroup.GetByStagePieceId(showNActRange.stagePieceId);

					scene.AtkRangeMarker.ShowAtkRangeMarker(targetUnit, targetUnit.SelectedNAct.FirstFunc);
				}
				else if (request is IngameUIRequest.DoNAct)
				{
					var doCommand = (IngameUIRequest.DoNAct)request;
					// The request's stagePieceId is not used; the attack always comes from the
					// current own unit.
					var targetUnit = ownUnit;

					// まず攻撃を試みて、不発だったらスキップ
					if (scene.TryUnitLogicAttackForward(targetUnit, false))
					{
						unitManager.ownUnitGroup.View.OpenPosition();
						ToNextState(false);
					}
					else
					{
						// A failed attack turns skip on, so the skip branch at the top ends the
						// turn on the next frame.
						hud.IsSkipEnabled = true;
					}
				}
				else if (request is IngameUIRequest.ShowMenu)
				{
					hud.ShowMenu();
				}
				else if (request is IngameUIRequest.ShowSubMenu)
				{
					hud.ShowSubMenu();
				}

				return;
			}
			else
			{
				// Reached only when no request is queued: while any navigation view is open, input
				// waits in WaitDialog.
				if (!hud.Navigation.IsNoStack) // Navi中はタップ受け付けない
				{
					inputState = EnInputState.WaitDialog;
					return;
				}
			}

			// Both flags read the same value and are true only when the navigation stack is empty.
			// That value gates the swipe move, move-and-attack, tap attack and the tap-move step
			// below.
			var uisUsed = hud.Navigation.IsNoStack; // false if UI stack is not empty
			var naviUsed = hud.Navigation.IsNoStack; // false if navigation stack is not empty

			var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
			// The move type in the user config decides the rest of this method: touchMoveEnabled
			// gates flick and swipe stepping, and swipeMoveEnabled gates starting a tap-to-move
			// trip.
			var touchMoveEnabled = (SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetMoveType() == Defs.IngameMoveControlType.MoveToTapGridType); 
			var swipeMoveEnabled = (SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetMoveType() == Defs.IngameMoveControlType.MoveToSwipeDirType);
			ts.IsTouchViewActive = touchMoveEnabled;

			// 操作間隔(設定された秒数)を超えたらクイック移動回数を初期化
			// ()内は操作終了後の秒数を表している
			// ●●●●●●●●●●◆◇◇◆＞＞＜●●●●●●●●●●
			//           ↑↑  ↑↑↑↑↑↑
			//           ||  クイック移動回数を初期化する
			//           |現在のフレーム
			//           直前の操作フレーム
			if (!ts.touchScreen.isPressed &&
			    IngameHelper.SecToFxFrame(SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameUnitMoveResetSec) <=
			    scene.sm.StateFrameCount)
			{
				// Once the finger is up and this state has run for at least the configured reset
				// seconds, converted to frames, the fast-move count starts again from zero.
				scene.rule.playerFastMoveCount = 0;
			}

			// Walk view and zero view-point distance are set again every Normal frame, because
			// StateDir changes both.
			ts.ViewIndex = (int) Defs.ViewMode.Walk;
			scene.unitViewPointDistance = 0.0f;

			// 道中移動
			if (!scene.IsAutoMoveNow && scene.hud.IsAutoMoveInRoadEnabled)
			{
				// The auto-move button is shown only when exactly one corridor direction exists
				// and the cell ahead is not inside a room.
				var inRoom = scene.stage.IsInRoom(ownUnit.GridPos + ownUnit.GridDir);
				var can = GetCanAutoMoveDir() != Vector2I.zero && !inRoom;
				scene.hud.SetActiveAutoMoveBtn(can);
			}

			// 道中移動 動いている最中
			if (scene.IsAutoMoveNow)
			{
				var gridPos = ownUnitGroup.GridPos;
				var isInRoad = scene.stage.IsInRoad(gridPos);
				var isInRoom = scene.stage.IsInRoom(gridPos + ownUnitGroup.GridDir);

				// Being targeted stops auto-move only after at least one auto step has succeeded
				// this trip, because the check flag is set on success.
				var isTargetedForAuto = false;
				foreach (var u in ownUnit.GroupMembers)
				{
					if (u.IsTargeted && isNeedCheckTargetedForAuto)
					{
						isTargetedForAuto = true;
						break;
					}
				}

				if (isInRoom || isTargetedForAuto)
				{
					scene.IsAutoMoveNow = false;
					isNeedCheckTargetedForAuto = false;
					return;
				}

				// The direction is chosen again each frame. A successful step ends input with an
				// update; a blocked step, or no unique direction, ends auto-move without ending
				// the turn.
				var newDir = GetCanAutoMoveDir();
				if (newDir != Vector2I.zero)
				{
					ownUnit.GridDir = newDir;
					ownUnitGroup.View.SyncDir();
					scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

					if (scene.TryUnitLogicMoveForward(ownUnit))
					{
						ownUnitGroup.View.ClosePosition();
						ownUnitGroup.View.SyncDir();

						scene.rule.playerFastMoveCount++;
						zigzagCounter++;
						isNeedCheckTargetedForAuto = true;
						ToNextState(true);
					}
					else
					{
						isNeedCheckTargetedForAuto = false;
						scene.IsAutoMoveNow = false;
					}
				}
				else
				{
					isNeedCheckTargetedForAuto = false;
					scene.IsAutoMoveNow = false;
				}

				return;
			}

			// タップ後、初回から一定時間で離してないと、判定されない
			if (ts.touchScreen.isPressStart)
			{
				// Records the unit under the finger when the press starts; an empty cell gives
				// unit id 0 through GetOr's default.
				var pos = scene.stage.tileMap.grid.GetGridPosByWorldPos(scene.worldCamera.camera.ScreenToWorldPoint(ts.touchScreen.endPos));
				tapStartUnit = unitManager.GetUnit(scene.stage.unitSheet.unitIdGrid.GetOr(ref pos, 0));
			}

			// A tap is a release that comes sooner than inputSwitchTouchSec after the press began,
			// with swipe power 0.
			var tap = (ts.touchScreen.isPressEnd && ts.touchScreen.touchStartElapsedTime < SubInstanceOf<GameRuleManager, ConfigModel>.Instance.inputSwitchTouchSec && ts.powerIndex == 0);
			var outside = false;

			// The rotate control type picks how rotation mode starts. TapRotateType: a tap within
			// 48 × 1.1 = 52.8 screen units of the group centre enters Dir at once. The other type:
			// a press that starts within that radius sets outside, and the unit enters Dir below.
			var rotateType = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetRotateType();
			if (rotateType == Defs.IngameRotateControlType.TapRotateType)
			{
				// ユニットの近く(48dp)だったら回転モードに移行(デフォルト)
				if (tap)
				{
					var startPos = ts.touchScreen.endPos;
					var unitPos = scene.worldCamera.camera.WorldToScreenPoint(scene.stage.tileMap.grid.GetGridCenterWorldPos(unitManager.ownUnitGroup.GridPos));
					var distance = Vector2.Distance(startPos, VectorHelper.XYZ_to_XY(unitPos));

					const float dirChangeRangeDp = 48.0f;
					var depScale = 1.1f;

					if (distance <= dirChangeRangeDp * depScale)
					{
						isRotateMode = true;
						inputState = EnInputState.Dir;
						return;
					}
				}
			}
			else
			{
				// ユニットの近く(48dp)で開始していたら回転モードに移行(矢印指定式)
				if (ts.touchScreen.isPressStart)
				{
					var startPos = ts.touchScreen.startPos;
					var unitPos = scene.worldCamera.camera.WorldToScreenPoint(scene.stage.tileMap.grid.GetGridCenterWorldPos(unitManager.ownUnitGroup.GridPos));
					var distance = Vector2.Distance(startPos, VectorHelper.XYZ_to_XY(unitPos));

					const float dirChangeRangeDp = 48.0f;
					var depScale = 1.1f;

					if (distance <= dirChangeRangeDp * depScale)
					{
						outside = true;
					}
				}
			}

			// A flick needs a swipe distance of at least the start distance, released within the
			// flick end time.
			var isFlick = (ts.SwipeDistance >= settings.ingame_FlickStartDistance &&
			               ts.touchScreen.touchStartElapsedTime <= settings.ingame_FlickEndTime);

			// The press-near-unit rotation wins over flick and swipe, and it turns off view
			// swiping before entering Dir.
			if (outside == true)
			{
				// 条件が親方向カードの条件が重なるので優先的に変更モードに行く
				ts.IsTouchViewActive = false;
				isRotateMode = true;
				inputState = EnInputState.Dir;
				return;
			}
			else if (isFlick && ts.touchScreen.isPressEnd)
			{
				// フリック
				if (touchMoveEnabled)
				{
					// フリックの変化量から移動量に変換する処理
					var newDir = IngameDir8.Normalize4Or8Dir((Vector2I) (ts.touchScreen.DeltaPos*-1));
					// The flick delta is reversed and snapped to 4 or 8 directions. A blocked move
					// still leaves the unit facing the new way.
					ownUnit.GridDir = newDir;

					if (scene.TryUnitLogicMoveForward(ownUnit))
					{
						ownUnit.Group.View.ClosePosition();
						scene.rule.playerFastMoveCount++;
						zigzagCounter++;
						ToNextState(true);
					}
					else
					{
						ownUnitGroup.View.SyncDir();
						scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();
					}
				}

				// Any flick release ends the frame, even when flick moving is disabled.
				return;
			}

			// The swipe move count is reset only while released, so a press keeps its count until
			// the finger lifts.
			if (!ts.touchScreen.isPressed)
			{
				// タッチ中は該当処理をさせたくないので、0初期化
				// タッチ離すまで、初期化させない
				inSwipeMoveCount = 0;
			}

			// スワイプ
			if (!isTapMove)
			{
				// Swipe stepping runs only outside a tap-move trip, while pressed with non-zero
				// power and not during a flick.
				if (touchMoveEnabled && ts.touchScreen.isPressed && ts.powerIndex > 0 && !isFlick)
				{
					// A weak swipe, with power at or below the weak level, moves at most once per
					// press when the one-move lock setting is on.
					var weekLevel = ts.powerIndex <= settings.ingame_SwipeWeekLevel;

					// スワイプの回数制限
					if (weekLevel && settings.ingame_IsSwipeOneMoveLock && inSwipeMoveCount > 0)
					{
						return;
					}

					// 移動方向抽出
					// スワイプ => 方向表現のVector2Int値に(タッチ離したときに、現在の値を移動方向に代入)
					// カメラスワイプから方向キーに匹敵する値に変換
					var newDir = IngameDir8.Normalize8Dir((Vector2I)ts.touchScreen.DeltaPos * -1);
					// The swipe direction is corrected for walls; a zero result means no way
					// forward, and the frame ends.
					var walkForwardDir = ChoicePlayerWalkDirBySwipeDir(ownUnit, newDir);
					if (walkForwardDir == Vector2I.zero)
					{
						// 自分が進めないので、ここで処理を終わらせる。
						return;
					}
					if (ownUnit.GridDir != walkForwardDir)
					{
						ownUnit.GridDir = walkForwardDir;
						ownUnitGroup.View.SyncDir();
						scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();
					}

					// UIが開いていなかったら
					if (uisUsed)
					{
						// 移動メインの処理を行う
						var canMoveAndAttack = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isMoveAndAttack && naviUsed;
						// If the move is blocked and move-and-attack is allowed, an attack in the
						// current facing is tried instead.
						if (touchMoveEnabled)
						{
							if (scene.TryUnitLogicMoveForward(ownUnit))
							{
								var unit = ownUnit;
								var unitGroup = unit.Group;
								unitGroup.View.ClosePosition();
								unitGroup.View.SyncDir();

								scene.rule.playerFastMoveCount++;
								inSwipeMoveCount++;
								zigzagCounter++;
								ToNextState(true);
							}
							else if (canMoveAndAttack && scene.TryUnitLogicAttackForward(ownUnit, true))
							{
								ToNextState(false);
							}

							// Any swipe frame with the UI free returns here, whether or not it
							// moved or attacked.
							return;
						}
					}
				}
			}

			// A tap on an empty cell (tapUnit null, because dirChangeOnEnemyTap is always true
			// here) may attack forward and may start a tap-move trip to that cell. A tap on a unit
			// takes the facing-and-attack branch.
			if (tap)
			{
				var pos = scene.stage.tileMap.grid.GetGridPosByWorldPos(scene.worldCamera.camera.ScreenToWorldPoint(ts.touchScreen.endPos));
				var tapUnit = unitManager.GetUnit(scene.stage.unitSheet.unitIdGrid.GetOr(ref pos, 0));

				// 同じユニットの隣をタップされたときは、向きを変えて攻撃する
				if (!(dirChangeOnEnemyTap && tapUnit != null))
				{
					// ユニットをタップしたので、攻撃
					var canTapAttack = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isTapAttack && naviUsed;
					// A successful tap attack ends the turn, but the code below still runs, so one
					// tap can also set a tap-move goal.
					if (canTapAttack && scene.TryUnitLogicAttackForward(ownUnit, false))
					{
						ToNextState(false);
					}

					// 道中タップ移動
					if ((swipeMoveEnabled && !isTapMove))
					{
						tapMoveGoalPos = pos;
						nowFloor = scene.rule.floorIndex;
						isTapMove = true;
					}
				}
				else if (naviUsed)
				{
					var ownUnitRect = ownUnit.GridRect;
					var enemyUnitRect = tapUnit.GridRect;
					var deltaPos = IngameHelper.GetDeltaGridXY(ref ownUnitRect, ref enemyUnitRect);
					var canChanged = true;

					if (canChanged)
					{
						// Tapping one's own unit does nothing. Tapping a unit of another side
						// attacks it if the current facing already reaches it; otherwise the group
						// turns toward it first.
						if (ownUnit == tapUnit)
						{
							// 同じユニットのときは処理しない
						}
						else if ((ownUnit.SideId != tapUnit.SideId))
						{
							// 該当ユニットを向いた状態で通常攻撃
							var curDirList = IngameAtkRangeHelper.GetAttackables(ownUnitGroup, ownUnit.GridDir);
							if (0 < curDirList.Count && curDirList.Contains(tapUnit))
							{
								// タップユニットに通常攻撃する
								if (scene.TryUnitLogicAttackForward(ownUnit, false))
								{
									unitManager.ownUnitGroup.View.OpenPosition();
									ToNextState(false);
								}
							}
							else
							{
								// タップユニットを攻撃できる向きに変えてから攻撃を試みる
								var attackableDir = IngameAtkRangeHelper.GetAttackableDirInAround(tapUnit);
								// The group is turned and the range markers are redrawn before the
								// attack is checked, so a failed attack still leaves the new
								// facing.
								ownUnitGroup.GridDir = attackableDir;
								ownUnitGroup.View.SyncDir();
								scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

								// After turning, the attack is made only if the tapped unit is now
								// in the attackable list.
								curDirList = IngameAtkRangeHelper.GetAttackables(ownUnitGroup, ownUnit.GridDir);
								if (0 < curDirList.Count && curDirList.Contains(tapUnit))
								{
								}
								else
								{
									curDirList = null;
								}

								if (curDirList != null && 0 < curDirList.Count && scene.TryUnitLogicAttackForward(ownUnit, false))
								{
									unitManager.ownUnitGroup.View.OpenPosition();
									ToNextState(false);
								}
							}
						}
					}
				}

				// A tap always ends the frame, so the first tap-move step happens on a later
				// frame.
				return;
			}

			// Tap-move steps pause while the navigation stack is not empty.
			if (!naviUsed)
			{
				return;
			}

			// 道中タップ移動 動いている最中
			var hasArrived = (isTapMove && tapMoveGoalPos == ownUnit.GridPos);
			// The trip ends on arrival, on a floor change, or when any member is targeted after
			// the first step. The cached path is cleared so the next trip plans again.
			var floorChanged = (nowFloor != scene.rule.floorIndex);
			var isTargeted = false;
			foreach (var u in ownUnit.GroupMembers)
			{
				if (u.IsTargeted && isNeedCheckTargeted)
				{
					isTargeted = true;
					break;
				}
			}

			if (hasArrived || isTargeted || floorChanged)
			{
				tapMoveGoalPos = Vector2I.zero;
				isTapMove = false;
				isNeedCheckTargeted = false;
				cachedPathList.Clear();
				return;
			}

			if (isTapMove)
			{
				// タップしてから移動
				// 目的地とレイアウトで分岐する
				var newDir = GetBestDir();
				// The unit faces the step direction before moving, and the range markers follow
				// that facing.
				ownUnit.GridDir = newDir;
				ownUnitGroup.View.SyncDir();
				scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

				// A step counts only if the move succeeds and the direction is not zero; otherwise
				// the trip is cancelled.
				if (scene.TryUnitLogicMoveForward(ownUnit) && newDir != Vector2I.zero)
				{
					isNeedCheckTargeted = true;
					ownUnit.Group.View.ClosePosition();
					ownUnitGroup.View.SyncDir();
					scene.rule.playerFastMoveCount++;
					zigzagCounter++;
					ToNextState(true);
				}
				else
				{
					tapMoveGoalPos = Vector2I.zero;
					isTapMove = false;
					isNeedCheckTargeted = false;
					cachedPathList.Clear();
				}

				// After the step, standing on a cell with a non-zero piece id also ends the trip.
				var currentPos = ownUnitGroup.GridPos;
				var pieceId = scene.stage.pieceSheet.pieceIdGrid.GetOr(ref currentPos, 0);
				var isAttackZone = (pieceId != 0);
				if (isAttackZone)
				{
					tapMoveGoalPos = Vector2I.zero;
					isTapMove = false;
					cachedPathList.Clear();
				}

				// Keeps the targeted check off whenever the trip ended during this frame.
				if (!isTapMove)
				{
					isNeedCheckTargeted = false;
				}

				return;
			}
		}

		/// <summary>
		/// Picks one step toward tapMoveGoalPos. It uses the cached path first. Without a cache, it
		/// steps straight onto an adjacent reachable goal, returns roughDir when the unit's cell or
		/// the goal has no standable neighbour, and otherwise searches and fills the cache. It
		/// reads the scene from IngameSceneController.Instance rather than the field.
		/// </summary>
		private Vector2I GetBestDir()
		{
			var scene = IngameSceneController.Instance;
			var ownUnit = scene.unitManager.ownUnit;
			// Straight-line fallback, used whenever no usable path is found.
			var roughDir = IngameDir8.Normalize4Or8Dir(tapMoveGoalPos - ownUnit.GridPos);

			// 目的地に行くための座標のリストがあったら返して終わる
			if (cachedPathList.Count > 0)
			{
				// The cached cell is turned into a direction from the current position. This stays
				// valid because every failed step or ended trip clears the cache.
				var newNextPos = ListHelper.Shift(cachedPathList);
				var newNextDir = IngameDir8.Normalize4Or8Dir(newNextPos - ownUnit.GridPos);
				return newNextDir;
			}
			else
			{
				// リストがなかったら、自分の位置に歩いて行けるマスがいくつあるかチェック
				var ownCanGo = 0;
				var goalCanGo = 0;
				// Direction ids 1 to 8 cover all eight neighbours of both the unit and the goal.
				for (var dirId = 1; dirId <= 8; dirId++)
				{
					var forwardDir = IngameDir8.idToXY_Dict[dirId];
					var ownGoPos = ownUnit.GridPos + forwardDir;
					var goalGoPos = tapMoveGoalPos + forwardDir;

					// 真っ直ぐ向かっているとしたら、最後のマスに向かって進める場合
					if (((ownUnit.GridPos + forwardDir) == tapMoveGoalPos) &&
					    (scene.stage.CanForwardTo(ownUnit, forwardDir)))
					{
						return forwardDir;
					}

					// 移動可能なマスの数だけインクリメント
					if (scene.stage.CanStand(ref ownGoPos, ownUnit))
					{
						ownCanGo++;
					}
					if (scene.stage.CanStand(ref goalGoPos, ownUnit))
					{
						goalCanGo++;
					}
				}

				// 自分と最終目的地、どちらも進めない場合はてきとーに向かいながら行動
				if (goalCanGo == 0 || ownCanGo == 0)
				{
					return roughDir;
				}
			}

			// ここで上記条件に入らなかったらA-Star探索

			var inSameRoom = (scene.stage.GetStageRoomId(tapMoveGoalPos) == ownUnit.CurStageRoomId);
			// When both ends are in the same room, corridor cells are left out of the search, so
			// the path stays inside the room.
			var isInSameRoadAndRoom = (scene.stage.IsInRoom(tapMoveGoalPos) && scene.stage.IsInRoom(ownUnit.GridPos) && inSameRoom);

			var firstPos = ownUnit.GridPos;
			var goalPos = tapMoveGoalPos;
			var ex = new List<NodeStatus>();

			// 初期位置登録
			var firstNode = new NodeStatus();
			// The start node has Cost 0 and a Score equal to its GetAbsMax distance to the goal.
			firstNode.Create(NodeStatus.CheckStatus.Open, firstPos, null, VectorHelper.GetAbsMax(goalPos - firstPos), 0);
			ex.Add(firstNode);

			// A-star法ベースのアルゴリズムによって、目的地に最短でたどり着く移動方向を取得する。
			var length = 0; // 処理数
			var isNotFindGoal = true; // ゴールを見つけられたか
			var cost = 0; // 現在のマスに来るまでのコスト
			NodeStatus resultNode = null; // 結果が格納されるノード

			// Each round expands the lowest-score open nodes. cost is the round number, so nodes
			// created in round k get Cost k and Score distance + k.
			while (isNotFindGoal)
			{
				cost++;
				length++;

				// With a single node there is nothing to rank, so it is copied; this is the start
				// node in round one.
				var sortList = new List<NodeStatus>();

				// openListが１より多ければ
				if (ex.Count > 1)
				{
					// exのListの内、Score(評価値)が低い物を返す
					// Scoreが同じ値の物が複数あったら再度計算
					sortList = GetMinScoreNodes(ex, goalPos);
				}
				else
				{
					// 引き継ぐだけ
					ListHelper.CopyFrom(sortList, ex);
				}

				// ないよ
				if (sortList.Count <= 0)
				{
					// No open node is left, so the goal is unreachable from the area searched.
					break;
				}

				// Each chosen node is closed, then its neighbours are added if they are standable,
				// reachable from it and not yet in ex. The check against ex covers open and closed
				// nodes alike.
				foreach (var node in sortList)
				{
					// Status==Closeだったらスルー
					if (node.Status == NodeStatus.CheckStatus.Close)
					{
						continue;
					}

					// ノードを閉じたので、探索に入った。
					node.Status = NodeStatus.CheckStatus.Close;

					// 周囲８マスチェック
					for (var dirId = 1; dirId <= 8; dirId++)
					{
						var checkDir = IngameDir8.idToXY_Dict[dirId]; // 方向取得
						var checkPos = node.Pos + checkDir;

						// 道中であれば
						if (isInSameRoadAndRoom && scene.stage.IsInRoad(checkPos))
						{
							continue;
						}

						// 立てないマスは走査対象から外す
						if (!scene.stage.CanStand(ref checkPos, scene.unitManager.ownUnit))
						{
							continue;
						}

						// 今見ている足場(node)からこの方向に進めないなら無視
						if (!scene.stage.CanForward(scene.unitManager.ownUnit, node.Pos, checkDir))
						{
							continue;
						}

						// 既に調査済の場所なら無視
						if (ex.Exists(delegate(NodeStatus openNode) { return openNode.Pos == checkPos; }))
						{
							// Exists scans every node found so far, so each check takes longer as
							// the search grows.
							continue;
						}

						// 調査対象として追加する足場を生成
						var checkNode = new NodeStatus();
						// 移動可能な足場であればスコアを計算して指定する。
						checkNode.Create(NodeStatus.CheckStatus.Open,
						                 checkPos,
						                 node,
						                 VectorHelper.GetAbsMax(goalPos - checkPos) + cost,
						                 cost);
						ex.Add(checkNode);

						// 目的の位置であれば、結果を代入して内側のForから脱出する
						if (checkNode.Pos == goalPos)
						{
							// The goal is accepted as soon as it is generated, before it is
							// expanded.
							resultNode = checkNode;
							isNotFindGoal = false;
							break;
						}
					}

					// ゴールを見つけたら、もうここでループから抜ける
					if (!isNotFindGoal)
					{
						break;
					}
				}

				// 演算した結果、見つからない場合はよくあるので、探索しない方に入る
				if (length > 30)
				{
					// The search stops after 30 rounds; with no result, roughDir is returned.
					break;
				}
			}

			// 最短経路の方向を返す
			// 処理に問題がなければ基本的にはここの処理に入っているはず。
			if (resultNode != null)
			{
				// Walks the parent chain from the goal and collects cells without the start.
				// Example: start A, then B, then goal C gives [C, B].
				for (var check = resultNode; check != null; check = check.ParentNode)
				{
					// キャラの位置を除外して。リストに各階層のノードを追加する。
					if (check.Pos != firstPos)
					{
						cachedPathList.Add(check.Pos);
					}
				}
			}
			else
			{
				return roughDir;
			}

			// cachePathListが０個以下なのは、おそらく処理が正常に動作していない
			if (cachedPathList.Count > 0)
			{
				// 目的地とリストが一致していないなら、異常と判断して処理しない。
				if (!cachedPathList.Contains(goalPos))
				{
					// The path is used only if it contains the goal.
					return roughDir;
				}

				// 足場ノードのリストを反転して、先頭を取り出して進行方向を示すVector2を返す。
				cachedPathList.Reverse();
				// Reversing [C, B] gives [B, C]; Shift returns B for this step and leaves [C] for
				// the next call.
				var newNextPos = ListHelper.Shift(cachedPathList);
				var newNextDir = IngameDir8.Normalize4Or8Dir(newNextPos - ownUnit.GridPos);
				return newNextDir;
			}

			return roughDir;
		}

		/// <summary>
		/// リスト内のNodeStatus.Status.Close以外かつ、Node.Scoreが最小のノードを返す
		/// Scoreが同じ値の物が複数あったら、目的地までの距離が最小の物に絞り込む
		/// </summary>
		/// <param name="openedList"></param>
		/// <param name="goalPos"></param>
		/// <returns></returns>
		private List<NodeStatus> GetMinScoreNodes(List<NodeStatus> openedList, Vector2I goalPos)
		{
			// リストをコピーする
			var chkList = new List<NodeStatus>();
			// Works on a copy, so dropping nodes does not remove them from the caller's node list.
			ListHelper.CopyFrom(chkList, openedList);

			// openのステータスじゃないNodeをリストから除外する
			ListHelper.Filter(chkList, (node => node.Status != NodeStatus.CheckStatus.Close));

			// 一番低いScoreを取り出し、そのScore以下の要素を残してリストを作り直す。Score
			var min = ListHelper.GetMin(chkList, (node => node.Score));
			// Keeps every open node sharing the lowest Score.
			ListHelper.Filter(chkList, (node => node.Score <= min));

			// Scoreが被っている場合は目的地に近いものを残す
			if (chkList.Count > 1)
			{
				// Ties are broken by |dx| + |dy| to the goal, while Score uses GetAbsMax. Example:
				// two nodes with Score 5 at offsets (2,2) and (3,0) have sums 4 and 3, so only the
				// second is kept.
				min = ListHelper.GetMin(chkList, ((node) =>
				{
					var dist = goalPos - node.Pos;
					var absDist = Mathf.Abs(dist.x) + Mathf.Abs(dist.y);
					return absDist;
				}));
				ListHelper.Filter(chkList, (node) =>
				{
					var dist = goalPos - node.Pos;
					var absDist = Mathf.Abs(dist.x) + Mathf.Abs(dist.y);
					return absDist <= min;
				});
			}

			// 1つ以上のオープンの足場のリストが返ってくるはず
			return chkList;
		}

		/// <summary>
		/// 直線移動ができるかどうか
		/// キャラのDirを元に演算している
		/// </summary>
		/// <returns></returns>
		private bool CanAutoMoveInRoad()
		{
			// Checks that the unit is in a corridor and the cell ahead is not a room. It then
			// returns true if forward is open, if exactly one side is open, or if both sides are
			// open and the leader is near a room.
			var unit = scene.unitManager.ownUnit;
			var dir = scene.unitManager.ownUnitGroup.GridDir;

			// 進行方向から、左右のブロックを求める
			var left = new Vector2I(0, 0);
			var right = new Vector2I(0, 0);
			// The sides are perpendicular to the facing. Example: dir (1,0) gives left (0,-1) and
			// right (0,1); dir (0,1) gives left (1,0) and right (-1,0).
			if (dir.x != 0)
			{
				left = new Vector2I(0, -dir.x);
				right = new Vector2I(0, dir.x);
			}
			else
			{
				left = new Vector2I(dir.y, 0);
				right = new Vector2I(-dir.y, 0);
			}

			// 現在地が廊下でない
			var isInRoad = scene.stage.IsInRoad(unit.GridPos);
			if (!isInRoad)
			{
				return false;
			}

			// 移動対象位置が部屋の中
			var isInRoom = scene.stage.IsInRoom(unit.GridPos + dir);
			if (isInRoom)
			{
				return false;
			}

			// この方向に移動できる
			var bFwd = scene.stage.CanForwardTo(unit, dir);
			var bFwdLeft = scene.stage.CanForwardTo(unit, left);
			var bFwdRight = scene.stage.CanForwardTo(unit, right);

			// 両脇に移動可能地点がある場合は直行できる
			var bothLeftAndRightOpen = bFwdLeft && bFwdRight;
			if (bFwd)
			{
				return true;
			}
			else if (bothLeftAndRightOpen)
			{
				var leaderPos = unit.Group.GridPos;
				var isNearRoom = scene.stage.IsNearRoom(ref leaderPos);

				if (isNearRoom)
				{
					return true;
				}

				return false;
			}
			else
			{
				if (bFwdRight || bFwdLeft)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// 自動移動の向きが返ってくる
		///
		///←道中移動の制御
		///     ↓  ↓
		///  ○○○◆□□□
		///	  　　↑
		///	   入ってきた方向はダメ
		///	  　　↓他の２方向。1方向でも行けるようになれば、そっちに行く
		///
		/// </summary>
		/// <returns></returns>
		private Vector2I GetCanAutoMoveDir()
		{
			// Returns a corridor direction only when exactly one of the four neighbours qualifies.
			// Forks and dead ends give zero, which stops auto-move or hides its button.
			var unit = scene.unitManager.ownUnit;
			// The reverse of the current facing is excluded. Example: facing (1,0) excludes
			// (-1,0).
			var invDir = unit.GridDir * -1;
			var isInRoom = scene.stage.IsInRoom(unit.GridPos);
			if (isInRoom)
			{
				return Vector2I.zero;
			}

			// リストにあつめて、直線方向移動にかかわる処理のみマスを追加する
			var candidateGridPos = new List<Vector2I>();
			foreach (var dir in IngameHelper.Around4Grid)
			{
				var targetGridPos = unit.GridPos + dir;
				// 入ってきた方向だと侵入しない
				if (dir == invDir)
				{
					continue;
				}

				var isTargetInRoom = scene.stage.IsInRoom(targetGridPos);
				if (isTargetInRoom)
				{
					continue;
				}

				// Besides rooms and blocked cells, cells in last2GridPoses are excluded, so the
				// group cannot turn back into them.
				var canForward = scene.stage.CanForwardTo(unit, dir);
				if (!canForward)
				{
					continue;
				}

				// 直前にいたマスは候補から外す
				if (unit.Group.last2GridPoses.Contains(targetGridPos))
				{
					continue;
				}

				candidateGridPos.Add(dir);
			}

			if (candidateGridPos.Count == 1)
			{
				return candidateGridPos[0];
			}
			else
			{
				return Vector2I.zero;
			}
		}

		/// <summary>
		/// Runs the facing-adjustment mode each frame. On its first frames it greys the screen and
		/// raises the group above the grey. It rotates the unit by drag or through
		/// rotateController, depending on the rotate type. On the exit conditions it undoes all of
		/// this and goes back to Normal.
		/// </summary>
		private void StateDir()
		{
			var ts = scene.touchScreen;
			var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
			var unit = scene.unitManager.ownUnit;
			// isRotateMode is saved at entry because the HUD buttons are disabled only when this
			// mode began from a rotation entry, and enabled again on exit only in that case.
			var prevIsRotMode = isRotateMode;
			var isNavigationActive = !scene.hud.Navigation.IsNoStack;

			scene.unitViewPointDistance = ts.forUI.DeltaPos.magnitude;
			scene.hud.SetActiveAutoMoveBtn(false);

			// 画面グレーアウト状態開始
			var isScreenGray = !scene.grayScreen.IsGray;
			// Despite its name, isScreenGray is true only while the screen is not grey yet, so the
			// grey fade and the sorting changes start once.
			var isRotateModeNew = (SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.GetRotateType() == Defs.IngameRotateControlType.TapRotateType);

			// 方向調整中はキャラのタップを許可しないようにする
			if (isRotateModeNew)
			{
				if (prevIsRotMode)
				{
					scene.hud.UINeutralMenu.uiUnitGroup.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Enable, false);
					scene.hud.SetEnableHudButtons(false);
					scene.hud.UINeutralMenu.SetEnableNeutralButtons(false);
				}

				// 方向調整の初期(一回のみ)処理
				if (ts.rotateController.IsActive == false)
				{
					// The rotate controller is turned on once, and view swiping is turned off
					// while it is active.
					ts.rotateController.IsActive = true;
					ts.IsTouchViewActive = false;
				}
			}
			else
			{
				// 視点スワイプに更新
				ts.IsTouchViewActive = true;
				ts.ViewIndex = (int)Defs.ViewMode.Rotate;

				// In drag-rotate mode, a short press with no navigation open does not grey the
				// screen.
				if (!isNavigationActive &&
					ts.touchScreen.touchStartElapsedTime <= settings.ingame_FlickEndTime + 0.1f)
				{
					isScreenGray = false;
				}
			}

			if (isScreenGray)
			{
				// シルエットユニット以外をグレースケールに変換する
				scene.hud.logController.IsLogActive = false;
				scene.grayScreen.FadeOutGray(0.1f, unit.UnitBody.transform);
				scene.hud.IsRotateTextActive = true;

				// コンボ文字を消去
				if (scene.hud.scoreEffectController.IsComboCountEffectActive)
				{
					scene.hud.scoreEffectController.IsComboCountEffectActive = false;
				}

				// ユニットと攻撃範囲を見えるように
				foreach (var u in unit.GroupMembers)
				{
					// Sorting orders 64 for the group and 63 for the markers put them above the
					// greyed scene; the exit path sets them back to the unit's default and 31.
					u.PieceView.bodySprite.SortingOrder = 64;
				}
				scene.AtkRangeMarker.SortingOrder = 63;
			}

			// ユニットを小刻み回転
			if (unit != null)
			{
				if (isRotateModeNew)
				{
					; // do nothing
				}
				else if (ts.touchScreen.isPressed && 1 <= ts.powerIndex)
				{
					// A drag with non-zero power turns the unit toward the reversed drag delta,
					// snapped to 4 or 8 directions.
					var newDir = IngameDir8.Normalize4Or8Dir((Vector2I)(ts.touchScreen.DeltaPos * -1));
					if (unit.GridDir != newDir)
					{
						unit.GridDir = newDir;
						unit.Group.View.SyncDir();
					}
				}

				if (!isNavigationActive)
				{
					scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();
				}
			}

			// 離したら終了
			var isEndDir = false;
			// In tap-rotate mode the mode ends once the controller has worked or the press ends;
			// in drag mode it ends on release. Neither happens while navigation is open.
			if (isRotateModeNew)
			{
				if (!isNavigationActive && isRotateMode)
				{
					isEndDir = ts.rotateController.IsWorked || ts.touchScreen.isPressEnd;
				}
			}
			else
			{
				isEndDir = (!ts.touchScreen.isPressed && !isNavigationActive);
			}

			// The mode also ends when navigation opens without rotate-with-navigation, or when no
			// navigation is open and rotation mode is already off.
			var isEndSelDirButNavigationActive = (isNavigationActive && !scene.hud.IsRotateWithNavigation);
			var isSelDirClosedButNavigationUnused = (!isNavigationActive && !isRotateMode);

			if (isEndDir || isEndSelDirButNavigationActive || isSelDirClosedButNavigationUnused)
			{
				tapStartUnit = null;
				ts.rotateController.IsActive = false;

				if (scene.grayScreen.IsGray)
				{
					scene.grayScreen.FadeInGray(0.1f, unit.UnitBody.transform);
				}

				// The combo display comes back only for quest types that keep score and only when
				// the combo count is above zero.
				if (Defs.QuestType.IsEnableScore(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType) && scene.rule.comboCount > 0)
				{
					scene.hud.scoreEffectController.IsComboCountEffectActive = true;
				}
				scene.hud.IsRotateTextActive = false;

				// allキャラを通常表示にして、ゲームを進める
				foreach (var u in unit.GroupMembers)
				{
					u.PieceView.bodySprite.SortingOrder = unit.UnitBody.defaultSortingOrder;
				}
				scene.AtkRangeMarker.SortingOrder = 31;

				if (prevIsRotMode)
				{
					scene.hud.UINeutralMenu.uiUnitGroup.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Enable, true);
					scene.hud.SetEnableHudButtons(true);
					scene.hud.UINeutralMenu.SetEnableNeutralButtons(true);
				}

				inputState = EnInputState.Normal;
				isRotateMode = false;
				return;
			}
		}

		/// <summary>
		/// Only raises the end flags; inputState is left as it is, so Enter must run before the
		/// next turn's input.
		/// </summary>
		private void ToNextState(bool isNextWithUpdate)
		{
			IsEndInput = true;
			IsNextWithUpdate = isNextWithUpdate;
		}

		/// <summary>
		/// ユニットの移動方向を決める。
		/// スワイプで移動する際、方向キーに準拠したスワイプを行った際に、繋がっていたが移動できない場所が近いとき
		/// 別の所に進んでしまうバグ？の修正処理
		/// </summary>
		/// <param name="ownUnit"></param>
		/// <param name="forward"></param>
		/// <returns></returns>
		private Vector2I ChoicePlayerWalkDirBySwipeDir(IngameUnitPieceController ownUnit, Vector2I forward)
		{
			// 8方向動作可能、なおかつその方向が設定可能だったら進もうとした方向に探索して、ぶつかるまで進む。
			// 場合によっては、斜め進行が出来ないときは、どっちかの方向を0にして、一方向に進む。
			var newDir = ChoicePlayerWalkDirBySwipeDir_(ownUnit, forward);

			// 一定方向に動きすぎないように制御
			var isDiagonal8Dir = newDir.x != 0 && newDir.y != 0;
			// When the chosen direction is diagonal and 8-direction movement is off, one axis is
			// dropped by zigzagCounter parity, and the camera view point is locked for 25 frames.
			// Example: (1,1) with an even counter gives (0,1); after that move the counter is odd,
			// so (1,0) comes next.
			if (isDiagonal8Dir && !SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsEnable8DirMove)
			{
				scene.playerCamera.lockViewPointFrame = 25;

				if ((zigzagCounter & 0x01) == 0)
				{
					newDir.x = 0;
				}
				else
				{
					newDir.y = 0;
				}
			}

			return newDir;
		}

		/// <summary>
		/// ユニットの移動方向を決める
		/// 8方向移動可能になったので、(スワイプの移動量の関係で)スワイプの指定と変えた結果が違うので、チェック
		/// ****************      ****************
		/// ↑↑※※※※※※↑↑    ↑　※※※※　↑
		/// ↑↑たどり着き　↑↑    　　たどり着き
		/// 上下移動入力＞＞＞○＞＞＞＞右斜め移動
		/// ****************      ****************
		/// </summary>
		/// <param name="ownUnit"></param>
		/// <param name="forward"></param>
		/// <returns></returns>
		private Vector2I ChoicePlayerWalkDirBySwipeDir_(IngameUnitPieceController ownUnit, Vector2I forward)
		{
			// isEnableAutoCurve decides whether a blocked direction may be bent around walls at
			// all.
			var isEnable8DirMove = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isEnableAutoCurve;
			var originalForward = forward;
			var ownUnitPos = ownUnit.GridRect.position;

			// 移動する方向の移動先マスの状態が、
			// マスの立つ条件を満たしているなら、移動方向は移動先マスの方向で行う。
			var forwardTemp = forward;
			// If the cell ahead can be entered, ignoring units, the input is kept as it is.
			if (scene.stage.CanForwardWithoutUnit(ownUnit, ownUnitPos, forwardTemp))
			{
				return forward;
			}

			// スベリがなかったら、入力された方向のまま移動
			if (isEnable8DirMove == false)
			{
				return originalForward;
			}

			// Forwardが斜めだったら、XとYの両方から入力方向を計算する
			var isDiagonal = ((forward.x != 0) && (forward.y != 0));
			if (isDiagonal)
			{
				// For a diagonal, each single axis is tested. Exactly one standable axis gives
				// that axis; none or both give the original diagonal.
				var diagonalCount = 0;
				var diagonalDir = originalForward;

				// 指定方向のマスに立てるかどうかを検索する
				Func<Vector2I, bool> diagonalSearch = ((dir) =>
				{
					// 歩くので、自分の座標+歩く方向の座標の検索を始める
					var searchPos = ownUnitPos + dir;
					// キャラがここに立てるかどうか
					var canStand = scene.stage.CanStandWithoutUnit(ref searchPos, ownUnit);
					return canStand;
				});

				// X方向のみの移動
				var newXdir = new Vector2I(forward.x, 0);
				if (diagonalSearch(newXdir))
				{
					diagonalDir = newXdir;
					diagonalCount += 1;
				}

				// Y方向のみの移動
				var newYdir = new Vector2I(0, forward.y);
				if (diagonalSearch(newYdir))
				{
					diagonalDir = newYdir;
					diagonalCount += 1;
				}

				// XとYどっちも進めるなら、入力された斜め方向のまま返す
				if (2 <= diagonalCount)
				{
					return originalForward;
				}

				return diagonalDir;
			}

			// 横にずれてから進めるかどうかを検索する
			var slidingCount = 0;
			// For a straight input, a side step is tried to the left and to the right. A side
			// counts only if the side cell and the cell ahead of it are both standable.
			var slidingDir = originalForward;
			Func<Vector2I, bool> slidingSearch = ((dir) =>
			{
				var searchPos = ownUnitPos + dir;
				var nextPos = searchPos + forward;
				var canSliding = scene.stage.CanStandWithoutUnit(ref searchPos, ownUnit) &&
								 scene.stage.CanStandWithoutUnit(ref nextPos, ownUnit);
				return canSliding;
			});

			// 左右捜査して、移動可能かどうか検知する
			var leftSlide = VectorHelper.RotateLeft90(forward);
			if (slidingSearch(leftSlide))
			{
				slidingDir = leftSlide;
				slidingCount++;
			}

			var rightSlide = VectorHelper.RotateRight90(forward);
			if (slidingSearch(rightSlide))
			{
				slidingDir = rightSlide;
				slidingCount++;
			}

			// Exactly one usable side gives that side direction, so the unit steps sideways and
			// can go forward next time; none or two keep the original input.
			if (2 <= slidingCount)
			{
				return originalForward;
			}

			return slidingDir;
		}
	}
}
