/*
 * Runs the stage-clear sequence for the player's party, then either finishes a tutorial step and
 * returns to the menu or builds a stage result and opens the result scene. Routine_StageClear is a
 * coroutine that moves through effects, a dialog and waits, and hands off to CreateResult, which
 * fills a StageResultModel from the shared GameRuleManager progress, updates player missions
 * through CheckPlayerMissions and applies item trades to the user's item counts. Routine_NextFloor
 * fades out, runs the floor-clear routine, resets per-floor state and restarts with
 * Routine_FloorStart. The remaining members refresh the HUD, scale values through MathHelper with
 * the sequence debug log, and draw GUILayout debug panels.
 */
#pragma warning disable 219

using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;

public partial class IngameSceneController : SceneController
{
  /// <summary>
  /// Order of steps: hide unit overlays, wait for the clear effect to end, turn and zoom on the
  /// leader, grow a magic circle, start each living member's clear routine one after another, show
  /// the leader's line, let the leader leave, shrink the circle, then take the tutorial or result
  /// branch.
  /// </summary>
  private IEnumerator Routine_StageClear()
  {
    var ownUnit = unitManager.ownUnit.Leader;
    var ownMembers = ownUnit.Group.units;

    // Base time unit for every wait below; the multiples give 0.1 s (×0.5), 0.25 s (×1.25) and 0.7
    // s (×3.5).
    var oneTempoSec = 0.2f;

    var beforeMask = uiCamera.cullingMask;
    // Restricts the UI camera to the Overlay layer, which is the layer the clear effect is put on
    // below.
    uiCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");

    // ダメージ表示、言葉エフェクトをオフる
    foreach (var unit in ownMembers)
    {
      // Element icon, attack marker and dress icon are turned off for every member, dead or alive,
      // before the animation.
      var unitBody = unit.UnitBody;
      unitBody.IsElemIcon = false;
      unitBody.IsAttacMarker = false;
      unitBody.dressIcon.gameObject.SetActive(false);
    }

    hud.scoreEffectController.IsComboCountEffectActive = false;

    //BGM停止 + 戦闘勝利bgm
    SoundManager.Instance.StopMusic();

    SoundManager.Instance.PlayOneShot(3110);

    //クリア

    var effectOrig = GameObjectHelper.GetPrefab("Effects/effectGameClear");
    var effect = GameObjectHelper.Instantiate(effectOrig);
    // Puts the clear effect on the Overlay layer so the restricted UI camera still draws it.
    effect.SetLayerParams2("Overlay", "Ingame", 71);
    effect.transform.parent = screenEffectAnchorObj.transform;
    effect.transform.localPosition = Vector3.zero;
    effect.gameObject.SetActive(true);

    //ターンウェイト
    var effectObj = effect.gameObject;
    // Unity's overloaded null check turns true once the effect object is destroyed, so this loop
    // only ends if the effect removes itself.
    while (effectObj != null)
    {
      yield return null;
    }

    // ちょいまって、永続エフェクト
    yield return IngameHelper.SecToFxFrame(oneTempoSec);

    // みんな縦向きに変更
    unitManager.ownUnitGroup.GridDir = IngameDir8.GetXY_By(5);
    // SyncDir applies the new GridDir to the group view before OpenPosition runs.
    unitManager.ownUnitGroup.View.SyncDir();
    unitManager.ownUnitGroup.View.OpenPosition();

    // カメラがユニットにzoomup
    var zoomFactor = IngameWorldCameraController.GridSizeToSaleFactor(ownUnit.GridSize);
    // The zoom factor comes from the leader's grid size, and the camera moves over 0.25 s.
    FocusPieceForce(ownUnit, zoomFactor, 0.25f);

    // 他の部屋エリアを暗転 (部屋がなければ暗転しない)
    grayScreen.FadeOutGray(0.25f, ownUnit.Group.View.transform);

    yield return IngameHelper.SecToFxFrame(oneTempoSec);

    //エフェクトを出す
    {
      var effectOrigMagic = GameObjectHelper.GetPrefab("Effects/magic_circle");
      var effectMagic = GameObjectHelper.Instantiate (effectOrigMagic);
      effectMagic.SetLayerParams2("Ingame", "Ingame", 34);
      effectMagic.transform.parent = unitManager.ownUnitGroup.View.transform;
      effectMagic.transform.localPosition = Vector3.zero;
      // Starts at zero scale so the loop below can grow it.
      effectMagic.transform.localScale = Vector3.zero;
      effectMagic.gameObject.SetActive (true);
      SoundManager.Instance.PlayOneShot(3104);
      var effectFrame = IngameHelper.SecToFxFrame(oneTempoSec * 0.5f);
      // Scale is lerped by frameI / effectFrame, so with 5 frames it steps 0, 0.2, 0.4, 0.6, 0.8;
      // with 0 frames the loop never runs and the circle stays at zero scale.
      for(var frameI = 0; frameI < effectFrame; frameI ++)
      {
	effectMagic.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, (float)frameI / effectFrame);
	yield return null;
      }

      // 光が大きくなるのを待つ
      yield return IngameHelper.SecToFxFrame(oneTempoSec * 0.5f);

      //足元からopenしていくエフェクト

      //味方全員の足元から (sec 0.2 づつpadして出す)
      var delayFrame = IngameHelper.SecToFxFrame(oneTempoSec);
      // Dead units are skipped without using up a delay. Each living non-leader starts its own
      // clear routine, with one delay between starts. The leader only gets its sprite sorting
      // order raised to 71, the same order given to the clear effect.
      foreach (var unit in ownMembers)
      {
	if (unit.IsDead)
	{
	  continue;
	}
	else if (!unit.IsGroupLeader)
	{
	  //process anime
	  unit.UnitBody.IsAnime = false;
	  // StartCoroutine runs the member's routine alongside this one, so the loop only waits out
	  // the delay and not the routine itself.
	  StartCoroutine(Routine_UnitGameClear(unit.StagePieceId, 0.5f));
	  yield return delayFrame;  //intarvel
	}
	else
	{
	  ownUnit.PieceView.bodySprite.SortingOrder = 71;
	}
      }

      // 最後まで待つ

      yield return IngameHelper.SecToFxFrame(oneTempoSec * 1.25f);

      //display
      //正面を向いてくれ
      ownUnit.UnitBody.IsAnime = true;
      // Animation is switched back on first, so Happy plays on a moving body.
      ownUnit.UnitBody.Happy();
      //勝利台詞
      yield return IngameHelper.SecToFxFrame(1.8f);
      // 光エフェクトを消す
      effectMagic.GetComponent<Animation>().Stop();

      //勝利希望がある台詞にさせる
      var unitText = new List<string>();
      // The dialog gets a single line, the leader's SectorClear text, with the unit's name as
      // speaker.
      unitText.Add(ownUnit.unitWithLv.GetText().SectorClear);
      var unitName = ownUnit.unitWithLv.Name;

      var isTheaterEnd = false;

      // The dialog callback only sets isTheaterEnd; the loop below polls it once per frame, so the
      // sequence stays here until the dialog closes.
      SingletonMonoBehaviour<DialogManager>.Instance.ShowSimpleTextDialog(
        unitName
        ,unitText
        ,0
        ,delegate {
        isTheaterEnd = true;
      });

      while (!isTheaterEnd)
      {
        yield return null;
      }

      //撤退
      StartCoroutine(Routine_UnitGameClear(ownUnit.StagePieceId, oneTempoSec * 3.5f));
      // Waits as long as the duration handed to the leader's clear routine (0.7 s) before the
      // circle's animation plays again.
      yield return IngameHelper.SecToFxFrame(oneTempoSec * 3.5f);
      // 光エフェクト戻す
      effectMagic.GetComponent<Animation>().Play();

      //収束
      effectFrame = IngameHelper.SecToFxFrame(oneTempoSec);
      // Reverse of the grow loop: scale goes from one toward zero over 0.2 s.
      for(var frameI = 0; frameI < effectFrame; frameI ++)
      {
	effectMagic.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, (float)frameI / effectFrame);
	yield return null;
      }

