/*
 * Describes in-game sequence events as plain data objects. Each static Create method builds one
 * nested subclass, stamps id with one of the id constants and fills only the fields that event
 * needs. Consumers must dispatch on id rather than on runtime type, because several ids share a
 * class: SoloUnit alone serves skill, trap, treasure-open, mimic, summon and countdown-finish
 * events, and KnockBack serves two knock-back kinds. Factories without a delaySec parameter leave
 * it at 0. No factory assigns getRoutine, so the routine that plays an event is attached after
 * creation.
 */
using System.Collections;
using Types;
using System.Collections.Generic;
using System;
using UniRx;

namespace IngameSequence
{
  /// <summary>
  /// 攻撃やダメージ演出の基底クラス
  /// </summary>
  public class BaseClipEvent
  {
    /// <summary>
    /// Event kind codes written into id by the factories below. Every value here is distinct, so a
    /// switch on id can tell each kind apart even when the classes are shared.
    /// </summary>
    public const int idNone = 0;
    public const int idEmotion = 2;
    public const int idMove = 3;
    public const int idAttack = 4;
    public const int idDead = 5;
    public const int idDamage = 6;
    public const int idWait = 7;
    public const int idSkill = 8;
    public const int idUnitEffect = 11;
    public const int idHeal = 12;
    public const int idTurnChange = 13;
    public const int idWarp = 15;
    public const int idRoomStateChange = 16;
    public const int idDelay = 17;
    public const int idRevival = 18;
    public const int idCombo = 19;
    public const int idBulletEffect = 20;
    public const int idSpawn = 21;
    public const int idTreasure = 22;
    public const int idRescue = 23;
    public const int idForwardUnit = 24;
    public const int idBackwardUnit = 25;
    public const int idFocusUnit = 26;
    public const int idPosSwap = 27;
    public const int idKnockBack = 28;
    public const int idTheaterStory = 29;
    public const int idExchange = 30;
    public const int idFunc = 31;
    public const int idDropTreasure = 32;
    public const int idCloseRoom = 33;
    public const int idBossSpawn = 34;
    public const int idUiEffect = 35;
    public const int idBpChange = 36;
    public const int idBpFull = 37;
    public const int idApChange = 38;
    public const int idTrapWakeup = 39;
    public const int idTrapFire = 40;
    public const int idTrapEnd = 41;
    public const int idTrapStandby = 42;
    public const int idPause = 43;
    public const int idUnpause = 44;
    public const int idEnableDark = 45;
    public const int idAddDress = 46;
    public const int idObservable = 47;
    public const int idRemoveDress = 48;
    public const int idAvoidUnit = 49;
    public const int idCutin = 50;
    public const int idBossDead = 51;
    public const int idUnitPopupText = 52;
    public const int idRotateUnit = 54;
    public const int idEscape = 55;
    public const int idTreasureOpen = 56;
    public const int idKnockBackByTreasure = 57;
    public const int idElemTextEffect = 58;
    public const int idMimicSpawn = 59;
    public const int idShowMimic = 60;
    public const int idAddComboEffect = 61;
    public const int idScoreBonusEffect = 62;
    public const int idChangeElem = 63;
    public const int idChangeAtkRange = 64;
    public const int idSummonUnit = 65;
    public const int idReverseKnockBack = 66;
    public const int idCountDown = 67;
    public const int idFinishCountDown = 68;

    /// <summary>
    /// 終了までにかかる時間
    /// </summary>
    public float delaySec;

    /// <summary>
    /// Kind code from the constants above. Every factory sets it; an instance built directly
    /// without an initializer keeps 0, which equals idNone.
    /// </summary>
    public int id;

    /// <summary>
    /// 演出を実際に処理しているルーチンを返す
    /// </summary>
    public Func<IEnumerator> getRoutine;


    /// <summary>
    /// 基底クラスのnewを隠蔽するためのstaticメソッド群
    /// </summary>
    public static BaseClipEvent CreateWait(int clipId)
    {
      // Wait carries only the given clipId, and delaySec stays 0.
      return new Wait() {
        id = idWait,
        clipId = clipId,
      };
    }

    /// <summary>
    /// The Action is stored, not invoked, so it runs only when a consumer calls func.
    /// </summary>
    public static BaseClipEvent CreateFunc(Action func)
    {
      return new Func()
      {
        id = idFunc,
        func = func
      };
    }

