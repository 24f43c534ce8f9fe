/*
 * Holds one level row: a level and ten numbered growth values, one per growth pattern. Patterns
 * are separate fields, so picking one by number means naming the field, and ImportFromBase copies
 * all eleven in order.
 */
using Extensions;
using Types;

public class UnitLevelMasterBaseModel
{
    /// <summary>ユニットの強さ</summary>
    public int          level                               = default(int);
    /// <summary>成長値パターン1</summary>
    public int          grow1                               = default(int);
    /// <summary>成長値パターン2</summary>
    public int          grow2                               = default(int);
    /// <summary>成長値パターン3</summary>
    public int          grow3                               = default(int);
    /// <summary>成長値パターン4</summary>
    public int          grow4                               = default(int);
    /// <summary>成長値パターン5</summary>
    public int          grow5                               = default(int);
    /// <summary>成長値パターン6</summary>
    public int          grow6                               = default(int);
    /// <summary>成長値パターン7</summary>
    public int          grow7                               = default(int);
    /// <summary>成長値パターン8</summary>
    public int          grow8                               = default(int);
    /// <summary>成長値パターン9</summary>
    public int          grow9                               = default(int);
    /// <summary>
    /// grow10 has no summary but belongs to the same series and is copied like the rest.
    /// </summary>
    public int          grow10                              = default(int);

    public UnitLevelMasterBaseModel()
    {
    }

    public UnitLevelMasterBaseModel(UnitLevelMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Copies each int into this instance; a null model throws before any field changes.
    /// </summary>
    public virtual void ImportFromBase(UnitLevelMasterBaseModel model)
    {
        level                           = model.level;
        // grow1 through grow10 are copied without checks, so values need not increase from one
        // level to the next.
        grow1                           = model.grow1;
        grow2                           = model.grow2;
        grow3                           = model.grow3;
        grow4                           = model.grow4;
        grow5                           = model.grow5;
        grow6                           = model.grow6;
        grow7                           = model.grow7;
        grow8                           = model.grow8;
        grow9                           = model.grow9;
        // Adding an eleventh pattern requires both a field and a line here.
        grow10                          = model.grow10;
    }
}