      Destroy(effectMagic);
      yield return effectFrame;	//最後まで
    }

    var user = SingletonMonoBehaviour<UserManager>.Instance.User;

    // Tutorial branch: tutorialId is set to 2000 locally before the request is sent, and the
    // result screen is skipped.
    if (user.tutorialId <= 1500)
    {
      user.tutorialId = 2000;

      var isNeedWait = true;
      Exception ex = null;
      // The value passed to onNext is ignored; both error and completion clear isNeedWait, and
      // only error stores an exception.
      WWWHelper.RequestTutorial(user.tutorialId)
	.Subscribe(
	  result => {
	  },
	  exception => {
	    isNeedWait = false;
	    ex = exception;
	  }, () => {
	    isNeedWait = false;
	  });

      while(isNeedWait)
      {
        yield return null;
      }
      // On a failed request the coroutine ends here with no fade and no scene change, and the
      // local tutorialId stays at 2000.
      if (ex != null)
      {
        yield break;
      }

      var routine = SingletonMonoBehaviour<OverlayManager>.Instance.Routine_Fadeout();
      // Driving the fade coroutine by hand and yielding each Current passes its waits up to
      // whatever runs this coroutine.
      while(routine.MoveNext())
      {
        yield return routine.Current;
      }
      //リザルトはスキップしてチュートリアルへ戻る

      SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.NormalBlocks = null;
      SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.EventBlocks = null;
      SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
      yield break;
    }

    // Normal clear: progress is marked Continue, refreshed and saved for resume before the result
    // is built.
    SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.SetState(IngameProgressStates.Continue);

    RefleshIngameProgress();

    SaveResumeModel();

    // Building the result also changes the user's item counts through the trade handling, so it
    // runs once here.
    SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult=CreateResult(isCleared:true);

    // The scene change is requested before the fade routine below is driven.
    SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);

    {
      var routine = SingletonMonoBehaviour<OverlayManager>.Instance
        .Routine_Fadeout();
      while(routine.MoveNext())
      {
        yield return routine.Current;
      }
    }
  }

  /// <summary>
  /// Missions already Completed under the current quest state are left alone. Every other mission
  /// is set to Reward if its checker matches and to None if not, stamped with the quest start time.
  /// </summary>
  public static void CheckPlayerMissions(IList<PlayerMissionModel> plMissions, bool cleared)
  {
    var plState = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.PlayerQuestState;
    foreach (var pl in plMissions) {
      if (pl.GetStateByQuestState(plState) == PlayerMissionModel.EnState.Completed) { continue; }

      IngameMissionChecker check = IngameMissionChecker.Create(pl, cleared);
      bool isMatch = check.IsMatch();
      if(isMatch){ pl.SetState(PlayerMissionModel.EnState.Reward, plState.startTime); }
      else { pl.SetState(PlayerMissionModel.EnState.None, plState.startTime); }
    }
  }

  private StageResultModel CreateResult(bool isCleared)
  {
    return CreateResultForStartView(isCleared);
  }

  /// <summary>
  /// Every format records isCleared, deckId and playerQuestState and has its missions evaluated.
  /// StoryOrEvent and Map also fill sector data, plus survival data when cleared. Tech fills
  /// techRequest instead.
  /// </summary>
  public static StageResultModel CreateResultForStartView (bool isCleared)
  {
    var result = new StageResultModel();
    result.isCleared = isCleared;

    var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
    var pq = progress.quest;
    // A missing quest record is replaced by a fresh Quest, so the reads below get its default
    // values.
    if (pq == null) {
      pq = new IngameProgress.Quest();
    }

    result.deckId = progress.preStartInfo.deckId;
    result.playerQuestState = progress.PlayerQuestState;

    var plMissions = new List<PlayerMissionBaseModel> ();
    // Missions are looked up by the stage's sector id, updated in place by CheckPlayerMissions,
    // and only then copied into base models.
    var missions = SingletonMonoBehaviour<UserManager>.Instance.User.GetMissionsByQuestSectorId(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.XquestSectorId);
    CheckPlayerMissions (missions, isCleared);
    foreach (var mission in missions) { plMissions.Add (mission.ToBaseModel ()); }

    if (progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent
        || progress.preStartInfo.questFormatType == Types.QuestFormatType.Map)
    {
      result.sector = new QuestResult.SectorResultOperationRequest ();
      result.sector.rescueId = pq.rescuePlayerId;
      result.sector.rescueDeck = pq.rescueDeckId;
      result.sector.playerMissions = plMissions.ToArray();

      var user = SingletonMonoBehaviour<UserManager>.Instance.User;

      var earnedUnits = new List<PlayerUnitBaseModel>();
      // Only units whose playerId equals the current Uid are reported. Each one is copied, and its
      // exp is raised by earnedExp from the first playerUnits entry with the same id; a unit with
      // no entry keeps its exp.
      foreach (var unit in progress.preStartInfo.ownUnits)
      {
        if (SingletonMonoBehaviour<GameRuleManager>.Instance.Uid != unit.playerId) continue;

        var tmp = new PlayerUnitBaseModel(unit);
        IngameProgress.PlayerUnitPiece got = null;
        foreach (var unit1 in pq.playerUnits) { if (unit.id == unit1.playerUnitId) { got = unit1; break; } }
        if (got != null)
        {
          tmp.exp += got.earnedExp;
        }
        earnedUnits.Add(tmp);
      }

      result.sector.playerExp = pq.playerExp;
      result.sector.earnedUnits = earnedUnits.ToArray();

      result.sector.score = pq.score;
      // Coin, drops, rescues and trades are reported only on a clear.
      if (isCleared) {
        result.survival = new QuestResult.ResultOperationRequest ();
        result.survival.coin = pq.dropCoin;

        // Drops are grouped by (dropId, level): picks of id 10 at level 2 with counts 1 and 3
        // become one DropModel with dropTotal 4.
        var drops = new Dictionary<Vector2I, QuestResult.DropModel> ();
        Func<Vector2I, QuestResult.DropModel> fnDrop = (item) => { return new QuestResult.DropModel (item.x, 0, item.y); };
        foreach (var got in pq.dropedItems) {
          // GetOrSetGet finds the model for this key or creates it with fnDrop, whose middle
          // argument is 0.
          var drop = drops.GetOrSetGet (new Vector2I (got.dropId, got.level), fnDrop);
          drop.dropTotal += got.count;
        }
        result.survival.drops = drops.Values.ToArray ();

        var rescueIds = new List<int> ();
        foreach (var rescued in pq.rescued) {
          rescueIds.Add (rescued.playerId);
        }
        result.survival.rescueIds = rescueIds.ToArray ();

        result.survival.trade = pq.trade;
        result.survival.trades = pq.trades.ToArray ();

        //sector trade
        if (pq.trade == QuestResult.ItemTradeModel.TRADE_0) {
          var trader = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.getItemTrader ();
          // item tradeして勝った場合の処理
          SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(trader.giveId,-trader.giveCount);
          SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(trader.takeId,trader.takeCount);
        }
        else if (pq.trade == QuestResult.ItemTradeModel.TRADE_ELEM) {
          var trader = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.getItemTrader ();
          // item tradeして勝った場合の処理 条件
          SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(trader.favorId,trader.favorCount);
        }

        #pragma warning disable 642
        //item trade
        pq.trades.ForEach((trade)=> {
          // StoryOrEvent looks up the trader master by the trade's traderId; any other format
          // wraps the map trader master for the play sector's traderId.
          SectorTraderMasterModel master = null;
          if (progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent) {
            master = SingletonMonoBehaviour<MasterManager>.Instance.SectorTraderMasters.GetOrDefault(trade.traderId);
          } else {
            master = new SectorTraderMasterModel(
              SingletonMonoBehaviour<MasterManager>.Instance.MapItemTraderMasters.GetOrDefault(
                progress.playSector.traderId));
          }

          // Same give/take and favor rules as the sector trade, applied once per recorded trade.
          if (trade.tradeType == QuestResult.ItemTradeModel.TRADE_0) {
            // item tradeして勝った場合の処理
            SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(master.giveId,-master.giveCount);
            SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(master.takeId,master.takeCount);
          }
          else if (trade.tradeType == QuestResult.ItemTradeModel.TRADE_ELEM) {
            // item tradeして勝った場合の処理 条件
            SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount(master.favorId,master.favorCount);
          }
        });
        #pragma warning restore 642
      }
    } else if (progress.preStartInfo.questFormatType == Types.QuestFormatType.Tech) {
      // floor is 1-based here: floorIndex 0 is sent as 1. totalDamage is sent as 0.
      result.techRequest = new TechQuestOperation.TechQuestRequestModel ();
      result.techRequest.score = pq.score;
      result.techRequest.cleared = isCleared;
      result.techRequest.floor = pq.floorIndex + 1;
      result.techRequest.deck = progress.GetFixedDeckForTechquest ();
      result.techRequest.scoreInfo = new TechQuestOperation.TechQuestScoreInfo ();
      result.techRequest.scoreInfo.totalDamage = 0;
      result.techRequest.playerMissions = plMissions.ToArray();
    }
    return result;
  }

  /// <summary>
  /// Resume data is saved first. After a 0.5 s wait and a sound, the screen fades out and the
  /// floor-clear routine runs inside this coroutine; the floor state is reset only after it
  /// finishes.
  /// </summary>
  private IEnumerator Routine_NextFloor()
  {
    SaveResumeModel();

    yield return IngameHelper.SecToFxFrame(0.5f);

    SoundManager.Instance.PlayOneShot(3107);

    //全表示を画面を覆う
    {
      var routine = SingletonMonoBehaviour<OverlayManager>.Instance.Routine_Fadeout();
      while(routine.MoveNext())
      {
        yield return routine.Current;
      }
    }

    //load Floorはゲームルール更新をやるのでそいつのあと
    {
      var routine = Routine_FloorClear();
      while (routine.MoveNext())
      {
        yield return routine.Current;
      }
    }

    // The floor index moves forward and the dead-piece list is emptied only after
    // Routine_FloorClear has run.
    rule.floorIndex++;
    rule.deadPieceIds.Clear();

    // Clearing floor and endRoom and setting state None makes the next floor start from empty
    // progress.
    SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.floor = null;
    SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.endRoom = new IngameState.EndRoom();
    SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.SetState(IngameProgressStates.None);

    nextFloorRoot = true;

    // Routine_FloorStart is handed to ToWaitRoutine instead of being yielded, so this coroutine
    // ends here.
    ToWaitRoutine(Routine_FloorStart());
  }

  //いまのとこテクだけ
  private void StairsHealParty()
  {
    // Only Tech quests heal, and only living units; other formats do nothing here.
    var p = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
    if (p.preStartInfo.questFormatType == Types.QuestFormatType.Tech)
    {
      unitManager.ownUnitGroup.units.ForEach(playerUnit=>{
        if (!playerUnit.IsDead)
        {
          playerUnit.PlayerUnit.StairsHeal();
        }
      });
    }
  }

  //--- UI

  void OnDragUIItem()
  {
    if (touchScreen.touchScreen == null) {
      return;
    }
  }

  private void OnUIItemClick(tk2dUIItem item)
  {
    //一時停止
    if (item.name == "pause_btn") {
      // Only the item named pause_btn does anything, and it goes straight to the Menu scene.
      SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
    }
  }

  //--

  private void RefleshUnitHud()
  {
    // Refreshes the unit group panel, then the dress icon of each member, always as if alive.
    var p = unitManager.ownUnitGroup;
    hud.UINeutralMenu.uiUnitGroup.Reflesh(p);

    var teams = p.Leader.GroupMembers;

    foreach(var pp in teams)
    {
      var uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(pp.StagePieceId);
      uiUnit.RefleshDisplayDressIcon(pp, isDead : false);    //一旦死んでても常に
    }

    var units = unitManager.GetUnits();
    foreach (var pp in units)
    {
      // Leaders also get their group's dresser; every other unit gets null as the second argument.
      pp.UnitBody.dressIcon.RefleshDress(pp.Dresser, pp.IsGroupLeader ? pp.Group.Dresser : null);
    }

    //ドロップアイテム数
    var gotUnitCnt = 0;
    var gotItemCnt = 0;
    {
      foreach (var d in rule.dropedItems)
      {
        // Counts drop entries, not their count field; an id that passes both checks adds to both
        // totals.
        if (MasterDataId.IsAnyUnit(d.dropId)) gotUnitCnt ++;
        if (MasterDataId.IsAnyItem(d.dropId)) gotItemCnt ++;
      }
      hud.GotItemCount.Value = gotItemCnt;
      hud.GotUnitCount.Value = gotUnitCnt;
      hud.GotScoreCount.Value = rule.score;
    }
  }

  public float MulPercent(
    float baseValue,
    int percent,
    string debugHint)
  {
    // Forwards to MathHelper together with the sequence debug log function, so each scaling can be
    // logged under debugHint.
    return MathHelper.MulPercent(baseValue, percent, debugHint, sequenceMaker.DebugLogFunc);
  }

  public float MulPermil(
    float baseValue,
    int percent,
    string debugHint)
  {
    // Same as MulPercent, but through MathHelper.MulPermil.
    return MathHelper.MulPermil(baseValue, percent, debugHint, sequenceMaker.DebugLogFunc);
  }

  private float GetBonusValue(int bonusType, float baseValue)
  {
    // The value is scaled by bonusMag as a percent only when the play sector has a bonus whose
    // type matches; otherwise it comes back unchanged.
    var b = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.bonus;
    if (b != null && b.bonusType == bonusType)
    {
      baseValue = MulPercent(baseValue, b.bonusMag, "bonusValue:"+bonusType);
    }
    return baseValue;
  }

  //---- Debug

  void DrawDebugMenu_Controll() {
    var cm = SubInstanceOf<GameRuleManager, ConfigModel>.Instance;

    GUILayout.Label("---- controll");
    this.touchScreen.DrawDebugMenu();
    GUILayout.Label("----");
    {
      var sb2 = new StringBuilder();
      var ninputScreen = touchScreen.touchScreen;

      sb2.AppendLine("touchNative -");
      sb2.AppendLine("EndPos: " + ninputScreen.endPos);
      sb2.AppendLine("DeltaPos: " + ninputScreen.DeltaPos);
      sb2.AppendLine("Magnitude: " + ninputScreen.DeltaPos.magnitude);

      var touchScreenInfo = touchScreen.forUI;
      sb2.AppendLine("touchUI -");
      sb2.AppendLine("EndPos: " + touchScreenInfo.EndPos);
      sb2.AppendLine("DeltaPos: " + touchScreenInfo.DeltaPos);
      sb2.AppendLine("Magnitude: " + touchScreenInfo.DeltaPos.magnitude);

      GUILayout.Label(sb2.ToString());
    }

  }

  /// <summary>
  /// Returns a closure that reuses one StringBuilder, emptied on each draw. The floor shows as B
  /// plus floorIndex plus the sector's floorStart.
  /// </summary>
  private Action DrawDebugMenu_Info()
  {
    var sb2 = new StringBuilder();

    return () => {
      sb2.Remove(0, sb2.Length);

      var qq = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare;
      sb2.AppendLine("sceneState: " + sm.StateName);
      sb2.AppendLine("blockName: " + SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.blockName);
      sb2.AppendLine("floor: B" + (rule.floorIndex + SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart));

      sb2.AppendLine("fastMoveCount: " + rule.playerFastMoveCount);
      sb2.AppendLine("deadEnemyCount: " + qq.progress.quest.deadEnemyCount);
      sb2.AppendLine("totalEnemyCount: " + qq.progress.playSector.totalEnemyCount);

      var player = unitManager.ownUnit;
      if (player != null)
      {
        var p0 = tileMap.grid.GetGridPosByWorldPos(player.UnitBody.transform.position);
        var tileId = tileMap.GetTileId(p0.x, p0.y);
        // With no room at the grid position, room is null and stageRoomId is shown as 0.
        IngameRoom room = stage.roomSheet.GetOr(ref p0, null);
        var stageRoomId = room != null ? room.stageRoomId : 0;

        sb2.AppendLine("---- ownUnit");
        sb2.AppendLine("gridPos: " + p0);
        sb2.AppendLine("tileId: " + tileId);
        sb2.AppendLine("wldPos: " + player.UnitBody.gameObject.transform.position);
        sb2.AppendLine("stageRoomId: " + stageRoomId);
        if (room != null)
        {
          sb2.AppendLine("roomId: " + room.roomId);
          sb2.AppendLine("roomState: " + room.state);
        }
      }

      var scm = SingletonMonoBehaviour<ScreenManager>.Instance;

      sb2.AppendLine("---- ScreenSize: " + new Vector2(Screen.width, Screen.height));
      sb2.AppendLine("scm.ScreenSize: " + scm.ScreenSize);
      sb2.AppendLine("scm.ScreenPixels: " + scm.ScreenPixels);

      sb2.AppendLine("unitMgr.piecesCount: " + unitManager.pieces.Count);


      GUILayout.Label(sb2.ToString());
    };
  }

  /// <summary>
  /// The returned closure keeps the chosen filter, the StringBuilder and the line list between
  /// draws.
  /// </summary>
  private Action DrawDebugMenu_BattleLog()
  {
    var debugSb = new StringBuilder();
    var lines = new List<IngameSequence.LogItem>();
    var filter = IngameSequence.LogItem.Tag.All;
    // Names and tags alternate in this array, which is why the loop below steps by 2.
    object[] filters =
    {
      "All", IngameSequence.LogItem.Tag.All,
      "DeadEnemy", IngameSequence.LogItem.Tag.DeadEnemy,
      "EnterRoom", IngameSequence.LogItem.Tag.EnterRoom,
      "ItemGet", IngameSequence.LogItem.Tag.ItemGet,
      "TrapFire", IngameSequence.LogItem.Tag.TrapFire,
    };

    return () => {
      GUILayout.Label("---- battle log");

      if (GUILayout.Button("Clear"))
      {
        debugBattleLog.Clear();
      }

      GUILayout.Label("filter");
      for (var i = 0; i < filters.Length; i += 2)
      {
        var name = (string)filters[i + 0];
        // The tag is stored boxed in an object array, so it is unboxed as int and then cast back
        // to the tag type.
        var tag = (IngameSequence.LogItem.Tag)(int)filters[i + 1];

        // The active filter's button is marked with "> ".
        var prefix = tag == filter ? "> " : string.Empty;
        if (GUILayout.Button(prefix + name))
        {
          filter = tag;
        }
      }

      if (debugSb.Length > 0)
      {
        debugSb.Remove(0, debugSb.Length);
      }
      var sb = debugSb;

      lines.Clear();
      for (var i = 0; i < debugBattleLog.Count; ++i)
      {
        var item = debugBattleLog[i];
        // Tags are tested as bit flags: a line is kept when it shares any bit with the filter.
        if ((item.tag & filter) == 0)
        {
          continue;
        }
        lines.Add(item);
      }
      // Only the newest 400 matching lines are kept: 450 matches drop the first 50, and numbering
      // starts again at 0.
      var removeCount = lines.Count - 400;
      if (removeCount > 0)
      {
        lines.RemoveRange(0, removeCount);
      }

      for (int i = 0; i < lines.Count; ++i)
      {
        var line = lines[i];

        sb.Append("@").Append(i).Append(":").AppendLine(line.plainText);
      }

      GUILayout.Label("log");
      GUILayout.TextArea(sb.ToString());
    };
  }
}
