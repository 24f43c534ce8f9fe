/*
 * Holds one accessory row owned by a unit: name and text, the owning unitId, an accessory type, a
 * level range with the values at its two ends, and purchase and sale coin amounts. ImportFromBase
 * copies all eleven fields.
 */
using Extensions;
using Types;

public class UnitAccessoryMasterBaseModel
{
    /// <summary>id</summary>
    public int          id                                  = default(int);
    /// <summary>アクセサリ名</summary>
    public string       name                                = default(string);
    /// <summary>アクセサリ説明</summary>
    public string       note                                = default(string);
    /// <summary>UnitMasterのid</summary>
    public int          unitId                              = default(int);
    /// <summary>アクセサリータイプ</summary>
    public int          accessoryType                       = default(int);
    /// <summary>消費レベルMIN</summary>
    public int          lvMin                               = default(int);
    /// <summary>消費レベルMAX</summary>
    public int          lvMax                               = default(int);
    /// <summary>Lv1での数値</summary>
    public int          stateValueMin                       = default(int);
    /// <summary>LvMaxでの数値</summary>
    public int          stateValueMax                       = default(int);
    /// <summary>素材購入コイン</summary>
    public int          cost                                = default(int);
    /// <summary>売却コイン</summary>
    public int          saleCoin                            = default(int);

    public UnitAccessoryMasterBaseModel()
    {
    }

    public UnitAccessoryMasterBaseModel(UnitAccessoryMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitAccessoryMasterBaseModel model)
    {
        id                              = model.id;
        name                            = model.name;
        note                            = model.note;
        unitId                          = model.unitId;
        accessoryType                   = model.accessoryType;
        lvMin                           = model.lvMin;
        // lvMin and lvMax bound the level range; nothing here checks that lvMin is not above
        // lvMax.
        lvMax                           = model.lvMax;
        stateValueMin                   = model.stateValueMin;
        // The row stores only the values at the two ends of the level range; no value in between
        // is computed by this class.
        stateValueMax                   = model.stateValueMax;
        cost                            = model.cost;
        // Both coin fields are plain ints copied unchanged; no sign or range is enforced.
        saleCoin                        = model.saleCoin;
    }
}
