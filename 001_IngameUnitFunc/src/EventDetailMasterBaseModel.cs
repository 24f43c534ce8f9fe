/*
 * Record of int and string fields plus three nullable times.
 */
using System;

public class EventDetailMasterBaseModel
{
    public int id = 0;
    public int eventType = 0;
    public string title = null;
    public string eventText = null;
    public string rewardText = null;
    public int bannerId = 0;
    public string bannerLink = null;
    public int bannerParam = 0;
    public int priority = 0;
    public string rankings = null;
    public DateTime? startAt = null;
    public DateTime? endAt = null;
    /// <summary>
    /// Nullable like startAt and endAt; nothing here orders the three times.
    /// </summary>
    public DateTime? closeAt = null;

    public EventDetailMasterBaseModel() {}
    public EventDetailMasterBaseModel(EventDetailMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and run from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(EventDetailMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
