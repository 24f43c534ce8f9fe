using UnityEngine;

/// <summary>
/// A read-only contract for one unit action (action magic). Probability fields such as HitProb run
/// from 0 to 100. Targets are picked with type/value condition pairs: FirstFindCond* for the first
/// pick and RepeatFindCond* for later picks. ChainFunc points to a follow-up action of the same
/// shape, so a chain is walked through this interface. Per its doc, ChainType gives the percentage
/// of the previous power that carries over. AtkRangePos tells range masters apart when there are
/// several.
/// </summary>
public interface IUnitFuncModel
{
    /// <summary>
    /// アクション魔法の射程
    /// </summary>
    UnitAtkRangeMasterModel AtkRange { get; }

    /// <summary>
    /// ID
    /// </summary>
    int Id { get; }

    /// <summary>
    /// アクション種別ID
    /// </summary>
    int ActTypeId { get; }

    /// <summary>
    /// 消費AP、基礎
    /// </summary>
    int BaseNeedAp { get; }

    /// <summary>
    /// 再使用待ちターン
    /// </summary>
    int CoolTime { get; }

    /// <summary>
    /// 発動時演出ID
    /// </summary>
    int StartEffectId { get; }

    /// <summary>
    /// 対象ヒット時演出ID
    /// </summary>
    int HitEffectId { get; }

    /// <summary>
    /// 効果内容種別
    /// </summary>
    int FuncType { get; }

    /// <summary>
    /// サブ効果種別
    /// </summary>
    int FuncSubType { get; }

    /// <summary>
    /// 対象数値種別
    /// </summary>
    int GainRelationType { get; }

    /// <summary>
    /// 対象数値
    /// </summary>
    int Gain { get; }

    /// <summary>
    /// ヒット確率(0-100)
    /// </summary>
    int HitProb { get; }

    /// <summary>
    /// 回避を無視するかどうか
    /// </summary>
    bool IsIgnoreAvoid { get; }

    /// <summary>
    /// 防御力を無視するかどうか
    /// </summary>
    bool IsIgnoreDfs { get; }

    /// <summary>
    /// 同一ターゲットに対して何回ダメージ処理をするか
    /// </summary>
    int RepeatTime { get; }

    /// <summary>
    /// 命中までに必要なターン数
    /// </summary>
    int NeedTurn { get; }

    /// <summary>
    /// パラメータ値1
    /// </summary>
    int Prm1 { get; }

    /// <summary>
    /// パラメータ値2
    /// </summary>
    int Prm2 { get; }

    /// <summary>
    /// パラメータ値3
    /// </summary>
    int Prm3 { get; }

    /// <summary>
    /// パラメータ値4
    /// </summary>
    int Prm4 { get; }

    /// <summary>
    /// バトルに影響を及ぼすdressの効果持続時間タイプ
    /// </summary>
    int DressDurationType { get; }

    /// <summary>
    /// ドレスの効果持続時間
    /// </summary>
    int DressDurationValue { get; }

    /// <summary>
    /// 属性ID
    /// </summary>
    int ElemId { get; }

    /// <summary>
    /// ダメージ処理対象範囲の形
    /// </summary>
    UnitFuncConst.DamageShape DamageShape { get; }

    /// <summary>
    /// 範囲マスターが複数ある場合に識別して抽選するための方位
    /// </summary>
    string AtkRangePos { get; }

    /// <summary>
    /// アクション魔法発動範囲のビットマスク
    /// </summary>
    int AtkRangeMask { get; }


    /// <summary>
    /// 1回目ターゲット抽出条件１項目
    /// </summary>
    int FirstFindCond1Type { get; }

    /// <summary>
    /// 1回目ターゲット抽出条件１値
    /// </summary>
    int FirstFindCond1Value { get; }

    /// <summary>
    /// 1回目ターゲット抽出条件２項目
    /// </summary>
    int FirstFindCond2Type { get; }

    /// <summary>
    /// 1回目ターゲット抽出条件２値
    /// </summary>
    int FirstFindCond2Value { get; }

    /// <summary>
    /// 2回目以降ターゲット抽出条件1項目
    /// </summary>
    int RepeatFindCond1Type { get; }

    /// <summary>
    /// 2回目以降ターゲット抽出条件1値
    /// </summary>
    int RepeatFindCond1Value { get; }

    /// <summary>
    /// 2回目以降ターゲット抽出条件2項目
    /// </summary>
    int RepeatFindCond2Type { get; }

    /// <summary>
    /// 2回目以降ターゲット抽出条件2値
    /// </summary>
    int RepeatFindCond2Value { get; }

    /// <summary>
    /// 追加発動処理ユニットアクションマスタ
    /// </summary>
    IUnitFuncModel ChainFunc { get; }

    /// <summary>
    /// 次ユニットアクション情報の種別（威力は前回の情報値の何パーセントを引き継ぐかを示す）
    /// </summary>
    int ChainType { get; }
}
