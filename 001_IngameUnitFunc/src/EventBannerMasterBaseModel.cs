/*
 * Record of int banner fields and a nullable start and end time, with a default constructor and a
 * copy constructor.
 */
using System;

public class EventBannerMasterBaseModel
{
    public int id = 0;
    public int bannerId = 0;
    public string bannerLink = null;
    public int bannerParam = 0;
    public int priority = 0;
    public DateTime? startAt = null;
    public DateTime? endAt = null;

    public EventBannerMasterBaseModel() {}
    /// <summary>
    /// Copies through ImportFromBase, so an override changes this constructor's result.
    /// </summary>
    public EventBannerMasterBaseModel(EventBannerMasterBaseModel model) { ImportFromBase(model); }
    
    public virtual void ImportFromBase(EventBannerMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