    /// <summary>
    /// An empty event is simply a zero-second Delay, so it fills a slot in a sequence without
    /// adding time.
    /// </summary>
    public static BaseClipEvent CreateEmpty()
    {
      return CreateDelay(0f);
    }

    /// <summary>
    /// For example, CreateDelay(0.5f) yields a Delay with id 17 and delaySec 0.5, and no other
    /// payload.
    /// </summary>
    public static BaseClipEvent CreateDelay(float delaySec)
    {
      return new Delay() {
        id = idDelay,
        delaySec = delaySec,
      };
    }

    /// <summary>
    /// emotionId is always fixed to 0 here; a caller needing another value has to set it on the
    /// returned Emotion.
    /// </summary>
    public static BaseClipEvent CreateEmotion(int unitId)
    {
      return new Emotion() {
        id = idEmotion,
        emotionId = 0,
        srcStageUnitId = unitId,
      };
    }

    /// <summary>
    /// Stores actType and the unitFunc reference as passed, with no null check.
    /// </summary>
    public static BaseClipEvent CreateForwardUnit(int unitId, int actType, IngameUnitFunc.BaseUnitFunc unitFunc)
    {
      return new ForwardUnit()
      {
        id = idForwardUnit,
        srcStageUnitId = unitId,
        actType = actType,
        unitFunc = unitFunc,
      };
    }

    /// <summary>
    /// Needs only the unit id, so it reuses SoloUnit under idBackwardUnit.
    /// </summary>
    public static BaseClipEvent CreateBackwardUnit(int unitId)
    {
      return new SoloUnit() {
        id = idBackwardUnit,
        srcStageUnitId = unitId,
      };
    }

    /// <summary>
    /// dir is stored as given; nothing here normalises or checks it.
    /// </summary>
    public static BaseClipEvent CreateRotateUnit(int unitId, Vector2I dir)
    {
      return new RotateUnit()
      {
        id = idRotateUnit,
        srcStageUnitId = unitId,
        dir = dir,
      };
    }


    /// <summary>
    /// The unit goes in srcStageUnitId and the related treasure piece id in treasurePieceId.
    /// </summary>
    public static BaseClipEvent CreateMimicSpawn(int srcUnitId, int treasureId)
    {
      return new MimicSpawn()
      {
        id = idMimicSpawn,
        srcStageUnitId = srcUnitId,
        treasurePieceId = treasureId
      };
    }

    /// <summary>
    /// Shares the SoloUnit class with several other events; only id tells them apart.
    /// </summary>
    public static BaseClipEvent CreateTreasureOpen(int unitId)
    {
      return new SoloUnit() {
        id = idTreasureOpen,
        srcStageUnitId = unitId,
      };
    }

    /// <summary>
    /// Reuses the KnockBack class under its own id. moveDir is not set here and stays at Vector2I's
    /// default, unlike in CreateKnockBack.
    /// </summary>
    public static BaseClipEvent CreateKnockBackByTreasure(int srcUnitId, Vector2I afterPos)
    {
      return new KnockBack() {
        id = idKnockBackByTreasure,
        srcStageUnitId = srcUnitId,
        afterPos = afterPos,
      };
    }

    /// <summary>
    /// Treasure has no srcStageUnitId field, so the unit id goes into stagePieceId. itemCountDiff
    /// is a ValueDiffI, not the ValueAddDiffI used for hp.
    /// </summary>
    public static BaseClipEvent CreateTreasure(int unitId, int itemId, ValueDiffI itemCountDiff)
    {
      return new Treasure() {
        id = idTreasure,
        stagePieceId = unitId,
        itemId = itemId,
        itemCountDiff = itemCountDiff,
      };
    }

    /// <summary>
    /// Same mapping as Treasure: unitId is stored in stagePieceId, and playerName is kept without a
    /// null check.
    /// </summary>
    public static BaseClipEvent CreateRescue(int unitId, string playerName)
    {
      return new Rescue() {
        id = idRescue,
        stagePieceId = unitId,
        playerName = playerName,
      };
    }

    /// <summary>
    /// The effect is attached to a unit through srcStageUnitId, while BulletEffect below is placed
    /// by position instead.
    /// </summary>
    public static BaseClipEvent CreateUnitEffect(float delaySec, int srcUnitId, int effectId)
    {
      return new UnitEffect() {
        id = idUnitEffect,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        effectId = effectId,
      };
    }

