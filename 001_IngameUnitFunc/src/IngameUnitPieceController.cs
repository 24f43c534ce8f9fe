/*
 * Models one unit on the ingame stage: it wraps an IUnitWithLvModel, rebuilds combat parameters
 * from the unit's base values plus its active dresses, and tracks per-turn act, move and penalty
 * counters. While the unit has an IngameUnitGroup, position, facing and room id are read from and
 * written to the group, so all members share them. AP, HP, revival, death and knock-back change
 * state first and then report to the IngameSceneController as clip events and log lines. Create
 * picks the concrete subclass, Setup assigns unitWithLv, which most members read, and Write/Read
 * save and restore dresses and turn counters.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameUnitPieceController : IngamePieceController
{
    /// <summary>
    /// Unit pieces can always be chosen as attack targets.
    /// </summary>
    override public bool IsTagetable { get { return true; } }
    public bool IsStealth { get; set; }

    // 攻撃対象として選択されていたら true
    public bool IsTargeted { get; set; }
    /// <summary>
    /// 最後に攻撃してきた向きを記録しておく、ダメージコントローラの処理で使います
    /// </summary>
    public Vector2I LastAttackedDir { get; set; }

    /// <summary>
    /// ユニットの出現タイプを記録する
    /// ※　After Effect の targets プロパティに指定する
    /// </summary>
    public UnitSpawnTriggerType SpawnTriggerType { get; set; }

    /// <summary>
    /// Switches the shadow and body sprite renderers together so they show or hide as a pair; this
    /// reads UnitBody, which is null until BodyObj exists.
    /// </summary>
    public override void OnChangeIsRender(bool isRender)
    {
        UnitBody.shadow.GetComponent<Renderer>().enabled = isRender;
        UnitBody.bodySprite.GetComponent<Renderer>().enabled = isRender;
    }

    /// <summary>
    /// When the unit is grouped, reads and writes go to the group's position, so moving through any
    /// member moves the shared position; only an ungrouped unit uses the piece's own value.
    /// </summary>
    public override Vector2I GridPos
    {
        get
        {
            if (Group != null)
            {
                return Group.GridPos;
            }
            else
            {
                return base.GridPos;
            }
        }

        set
        {
            if (Group != null)
            {
                Group.GridPos = value;
            }
            else
            {
                base.GridPos = value;
            }
        }
    }

    /// <summary>
    /// Facing follows the same rule as GridPos: the group's direction when grouped, the piece's own
    /// direction otherwise.
    /// </summary>
    public override Vector2I GridDir
    {
        get
        {
            if (Group != null)
            {
                return Group.GridDir;
            }
            else
            {
                return base.GridDir;
            }
        }

        set
        {
            if (Group != null)
            {
                Group.GridDir = value;
            }
            else
            {
                base.GridDir = value;
            }
        }
    }

    /// <summary>
    /// グループ最初の時の index
    /// </summary>
    public int ingroupFirstIndex { get; set; }
    /// <summary>
    /// グループ最初ではない時の index
    /// </summary>
    public int ingroupIndex { get; set; }

    /// <summary>
    /// Source of base stats, name, level, acts and image for this piece; Setup assigns it, and the
    /// properties below read it directly, so it must be set before any of them is used.
    /// </summary>
    public IUnitWithLvModel unitWithLv;

    public int unitId { get { return unitWithLv.UnitId; } }

    /// <summary>
    /// Plain identifier with a side prefix: a unit named Foo at level 3 gives "E-Foo-Lv3" on the
    /// enemy side and "P-Foo-Lv3" otherwise.
    /// </summary>
    public override string Name
    {
        get
        {
            if (IsEnemySide)
            {
                return "E-" + unitWithLv.Name + "-Lv" + unitWithLv.Lv;
            }
            else
            {
                return "P-" + unitWithLv.Name + "-Lv" + unitWithLv.Lv;
            }
        }
    }

    /// <summary>
    /// Rich name for log lines: enemies pass name plus level into text 15033, other units pass only
    /// the bare name into text 15034.
    /// </summary>
    public override string RichName
    {
        get
        {
            if (IsEnemySide)
            {
                return string.Format(TextHelper.Get(15033), unitWithLv.Name + "-Lv" + unitWithLv.Lv);
            }
            else
            {
                return string.Format(TextHelper.Get(15034), unitWithLv.Name);
            }
        }
    }

    public override int ElemRevAtkLv { get { return unitWithLv.AtkElemLv; } }
    // ダメージを受けた時の方の相性補正です。
    public override int ElemRevDfsLv { get { return unitWithLv.DfsElemLv; } }

    /// <summary>
    /// Act lists and image data are read live from unitWithLv on every access rather than copied at
    /// Setup.
    /// </summary>
    public UnitActMasterModel[] NActs { get { return unitWithLv.NActs; } }
    public UnitActMasterModel[] SActs { get { return unitWithLv.SActs; } }
    public Color32 ImageColor { get { return unitWithLv.GetImg().ImageColor; } }
    public int ImageId { get { return unitWithLv.GetImg().ImageId; } }

    /// ゲーム中でのユニットの作業種別
    public IngameUnitWorkType IngameWorkType { get; set; }
    /// ユニットの出現フェーズ情報
    public IngameUnitSpawnState SpawnState { get; set; }

    /// <summary>
    /// Only the Spawned state counts; every other spawn phase reads as not spawned.
    /// </summary>
    public bool IsSpawned { get { return SpawnState == IngameUnitSpawnState.Spawned; } }

    /// <summary>
    /// SpawnLog checks this to choose the boss log text for enemy units.
    /// </summary>
    public bool IsBoss { get; set; }
    // それぞれのユニットごとだと重複があるするため、操作ユニットを通して記録しておく
    public int LastSelectedActionType { get; set; }

    public int NextPoisonDamage { get; set; }
    public int NextRegen { get; set; }
    public int NextApDamage { get; set; }
    public bool IsAbilityStarted { get; set; }

    private int selectedSActIndex;
    /// <summary>
    /// The setter clamps the stored index so it is never below 0 and never above the SAct count;
    /// SelectedSAct then looks the act up with GetOrNullWithAssert.
    /// </summary>
    public int SelectedSActIndex
    {
        get { return selectedSActIndex; }
        set
        {
            selectedSActIndex = Mathf.Clamp(value, 0, unitWithLv.SActs.Length);
        }
    }
    /// <summary>
    /// Resolved on every access from the current index, so changing SelectedSActIndex changes this
    /// result immediately.
    /// </summary>
    public UnitActMasterModel SelectedSAct { get { return SActs.GetOrNullWithAssert(SelectedSActIndex); } }

    private int selectedNActIndex;
    /// <summary>
    /// Clamped the same way as SelectedSActIndex, against the NAct count.
    /// </summary>
    public int SelectedNActIndex
    {
        get { return selectedNActIndex; }
        set
        {
            selectedNActIndex = Mathf.Clamp(value, 0, unitWithLv.NActs.Length);
        }
    }

    /// <summary>
    /// When this public field is non-null it takes priority in SelectedNAct; while it is null the
    /// act comes from NActs at SelectedNActIndex.
    /// </summary>
    public UnitActMasterModel selectedNAct;
    public UnitActMasterModel SelectedNAct
    {
        get
        {
            if (selectedNAct != null)
            {
                return selectedNAct;
            }
            return NActs.GetOrNullWithAssert(SelectedNActIndex);
        }
    }

    /// <summary>
    /// スポーン時に発動するAIFuncList のキャッシュ
    /// </summary>
    public List<IUnitFuncModel> SpawnFuncs { get; set; }

    /// <summary>
    /// どのパネルの下にいるかを保持しておくもの
    /// </summary>
    public int UnderPanelPieceId { get; set; }

    /// <summary>
    /// 行動 or スキルを行わないターンを記録するもの。
    /// 一部のスキルがこの値を参照して効果を変化させるときに使います
    /// </summary>
    public int NoneActionTurnValue { get; set; }

    /// <summary>
    /// Setup sets this to 0; only a positive value makes IsCountDown true, so zero and negative
    /// both mean no countdown.
    /// </summary>
    public int CountDownTurn { get; set; }
    public bool IsCountDown { get { return CountDownTurn > 0; } }
    public bool IsFirstCountDown { get; set; }

    public bool IsSuccessFuncByCountDown { get; set; }

    /// <summary>
    /// 他属性に変化状態か？
    /// </summary>
    public bool IsChangeElem
    {
        get
        {
            // True only while dress 4014 is attached and the current ElemType differs from the
            // model's base element, so a 4014 dress whose value RefleshParameters rejects, or one
            // that sets the same element, does not count.
            var hasConverted = Dresser.HasDress(4014);
            return (hasConverted) && (ElemType != unitWithLv.ElemId);
        }
    }

    public int ExtraInturnActCount { get; set; }
    public int ExtraInturnMoveCount { get; set; }

    /// <summary>
    /// Extra actions are floored at zero, so there is always at least one: ExtraInturnActCount 2
    /// gives 3, while -1 gives 1 and the negative part is counted by PenaltyTurnCount instead.
    /// </summary>
    public int InturnActCount
    {
        get
        {
            return 1 + Mathf.Max(0, ExtraInturnActCount);
        }
    }

    /// <summary>
    /// Same rule for moves: ExtraInturnMoveCount 1 gives 2 moves per turn, and any value of 0 or
    /// below gives 1.
    /// </summary>
    public int InturnMoveCount
    {
        get
        {
            return 1 + Mathf.Max(0, ExtraInturnMoveCount);
        }
    }

    /// <summary>
    /// ターン中行動回数 index。<br>
    /// ターン中行動回数全部を行ったかチェックするため。<br>
    /// </summary>
    public int InturnActIndex { get; private set; }
    /// <summary>
    /// Advanced by PlusInturnMoveIndex, which may add more than one at a time; it is reset by
    /// ResetInturnMoveIndex and restored by Read.
    /// </summary>
    public int InturnMoveIndex { get; private set; }

    /// <summary>
    /// ターン終了ペナルティによらない常時ターン終了ペナルティの回数
    /// </summary>
    public int PenaltyTurnCount
    {
        get
        {
            // Only a negative ExtraInturnActCount produces penalty turns: -2 gives 2, and any
            // value of 0 or more gives 0.
            return Mathf.Max(0, -ExtraInturnActCount);
        }
    }

    /// <summary>
    /// ターン終了ペナルティ index。<br>
    /// ターン終了ペナルティを全部行ったかチェックするため。<br>
    /// 行動中に倒されても数える。<br>
    /// 行動不能時も数える。
    /// </summary>
    public int PenaltyTurnIndex { get; private set; }

    /// <summary>
    /// The private setter means these increment, add and reset methods, plus Read, are the only
    /// ways turn logic moves the three indices.
    /// </summary>
    public void IncrementPenaltyTurnIndex()
    {
        ++PenaltyTurnIndex;
    }

    /// <summary>
    /// Each check compares an index with its count: with InturnActCount 2 the unit still has an act
    /// while InturnActIndex is 0 or 1, and none once it reaches 2.
    /// </summary>
    public bool HasInturnAct { get { return InturnActIndex < InturnActCount; } }
    public bool HasInturnMove { get { return InturnMoveIndex < InturnMoveCount; } }
    public bool IsInPenaltyTurn { get { return PenaltyTurnIndex < PenaltyTurnCount; } }

    public void IncrementInturnActIndex()
    {
        ++InturnActIndex;
    }

    /// <summary>
    /// Because the index can jump by several steps, HasInturnMove compares with less-than, so
    /// overshooting the count still reads as exhausted.
    /// </summary>
    public void PlusInturnMoveIndex(int plusIndex)
    {
        InturnMoveIndex += plusIndex;
    }

    public void ResetPenaltyTurnIndex()
    {
        PenaltyTurnIndex = 0;
    }

    public void ResetInturnActIndex()
    {
        InturnActIndex = 0;
    }

    public void ResetInturnMoveIndex()
    {
        InturnMoveIndex = 0;
    }

    /// <summary>
    /// Setup must follow base.Setup and assign unitWithLv before GridSize, Hp, Ap and
    /// RefleshParameters read from it; Hp and Ap start at the model's values before dresses are
    /// applied.
    /// </summary>
    public void Setup(IUnitWithLvModel _plainUnit)
    {
        base.Setup();
        scene = IngameSceneController.Instance;

        PieceTypeId = 1;

        unitWithLv = _plainUnit;
        IsAbilityStarted = false;

        GridSize = unitWithLv.GridSize;

        Hp = unitWithLv.Hp;
        Ap = unitWithLv.Ap;

        // Rebuilds HpMax, ApMax, Atk, Dfs and the other derived values from the model and the
        // current dresses.
        RefleshParameters();

        LastSelectedActionType = 0;
        IsTargeted = false;
        LastAttackedDir = new Vector2I(0, 0);

        SpawnFuncs = new List<IUnitFuncModel>();
        NoneActionTurnValue = 0;

        CountDownTurn = 0;
        IsFirstCountDown = false;
        IsSuccessFuncByCountDown = false;
    }

    /// Ap の消費処理
    public void UseAp(int needAp)
    {
        // A unit already at zero AP pays nothing and adds no BP to its group.
        if (Ap <= 0)
        {
            return;
        }

        // The cost goes through AddAp so clamping, the AP clip event and the zero-AP dress are
        // handled in one place; IncrementBpFrom then needs Group to be set.
        AddAp(-needAp);
        Group.IncrementBpFrom(this);
    }

	public void RecoverAp(int value)
	{
        // isLog is taken before recovery so a unit that was already full produces no log.
        // Examples: Ap 8/10 plus 5 clamps to 10 and logs 15073; Ap 10/10 plus 5 logs nothing; Ap
        // 3/10 plus 2 reaches 5 and logs 15074. Both texts show the requested value, not the
        // amount actually gained.
        var isLog = this.Ap != this.ApMax;
		AddAp(value);
		if (this.ApMax <= this.Ap)
		{
			if (isLog)
			{
				IngameSceneController.Instance.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15073), RichName, value));
			}
		}
		else
		{
			IngameSceneController.Instance.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15074), RichName, value));
		}

    }
    /// <summary>
    /// AP値の変更
    /// AP０になったらAP回復ができなくなるフラグ付きスキルの追加・削除
    /// </summary>
    /// <param name="value"></param>
    public void AddAp(int value)
    {
        // AP is clamped to 0..ApMax, and the clip event carries the requested delta with the
        // before and after values: Ap 3, ApMax 10, value -5 gives Ap 0 and a diff of (-5, 3, 0).
        var befAp = Ap;
        var befIsApZero = IsApZero;
        Ap = Mathf.Clamp(Ap + value, 0, ApMax);
        var nextIsApZero = IsApZero;
        IngameSceneController.Instance.AddClipEvent(IngameSequence.BaseClipEvent.CreateApChange(StagePieceId, new IngameSequence.ValueAddDiffI(value, befAp, Ap)));
        // Dress 5001 is added or removed only when the zero state flips, so repeated drains at
        // zero do not stack it and gains above zero do not remove it twice.
        if (befIsApZero != nextIsApZero)
        {
            if (nextIsApZero)
            {
                IngameSceneController.Instance.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15076), RichName));
                // Attack loss is a settings percentage of the base Atk in integer math, e.g. Atk
                // 150 at 20 percent gives 30; RefleshParameters subtracts dress 5001 from Atk and
                // ignores Atk-up dress 1001 while 5001 is present.
                var atkDown = unitWithLv.Atk * SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ApZeroAtkDownPercent / 100;
                var dress = IngameUnitFunc.Dress.Create(5001, 2, relationMid: atkDown);
                this.Dresser.AddDress(dress);
            }
            else
            {
                // Leaving the zero-AP state removes the same dress type 5001 that entering it
                // added.
                this.Dresser.RemoveDress(5001, true);
            }

        }
    }

    /// <summary>
    /// Unit exchange uses the same conditions as CanActSelf and ignores the in-turn act and move
    /// budget.
    /// </summary>
    public bool CanUnitExchangeSelf
    {
        get
        {
            return CanActSelf;
        }
    }

    /// <summary>
    /// キャラが動けるかどうか、ただしターン中行動中ペナルティによる制限はあってもOK扱いになる。
    /// </summary>
    public bool CanAnyActSelf
    {
        get
        {
            // Requires both the general ability to act and a remaining in-turn act or move,
            // depending on the rule CanInturnActSelf picks.
            return CanActSelf && CanInturnActSelf;
        }
    }

    /// <summary>
    /// 封印などによらない現在の行動可否
    /// </summary>
    public bool CanActSelf
    {
        get
        {
            // Checked in order: dead, outstanding penalty turns, then any dress matching
            // BanAllActMatcher; any one of them blocks every kind of action.
            if (IsDead)
            {
                return false;
            }

            if (IsInPenaltyTurn)
            {
                return false;
            }

            if (this.Dresser.HasDress(IngameUnitFunc.Dress.BanAllActMatcher))
            {
                return false;
            }

            return true;
        }
    }

    //ターン中行動回数についてのコメント
    //IsInPenaltyTurn：ターン終了ペナルティ回数による行動可否
    //HasInturnAct：ターン中行動回数確認済み回数による行動可否
    public bool CanInturnActSelf
    {
        get
        {
            // The group leader's ExtraInturnMoveCount chooses the budget: if the leader has extra
            // moves, this unit's move index must be below InturnMoveCount, otherwise its act index
            // must be below InturnActCount; the indices compared are always this unit's own.
            if (Leader.ExtraInturnMoveCount > 0)
            {
                if (!HasInturnMove)
                {
                    return false;
                }
            }
            else
            {
                // ターン中回数は行動回数だけではなく移動回数を持つようになったので
                if (!HasInturnAct)
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Normal acts need only CanAnyActSelf; subclasses may override these checks since they are
    /// virtual.
    /// </summary>
    virtual public bool CanNActSelf
    {
        get
        {
            if (!CanAnyActSelf)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Special acts also fail while any dress matches BanSActMatcher.
    /// </summary>
    virtual public bool CanSActSelf
    {
        get
        {
            if (!CanAnyActSelf)
            {
                return false;
            }

            if (this.Dresser.HasDress(IngameUnitFunc.Dress.BanSActMatcher))
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Movement also fails while any dress matches BanMoveMatcher.
    /// </summary>
    virtual public bool CanMoveSelf
    {
        get
        {
            if (!CanAnyActSelf)
            {
                return false;
            }

            if (this.Dresser.HasDress(IngameUnitFunc.Dress.BanMoveMatcher))
            {
                return false;
            }

            return true;
        }
    }

    public void Revival(IngameUnitFunc.IActor actor, int heal)
    {
        // Revival only applies to dead units; a living target is left unchanged and nothing is
        // logged.
        if (IsAlive)
        {
            return;
        }

        var befHp = Hp;
        // HP is raised by the heal and capped at HpMax: with HpMax 100 and Hp 0, a heal of 150
        // gives 100.
        Hp = Mathf.Min(Hp + heal, HpMax);

        var effValue = new IngameSequence.ValueAddDiffI(heal, befHp, Hp);

        if (IsApZero) // AP0状態で復活した時にAP0状態が解除するの対策
        {
            // Uses the same settings percentage and dress type 5001 as AddAp.
            var atkDown = unitWithLv.Atk * SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ApZeroAtkDownPercent / 100;
            var dress = IngameUnitFunc.Dress.Create(5001, 2, relationMid: atkDown);
            this.Dresser.AddDress(dress);
        }

        scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15048), RichName));
        scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateRevival(StagePieceId, effValue));
        // CheckChengeLeader runs between PushClipEvent and PopClipEvent, so anything it records is
        // placed within the revival clip event.
        scene.CheckChengeLeader(this);
        scene.PopClipEvent();
    }

    public void Death(IngameUnitFunc.IActor actor)
    {
        // Death of an already dead unit is ignored, so UnitLogicDead runs at most once per death.
        if (IsDead)
        {
            return;
        }

        Hp = 0;

        // Hp is zeroed before UnitLogicDead runs; without an actor the unit's reversed facing is
        // passed as the direction, e.g. facing (0,1) passes (0,-1).
        if (actor != null)
        {
            scene.UnitLogicDead(this, actor, actor.GridDir);
        }
        else
        {
            scene.UnitLogicDead(this, actor, GridDir * -1);
        }
    }

    /// <summary>
    /// isHealOver はHP上限突破付スキルで参照する値です
    /// </summary>
    /// <param name="actor"></param>
    /// <param name="heal"></param>
    /// <param name="isHealOver"></param>
    public void Heal(IngameUnitFunc.IActor actor, int heal, bool isHealOver = false)
    {
        // Dead units cannot be healed; use Revival instead.
        if (IsDead)
        {
            return;
        }

        var befHp = Hp;
        // With isHealOver the cap is HpMax times HpLimitOverCap percent, e.g. HpMax 200 and cap
        // 150 allow 300; otherwise HP stops at HpMax. The log and clip event report the requested
        // heal, not the HP actually gained.
        if (isHealOver)
        {
            Hp = Mathf.Min(Hp + heal, HpMax * unitWithLv.HpLimitOverCap / 100);
        }
        else
        {
            Hp = Mathf.Min(Hp + heal, HpMax);
        }

        var effValue = new IngameSequence.ValueAddDiffI(heal, befHp, Hp);

        scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15046), RichName, heal));
        // The heal clip event is pushed here and popped at the end, so any death event recorded in
        // between falls inside it.
        scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateHeal(0, StagePieceId, effValue));

        if (IsDead)
        {
            scene.UnitLogicDead(this, actor, actor.GridDir);
        }
        scene.PopClipEvent();
    }

    /// <summary>
    /// 宝箱スキルの咄嗟の一撃で使われます
    /// </summary>
    public void KnockBackByTreasure()
    {
        // Moves the unit one cell against its facing without turning it: facing (1,0) at (4,2)
        // goes to (3,2). Nothing happens if the stage refuses the step.
        if (IsDead) { return; }

        var dir = GridDir * -1;
        if (!scene.stage.CanForwardTo(this, dir))
        {
            return;
        }

        var nextRect = GridRect;
        nextRect.position += dir;

        var nextPos = nextRect.position;

        // The stage move happens before the clip event is pushed, so the event records the
        // position already applied.
        scene.stage.MoveUnit(this, nextPos);

        scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateKnockBackByTreasure(StagePieceId, nextPos));
    }

    public override int CurStageRoomId
    {
        get
        {
            // Room id is shared with the group in the same way as GridPos and GridDir.
            if (HasGroup)
            {
                return Group.CurStageRoomId;
            }
            else
            {
                return base.CurStageRoomId;
            }
        }

        set
        {
            if (HasGroup)
            {
                Group.CurStageRoomId = value;
            }
            else
            {
                base.CurStageRoomId = value;
            }
        }
    }

    /// <summary>
    /// The ability ids (UnitAbilityMasterModel.id) of the unit's abilities.
    /// </summary>
    public List<int> GetActiveAbilityIdList()
    {
        // Returns a new list holding each model ability id in order; changing the list does not
        // affect the unit.
        var ids = new List<int>();
        foreach (var ability in unitWithLv.Abilities)
        {
            ids.Add(ability.id);
        }
        return ids;
    }

    public IngamePlayerUnitPieceController PlayerUnit
    {
        // Null for pieces that are not IngamePlayerUnitPieceController, such as enemy pieces.
        get { return this as IngamePlayerUnitPieceController; }
    }

    private IngameSceneController scene;

    /// <summary>
    /// Each unit piece gets its own IngameUnitAI instance at construction.
    /// </summary>
    public IngameUnitAI unitAI = new IngameUnitAI();

    public Vector2I ForwardGridPos
    {
        get
        {
            // Cell in front of the rect position: position (2,3) facing (0,1) gives (2,4). For
            // units larger than one cell this stays relative to the rect position, not its far
            // edge.
            var rect = GridRect;
            return rect.position + GridDir;
        }
    }

    public bool HasGroup
    {
        get { return Group != null; }
    }

    public bool IsGroupFirstLeader
    {
        // Reads only ingroupFirstIndex, so it can differ from IsGroupLeader after the leader
        // changes.
        get { return ingroupFirstIndex == 0; }
    }

    public bool IsGroupLeader
    {
        // Reference check against Leader; an ungrouped unit is its own leader, so it reads true
        // here and false for IsGroupSubMember.
        get { return object.ReferenceEquals(Leader, this); }
    }

    public bool IsGroupSubMember
    {
        get { return !IsGroupLeader; }
    }

    public override void Step()
    {
        // The per-frame step is forwarded to the view only once the body exists.
        if (UnitBody != null)
        {
            UnitBody.Step();
        }
    }

    public override void Free()
    {
        base.Free();
    }

    private IngameUnitViewController unitBody;

    /// <summary>
    /// The effects shown over the unit's body.
    /// </summary>
    public readonly UnitBodyEffect UnitBodyEffect = new UnitBodyEffect();

    /// <summary>
    /// Fetches the view component from BodyObj once and caches it; while BodyObj is null it returns
    /// null and tries again on the next access.
    /// </summary>
    public IngameUnitViewController UnitBody
    {
        get
        {
            if (unitBody == null)
            {
                if (BodyObj == null)
                {
                    return null;
                }
                unitBody = GameObjectHelper.GetComponent<IngameUnitViewController>(BodyObj);
            }
            return unitBody;
        }
    }

    public IngameUnitPieceController Leader
    {
        get
        {
            // A grouped unit reports the group's leader; an ungrouped unit reports itself.
            if (Group != null)
            {
                return Group.Leader;
            }

            return this;
        }
    }

    public List<IngameUnitPieceController> GroupMembers
    {
        get
        {
            // Needs Group to be set; check HasGroup first for ungrouped units.
            return Group.units;
        }
    }

    public IngameUnitGroup Group
    {
        get;
        set;
    }

    override public void OnTargeted(IngameUnitFunc.IActor actor)
    {
        // 自身の陣営からの攻撃
        if (actor.SideId == SideId)
        {
            return;
        }

        var playerUnit = this.PlayerUnit;
        if (playerUnit == null) { return; }
    }

    /// <summary>
    /// Clamps to the range 0..baseValue*DressCap/100 in integer math: with base Atk 120 and
    /// DressCap 150 the upper limit is 180, so 200 becomes 180 and -10 becomes 0.
    /// </summary>
    public int ClampByDressCap(int value, int baseValue)
    {
        var cap = 0;
        var floor = baseValue * unitWithLv.DressCap / 100;
        return Mathf.Clamp(value, cap, floor);
    }

    /// <summary>
    /// Dresses removed by RemoveDressForDead no longer count when the parameters are rebuilt.
    /// </summary>
    public void DeadUnitRefleshParameters()
    {
        Dresser.RemoveDressForDead();
        RefleshParameters();
    }

    /// <summary>
    /// ユニットの基本値と付与中のドレスからパラメータを再計算する。
    /// </summary>
    public override void RefleshParameters()
    {
        // Every value starts from the model and each active dress is applied in list order, with
        // most stats clamped after each dress, so order matters near a cap: base 120, cap 180,
        // +100 then -50 gives 180 then 130, while -50 then +100 gives 70 then 170.
        var self = this;
        var unit = self.unitWithLv;

        self.HpMax = unit.HpMax;
        // ApMax starts from the model's Ap, while HpMax starts from the model's HpMax.
        self.ApMax = unit.Ap;

        self.Atk = unit.Atk;
        self.Dfs = unit.Dfs;

        self.ElemType = unit.ElemId;

        self.AvoidProb = unit.AvoidProb;
        self.ExtraHitProb = unit.ExtraHitProb;
        self.ExtraRepeatTime = unit.ExtraRepeatTime;

        // The revision maps are loaded from the model before the dress loop adds to them.
        self.DamageRevMap.Load(unit.DamageRevMap);
        self.ElemDfsDamageRevMap.Load(unit.ElemDfsDamageRevMap);
        self.ElemAtkDamageRevMap.Load(unit.ElemAtkDamageRevMap);
        /// ターン中行動回数増減0初期化
        self.ExtraInturnMoveCount = 0;
        self.ExtraInturnActCount = 0;
        // The avoid map is cleared because only dresses fill it.
        self.DressAvoidProvMap.Clear();

        for (int i = 0; i < Dresser.activeDresses.Count; ++i)
        {
            var dress = Dresser.activeDresses[i];
            var dressType = dress.dressType;

            // Avoid, damage-revision and element-revision dresses are handled before the switch
            // and skip it with continue; avoid-up adds gainValue, avoid-down subtracts it, and the
            // revision maps get the opposite sign, up subtracting and down adding.
            if (DressType.IsDressAvoidProbUp(dressType))
            {
                var targetAction = DressType.GetDressTypeFromDressAvoidProbUp(dressType);
                this.DressAvoidProvMap.Add(targetAction, dress.gainValue);
                continue;
            }

            if (DressType.IsDressAvoidProbDown(dressType))
            {
                var targetAction = DressType.GetDressTypeFromDressAvoidProbDown(dressType);
                this.DressAvoidProvMap.Add(targetAction, -dress.gainValue);
                continue;
            }

            if (DressType.IsDamageRevUp(dressType))
            {
                var targetKind = IngameUnitFunc.Dress.GetDamageTypeFromDressType(dressType);
                this.DamageRevMap.Add(targetKind, -dress.gainValue);
                continue;
            }
            if (DressType.IsDamageRevDown(dressType))
            {
                var targetKind = IngameUnitFunc.Dress.GetDamageTypeFromDressType(dressType);
                this.DamageRevMap.Add(targetKind, dress.gainValue);
                continue;
            }

            if (DressType.IsElemRevUp(dressType))
            {
                var targetKind = IngameUnitFunc.Dress.GetElementTypeFromDressType(dressType);
                this.ElemDfsDamageRevMap.Add(targetKind, -dress.gainValue);
                continue;
            }
            if (DressType.IsElemRevDown(dressType))
            {
                var targetKind = IngameUnitFunc.Dress.GetElementTypeFromDressType(dressType);
                this.ElemDfsDamageRevMap.Add(targetKind, dress.gainValue);
                continue;
            }

            switch (dressType)
            {
                // An Atk-up dress has no effect while dress 5001 is present.
                case 1001:
                    if (this.Dresser.HasDress(5001))
                    {
                        continue;
                    }
                    // With gainRelationType 3 gainValue is a percent of the base stat, e.g. base
                    // Atk 200 and gain 25 add 50; any other relation type adds gainValue as a flat
                    // amount.
                    if (dress.gainRelationType == 3)
                    {
                        self.Atk += dress.gainValue * unit.Atk / 100;
                    }
                    else
                    {
                        self.Atk += dress.gainValue;
                    }
                    self.Atk = ClampByDressCap(self.Atk, unit.Atk);
                    break;

                case 2001:
                case 5001:
                    if (dress.gainRelationType == 3)
                    {
                        self.Atk -= dress.gainValue * unit.Atk / 100;
                    }
                    else
                    {
                        self.Atk -= dress.gainValue;
                    }
                    self.Atk = ClampByDressCap(self.Atk, unit.Atk);
                    break;

                case 1002:
                    if (dress.gainRelationType == 3)
                    {
                        self.Dfs += dress.gainValue * unit.Dfs / 100;
                    }
                    else
                    {
                        self.Dfs += dress.gainValue;
                    }
                    self.Dfs = ClampByDressCap(self.Dfs, unit.Dfs);
                    break;

                case 2002:
                    if (dress.gainRelationType == 3)
                    {
                        self.Dfs -= dress.gainValue * unit.Dfs / 100;
                    }
                    else
                    {
                        self.Dfs -= dress.gainValue;
                    }
                    self.Dfs = ClampByDressCap(self.Dfs, unit.Dfs);
                    break;

                case 1003:
                    if (dress.gainRelationType == 3)
                    {
                        self.ExtraHitProb += dress.gainValue * 100 / 100;
                    }
                    else
                    {
                        self.ExtraHitProb += dress.gainValue;
                    }
                    // Hit chance uses a fixed base of 100, so its limit is plus or minus DressCap,
                    // e.g. DressCap 150 allows -150..150; unlike ClampByDressCap it may go
                    // negative.
                    var baseV = 100;
                    var hitClamp = baseV * unit.DressCap / 100;
                    self.ExtraHitProb = Mathf.Clamp(self.ExtraHitProb, -hitClamp, hitClamp);
                    break;
                case 2003:
                    if (dress.gainRelationType == 3)
                    {
                        self.ExtraHitProb -= dress.gainValue * 100 / 100;
                    }
                    else
                    {
                        self.ExtraHitProb -= dress.gainValue;
                    }
                    baseV = 100;
                    var avoidClamp = baseV * unit.DressCap / 100;
                    self.ExtraHitProb = Mathf.Clamp(self.ExtraHitProb, -avoidClamp, avoidClamp);
                    break;

                case 1004:
                    if (dress.gainRelationType == 3)
                    {
                        self.AvoidProb += dress.gainValue * unit.AvoidProb / 100;
                    }
                    else
                    {
                        self.AvoidProb += dress.gainValue;
                    }
                    self.AvoidProb = ClampByDressCap(self.AvoidProb, unit.AvoidProb);
                    break;
                case 2004:
                    if (dress.gainRelationType == 3)
                    {
                        self.AvoidProb -= dress.gainValue * self.AvoidProb / 100;
                    }
                    else
                    {
                        self.AvoidProb -= dress.gainValue;
                    }
                    self.AvoidProb = ClampByDressCap(self.AvoidProb, unit.AvoidProb);
                    break;

                // Turn-count dresses add up without clamping; a net negative ExtraInturnActCount
                // becomes penalty turns through PenaltyTurnCount.
                case 1005:
                    self.ExtraInturnActCount += dress.gainValue;
                    continue;
                case 2005:
                    self.ExtraInturnActCount -= dress.gainValue;
                    continue;
                case 1010:
                    self.ExtraInturnMoveCount += dress.gainValue;
                    continue;
                case 1007:
                    if (dress.gainRelationType == 3)
                    {
                        self.HpMax += dress.gainValue * unit.HpMax / 100;
                    }
                    else
                    {
                        self.HpMax += dress.gainValue;
                    }

                    // isFirstRefleshEnd fills HP to the new maximum only on the first recompute
                    // after the dress is added; later recomputes leave current HP alone.
                    if (!dress.isFirstRefleshEnd)
                    {
                        dress.isFirstRefleshEnd = true;
                        self.Hp = self.HpMax;
                    }
                    break;
                case 1008:
                    if (dress.gainRelationType == 3)
                    {
                        self.ApMax += dress.gainValue * unit.Ap / 100;
                    }
                    else
                    {
                        self.ApMax += dress.gainValue;
                    }

                    if (!dress.isFirstRefleshEnd)
                    {
                        dress.isFirstRefleshEnd = true;
                        self.Ap = self.ApMax;
                    }
                    break;
                case 1009:
                    if (dress.gainRelationType == 3)
                    {
                        self.HpMax += dress.gainValue * unit.Hp / 100;
                        self.ApMax += dress.gainValue * unit.Ap / 100;
                    }
                    else
                    {
                        self.HpMax += dress.gainValue;
                        self.ApMax += dress.gainValue;
                    }

                    if (!dress.isFirstRefleshEnd)
                    {
                        dress.isFirstRefleshEnd = true;
                        self.Hp = self.HpMax;
                        self.Ap = self.ApMax;
                    }
                    break;

                case 1011:
                    if (dress.gainRelationType == 3)
                    {
                        self.ExtraRepeatTime += dress.gainValue;
                    }
                    else
                    {
                        self.ExtraRepeatTime += dress.gainValue;
                    }
                    // ExtraRepeatTime is kept within -9..9 after every change.
                    self.ExtraRepeatTime = Mathf.Clamp(self.ExtraRepeatTime, -9, 9);

                    break;

                case 2011:
                    if (dress.gainRelationType == 3)
                    {
                        self.ExtraRepeatTime -= dress.gainValue;
                    }
                    else
                    {
                        self.ExtraRepeatTime -= dress.gainValue;
                    }
                    self.ExtraRepeatTime = Mathf.Clamp(self.ExtraRepeatTime, -9, 9);
                    break;

                case 1006:
                    // This type adds exactly one action whatever its gainValue.
                    self.ExtraInturnActCount += 1;
                    continue;

                case 4014:
                    var elem = (Types.ElementType)dress.prmValue;
                    // Only prmValue 1 through 5 changes the element; any other value leaves the
                    // model's base element in place.
                    if (dress.prmValue <= 0 || dress.prmValue > 5)
                    {
                        break;
                    }
                    self.ElemType = elem;
                    break;

                case 1012:
                case 1013:
                case 2012:
                case 2013:
                    // These rate-based types are applied by RefleshParameterByHpOrApRate, which
                    // also updates prmValue3 and may log, so a recompute can emit clip events.
                    RefleshParameterByHpOrApRate(dress);
                    continue;

                case 1014:
                    // prmValue picks the stat (1 Atk, 2 Dfs, 3 hit, 4 avoid) and prmValue2 is a
                    // percent of the base; other prmValue values change nothing. The continue in
                    // case 1 skips to the next dress while dress 5001 is present.
                    switch (dress.prmValue)
                    {
                        case 1:
                            if (this.Dresser.HasDress(5001))
                            {
                                continue;
                            }
                            self.Atk += dress.prmValue2 * unit.Atk / 100;
                            self.Atk = ClampByDressCap(self.Atk, unit.Atk);
                            break;
                        case 2:
                            self.Dfs += dress.prmValue2 * unit.Dfs / 100;
                            self.Dfs = ClampByDressCap(self.Dfs, unit.Dfs);
                            break;
                        case 3:
                            self.ExtraHitProb += dress.prmValue2 * 100 / 100;
                            var avoidClampD = 100 * unit.DressCap / 100;
                            self.ExtraHitProb = Mathf.Clamp(self.ExtraHitProb, -avoidClampD, avoidClampD);
                            break;
                        case 4:
                            self.AvoidProb += dress.prmValue2 * unit.AvoidProb / 100;
                            self.AvoidProb = ClampByDressCap(self.AvoidProb, unit.AvoidProb);
                            break;
                    }
                    break;

                case 3003:
                case 3005:
                case 4009:
                    // These types and any unlisted type change no parameters here.
                    continue;
                default:
                    continue;
            }
        }
    }

    public bool CanChangeParamByDress(IngameUnitFunc.Dress dress)
    {
        return true;
    }

    /// <summary>
    /// HP（AP）の残り割合に応じてパラメータを補正します。
    /// </summary>
    private void RefleshParameterByHpOrApRate(IngameUnitFunc.Dress dress)
    {
        var self = this;
        var unit = self.unitWithLv;

        var rate = 0f;
        if (dress.dressType == 1012 || dress.dressType == 2012)
        {
            rate = 1f * self.Hp / self.HpMax;
        }
        else
        {
            rate = 1f * self.Ap / self.ApMax;
        }
        // Clamping keeps the ratio within 0..1, so HP above the maximum after an over-heal gives
        // zero steps rather than a negative count.
        rate = Mathf.Clamp01(rate);
        // befRate is the step count left by the previous recompute and is compared with the new
        // one to decide whether to log.
        var befRate = dress.prmValue3;
        var nextRate = (int)((1f - rate) * 100f) / dress.prmValue;
        dress.prmValue3 = nextRate;
        var newRate = dress.prmValue3;
        var changeParam = dress.gainValue * nextRate;
        if (DressType.IsParamDown(dress.dressType))
        {
            changeParam = changeParam * -1;
        }
        switch (dress.prmValue2)
        {
            case 1:
                // While dress 5001 is present only Atk decreases apply; increases are skipped.
                if (this.Dresser.HasDress(5001) && changeParam >= 0)
                {
                    break;
                }
                self.Atk = self.Atk + changeParam * unit.Atk / 100;
                self.Atk = ClampByDressCap(self.Atk, unit.Atk);
                break;
            case 2:
                self.Dfs = self.Dfs + changeParam * unit.Dfs / 100;
                self.Dfs = ClampByDressCap(self.Dfs, unit.Dfs);
                break;
            case 3:
                self.ExtraHitProb = self.ExtraHitProb + changeParam * 100 / 100;
                var avoidClampD = 100 * unit.DressCap / 100;
                self.ExtraHitProb = Mathf.Clamp(self.ExtraHitProb, -avoidClampD, avoidClampD);
                break;
            case 4:
                self.AvoidProb = self.AvoidProb + changeParam * unit.AvoidProb / 100;
                self.AvoidProb = ClampByDressCap(self.AvoidProb, unit.AvoidProb);
                break;
            default:
                // An unknown prmValue2 returns before logging, but prmValue3 has already been
                // updated.
                return;
        }

        // キャラの行動時にパラメータが強くなったり、弱くなった場合のログ表示とシーケンスを動かすための数値代入
        var name = DressType.GetChangeParamName(dress);
        var effectId = 0;
        var log = string.Empty;
        // More steps on an up type or fewer steps on a down type give effect 47 and text 15148;
        // the reverse gives 48 and 15149. An unchanged step count emits nothing.
        if (befRate < newRate)
        {
            if (DressType.IsParamUp(dress.dressType))
            {
                effectId = 47;
                log = string.Format(TextHelper.Get(15148), RichName, name);
            }
            else
            {
                effectId = 48;
                log = string.Format(TextHelper.Get(15149), RichName, name);
            }
        }
        else if (befRate > newRate)
        {
            if (DressType.IsParamUp(dress.dressType))
            {
                effectId = 48;
                log = string.Format(TextHelper.Get(15149), RichName, name);
            }
            else
            {
                effectId = 47;
                log = string.Format(TextHelper.Get(15148), RichName, name);
            }
        }
        if (befRate != newRate)
        {
            scene.AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0, StagePieceId, effectId));
            scene.sequenceMaker.AddNormalLog(log);
        }
    }

    public static IngameUnitPieceController Create(PlayerUnitModel unit, int _sideId)
    {
        // Ids of type 20000 become IngameBunitPieceController, side 1 a player piece, and any
        // other side an enemy piece. Bunit and enemy pieces need the model to be an
        // EnemyUnitModel; otherwise null is returned, so callers must check for it.
        if (MasterDataId.TypeEq(unit.unitId, 20000))
        {
            var bunit = new IngameBunitPieceController();
            var enemyUnit = unit as EnemyUnitModel;
            if (enemyUnit == null) { return null; }
            bunit.Setup(unit, _sideId, enemyUnit);
            return bunit;
        }

        if (_sideId == 1)
        {
            var comp = new IngamePlayerUnitPieceController();
            comp.Setup(unit, _sideId);
            return comp;
        }
        else
        {
            var comp = new IngameEnemyUnitPieceController();
            var enemyUnit = unit as EnemyUnitModel;
            if (enemyUnit == null) { return null; }
            comp.Setup(unit, _sideId, enemyUnit);
            return comp;
        }
    }

    public void SpawnLog(IngameSequence.SequecneMaker sequenceMaker)
    {
        // Only enemy-side units log a spawn line: bosses use text 15039, other enemies 15037;
        // player units log nothing.
        if (IsEnemySide)
        {
            if (IsBoss)
            {
                sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15039), RichName));
            }
            else
            {
                scene.sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15037), RichName));
            }
        }
    }

    public void RecalcParam()
    {
        var self = this;
        // Only a maximum raised above the model's base is rescaled; current HP or AP is scaled to
        // the base maximum at the same ratio and truncated: Hp 90 of HpMax 120 with base 100 gives
        // 0.75, so Hp becomes 75. HpMax and ApMax themselves are not reset here.
        var changedAp = self.ApMax > self.unitWithLv.Ap;
        var changedHp = self.HpMax > self.unitWithLv.HpMax;

        var rate = 0f;
        if (changedAp)
        {
            rate = 1f * self.Ap / self.ApMax;
            self.Ap = (int)(self.unitWithLv.Ap * rate);
        }

        if (changedHp)
        {
            rate = 1f * self.Hp / self.HpMax;
            self.Hp = (int)(self.unitWithLv.HpMax * rate);
        }
    }

    /// <summary>
    /// Stores the model id, spawn state, dresses and turn counters; derived values such as Atk and
    /// Dfs are not written.
    /// </summary>
    public void Write(IngameProgress.UnitPiece piece)
    {
        base.Write(piece);
        var self = this;

        piece.unitId = self.unitWithLv.UnitId;
        piece.isAbilityStarted = self.IsAbilityStarted;
        piece.dresses = self.Dresser.Export();
        piece.spawnState = (int)self.SpawnState;
        piece.extraInturnActCount = self.ExtraInturnActCount;
        piece.extraInturnMoveCount = self.ExtraInturnMoveCount;
        piece.inturnActIndex = self.InturnActIndex;
        piece.inturnMoveIndex = self.InturnMoveIndex;
        piece.penaltyTurnIndex = self.PenaltyTurnIndex;
        piece.countDownTurn = self.CountDownTurn;
    }

    public void Read(IngameProgress.UnitPiece piece)
    {
        base.Read(piece);
        var self = this;

        self.IsAbilityStarted = piece.isAbilityStarted;
        self.Dresser.Import(piece.dresses);
        self.SpawnState = (IngameUnitSpawnState)piece.spawnState;
        // The body object and render flags follow the restored spawn state and the IsAlive state
        // after base.Read, so UnitBody must resolve at this point.
        self.UnitBody.bodyObj.SetActive(self.IsSpawned);
        self.SetRenderFlag(IngamePieceRenderFlags.Spawned, self.IsSpawned);
        self.SetRenderFlag(IngamePieceRenderFlags.Alive, self.IsAlive);
        self.ExtraInturnActCount = piece.extraInturnActCount;
        self.ExtraInturnMoveCount = piece.extraInturnMoveCount;
        self.InturnActIndex = piece.inturnActIndex;
        self.InturnMoveIndex = piece.inturnMoveIndex;
        self.PenaltyTurnIndex = piece.penaltyTurnIndex;
        self.CountDownTurn = piece.countDownTurn;
    }
}
