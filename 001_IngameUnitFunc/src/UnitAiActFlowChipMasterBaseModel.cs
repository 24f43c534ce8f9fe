/*
 * Holds one action chip of an enemy AI action flow: the flow it belongs to, its position, a
 * relative weight, the function to use and a fallback function.
 */
using Extensions;
using Types;

public class UnitAiActFlowChipMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>UnitAiActFlowMaster.id</summary>
    public int          actFlowId                           = default(int);
    /// <summary>行動チップの並び順</summary>
    public int          sortOrder                           = default(int);
    /// <summary>行動割合、相対比</summary>
    public int          weight                              = default(int);
    /// <summary>敵が使う機能ID</summary>
    public int          funcId                              = default(int);
    /// <summary>代替のEAct機能id funcIdが撃てない場合に使用される</summary>
    public int          altFuncId                           = default(int);

    public UnitAiActFlowChipMasterBaseModel()
    {
    }

    public UnitAiActFlowChipMasterBaseModel(UnitAiActFlowChipMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitAiActFlowChipMasterBaseModel model)
    {
        id                              = model.id;
        actFlowId                       = model.actFlowId;
        // sortOrder is copied as stored; rows are not reordered here, and weight is not normalized
        // against other chips.
        sortOrder                       = model.sortOrder;
        weight                          = model.weight;
        // funcId and altFuncId are both kept; choosing between them is left to the reader.
        funcId                          = model.funcId;
        altFuncId                       = model.altFuncId;
    }
}