    /// <summary>
    /// BulletEffect is tied to a grid position and direction instead of a unit, so it derives from
    /// BaseClipEvent directly.
    /// </summary>
    public static BaseClipEvent CreateBulletEffect(float delaySec, Vector2I pos, Vector2I dir, int effectId)
    {
      return new BulletEffect() {
        id = idBulletEffect,
        delaySec = delaySec,
        pos = pos,
        dir = dir,
        effectId = effectId,
      };
    }

    /// <summary>
    /// Damage is a PairUnit: the source unit goes in srcStageUnitId and the hit unit in
    /// targetStageUnitId. hpDiff and damageLv are passed through unchanged.
    /// </summary>
    public static BaseClipEvent CreateDamage(float delaySec, int srcUnitId, int targetUnitId, ValueAddDiffI hpDiff, int damageLv)
    {
      return new Damage() {
        id = idDamage,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        targetStageUnitId = targetUnitId,
        hpDiff = hpDiff,
        damageLv = damageLv,
      };
    }

    /// <summary>
    /// comboDiff uses the same ValueAddDiffI shape as hpDiff and turnDiff.
    /// </summary>
    public static BaseClipEvent CreateCombo(float delaySec, int srcUnitId, ValueAddDiffI comboDiff)
    {
      return new Combo() {
        id = idCombo,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        comboDiff = comboDiff,
      };
    }

    /// <summary>
    /// The flag is copied as given; its meaning is noted on TrapWakeup.isFastWakeup.
    /// </summary>
    public static BaseClipEvent CreateTrapWakeup(int srcUnitId, bool isFastWakeup)
    {
      return new TrapWakeup()
      {
        id = idTrapWakeup,
        srcStageUnitId = srcUnitId,
        isFastWakeup = isFastWakeup,
      };
    }

    /// <summary>
    /// Trap fire, standby and end events differ only by id; all three carry just the trap's unit id
    /// in a SoloUnit.
    /// </summary>
    public static BaseClipEvent CreateTrapFire(int srcUnitId)
    {
      return new SoloUnit()
      {
        id = idTrapFire,
        srcStageUnitId = srcUnitId,
      };
    }

    public static BaseClipEvent CreateTrapStandby(int srcUnitId)
    {
      return new SoloUnit()
      {
        id = idTrapStandby,
        srcStageUnitId = srcUnitId,
      };
    }


    public static BaseClipEvent CreateTrapEnd(int srcUnitId)
    {
      return new SoloUnit()
      {
        id = idTrapEnd,
        srcStageUnitId = srcUnitId,
      };
    }

    /// <summary>
    /// Turn change is global, so there is no unit id, only the delay and turnDiff.
    /// </summary>
    public static BaseClipEvent CreateTurnChange(float delaySec, ValueAddDiffI turnDiff)
    {
      return new TurnChange() {
        id = idTurnChange,
        delaySec = delaySec,
        turnDiff = turnDiff,
      };
    }

    /// <summary>
    /// Heal takes a delay, unlike Revival below, which has the same hpDiff payload.
    /// </summary>
    public static BaseClipEvent CreateHeal(float delaySec, int srcUnitId, ValueAddDiffI hpDiff)
    {
      return new Heal()
      {
        id = idHeal,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        hpDiff = hpDiff,
      };
    }


    /// <summary>
    /// There is no delaySec parameter here, so a revival always has delaySec 0.
    /// </summary>
    public static BaseClipEvent CreateRevival(int srcUnitId, ValueAddDiffI hpDiff)
    {
      return new Revival()
      {
        id = idRevival,
        srcStageUnitId = srcUnitId,
        hpDiff = hpDiff,
      };
    }

    /// <summary>
    /// Cutin carries a repeatTime like Attack but has no delaySec parameter.
    /// </summary>
    public static BaseClipEvent CreateCutin(int srcUnitId, int repeatTime)
    {
      return new Cutin() {
        id = idCutin,
        srcStageUnitId = srcUnitId,
        repeatTime = repeatTime,
      };
    }

    /// <summary>
    /// A skill event carries only the acting unit's id.
    /// </summary>
    public static BaseClipEvent CreateSkill(int srcUnitId)
    {
      return new SoloUnit() {
        id = idSkill,
        srcStageUnitId = srcUnitId,
      };
    }

