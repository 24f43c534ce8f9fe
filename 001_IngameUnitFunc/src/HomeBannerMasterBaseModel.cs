/*
 * Record of int banner fields and a nullable start and end time, with a default constructor and a
 * copy constructor.
 */
using System;

public class HomeBannerMasterBaseModel
{
    public int id = 0;
    public int bannerId = 0;
    public string bannerLink = null;
    public int bannerParam = 0;
    public DateTime? startAt = null;
    public DateTime? endAt = null;
    public int week = 0;

    public HomeBannerMasterBaseModel() { }
    /// <summary>
    /// Copies through ImportFromBase, so an override changes what this constructor copies.
    /// </summary>
    public HomeBannerMasterBaseModel(HomeBannerMasterBaseModel model) { ImportFromBase(model); }
    
    public virtual void ImportFromBase(HomeBannerMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
