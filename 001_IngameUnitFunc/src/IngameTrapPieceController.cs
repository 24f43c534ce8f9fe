/*
 * Trap piece keyed by TrapId and TrapLevel. Name, stealth type, targetability, panel status and HP
 * stats are all read through the Trap property, which queries MasterManager again on each access.
 * FiredCount and OnFireCount control CanFire and the stealth render flag. Setup(baseModel) builds
 * a fresh trap and then Read restores the saved state, which reapplies the body state for the
 * restored FiredCount.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Extensions;

/// <summary>
/// トラップPiece
/// </summary>
public class IngameTrapPieceController : IngamePieceController
{
    /// <summary>
    /// ステルス状態を有効にするか
    /// </summary>
    public bool IsEnableStealth { get { return stealthType != 0 && FiredCount == 0; } }
    /// <summary>
    /// ターゲット可能か
    /// </summary>
    public override bool IsTagetable { get { return Trap.IsTargetable; } }
    /// <summary>
    /// トラップID
    /// </summary>
    public int TrapId { get; set; }

    public int TrapLevel { get; set; }

    /// <summary>
    /// トラップが発火して済んでいるかをカウントする
    /// </summary>
    public int FiredCount { get; set; }
    /// <summary>
    /// トラップが発火しているかをカウントする
    /// </summary>
    public int OnFireCount { get; set; }
    /// <summary>
    /// トラップが発動可能か
    /// </summary>
    public bool CanFire
    {
        get
        {
            // A one-shot trap can fire only while it has never fired. Other traps can fire
            // whenever no firing is currently in progress.
            if (Trap.IsOneShot) { return FiredCount == 0; }
            return OnFireCount == 0;
        }
    }
    public override string Name { get { return Trap.name; } }
    public override string RichName
    {
        get
        {
            // Items and ordinary traps use different display formats around the same name.
            if (IsItem) { return string.Format(TextHelper.Get(15036), Name); }
            return string.Format(TextHelper.Get(15035), Name);
        }
    }
    /// <summary>
    /// ステルスタイプ
    /// </summary>
    public int stealthType { get { return Trap.stealthType; } }
    /// <summary>
    /// トラップの表示クラス
    /// </summary>
    public IngameTrapPieceViewController TrapView { get; set; }
    /// <summary>
    /// 消耗品か
    /// </summary>
    public bool IsItem { get; set; }
    /// <summary>
    /// 召喚先のユニットID
    /// </summary>
    public int SummonUnitId { get; set; }
    /// <summary>
    /// パネルであるか
    /// </summary>
    public bool IsPanel { get { return Trap.UnitAction.DressDurationType == UnitFuncConst.DressDurationType.InPanel; } }

    #region public
    /// <summary>
    /// 表示のために必要な情報
    /// </summary>
    public TrapMasterModel Trap { get { return SingletonMonoBehaviour<MasterManager>.Instance.GetTrap(TrapId, TrapLevel); } }
    #endregion
    /// <summary>
    /// セットアップ
    /// </summary>
    public void Setup(IngameProgress.TrapPiece baseModel)
    {
        // The id is set first. Setup then builds the view with FiredCount still at its initial
        // value, and Read overwrites the saved fields, including the base SideId and PieceTypeId,
        // before reapplying the body state.
        StagePieceId = baseModel.stagePieceId;
        // A saved level below 1 is raised to 1. For example, trapLv 0 loads as level 1.
        Setup(baseModel.trapId, Mathf.Max(baseModel.trapLv, 1));
        Read(baseModel);
    }/// <summary>
     /// セットアップ
     /// </summary>
    public void Setup(int _trapId, int _TrapLevel)
    {
        // 親
        base.Setup();
        // 親モデルで差異のあるもの
        SideId = 2;
        PieceTypeId = 5;
        TrapId = _trapId;
        TrapLevel = _TrapLevel;
        PieceTypeId = 5;
        // 
        GridRect = new RectI(0, 0, 1, 1);
        // Walk blocking comes from the trap master rather than a fixed value.
        AntiWalkLv = Trap.AntiWalkLv;
        // HP and defence are taken from the master only for traps that have HP. Other traps keep
        // the constructor defaults, including HpMax 1.
        if (Trap.HasHp)
        {
            HpMax = Trap.hp;
            Hp = HpMax;
            Dfs = Trap.dfs;
        }
        // The trap view becomes the body and is layered, laid flat and placed in the world, like
        // the other piece types.
        TrapView = IngamePieceViewController.CreateTrapPieceView();
        TrapView.Setup(Trap);
        BodyObj = TrapView.gameObject;
        IngameHelper.SetLayerParams(BodyObj, "Ingame", "Ingame", 35); ;
        BodyObj.transform.rotation = Quaternion.Euler(90, 0, 0);
        IngameSceneController.Instance.PutToWorld(BodyObj.transform);
        // 状態固有の動作を当てはめる
        SetBodyByFiredCount(FiredCount);
    }
    /// <summary>
    /// 子要素の存在状態を調整する
    /// </summary>
    public void SetBodyByFiredCount(int fireCount)
    {
        // An unfired trap with a stealth type has the TrapStealth flag cleared. An unfired trap
        // without one, and any trap that has fired, has it set.
        switch (fireCount)
        {
            case 0:
                if (Trap.stealthType != 0) { SetRenderFlag(IngamePieceRenderFlags.TrapStealth, false); }
                else { SetRenderFlag(IngamePieceRenderFlags.TrapStealth, true); }
                break;
            case 1:
            default:
                SetRenderFlag(IngamePieceRenderFlags.TrapStealth, true);
                break;
        }
    }

    /// <summary>
    /// Per-frame work is forwarded to the trap view when one exists.
    /// </summary>
    public override void Step()
    {
        if (TrapView != null)
        {
            TrapView.Step();
        }
    }
    /// <summary>
    /// 書き込む
    /// </summary>
    public void Write(IngameProgress.TrapPiece baseModel)
    {
        // TrapLevel is saved as trapLv, and Setup(baseModel) reads it back with a minimum of 1.
        base.Write(baseModel);
        var self = this;
        baseModel.trapId = self.TrapId;
        baseModel.trapLv = self.TrapLevel;
        baseModel.firedCount = self.FiredCount;
    }
    public void Read(IngameProgress.TrapPiece baseModel)
    {
        base.Read(baseModel);
        var self = this;
        // After the fired count is restored, the body state is reapplied so stealth visibility
        // matches the loaded count.
        self.FiredCount = baseModel.firedCount;
        // 状態固有の動作を当てはめる
        SetBodyByFiredCount(FiredCount);
    }
}