    /// <summary>
    /// repeatTime is copied unchecked; a value of 0 or less is stored as is.
    /// </summary>
    public static BaseClipEvent CreateAttack(float delaySec, int srcUnitId, int repeatTime)
    {
      return new Attack()
      {
        id = idAttack,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        repeatTime = repeatTime,
      };
    }

    /// <summary>
    /// Only afterPos is filled. beforePos stays at its default unless a consumer assigns it after
    /// creation.
    /// </summary>
    public static BaseClipEvent CreateWarp(float delaySec, int srcUnitId, Vector2I pos)
    {
      return new Warp() {
        id = idWarp,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        afterPos = pos,
      };
    }

    /// <summary>
    /// Same field layout as Warp but under idMove, and again beforePos stays at its default.
    /// </summary>
    public static BaseClipEvent CreateMove(float delaySec, int srcUnitId, Vector2I pos)
    {
      return new Move() {
        id = idMove,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        afterPos = pos,
      };
    }


    /// <summary>
    /// Coin is passed as before and after totals rather than as a diff, together with dropExp.
    /// </summary>
    public static BaseClipEvent CreateBossDead(int srcUnitId, int beforeCoin,  int afterCoin, int dropExp)
    {
      return new BossDead()
      {
        id = idBossDead,
        srcStageUnitId = srcUnitId,
        beforeCoin = beforeCoin,
        afterCoin = afterCoin,
        dropExp = dropExp
      };
    }

    /// <summary>
    /// This is the only factory that sets KnockBack.moveDir.
    /// </summary>
    public static BaseClipEvent CreateKnockBack(float delaySec, int srcUnitId, Vector2I pos, Vector2I moveDir)
    {
      return new KnockBack() {
        id = idKnockBack,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        afterPos = pos,
        moveDir = moveDir,
      };
    }

    /// <summary>
    /// Dead derives from PairUnit, but this factory sets only srcStageUnitId, so targetStageUnitId
    /// stays 0. bonus is stored by reference without a null check.
    /// </summary>
    public static BaseClipEvent CreateDead(float delaySec, int srcUnitId, 
      Vector2I powerDir,
      Dead.KillBonus bonus)
    {
      return new Dead() {
        id = idDead,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        powerDir = powerDir,
        killBonus = bonus,
      };
    }

    /// <summary>
    /// A spawn carries just the new unit's id.
    /// </summary>
    public static BaseClipEvent CreateSpawn(int srcUnitId)
    {
      return new Spawn()
      {
        id = idSpawn,
        srcStageUnitId = srcUnitId,
      };
    }

    /// <summary>
    /// baseGridPos is stored as given alongside the unit id.
    /// </summary>
    public static BaseClipEvent CreateDropTreasure(int srcUnitId, Vector2I baseGridPos)
    {
      return new DropTreasure()
      {
        id = idDropTreasure,
        srcStageUnitId = srcUnitId,
        baseGridPos = baseGridPos,
      };
    }

    /// <summary>
    /// roomId and roomState are passed through unchecked as plain ints.
    /// </summary>
    public static BaseClipEvent CreateRoomStateChange(float delaySec, int roomId, int roomState)
    {
      return new RoomStateChange() {
        id = idRoomStateChange,
        delaySec = delaySec,
        roomId = roomId,
        roomState = roomState,
      };
    }

    /// <summary>
    /// Convenience overload: speed defaults to 0.5 and isStrong to true, so CreateFocusUnit(id, z)
    /// equals CreateFocusUnit(id, z, 0.5f, true).
    /// </summary>
    public static BaseClipEvent CreateFocusUnit(int srcUnitId, float zoomFactor)
    {
      return new FocusUnit() {
        id = idFocusUnit,
        srcStageUnitId = srcUnitId,
        zoomFactor = zoomFactor,
        speed = 0.5f,
        isStrong = true,
      };
    }
    
    public static BaseClipEvent CreateFocusUnit(int srcUnitId, float zoomFactor, float speed, bool isStrong)
    {
      return new FocusUnit() {
        id = idFocusUnit,
        srcStageUnitId = srcUnitId,
        zoomFactor = zoomFactor,
        speed = speed,
        isStrong = isStrong,
      };
    }
    

