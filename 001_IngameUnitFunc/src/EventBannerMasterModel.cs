/*
 * Game-side wrapper for an event banner master record; it adds nothing to the base model.
 */
using UnityEngine;

public class EventBannerMasterModel : EventBannerMasterBaseModel
{
    public EventBannerMasterModel() {}

    public EventBannerMasterModel(EventBannerMasterBaseModel baseModel)
        : base(baseModel)
    {
    }
}
