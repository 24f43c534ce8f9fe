/*
 * Holds one theater story row: a title, its category and order within that category, a group, a
 * play-limit flag and a start condition made of a trigger type with three parameters.
 * ImportFromBase copies all ten fields into this instance.
 */
using Extensions;
using Types;

public class TheaterStoryMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>タイトル</summary>
    public string       title                               = default(string);
    /// <summary>カテゴリ</summary>
    public int          scenarioCategory                    = default(int);
    /// <summary>カテゴリ内順</summary>
    public int          scenarioSortValue                   = default(int);
    /// <summary>ストーリーのグループ</summary>
    public int          groupId                             = default(int);
    /// <summary>一定条件でのみ遊べるか(0:何度も可,1:記憶が更新されると見れなくなる)</summary>
    public int          isOnce                              = default(int);
    /// <summary>開始条件タイプ</summary>
    public int          triggerType                         = default(int);
    /// <summary>開始条件選出パラメータ1</summary>
    public int          triggerPrm1                         = default(int);
    /// <summary>開始条件選出パラメータ2</summary>
    public int          triggerPrm2                         = default(int);
    /// <summary>開始条件選出パラメータ3</summary>
    public int          triggerPrm3                         = default(int);

    public TheaterStoryMasterBaseModel()
    {
    }

    /// <summary>
    /// Calls the virtual ImportFromBase, so an override runs before the subclass constructor body.
    /// </summary>
    public TheaterStoryMasterBaseModel(TheaterStoryMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Overwrites every field from model; a null model throws NullReferenceException on the first
    /// read.
    /// </summary>
    public virtual void ImportFromBase(TheaterStoryMasterBaseModel model)
    {
        id                              = model.id;
        title                           = model.title;
        scenarioCategory                = model.scenarioCategory;
        scenarioSortValue               = model.scenarioSortValue;
        groupId                         = model.groupId;
        // Kept as an int flag; values other than the documented 0 and 1 are copied unchecked.
        isOnce                          = model.isOnce;
        triggerType                     = model.triggerType;
        // The three trigger parameters are copied without interpretation; nothing here reads
        // triggerType to give them meaning.
        triggerPrm1                     = model.triggerPrm1;
        triggerPrm2                     = model.triggerPrm2;
        triggerPrm3                     = model.triggerPrm3;
    }
}
