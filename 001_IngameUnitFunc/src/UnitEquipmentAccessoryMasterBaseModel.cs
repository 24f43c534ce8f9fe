/*
 * Holds, for one unit, how many accessories making its equipment takes; ImportFromBase copies both
 * int fields.
 */
using Extensions;
using Types;

public class UnitEquipmentAccessoryMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          unitId                              = default(int);
    /// <summary>装備製作時に必要なアクセサリーの数</summary>
    public int          equipmentCount                      = default(int);

    public UnitEquipmentAccessoryMasterBaseModel()
    {
    }

    public UnitEquipmentAccessoryMasterBaseModel(UnitEquipmentAccessoryMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitEquipmentAccessoryMasterBaseModel model)
    {
        unitId                          = model.unitId;
        // equipmentCount is copied unchecked, so zero or negative counts pass through.
        equipmentCount                  = model.equipmentCount;
    }
}
