/*
 * Models one piece on the ingame grid. It holds the piece's grid placement, combat stats, dress
 * and damage-correction tables, render flags, its display GameObject, and the fields saved to
 * IngameProgress.Piece. AddDamage is the main path: it gets the damage from the DamageInfo,
 * notifies both damage streams and lowers Hp, then queues clip events and log lines on
 * IngameSceneController before it handles death, drain, score and combo bookkeeping, combo reset
 * and counterattack reservation. The As* properties downcast to the concrete subclasses and return
 * null on a mismatch. Write and Read copy the same field set in the same order, so a saved piece
 * can be restored field for field.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

using Extensions;

/// <summary>
/// ゲーム内データ操作メソッド： Ingame 用のコントロールクラス
/// </summary>
public class IngamePieceController : IngameUnitFunc.IActor
{
    /// <summary>
    /// 被ダメージの通知
    /// </summary>
    public Subject<DamageInfo> DamageStream = new Subject<DamageInfo>();

    /// <summary>
    /// Starts every piece with 1 HP and 1 AP at full, 1 attack and 0 for the other stats. This
    /// gives the integer division by HpMax in IsDying a non-zero divisor from the start. The dress
    /// and correction tables are also created here, so they are never null before a subclass Setup
    /// runs.
    /// </summary>
    public IngamePieceController()
    {
        HpMax = 1;
        Hp = HpMax;
        ApMax = 1;
        Ap = ApMax;
        Bp = 0;
        Atk = 1;
        Dfs = 0;
        ElemType = Types.ElementType.Yellow;
        AvoidProb = 0;
        ExtraHitProb = 0;
        ExtraRepeatTime = 0;
        // The Dresser is built around this instance, so the dress operations used in AddDamage,
        // such as removing UnitSleep, act on this piece.
        Dresser = IngameUnitFunc.Dresser.CreateForUnit(this);
        DamageRevMap = new UnitDamageRevMap();
        ElemDfsDamageRevMap = new UnitElemDamageRevMap();
        ElemAtkDamageRevMap = new UnitElemDamageRevMap();
        DressAvoidProvMap = new UnitDressAvoidProvMap();
        DropId = 0;
        DropCount = 1;
        TakeDamageInfo = new TakeDamageInfoForScore();
    }

    // PieceTypeId values, as IngamePieceTypeIds gives them (the grave is the rescue piece).
    public const int TYPE_RESCUE = IngamePieceTypeIds.Grave;
    public const int TYPE_TREASURE = IngamePieceTypeIds.Tresure;
    public const int TYPE_TRAP = IngamePieceTypeIds.Trap;

    /// <summary>
    /// Generic over the subclasses, so it can be passed as a method group wherever a selector from
    /// a typed piece to its StagePieceId is needed.
    /// </summary>
    public static int GetStagePieceId<T>(T piece) where T : IngamePieceController
    {
        return piece.StagePieceId;
    }

    // 自走しない命令型プロパティ
    public int StartRoomId { get; set; }
    public Vector2I StartGridPos { get; set; }
    public int SideId { get; set; }
    public int PieceTypeId { get; set; }
    public int StagePieceId { get; set; }
    public virtual Vector2I GridPos { get; set; }
    public Vector2I GridSize { get; set; }
    /// <summary>
    /// Combines GridPos and GridSize into one rectangle and splits it back on set. For example,
    /// GridPos (3,4) and GridSize (2,1) give RectI(3,4,2,1). The setter goes through the virtual
    /// GridPos, so a subclass override also sees the new position.
    /// </summary>
    public RectI GridRect
    {
        get
        {
            Vector2I gridSize = GridSize;
            Vector2I gridPos = GridPos;
            return new RectI(gridPos.x, gridPos.y, gridSize.x, gridSize.y);
        }
        set
        {
            GridPos = value.position;
            GridSize = value.size;
        }
    }
    public virtual Vector2I GridDir { get; set; }
    public virtual int CurStageRoomId { get; set; }
    public int AntiWalkLv { get; set; }

    /// <summary>
    /// 後処理が必要   パフォーマンス低下の対応の為に,除去する必要があるかどうか
    /// </summary>
    private bool isNeedFree = false;
    /// <summary>
    /// 後処理が必要   パフォーマンス低下の対応の為に,除去する必要があるかどうか
    /// </summary>
    public bool IsNeedFree
    {
        get {
            return isNeedFree;
        }
        set {
            isNeedFree = value;
        }
    }

    /// <summary>
    /// 現在の体力
    /// </summary>
    public int Hp { get; set; }
    /// <summary>
    /// 最大体力
    /// </summary>
    public int HpMax { get; set; }
    /// <summary>
    /// 現在の行動値
    /// </summary>
    public int Ap { get; set; }
    /// <summary>
    /// 最大行動値
    /// </summary>
    public int ApMax { get; set; }
    /// <summary>
    /// 現在の必殺値
    /// </summary>
    public int Bp { get; set; }
    /// <summary>
    /// 最大必殺値
    /// </summary>
    public int BpMax { get { return SettingManager.Instance.Settings.ingame_ApAssistCycle; } }
    /// <summary>
    /// 攻撃力
    /// </summary>
    public int Atk { get; set; }
    /// <summary>
    /// 防御力
    /// </summary>
    public int Dfs { get; set; }
    /// <summary>
    /// 属性 ： このユニットが持つ属性
    /// </summary>
    public Types.ElementType ElemType { get; set; }
    /// <summary>
    /// 回避確率
    /// </summary>
    public int AvoidProb { get; set; }
    /// <summary>
    /// ヒット上昇確率
    /// </summary>
    public int ExtraHitProb { get; set; }
    /// <summary>
    /// 反復時間追加
    /// </summary>
    public int ExtraRepeatTime { get; set; }
    /// <summary>
    /// 着替え
    /// </summary>
    public IngameUnitFunc.Dresser Dresser { get; private set; }
    /// <summary>
    /// 防御効果補正
    /// </summary>
    public UnitDamageRevMap DamageRevMap { get; set; }
    /// <summary>
    /// 回避ダメージ補正
    /// </summary>
    public UnitDressAvoidProvMap DressAvoidProvMap { get; set; }
    /// <summary>
    /// 属性防御テーブル 属性ダメージの本当のレートは、ここの値がマイナスだと有利になる
    /// </summary>
    public UnitElemDamageRevMap ElemDfsDamageRevMap { get; set; }
    /// <summary>
    /// 属性攻撃テーブル ユニットが攻撃した時に Namage に対してどのような属性付与を行うか
    /// </summary>
    public UnitElemDamageRevMap ElemAtkDamageRevMap { get; set; }

    /// <summary>
    /// Kept only for compatibility. Both obsolete levels always return 0.
    /// </summary>
    [Obsolete("廃止する")]
    public virtual int ElemRevAtkLv { get { return 0; } }
    [Obsolete("廃止する")]
    public virtual int ElemRevDfsLv { get { return 0; } }

    /// <summary>
    /// ターゲット可能か
    /// </summary>
    public virtual bool IsTagetable { get { return false; } }
    /// <summary>
    /// 反撃すべきターゲットの PieceId
    /// </summary>
    public int CounterTargetPieceId { get; set; }
    /// <summary>
    /// 反撃予約した必殺 FuncID
    /// </summary>
    public int CounterFuncId { get; set; }
    /// <summary>
    /// ドロップID
    /// </summary>
    public int DropId { get; set; }
    /// <summary>
    /// ドロップ量
    /// </summary>
    public int DropCount { get; set; }
    /// <summary>
    /// フォーカス対象か
    /// </summary>
    public bool IsNeedFocus { get; set; }
    /// <summary>
    /// 被ダメージ状態を記録する
    /// </summary>
    public TakeDamageInfoForScore TakeDamageInfo { get; set; }
    /// <summary>
    /// 瀕死か
    /// </summary>
    public bool IsDying { get { return (Hp * 100 / HpMax) < 30; } }
    /// <summary>
    /// 死亡しているか
    /// </summary>
    public bool IsDead { get { return (Hp <= 0); } }
    /// <summary>
    /// 生存しているか
    /// </summary>
    public bool IsAlive { get { return !IsDead; } }
    /// <summary>
    /// 名前
    /// </summary>
    public virtual string Name { get { return "???"; } }
    /// <summary>
    /// リッチ名
    /// </summary>
    public virtual string RichName { get { return Name; } }
    /// <summary>
    /// APがゼロか
    /// </summary>
    public bool IsApZero { get { return Ap <= 0; } }
    /// <summary>
    /// 技か事象によって作成されたか
    /// </summary>
    public bool IsCreateByFunc { get; set; }
    /// <summary>
    /// ターゲットの方を向く
    /// </summary>
    public void LookAt(IngamePieceController to)
    {
        // Stores the direction that IngameHelper.LookTo computes, so the piece's later GridDir
        // reads and its saved gridDir reflect the turn.
        GridDir = GetDirTo(to);
    }
    /// <summary>
    /// ターゲットの方を向いた時の　IngameGridModel.DirTable の値を取得する
    /// </summary>
    public Vector2I GetDirTo(IngamePieceController to)
    {
        return IngameHelper.LookTo(this, to);
    }
    /// <summary>
    /// ターゲットされた
    /// </summary>
    /// <param name="actor"></param>
    public virtual void OnTargeted(IngameUnitFunc.IActor actor) { }
    /// <summary>
    /// 表示用な GameObject
    /// </summary>
    public GameObject BodyObj { get; set; }
    /// <summary>
    /// 表示用スクリプトを取得する
    /// </summary>
    public IngamePieceViewController PieceView
    {
        get
        {
            // Returns null when there is no body. Otherwise GetComponent runs again on each
            // access, so callers that use the view several times should cache it.
            if (BodyObj == null) { return null; }
            return BodyObj.GetComponent<IngamePieceViewController>();
        }
    }
    /// <summary>
    /// view の位置をグリッドの位置に強制移動する
    /// </summary>
    public void View_MoveToGridCenter()
    {
        // Snaps the body to the world centre of GridRect, so a multi-cell piece is centred on its
        // whole footprint. BodyObj must already be set.
        BodyObj.transform.position = IngameGridModel.Default.GetGridRectCenterWorldPos(GridRect);
    }
    /// <summary>
    /// レンダーフラグ
    /// </summary>
    private IngamePieceRenderFlags renderFlags = IngamePieceRenderFlags.Render;
    /// <summary>
    /// レンダーフラグ
    /// </summary>
    public IngamePieceRenderFlags RenderFlags { get { return renderFlags; } set { renderFlags = value; } }
    /// <summary>
    /// レンダーフラグを調べる
    /// </summary>
    public bool IsRenderFlagOn(IngamePieceRenderFlags f)
    {
        // True when any bit of f is on. A mask with several flags therefore passes if only one of
        // them is set.
        return (RenderFlags & f) != 0;
    }
    /// <summary>
    /// レンダーフラグを変更する
    /// </summary>
    public void SetRenderFlag(IngamePieceRenderFlags f, bool b)
    {
        // Sets the bits of f. The else branch clears them, and other bits are left as they are
        // either way.
        if (b)
        {
            RenderFlags |= f;
        }
        else
        {
            RenderFlags = (RenderFlags & ~f);
        }
        // Always notifies with the recomputed IsRender, even when the flags did not change.
        // IsRender is true only when RenderFlags equals Render exactly, so any extra bit hides the
        // piece.
        OnChangeIsRender(IsRender);
    }
    /// <summary>
    /// 描画される状態か
    /// </summary>
    public virtual bool IsRender { get { return (RenderFlags == IngamePieceRenderFlags.Render); } }
    /// <summary>
    /// IsRenderフラグが変更された
    /// </summary>
    public virtual void OnChangeIsRender(bool isRender)
    {
        // Uses the view's Root render target when the body has an IngamePieceViewController.
        // Otherwise it toggles the whole GameObject active. Either way a body must exist before
        // render flags are changed.
        if (PieceView != null)
        {
            PieceView.SetRender(IngamePieceViewController.EnRenderTargets.Root, isRender);
        }
        else
        {
            BodyObj.SetActive(isRender);
        }
    }
    /// <summary>
    /// Setupを行った
    /// </summary>
    private bool isSetuped = false;
    /// <summary>
    /// 設定/生成開始時の周りの整合性を整える処理
    /// </summary>
    public virtual void Setup()
    {
        // Resets placement to a single cell at the origin, facing the negation of Vector2I.up.
        // Subclass Setup methods call this first and then override the type id, rect and walk
        // level.
        GridRect = new RectI(0, 0, 1, 1);
        GridDir = Vector2I.up * -1;
        isSetuped = true;
    }
    /// <summary>
    /// 敵サイドか？
    /// </summary>
    public bool IsEnemySide { get { return SideId == 2; } }
    /// <summary>
    /// プレーヤーサイドか？
    /// </summary>
    public bool IsPlayerSide { get { return SideId == 1; } }
    /// <summary>
    /// サイド固有： フレームごとの更新処理
    /// </summary>
    public virtual void Step()
    {
    }
    /// <summary>
    /// 解放処理
    /// </summary>
    public virtual void Free()
    {
        // タイプ共通のみ
        if (BodyObj != null)
        {
            // The reference is nulled after Destroy, so a second Free does nothing and PieceView
            // returns null afterwards.
            GameObject.Destroy(BodyObj);
            BodyObj = null;
        }
    }
    /// <summary>
    /// サイド固有： パラメータ修整を行う
    /// </summary>
    /// <remarks>
    /// バフなどの特殊な値があった場合に、再計算が必要になった場合に呼び出す処理
    /// </remarks>
    public virtual void RefleshParameters()
    {
    }
    //================================================================
    // Typedユニット
    //================================================================
    public IngameUnitPieceController AsUnit
    {
        // Each As* property uses a plain `as` cast and returns null when this piece is not of that
        // subclass. Callers test the result for null instead of checking PieceTypeId.
        get { return this as IngameUnitPieceController; }
    }
    //================================================================
    // Piece ユニット (プレーヤー)
    //================================================================
    public IngamePlayerUnitPieceController AsPlayerUnit
    {
        get { return this as IngamePlayerUnitPieceController; }
    }
    //================================================================
    // Piece ユニット (敵)
    //================================================================
    public IngameEnemyUnitPieceController AsEnemyUnit
    {
        get { return this as IngameEnemyUnitPieceController; }
    }
    //================================================================
    // Piece ユニット (ボス)
    //================================================================
    public IngameBunitPieceController AsBossUnit
    {
        get { return this as IngameBunitPieceController; }
    }
    //================================================================
    // Piece トラップ なのかテスト
    //================================================================
    public IngameTrapPieceController AsTrap
    {
        get { return this as IngameTrapPieceController; }
    }
    //================================================================
    // Piece パネル なのかテスト
    //================================================================
    public IngameTrapPieceController AsPanel
    {
        get
        {
            // A panel is a trap whose IsPanel is true, so non-traps and ordinary traps both yield
            // null.
            var trap = AsTrap;
            if (trap == null || !trap.IsPanel) { return null; }
            return trap;
        }
    }
    //================================================================
    // Piece 障害物 なのかテスト
    //================================================================
    public IngameObstaclePieceController AsObstacle
    {
        get { return this as IngameObstaclePieceController; }
    }

    /// <summary>
    /// HPのチュートリアルサポートが有効か
    /// </summary>
    public bool HasTutorialHpSupport
    {
        // Both tutorial supports apply only to player-side pieces while the user is in the
        // tutorial. The HP support keeps AddDamage from dropping Hp below 1.
        get { return IsPlayerSide && UserManager.Instance.User.IsInTutorial; }
    }
    /// <summary>
    /// APのチュートリアルサポートが有効か
    /// </summary>
    public bool HasTutorialApSupport
    {
        get { return IsPlayerSide && UserManager.Instance.User.IsInTutorial; }
    }
    //================================================================
    // ダメージ追加処理　演出用記録あり
    //================================================================
    public IngameSequence.ValueAddDiffI AddDamage(IngameUnitFunc.IActor actor, DamageInfo di)
    {
        var scene = IngameSceneController.Instance;
        // A dead piece takes no further damage. It returns a default diff with no stream
        // notification, clip event or log.
        if (IsDead) { return default(IngameSequence.ValueAddDiffI); }

        // The DamageInfo is passed both as the receiver and as an argument, together with the
        // attacker, this target and the scene.
        var value = di.CalcDamage(actor, this, di, scene);

        // Both streams fire before Hp changes, so subscribers that read Hp still see the value
        // from before this hit.
        DamageStream.OnNext(di);
        scene.UnitDamageStream.OnNext(di);

        int beforeHp = Hp;
        // Hp is clamped at 0. For example, Hp 5 and value 8 give 0, and with tutorial HP support
        // the result becomes 1.
        int afterHp = Mathf.Max(0, Hp - value);
        if (HasTutorialHpSupport && afterHp <= 0) { afterHp = 1; }
        Hp = afterHp;

        // Overkill needs damage strictly above the remaining Hp and a dead target. Hp 5 with value
        // 8 is overkill, but value 5 kills without overkill, and tutorial support (Hp held at 1)
        // prevents it entirely.
        bool isOverKill = value > beforeHp && IsDead;

        // 眠り状態なら解除
        if (DamageShapeExt.CanRemoveSleep(di.damageShape))
        {
            Dresser.RemoveDress(DressType.UnitSleep);
        }

        // ダメージ処理クリップイベントの発行
        var stagePieceId = actor != null ? actor.StagePieceId : 0;
        // The diff carries the negated damage with the Hp before and after. It is used in the
        // damage clip event and is also the method's return value.
        var result = new IngameSequence.ValueAddDiffI(-value, beforeHp, Hp);
        // Zero damage is shown as a guard effect with guard logs instead of a damage number.
        if (value == 0)
        {
            scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0, StagePieceId, (int)UnitEffectKind.GUARD));
            scene.sequenceMaker.AddNormalLog(TextHelper.Get(15044), IngameSequence.LogItem.Tag.Default); //ガード発動
            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15043), RichName), IngameSequence.LogItem.Tag.Default); //{0}のダメージを無効化した。
        }
        else
        {
            // Damage as an integer percentage of max HP. For example, value 30 against HpMax 120
            // gives 25. It is compared against the player or enemy threshold table.
            var damage = 100 * value / HpMax;
            int[] thresholds = null;
            if (IsPlayerSide) { thresholds = SettingManager.Instance.Settings.ingame_DamageNumberLvPlayerThresholds; }
            else { thresholds = SettingManager.Instance.Settings.ingame_DamageNumberLvEnemyThresholds; }
            // The index from the thresholds is clamped to 0 through
            // ingame_DamageNumberLvSize.Length - 1 and then shifted by one. The size level
            // therefore runs from 1 to that length, for example 1 to 3 for a three-entry table.
            var sizeLevel = 1 + Mathf.Clamp(thresholds.FloorIndex(damage, (threshold, index) => { return threshold; }), 0, SettingManager.Instance.Settings.ingame_DamageNumberLvSize.Length - 1);
            scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateDamage(0, stagePieceId, StagePieceId, result, sizeLevel));
            scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15042), RichName, value), IngameSequence.LogItem.Tag.Default); //{0}が{1}のダメージを受けた
        }

        // 倒された処理
        if (IsDead)
        {
            // A short delay is queued before the death logic. The death is oriented by the
            // attacker's direction, or by this piece's own GridDir when there is no actor.
            scene.sequenceMaker.AddDelaySec(0.1f);
            Vector2I attackerDir = actor != null ? actor.GridDir : GridDir;
            scene.UnitLogicDeadPiece(this, actor, attackerDir);
        }

        // ドレイン判定
        var attUnit = actor as IngameUnitPieceController;
        // Drain is granted on the full computed value, not on the Hp actually lost, and only when
        // the actor is a unit wearing the Drain dress.
        if (attUnit != null && attUnit.Dresser.HasDress(DressType.Drain))
        {
            scene.UnitLogicDrain(attUnit, value);
        }

        // スコア計測（プレイヤーチームが攻撃をした対象が敵チームである場合）
        var attackPlayer = actor as IngamePlayerUnitPieceController;
        // Score tracking only runs for hits from a player unit on a different side than this
        // piece.
        if (attackPlayer != null
            && attackPlayer.SideId != SideId)
        {
            bool isObstacle = AsObstacle != null;
            // isFirstDamage comes from AddIfUnexists on the scene's playerAttackedIds, which
            // decides between starting this piece's score record and adding to it.
            bool isFirstDamage = scene.rule.playerAttackedIds.AddIfUnexists(StagePieceId);

            var isBlocked = attackPlayer.Dresser.HasDress(DressType.PominousSign);
            var totalDamageIndex = scene.rule.playerAttackedIds.Count;
            int comboCount = 0;
            // The combo continues only for a positive hit from an attacker that is not wearing
            // PominousSign.
            var isContinue = !isBlocked && value > 0;

            // Obstacles score ingame_BrakeObstacleScore only when this hit destroys them and 0
            // otherwise. Pieces created by a func always score 0, which overrides the obstacle
            // value.
            var damagePoint = value;
            if (isObstacle)
            {
                if (IsDead) { damagePoint = SettingManager.Instance.Settings.ingame_BrakeObstacleScore; }
                else { damagePoint = 0; }
            }
            if (IsCreateByFunc)
            {
                damagePoint = 0;
            }
            // On the first hit the record is initialised from the pre-hit Hp. The shared combo
            // counter rises only if the combo continues, and its current value is stored either
            // way.
            if (isFirstDamage)
            {
                TakeDamageInfo.Set(StagePieceId, beforeHp, damagePoint);
                if (isContinue)
                {
                    scene.rule.comboCount++;
                }
                comboCount = scene.rule.comboCount;
                TakeDamageInfo.comboCount = comboCount;
            }
            else
            {
                // Later hits only add score points. comboCount stays 0 for them, so the deferred
                // effect below shows no combo number.
                TakeDamageInfo.takeDamage += damagePoint;
            }

            // スコアが有効なクエストのみコンボ演出を挟入する
            if (Defs.QuestType.IsEnableScore(GameRuleManager.Instance.StagePrepare.QuestType))
            {
                if (isContinue)
                {
                    // The closure captures comboCount, isFirstDamage, isOverKill and isObstacle as
                    // they are now. IsCreateByFunc, however, is read from this piece only when the
                    // clip event runs.
                    scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
                    {
                        if (comboCount >= 1)
                        {
                            if (isFirstDamage)
                            {
                                // コンボ表示はプレイヤーからの攻撃以外のオブジェクトやギミック攻撃による撃破の場合は行わない。
                                var isSoundPriority = !isObstacle && !IsCreateByFunc;
                                scene.hud.scoreEffectController.AddComboCountEffect(comboCount, isSoundPriority);
                            }
                        }
                        if (isOverKill)
                        {
                            // オーバーキルボーナス加算(プレイヤーからの攻撃以外のオブジェクトやギミック攻撃による撃破の場合は演出を行わない)
                            if (!isObstacle && !IsCreateByFunc)
                            {
                                scene.hud.scoreEffectController.AddOverKillBonusEffect();
                            }
                        }
                    }));
                }
            }
        }

        // 攻撃側がユニットで敵の場合はコンボをリセット
        {
            // The combo resets when a player-side piece takes positive damage from an enemy-side
            // unit, including bosses. Attackers whose unitWithLv has a non-zero replaceable trap
            // id are exempt.
            var attUnit2 = actor as IngameUnitPieceController;
			// ボスユニットも含む
			bool isAttackerFromEnemy = (attUnit2 != null && attUnit2.IsEnemySide);
			// ※修行フィールドのトラップで敵が攻撃される場合は変身したときのみコンボを切る
			bool isPracticeTransformAttack = (attUnit2 != null && attUnit2.unitWithLv.GetReplasableTrapId() != 0);
            var need_check_combo_reset=
                 IsPlayerSide
                && value > 0
                && isAttackerFromEnemy
                && !isPracticeTransformAttack
                ;

            if (need_check_combo_reset)
            {
                // The rule counter resets at once. The HUD reset is deferred as a clip event so it
                // plays in sequence order.
                scene.rule.comboCount = 0;
                scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
                {
                    scene.hud.scoreEffectController.ResetComboEffect();
                }));
            }

        }

        // 反撃を予約する
        if (IsAlive)
        {
            // A counter is reserved only by a surviving piece with a CounterAttack dress. The
            // dress's prmValue becomes the func to fire, and the piece is queued on the unit
            // manager.
            var attacker = actor as IngamePieceController;
            var counterDress = Dresser.GetOrNull(DressType.CounterAttack);
            if (counterDress != null
                && IsCounterAttackTarget(attacker))
            {
                CounterTargetPieceId = attacker.StagePieceId;
                CounterFuncId = counterDress.prmValue;
                scene.unitManager.counterAttackPieces.Add(this);
            }
        }

        return result;
    }

    //
    // 反撃の機能
    //
    //-------------
    private bool HasCounterAttackTarget { get { return CounterTargetPieceId != 0; } }
    /// <summary>
    /// Rejects group sub-members on this side, and a null attacker (which includes actors that are
    /// not pieces). It also rejects attackers that already hold a counter target, which stops two
    /// pieces countering each other endlessly, along with same-side and dead attackers.
    /// </summary>
    private bool IsCounterAttackTarget(IngamePieceController piece)
    {
        // ユニットでもグループメンバーは対象外
        if (AsUnit != null &&
            AsUnit.IsGroupSubMember) { return false; }

        if (piece == null) { return false; }
        // 対象が反撃の対象を持っていた場合は反応しない（循環直撃を回避する為）
        if (piece.HasCounterAttackTarget) { return false; }

        // 同じサイド同士には反応しない
        if (piece.SideId == this.SideId) { return false; }

        if (piece.IsDead) { return false; }

        return true;
    }
    /// <summary>
    /// Saves only the placement, identity, Hp, drop and flag fields shared by every piece. Stats
    /// such as HpMax and Atk are not written here.
    /// </summary>
    public void Write(IngameProgress.Piece piece)
    {
        var self = this;
        piece.startRoomId = self.StartRoomId;
        piece.startGridPos = self.StartGridPos;
        piece.sideId = self.SideId;
        piece.pieceTypeId = self.PieceTypeId;
        piece.stagePieceId = self.StagePieceId;
        piece.gridPos = self.GridPos;
        piece.gridSize = self.GridSize;
        piece.gridDir = self.GridDir;
        piece.curStageRoomId = self.CurStageRoomId;
        piece.antiWalkLv = self.AntiWalkLv;
        piece.isNeedFree = self.IsNeedFree;
        piece.hp = self.Hp;
        piece.dropId = self.DropId;
        piece.dropCount = self.DropCount;
        piece.isCreateByFunc = self.IsCreateByFunc;
    }
    /// <summary>
    /// Restores in the same order as Write. Position, direction and room go through the virtual
    /// setters, so subclass overrides also react to a load.
    /// </summary>
    public void Read(IngameProgress.Piece piece)
    {
        var self = this;
        self.StartRoomId = piece.startRoomId;
        self.StartGridPos = piece.startGridPos;
        self.SideId = piece.sideId;
        self.PieceTypeId = piece.pieceTypeId;
        self.StagePieceId = piece.stagePieceId;
        self.GridPos = piece.gridPos;
        self.GridSize = piece.gridSize;
        self.GridDir = piece.gridDir;
        self.CurStageRoomId = piece.curStageRoomId;
        self.AntiWalkLv = piece.antiWalkLv;
        self.IsNeedFree = piece.isNeedFree;
        self.Hp = piece.hp;
        self.DropId = piece.dropId;
        self.DropCount = piece.dropCount;
        self.IsCreateByFunc = piece.isCreateByFunc;
    }
}
