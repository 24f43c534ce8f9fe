/*
 * Holds one trap row: display name and effect text, stealth type, flags for single use and
 * blocking, durability as hp and dfs, the id of an action usable on it, and an image name for
 * asset lookup. ImportFromBase copies all eleven fields, with both flags kept as ints.
 */
using Extensions;
using Types;

public class TrapMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>トラップのレベル　未使用</summary>
    public int          lv                                  = default(int);
    /// <summary>表示用トラップ名</summary>
    public string       name                                = default(string);
    /// <summary>表示用トラップ効果名</summary>
    public string       note                                = default(string);
    /// <summary>対魔物隠密タイプ types.StealthType
    /// </summary>
    public int          stealthType                         = default(int);
    /// <summary>使い捨てか true/false</summary>
    public int          isOneShot                           = default(int);
    /// <summary>その上で使える行動。FuncMasterId, ゆりかごならゆりかご行動とか</summary>
    public int          rideFuncId                          = default(int);
    /// <summary>単発とかで進めなくする設定</summary>
    public int          isObstacle                          = default(int);
    /// <summary>HP</summary>
    public int          hp                                  = default(int);
    /// <summary>防御力</summary>
    public int          dfs                                 = default(int);
    /// <summary>アセット参照の時に使います</summary>
    public string       trapImageName                       = default(string);

    public TrapMasterBaseModel()
    {
    }

    public TrapMasterBaseModel(TrapMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws NullReferenceException at the first field read, before any field of this
    /// instance changes.
    /// </summary>
    public virtual void ImportFromBase(TrapMasterBaseModel model)
    {
        id                              = model.id;
        lv                              = model.lv;
        name                            = model.name;
        note                            = model.note;
        // stealthType is copied as a raw number; no cast or range check against types.StealthType
        // happens here.
        stealthType                     = model.stealthType;
        // The flag columns are ints, and the copy does not normalize them to 0 or 1.
        isOneShot                       = model.isOneShot;
        rideFuncId                      = model.rideFuncId;
        isObstacle                      = model.isObstacle;
        hp                              = model.hp;
        dfs                             = model.dfs;
        // trapImageName is shared by reference with model; strings are immutable, so neither side
        // can alter the other's text.
        trapImageName                   = model.trapImageName;
    }
}
