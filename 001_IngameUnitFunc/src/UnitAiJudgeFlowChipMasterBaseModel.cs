/*
 * Holds one condition chip of an enemy AI judge flow: the owning AI id, an indent depth that nests
 * chips, a condition type with two parameters, and the id of an action flow.
 */
using Extensions;
using Types;

public class UnitAiJudgeFlowChipMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>UnitAiMaster.id</summary>
    public int          aiId                                = default(int);
    /// <summary>フローチップのインデント深度 0から</summary>
    public int          indent                              = default(int);
    /// <summary>条件タイプ types.UnitAiJudgeType</summary>
    public int          condType                            = default(int);
    /// <summary>param1</summary>
    public int          prm1                                = default(int);
    /// <summary>param2</summary>
    public int          prm2                                = default(int);
    /// <summary>ActFlow.id</summary>
    public int          actFlowId                           = default(int);

    public UnitAiJudgeFlowChipMasterBaseModel()
    {
    }

    public UnitAiJudgeFlowChipMasterBaseModel(UnitAiJudgeFlowChipMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitAiJudgeFlowChipMasterBaseModel model)
    {
        id                              = model.id;
        aiId                            = model.aiId;
        // indent is a plain int starting at 0; nothing here checks that depths nest consistently.
        indent                          = model.indent;
        // condType stays the raw number of types.UnitAiJudgeType, and prm1 and prm2 are copied
        // without interpretation.
        condType                        = model.condType;
        prm1                            = model.prm1;
        prm2                            = model.prm2;
        // actFlowId carries the same kind of id that the action flow chip rows hold in their own
        // actFlowId field, which is how a judge chip reaches its action chips.
        actFlowId                       = model.actFlowId;
    }
}
