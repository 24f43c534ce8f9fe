/*
 * Game-side wrapper for an emblem master record; it adds nothing to the base model.
 */
using UnityEngine;



public class EmblemMasterModel : EmblemMasterBaseModel
{
    public EmblemMasterModel(){}

    public EmblemMasterModel(EmblemMasterBaseModel baseModel)
        : base(baseModel)
    {
    }
}
