using UnityEngine;

public class EffectMasterModel : EffectMasterBaseModel
{
    public EffectMasterModel() {}
    public EffectMasterModel(EffectMasterBaseModel model)
        : base(model)
    {}


    /// <summary>
    /// Loads from under the Effects folder, e.g. path "Hit" gives "Effects/Hit".
    /// </summary>
    public GameObject GetPrefab()
    {
        return GameObjectHelper.GetPrefab("Effects/" + path);
    }
}
