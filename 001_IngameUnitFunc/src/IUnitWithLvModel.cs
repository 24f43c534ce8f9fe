using System;

/// <summary>
/// Stats of one unit at a fixed level and star count.
/// </summary>
public interface IUnitWithLvModel
{
    /// <summary>
    /// Returns a model for the same unit at the given level and star count. Use it instead of
    /// changing Lv or StarCnt in place, since both are read-only.
    /// </summary>
    IUnitWithLvModel GetWithLv(int lv, int starCnt);

    //ユニットＩＤ
    int UnitId { get; }

    //  ユニット名
    string Name { get; }

    //  ユニットＬｖ
    int Lv { get; }

    //  ユニット最大Ｌｖ
    int LvMax { get; }

    /// <summary>
    /// HP最大値
    /// </summary>
    int HpMax { get; }

    /// <summary>
    /// 現在のHP値
    /// </summary>
    int Hp { get; }

    //  アクションＰ
    int Ap { get; }

    //  攻撃力
    int Atk { get; }

    //  防御力
    int Dfs { get; }

    // 回避率(0-100)
    int AvoidProb { get; }

    // ドレス枠数
    int DressCap { get; }

    // HP枠増加数値
    int HpLimitOverCap { get; }

    // ドレス効果による追加ヒット率
    int ExtraHitProb { get; }

    // ドレス効果による攻撃回数増加値
    int ExtraRepeatTime { get; }

    //  属性ＩＤ
    Types.ElementType ElemId { get; }

    //  星の数 // ユニット覚醒のために使用
    int StarCnt { get; }

    //  補正リスト
    UnitDamageRevMap DamageRevMap { get; }

    //属性防御 
    UnitElemDamageRevMap ElemDfsDamageRevMap { get; }

    //属性攻撃補正
    UnitElemDamageRevMap ElemAtkDamageRevMap { get; }

    // 属性攻撃補正用のLv 
    [Obsolete("廃止する")]
    int AtkElemLv { get; }

    // 属性防御補正用のLv
    [Obsolete("廃止する")]
    int DfsElemLv { get; }

    // ＮアクションＩＤ配列
    UnitActMasterModel[] NActs { get; }

    // ＳアクションＩＤ配列
    UnitActMasterModel[] SActs { get; }

    // グリッドサイズ
    Vector2I GridSize { get; }

    int AiId { get; }
    int RadarSize { get; }

    // 出現するトリガーの種類
    UnitSpawnTriggerType SpawnTriggerType { get; }

    /// <summary>
    /// リーダースキル
    /// </summary>
    UnitAbilityMasterModel LeaderAbility { get; }

    /// <summary>
    /// リーダースキル以外のスキル
    /// </summary>
    UnitAbilityMasterModel[] Abilities { get; }

    /// <summary>
    /// Turns an action's BaseNeedAp into the AP this unit actually pays.
    /// </summary>
    int CalcNeedAp(int baseNeedAp);
}
