/*
 * Player-owned unit piece that adds the player unit id, earned experience and special-action use
 * count to the unit controller. Setup binds a PlayerUnitModel. AddExp feeds LevelUp, which swaps
 * unitWithLv and raises Hp and Ap by the growth. StairsHeal restores a configured share of HP and
 * AP, and Write/Read extend the base save with the player-only fields.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Extensions;

/// <summary>
/// プレーヤー用ユニットインスタンス
/// </summary>
public class IngamePlayerUnitPieceController : IngameUnitPieceController
{

    //============================================
    // 能力インスタンス
    //============================================
    public long PlayerUnitId { get; set; }
    public int EarnedExp { get; set; }
    public int UsedSActCount { get; set; }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Setup(PlayerUnitModel unit, int _sideId)
    {
        // The base Setup runs first from the master data at the model's level and star count.
        // SideId is assigned afterwards, so the caller's side is what remains.
        Setup(unit.Master.GetWithLv(unit.level, unit.StarCnt));
        Unit = unit;
        PlayerUnitId = unit.id;
        SideId = _sideId;
    }

    //============================================
    // AI API
    //============================================
    /// <summary>
    /// 必殺を使用可能か
    /// </summary>
    public override bool CanSActSelf { get { return base.CanSActSelf && SelectedSAct != null && Ap >= IngameSceneController.Instance.GetNeedApWithDress(AsUnit, SelectedSAct.FirstFunc.CalcNeedAp(unitWithLv)); } }
    public override bool CanNActSelf { get { return base.CanNActSelf; } }
    /// <summary>
    /// APがあるか
    /// </summary>
    public bool HasAp { get { return 0 < Ap; } }
    /// <summary>
    /// プレーヤー用の情報
    /// </summary>
    public PlayerUnitModel Unit { get; private set; }
    /// <summary>
    /// レベルが上がった
    /// </summary>
    public void LevelUp(NumberDiffModel<int> lvDiff)
    {
        // Only side 1 pieces level up. Everything else returns without changing Hp or Ap.
        if (SideId != 1) { return; }
        var beforeUnit = unitWithLv;
        Unit.level = lvDiff.afterValue;
        var afterUnit = UnitManager.Instance.GetMaster(unitId).GetWithLv(lvDiff.afterValue, Unit.StarCnt);
        unitWithLv = afterUnit;
        // 体力と行動値の増分があれば回復させる
        if (Hp < afterUnit.HpMax)
        {
            // Hp rises by the growth in max HP rather than being refilled. For example, a max
            // going from 100 to 120 takes Hp 80 to 100. The same rule applies to Ap below.
            Hp = Hp + (afterUnit.HpMax - beforeUnit.HpMax);
        }
        if (Ap < afterUnit.Ap)
        {
            // PominousSign is removed only when Ap moves from zero or less to above zero.
            var beforeZero = Ap <= 0;
            Ap = Ap + (afterUnit.Ap - beforeUnit.Ap);
            var afterZero = Ap <= 0;
            // ハライタ除去判定
            if (beforeZero != afterZero && !afterZero) { Dresser.RemoveDress(DressType.PominousSign); }
        }
        RefleshParameters();
    }
    /// <summary>
    /// 経験値を追加する【同期依存】
    /// </summary>
    public NumberDiffModel<int> AddExp(int exp)
    {
        EarnedExp += exp;
        // When realtime level-up is off, EarnedExp still grows but Unit.exp does not, and a
        // no-change diff at the current level is returned.
        if (!GameRuleManager.Instance.StagePrepare.IsEnableRealtimeLvup) { return new NumberDiffModel<int>(Unit.level, Unit.level); }
        Unit.exp += exp;
        var beforeLevel = Unit.level;
        var afterLevel = UnitTechquestLevelHelper.GetLevelByExp(Unit.exp, Unit.Master.expType, Unit.Master.lvMax);
        var lvDiff = new NumberDiffModel<int>(beforeLevel, afterLevel);
        // LevelUp runs only when the level derived from the new total experience differs from the
        // current one.
        if (lvDiff.HasDiff) { LevelUp(lvDiff); }
        return lvDiff;
    }
    //============================================
    // セーブ＆ロード
    //============================================
    /// <summary>
    /// 書き込む
    /// </summary>
    public void Write(IngameProgress.PlayerUnitPiece piece)
    {
        base.Write(piece);
        var self = this;
        piece.playerUnitId = self.PlayerUnitId;
        piece.earnedExp = self.EarnedExp;
        piece.lv = self.unitWithLv.Lv;
        // Ap and Bp are saved here because the base Write stores only Hp among the stats.
        piece.ap = self.Ap;
        piece.bp = self.Bp;
        piece.usedSActCount = self.UsedSActCount;
    }
    public void Read(IngameProgress.PlayerUnitPiece piece)
    {
        base.Read(piece);
        var self = this;
        self.PlayerUnitId = piece.playerUnitId;
        self.EarnedExp = piece.earnedExp;
        self.Ap = piece.ap;
        self.Bp = piece.bp;
        self.UsedSActCount = piece.usedSActCount;
    }
    /// <summary>
    /// 階段下りの時のHP/AP回復
    /// </summary>
    public void StairsHeal()
    {
        // HPの回復
        if (Hp < unitWithLv.HpMax)
        {
            // The heal is rounded up. For example, HpMax 95 at 10% gives 9.5, which becomes 10,
            // and the result is capped at max HP.
            var add_hp = Mathf.CeilToInt(unitWithLv.HpMax * (SettingManager.Instance.Settings.techquest_StairsHpHealPer / 100.0f));
            Hp = Mathf.Min(unitWithLv.HpMax, (this.Hp + add_hp));
        }
        // APの回復
        if (Ap < unitWithLv.Ap)
        {
            var beforeZero = Ap <= 0;
            var add_ap = Mathf.CeilToInt(unitWithLv.Ap * (SettingManager.Instance.Settings.techquest_StairsApHealPer / 100.0f));
            // Ap uses the same round-up and cap. PominousSign is removed only if Ap leaves zero.
            Ap = Mathf.Min(unitWithLv.Ap, (this.Ap + add_ap));
            var afterZero = Ap <= 0;
            // ハライタ除去判定
            if (beforeZero != afterZero && !afterZero) { Dresser.RemoveDress(DressType.PominousSign); }
        }
        // 再計算
        RefleshParameters();
    }
}
