/*
 * Holds one growth row: a growType and a level together with growth values for HP, AP, attack,
 * defense and evasion. The row has no id field, and growType and level are the same two inputs
 * that BunitMasterModel's wrapper hands to UnitGrowMasterManager.CalcParam.
 */
using Extensions;
using Types;

public class UnitGrowMasterBaseModel
{
    /// <summary>成長タイプ</summary>
    public int          growType                            = default(int);
    /// <summary>ユニットの強さ</summary>
    public int          level                               = default(int);
    /// <summary>HP</summary>
    public int          growHp                              = default(int);
    /// <summary>AP</summary>
    public int          growAp                              = default(int);
    /// <summary>攻撃</summary>
    public int          growAtk                             = default(int);
    /// <summary>防御</summary>
    public int          growDfs                             = default(int);
    /// <summary>回避</summary>
    public int          growAvoidProb                       = default(int);

    public UnitGrowMasterBaseModel()
    {
    }

    public UnitGrowMasterBaseModel(UnitGrowMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Copies all seven int fields, so the copy shares nothing with model.
    /// </summary>
    public virtual void ImportFromBase(UnitGrowMasterBaseModel model)
    {
        growType                        = model.growType;
        level                           = model.level;
        growHp                          = model.growHp;
        // growAp is kept even though BunitMasterModel's wrapper reports Ap as 0 without reading
        // growth data.
        growAp                          = model.growAp;
        growAtk                         = model.growAtk;
        growDfs                         = model.growDfs;
        growAvoidProb                   = model.growAvoidProb;
    }
}
