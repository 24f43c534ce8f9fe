/*
 * Holds one row of star coefficients: an id, a star count and coefficients for HP, AP, attack,
 * defense and skill count. All seven values are ints, so coefficients are whole numbers in
 * storage.
 */
using Extensions;
using Types;

public class UnitStarParamMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>スター数</summary>
    public int          starCnt                             = default(int);
    /// <summary>HP水増し係数</summary>
    public int          hp                                  = default(int);
    /// <summary>AP水増し係数</summary>
    public int          ap                                  = default(int);
    /// <summary>攻撃水増し係数</summary>
    public int          atk                                 = default(int);
    /// <summary>防御水増し係数</summary>
    public int          dfs                                 = default(int);
    /// <summary>スキル水増し係数</summary>
    public int          skillCnt                            = default(int);

    public UnitStarParamMasterBaseModel()
    {
    }

    public UnitStarParamMasterBaseModel(UnitStarParamMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws on the first read; otherwise all seven ints are copied.
    /// </summary>
    public virtual void ImportFromBase(UnitStarParamMasterBaseModel model)
    {
        id                              = model.id;
        starCnt                         = model.starCnt;
        // The coefficients are copied unscaled and are not applied to any stat here.
        hp                              = model.hp;
        ap                              = model.ap;
        atk                             = model.atk;
        dfs                             = model.dfs;
        skillCnt                        = model.skillCnt;
    }
}
