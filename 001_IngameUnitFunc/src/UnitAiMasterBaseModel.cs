/*
 * Holds only the id of an enemy AI; the judge flow chips point back to it through their aiId
 * field.
 */
using Extensions;
using Types;

public class UnitAiMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);

    public UnitAiMasterBaseModel()
    {
    }

    public UnitAiMasterBaseModel(UnitAiMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitAiMasterBaseModel model)
    {
        id                              = model.id;
    }
}
