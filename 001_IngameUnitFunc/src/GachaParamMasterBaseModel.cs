/*
 * Record of int and string fields with a nullable start and end time, and a copy constructor
 * routed through ImportFromBase.
 */
using System;

public class GachaParamMasterBaseModel
{
    public int id = 0;
    public string gachaTitle = null;
    public DateTime? startAt = null;
    public DateTime? endAt = null;
    public int itemId = 0;
    public int price = 0;
    public int maxCount = 0;
    public int resetDaily = 0;
    public string itemUnit = null;
    public string gachaText = null;
    public string bannerText = null;
    public string lineupText = null;
    public string recommend = null;
    public int bannerId = 0;
    public int partId = 0;

    public GachaParamMasterBaseModel() { }
    /// <summary>
    /// Delegates to ImportFromBase, so a derived override decides what is copied.
    /// </summary>
    public GachaParamMasterBaseModel(GachaParamMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs during base construction, before the derived constructor's body.
    /// </summary>
    public virtual void ImportFromBase(GachaParamMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
