/*
 * Holds one summon row: a pattern id, the type and id of the summoned unit, a level range and an
 * appearance rate, with copying through ImportFromBase.
 */
using Extensions;
using Types;

public class UnitSummonMasterBaseModel
{
    /// <summary>id</summary>
    public int          id                                  = default(int);
    /// <summary>出現のタイプ</summary>
    public int          patternId                           = default(int);
    /// <summary>召喚ユニットタイプ</summary>
    public int          summonsType                         = default(int);
    /// <summary>召喚ユニットId</summary>
    public int          summonsId                           = default(int);
    /// <summary>最小レベル</summary>
    public int          summonsMinLv                        = default(int);
    /// <summary>最大レベル</summary>
    public int          summonsMaxLv                        = default(int);
    /// <summary>出現率</summary>
    public int          summonsRate                         = default(int);

    public UnitSummonMasterBaseModel()
    {
    }

    public UnitSummonMasterBaseModel(UnitSummonMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitSummonMasterBaseModel model)
    {
        id                              = model.id;
        patternId                       = model.patternId;
        summonsType                     = model.summonsType;
        summonsId                       = model.summonsId;
        // summonsMinLv and summonsMaxLv are copied unchecked, so a row with min above max passes
        // through.
        summonsMinLv                    = model.summonsMinLv;
        summonsMaxLv                    = model.summonsMaxLv;
        // summonsRate is a raw int; its scale and how rates within one pattern add up are not
        // fixed by this class.
        summonsRate                     = model.summonsRate;
    }
}