    /// <summary>
    /// Positions are supplied explicitly on both sides: unitPos belongs with srcUnitId and
    /// targetPos with targetUnitId.
    /// </summary>
    public static BaseClipEvent CreatePosSwap(float delaySec, int srcUnitId, int targetUnitId, Vector2I unitPos, Vector2I targetPos)
    {
      return new PosSwap() {
        id = idPosSwap,
        delaySec = delaySec,
        srcStageUnitId = srcUnitId,
        targetStageUnitId = targetUnitId,
        unitPos = unitPos,
        targetPos = targetPos,
      };
    }

    public static BaseClipEvent CreateTheaterStory(int storyId)
    {
      return new TheaterStory()
      {
        id = idTheaterStory,
        storyId = storyId,
      };
    }

    /// <summary>
    /// This factory only stores the observable and does not subscribe to it; subscribing is left to
    /// whatever plays the event.
    /// </summary>
    public static BaseClipEvent CreateObservable(IObservable<Unit> observable)
    {
      return new Observable()
      {
        id = idObservable,
        observable = observable,
      };
    }

    public static BaseClipEvent CreateCloseRoom(int roomId)
    {
      return new CloseRoom()
      {
        id = idCloseRoom,
        roomId = roomId,
      };
    }
    /// <summary>
    /// Holds the IngameUnitPieceController object itself rather than a stage unit id.
    /// </summary>
    public static BaseClipEvent CreateBossSpawn(IngameUnitPieceController bossUnit)
    {
      return new BossSpawn() {
        id = idBossSpawn,
        bossUnit = bossUnit,
      };
    }

    public static BaseClipEvent CreateUiEffect(int effectId)
    {
      return new UiEffect()
      {
        id = idUiEffect,
        effectId = effectId,
      };
    }

    /// <summary>
    /// BpChange and BpFull share the same ValueDiffI payload and differ only in class and id.
    /// </summary>
    public static BaseClipEvent CreateBpChange(int srcUnitId, ValueDiffI bpDiff)
    {
      return new BpChange()
      {
        id = idBpChange,
        srcStageUnitId = srcUnitId,
        bpDiff = bpDiff,
      };
    }

    public static BaseClipEvent CreateBpFull(int srcUnitId, ValueDiffI bpDiff)
    {
      return new BpFull()
      {
        id = idBpFull,
        srcStageUnitId = srcUnitId,
        bpDiff = bpDiff,
      };
    }

    /// <summary>
    /// The argument named bpDiff is stored into ApChange.apDiff, which is typed ValueAddDiffI,
    /// unlike the BP events.
    /// </summary>
    public static BaseClipEvent CreateApChange(int srcUnitId, ValueAddDiffI bpDiff)
    {
      return new ApChange()
      {
        id = idApChange,
        srcStageUnitId = srcUnitId,
        apDiff = bpDiff,
      };
    }

    /// <summary>
    /// Pause and unpause need no payload, so they are plain BaseClipEvent instances identified only
    /// by id.
    /// </summary>
    public static BaseClipEvent CreatePause()
    {
      return new BaseClipEvent()
      {
        id = idPause,
      };
    }

    public static BaseClipEvent CreateUnpause()
    {
      return new BaseClipEvent()
      {
        id = idUnpause,
      };
    }



    /// <summary>
    /// pieceId is stored as srcStageUnitId, together with the on or off flag.
    /// </summary>
    public static BaseClipEvent CreateEnableDark(int pieceId, bool isEnableDark)
    {
      return new EnableDark()
      {
        id = idEnableDark,
        srcStageUnitId = pieceId,
        isEnableDark = isEnableDark,
      };
    }

    /// <summary>
    /// dress.dressType is read immediately, so a null dress throws NullReferenceException here. The
    /// Dress object itself is also kept, and isPartyEffect defaults to false.
    /// </summary>
    public static BaseClipEvent CreateAddDress(int pieceId, IngameUnitFunc.Dress dress, bool isPartyEffect = false)
    {
      return new AddDress()
      {
        id = idAddDress,
        isPartyEffect = isPartyEffect,
        srcStageUnitId = pieceId,
        dressType = dress.dressType,
        dress = dress,
      };
    }

    /// <summary>
    /// Removal identifies the dress only by its type number, with no Dress object.
    /// </summary>
    public static BaseClipEvent CreateRemoveDress(int pieceId, int dressType)
    {
      return new RemoveDress()
      {
        id = idRemoveDress,
        dressType = dressType,
        srcStageUnitId = pieceId,
      };
    }

