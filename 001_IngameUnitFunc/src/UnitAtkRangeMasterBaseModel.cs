/*
 * Holds one attack range row: an image id for display, range positions and target flags as
 * strings, and a spread type as an int. The same four columns after id also appear on the unit
 * function master.
 */
using Extensions;
using Types;

public class UnitAtkRangeMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>攻撃範囲表示用画像ID</summary>
    public int          atkRangeImageId                     = default(int);
    /// <summary>攻撃範囲位置情報</summary>
    public string       atkRangePos                         = default(string);
    /// <summary>攻撃範囲ターゲット指定情報</summary>
    public string       atkRangeFlag                        = default(string);
    /// <summary>4分木考慮タイプ</summary>
    public int          atkRangeSpreadType                  = default(int);

    public UnitAtkRangeMasterBaseModel()
    {
    }

    public UnitAtkRangeMasterBaseModel(UnitAtkRangeMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitAtkRangeMasterBaseModel model)
    {
        id                              = model.id;
        atkRangeImageId                 = model.atkRangeImageId;
        // atkRangePos and atkRangeFlag are kept as unparsed strings; their format is handled by
        // whatever reads them.
        atkRangePos                     = model.atkRangePos;
        atkRangeFlag                    = model.atkRangeFlag;
        atkRangeSpreadType              = model.atkRangeSpreadType;
    }
}
