/*
 * Holds the drop table of one enemy unit, keyed by unitId rather than an id field: four slots each
 * giving a dropped unit id, a count and a probability, experience and coin amounts, and a separate
 * experience value and single drop for technical quests. ImportFromBase copies all nineteen fields
 * in declaration order.
 */
using Extensions;
using Types;

public class UnitDropMasterBaseModel
{
    /// <summary>固有ID。敵ユニットのUnitMasterのid。HpMax=0のマスタはテクニカルクエスト用</summary>
    public int          unitId                              = default(int);
    /// <summary>ドロップするユニットのid1</summary>
    public int          drop1UnitId                         = default(int);
    /// <summary>そのユニットのドロップ個数1</summary>
    public int          drop1Count                          = default(int);
    /// <summary>ドロップする確率1</summary>
    public int          drop1Prob                           = default(int);
    /// <summary>ドロップするユニットのid2</summary>
    public int          drop2UnitId                         = default(int);
    /// <summary>そのユニットのドロップ個数2</summary>
    public int          drop2Count                          = default(int);
    /// <summary>ドロップする確率2</summary>
    public int          drop2Prob                           = default(int);
    /// <summary>ドロップするユニットのid3</summary>
    public int          drop3UnitId                         = default(int);
    /// <summary>そのユニットのドロップ個数3</summary>
    public int          drop3Count                          = default(int);
    /// <summary>ドロップする確率3</summary>
    public int          drop3Prob                           = default(int);
    /// <summary>ドロップするユニットのid4</summary>
    public int          drop4UnitId                         = default(int);
    /// <summary>そのユニットのドロップ個数4</summary>
    public int          drop4Count                          = default(int);
    /// <summary>ドロップする確率4</summary>
    public int          drop4Prob                           = default(int);
    /// <summary>ドロップ経験値(実装されているのか不明)</summary>
    public int          dropExp                             = default(int);
    /// <summary>ドロップコイン(実装されているのか不明)</summary>
    public int          dropCoin                            = default(int);
    /// <summary>テクニカルクエストで得られる経験値</summary>
    public int          techquestExp                        = default(int);
    /// <summary>テクニカルクエストでドロップするユニットのid</summary>
    public int          techquestDropId                     = default(int);
    /// <summary>テクニカルクエストでのそのユニットのドロップ個数</summary>
    public int          techquestDropCount                  = default(int);
    /// <summary>テクニカルクエストでのドロップする確率</summary>
    public int          techquestDropProb                   = default(int);

    public UnitDropMasterBaseModel()
    {
    }

    /// <summary>
    /// Builds a separate copy; every field is an int, so later changes to model do not reach it.
    /// </summary>
    public UnitDropMasterBaseModel(UnitDropMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws NullReferenceException on the first read, before any field here is
    /// overwritten.
    /// </summary>
    public virtual void ImportFromBase(UnitDropMasterBaseModel model)
    {
        unitId                          = model.unitId;
        // Each slot is a triple of id, count and probability that only makes sense as a whole;
        // slot 1 is drop1UnitId, drop1Count and drop1Prob.
        drop1UnitId                     = model.drop1UnitId;
        drop1Count                      = model.drop1Count;
        drop1Prob                       = model.drop1Prob;
        drop2UnitId                     = model.drop2UnitId;
        drop2Count                      = model.drop2Count;
        drop2Prob                       = model.drop2Prob;
        drop3UnitId                     = model.drop3UnitId;
        drop3Count                      = model.drop3Count;
        drop3Prob                       = model.drop3Prob;
        // The slots are fixed fields, so a fifth slot would need three new fields and three new
        // lines here.
        drop4UnitId                     = model.drop4UnitId;
        drop4Count                      = model.drop4Count;
        drop4Prob                       = model.drop4Prob;
        dropExp                         = model.dropExp;
        dropCoin                        = model.dropCoin;
        // The technical quest values form one more id, count and probability triple plus its own
        // experience, separate from the four normal slots.
        techquestExp                    = model.techquestExp;
        techquestDropId                 = model.techquestDropId;
        techquestDropCount              = model.techquestDropCount;
        // Probabilities are copied as raw ints; their scale is not fixed by this class.
        techquestDropProb               = model.techquestDropProb;
    }
}