    public static BaseClipEvent CreateChangeElem(int pieceId, int elemTypeId)
    {
      return new ChangeElem()
      {
        id = idChangeElem,
        srcStageUnitId = pieceId,
        elemTypeId = elemTypeId,
      };
    }

    /// <summary>
    /// All five targeting values are copied one to one, with nothing derived or validated.
    /// </summary>
    public static BaseClipEvent CreateChangeAtkRange(int pieceId, int targetType, int dummyFuncId, RectI targetRect, Vector2I targetDir)
    {
      return new ChangeAtkRange() {
        id = idChangeAtkRange,
        srcStageUnitId = pieceId,
        targetType = targetType,
        dummyFuncId = dummyFuncId,
        targetRect = targetRect,
        targetDir = targetDir,
      };
    }

    public static BaseClipEvent CreateAvoidUnit(int pieceId)
    {
      return new AvoidUnit()
      {
        id = idAvoidUnit,
        srcStageUnitId = pieceId
      };
    }

    /// <summary>
    /// spriteName is kept as a string and is not checked for null or empty.
    /// </summary>
    public static BaseClipEvent CreateUnitPopupText(int pieceId, string spriteName)
    {
      return new UnitPopupText()
      {
        id = idUnitPopupText,
        srcStageUnitId = pieceId,
        spriteName = spriteName,
      };
    }

    public static BaseClipEvent CreateEscapeFromDungeon(int unitId)
    {
      return new EscapeFromDungeon() {
        id = idEscape,
        srcStageUnitId = unitId,
      };
    }

    /// <summary>
    /// The actor id goes into actorStageId, not srcStageUnitId, which stays 0. The three
    /// ElementType values are copied one to one.
    /// </summary>
    public static BaseClipEvent CreateElemTextEffect(int actorId, int targetId, ElementType actorFuncElem, ElementType actorElem, ElementType targetElem)
    {
            return new ElemTextEffect() {
          id = idElemTextEffect,
          actorStageId = actorId, 
          targetStageId = targetId,
          actorFuncElemType = actorFuncElem, 
          actorElemType = actorElem, 
          targetElemType = targetElem
      };
    }

    /// <summary>
    /// Uses only the piece id, in a plain SoloUnit.
    /// </summary>
    public static BaseClipEvent CreateShowMimic(int stagePieceId)
    {
      return new SoloUnit()
      {
        id = idShowMimic,
        srcStageUnitId = stagePieceId,
      };

    }

    /// <summary>
    /// ComboEffect derives from SoloUnit, but srcStageUnitId is not set here; only comboCount is.
    /// </summary>
    public static BaseClipEvent CreateAddComboEffect(int combCount)
    {
      return new ComboEffect()
      {
        id = idAddComboEffect,
        comboCount = combCount,
      };
    }
    /// <summary>
    /// Chain and overkill bonuses share idScoreBonusEffect and the ScoreBonusEffect class, so
    /// consumers must read the flags. For example, chainCount 3 gives isChain true and isOverkill
    /// false.
    /// </summary>
    public static BaseClipEvent CreateChainBonusEffect(int chainCount)
    {
      return new ScoreBonusEffect()
      {
        id = idScoreBonusEffect,
        chainCount = chainCount,
        isChain = true,
      };
    }

    /// <summary>
    /// Sets only isOverkill, so chainCount is 0 and isChain is false.
    /// </summary>
    public static BaseClipEvent CreateOverkillBonusEffect()
    {
      return new ScoreBonusEffect()
      {
        id = idScoreBonusEffect,
        isOverkill = true,
      };
    }

    /// <summary>
    /// A summon carries only the summoning unit's id.
    /// </summary>
    public static BaseClipEvent CreateSummonUnit(int srcUnitId)
    {
      return new SoloUnit()
      {
        id = idSummonUnit,
        srcStageUnitId = srcUnitId,
      };
    }

    /// <summary>
    /// actorStageId records a second unit alongside srcStageUnitId; as with KnockBack, beforePos
    /// stays at its default.
    /// </summary>
    public static BaseClipEvent CreateReverseKnockBack(int srcUnitId, int actorStageId, Vector2I pos, Vector2I moveDir)
    {
      return new ReverseKnockBack()
      {
        id = idReverseKnockBack,
        srcStageUnitId = srcUnitId,
        actorStageId = actorStageId,
        afterPos = pos,
        moveDir = moveDir,
      };
    }

