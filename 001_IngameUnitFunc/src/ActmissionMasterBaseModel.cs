/*
 * Holds one record of int, string and nullable DateTime fields, and can copy another record
 * through ImportFromBase.
 */
using System;

public class ActmissionMasterBaseModel
{
    public int id = 0;
    public int actmissionCategoryId = 0;
    public string name = null;
    public string note = null;
    public int itemId = 0;
    public int itemCnt = 0;
    /// <summary>
    /// Nullable, so an unset time stays null rather than DateTime.MinValue.
    /// </summary>
    public DateTime? openAt = null;
    public DateTime? closeAt = null;

    public ActmissionMasterBaseModel() {}
    public ActmissionMasterBaseModel(ActmissionMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(ActmissionMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
