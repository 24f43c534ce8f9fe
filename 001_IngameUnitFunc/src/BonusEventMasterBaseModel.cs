/*
 * Record of int fields with a nullable start and end time, copied through the virtual
 * ImportFromBase.
 */
using System;

public class BonusEventMasterBaseModel
{
    public int id = 0;
    public int target = 0;
    public int subTarget = 0;
    public int bonusType = 0;
    public int bonusMag = 0;
    public DateTime? startAt = null;
    public DateTime? endAt = null;
    public int week = 0;

    public BonusEventMasterBaseModel() {}
    /// <summary>
    /// Copies through ImportFromBase, so an override changes what this constructor copies.
    /// </summary>
    public BonusEventMasterBaseModel(BonusEventMasterBaseModel model) { ImportFromBase(model); }
    
    public virtual void ImportFromBase(BonusEventMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