    /// <summary>
    /// turnValue and isFirstCountDown are copied as given; the finishing step is a separate
    /// SoloUnit event from CreateFinishCountDown.
    /// </summary>
    public static BaseClipEvent CreateCountDownEffect(int srcUnitId, int turnValue, bool isFirstCountDown )
    {
      return new CountDown()
      {
        id = idCountDown,
        srcStageUnitId = srcUnitId,
        turnValue = turnValue,
        isFirstCountDown = isFirstCountDown,
      };
    }

    /// <summary>
    /// Ends a countdown using only the unit id, with no turn value.
    /// </summary>
    public static BaseClipEvent CreateFinishCountDown(int srcUnitId)
    {
      return new SoloUnit()
      {
        id = idFinishCountDown,
        srcStageUnitId = srcUnitId,
      };
    }

    
    /// <summary>
    /// Base for events about one stage unit, identified by srcStageUnitId.
    /// </summary>
    public class SoloUnit : BaseClipEvent
    { 
      public int srcStageUnitId;
    }

    /// <summary>
    /// Base for events that involve a source unit and a target unit.
    /// </summary>
    public class PairUnit : BaseClipEvent
    {
      public int srcStageUnitId;
      public int targetStageUnitId;
    }

    /// <summary>
    /// Non-generic, so inside BaseClipEvent new Func() means this class, while
    /// Func&lt;IEnumerator&gt; still resolves to System.Func&lt;T&gt;, because lookup matches the
    /// type argument count.
    /// </summary>
    public class Func : BaseClipEvent
    {
      public Action func;
    }

    public class Wait : BaseClipEvent
    {
      public int clipId;
    }

    /// <summary>
    /// 何もしない。遅延させたい時（複数Routineの終了タイミング合わせたい時）に使う
    /// </summary>
    public class Delay : BaseClipEvent
    {
    }

    public class Emotion : SoloUnit
    {
      public int emotionId;
    }

    public class Damage : PairUnit
    {
      public ValueAddDiffI hpDiff;
      public int damageLv;
    }


    public class TurnChange : BaseClipEvent
    {
      public ValueAddDiffI turnDiff;
    }

    public class Heal : SoloUnit
    {
      public ValueAddDiffI hpDiff;
    }

    public class Revival : SoloUnit
    {
      public ValueAddDiffI hpDiff;
    }

    public class Warp : SoloUnit
    {
      public Vector2I beforePos;
      public Vector2I afterPos;
    }

    public class Move : SoloUnit
    {
      public Vector2I beforePos;
      public Vector2I afterPos;
    }

    /// <summary>
    /// repeatTime here and in Cutin is an int count, stored unchecked.
    /// </summary>
    public class Attack : SoloUnit
    {
      public int repeatTime;
    }

    public class Cutin : SoloUnit
    {
      public int repeatTime;
    }

    public class BossDead : SoloUnit
    {
      public int beforeCoin;
      public int afterCoin;
      public int dropExp;
    }

    public class Exchange : SoloUnit
    {
    }
    
    public class KnockBack : SoloUnit
    {
      public Vector2I beforePos;
      public Vector2I afterPos;
      public Vector2I moveDir;
    }

    /// <summary>
    /// The nested KillBonus and UnitKillBonus hold the drops and coin change for the whole kill,
    /// plus per-unit exp and level changes in unitBonuses.
    /// </summary>
    public class Dead : PairUnit
    {
      /// <summary>
      /// どの方向から吹っ飛んだのか
      /// </summary>
      public Vector2I powerDir;
      public KillBonus killBonus;
      
      public class KillBonus
      {
        public int enemyDropId;
        public int dropExp;
        public int dropPlayerExp;
        public ValueDiffI coinDiff;
        public IList<UnitKillBonus> unitBonuses;
      }

      public class UnitKillBonus
      {
        public int stagePieceId;
        public int dropExp;
        /// <summary>
        /// The level change uses NumberDiffModel&lt;int&gt;, a different diff type from the
        /// ValueDiffI used for coins.
        /// </summary>
        public NumberDiffModel<int> lvDiff;
      }
    }

    public class RoomStateChange : BaseClipEvent
    {
      public int roomId;
      /// <summary>
      /// 状態参照のためのEnum値。EnumRoomState.Value
      /// </summary>
      public int roomState;
    }

    public class PosSwap : PairUnit
    {
      public Vector2I unitPos;
      public Vector2I targetPos;
    }

    public class Death : SoloUnit
    {
      public ValueAddDiffI hpDiff;
    }

    /// <summary>
    /// effectId is a plain int, also used by BulletEffect and UiEffect.
    /// </summary>
    public class UnitEffect : SoloUnit
    {
      public int effectId;
    }

    public class Combo : SoloUnit
    {
      public ValueAddDiffI comboDiff;
    }

    public class BulletEffect : BaseClipEvent
    {
      public Vector2I pos;
      public Vector2I dir;
      public int effectId;
    }

    public class Spawn : SoloUnit
    {
    }

    public class DropTreasure : SoloUnit
    {
      public Vector2I baseGridPos;
    }

    public class MimicSpawn : SoloUnit
    {
      public int treasurePieceId;
    }

    public class Treasure : BaseClipEvent
    {
      public int stagePieceId;
      public int itemId;
      public ValueDiffI itemCountDiff;
    }

    public class Rescue : BaseClipEvent
    {
      public int stagePieceId;
      public string playerName;
    }

    public class FocusUnit : SoloUnit
    {
      public float zoomFactor;
      public float speed;
      public bool isStrong;
    }

    public class EnableDark : SoloUnit
    {
      public bool isEnableDark;
    }

    public class AddDress : SoloUnit
    {
      public int dressType;
      public bool isPartyEffect;
      public IngameUnitFunc.Dress dress;
    }

    public class UnitPopupText : SoloUnit
    {
      public string spriteName;
    }

    public class RemoveDress : SoloUnit
    {
      public int dressType;
    }

    public class ChangeElem : SoloUnit
    {
      public int elemTypeId;
    }

    public class ChangeAtkRange : SoloUnit
    {
      public int targetType;
      public int dummyFuncId;
      public RectI targetRect;
      public Vector2I targetDir;
    }

    public class AvoidUnit : SoloUnit
    {

    }

    public class ForwardUnit : SoloUnit
    {
      public int actType;
      public IngameUnitFunc.BaseUnitFunc unitFunc;
    }

    public class RotateUnit : SoloUnit
    {
      public Vector2I dir;
    }

    public class TheaterStory : BaseClipEvent
    {
      public int storyId;
    }

    public class Observable : BaseClipEvent
    {
      public IObservable<Unit> observable;
    }

    public class CloseRoom : BaseClipEvent
    {
      public int roomId;
    }

    public class BossSpawn : BaseClipEvent
    {
      public IngameUnitPieceController bossUnit;
    }

    public class UiEffect : BaseClipEvent
    {
      public int effectId;
    }

    public class BpChange : SoloUnit
    {
      public ValueDiffI bpDiff;
    }

    public class BpFull : SoloUnit
    {
      public ValueDiffI bpDiff;
    }

    public class ApChange : SoloUnit
    {
      public ValueAddDiffI apDiff;
    }

    public class TrapWakeup : SoloUnit
    {
      /// <summary>
      /// 到達時にも起こっているかどうか
      /// </summary>
      public bool isFastWakeup;
    }

    public class EscapeFromDungeon : SoloUnit
    {

    }

    /// <summary>
    /// srcStageUnitId is inherited, but the factory fills actorStageId and targetStageId instead.
    /// </summary>
    public class ElemTextEffect : SoloUnit
    {
      public int actorStageId;
      public int targetStageId;
      public ElementType actorFuncElemType;
      public ElementType actorElemType;
      public ElementType targetElemType;
    }

    public class ComboEffect : SoloUnit
    {
      public int comboCount;
    }

    /// <summary>
    /// Its factories set either isChain or isOverkill, never both.
    /// </summary>
    public class ScoreBonusEffect : SoloUnit
    {
      public int chainCount;
      public bool isOverkill;
      public bool isChain;
    }

    /// <summary>
    /// Unlike KnockBack, this also keeps actorStageId for a second unit.
    /// </summary>
    public class ReverseKnockBack : SoloUnit
    {
      public int actorStageId;
      public Vector2I beforePos;
      public Vector2I afterPos;
      public Vector2I moveDir;
    }
    
    /// <summary>
    /// 指定ターン経過するとダメージを与えるトラップ
    /// </summary>
    public class CountDown : SoloUnit
    {
      public int turnValue;
      public bool isFirstCountDown;
    }

  }
}
