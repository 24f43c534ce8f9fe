/*
 * Holds the abilities equipped by one unit, keyed by unitId: a leader ability id and seven normal
 * ability ids for player use, plus seven ids for enemy use. BunitMasterModel looks these records
 * up by unit id through UnitManager and, when none exists, builds an empty
 * UnitEquipAbilityMasterModel with only unitId set.
 */
using Extensions;
using Types;

public class UnitEquipAbilityMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          unitId                              = default(int);
    /// <summary>特性id リーダーアビリティ</summary>
    public int          leaderAbilityId                     = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability1Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability2Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability3Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability4Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability5Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability6Id                          = default(int);
    /// <summary>特性ID 通常</summary>
    public int          ability7Id                          = default(int);
    /// <summary>敵ユニット用特性id リーダーアビリティ</summary>
    public int          eneAbility1Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility2Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility3Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility4Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility5Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility6Id                       = default(int);
    /// <summary>敵ユニット用特性ID 通常</summary>
    public int          eneAbility7Id                       = default(int);

    public UnitEquipAbilityMasterBaseModel()
    {
    }

    public UnitEquipAbilityMasterBaseModel(UnitEquipAbilityMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Overwrites all sixteen fields; a null model throws on the first read.
    /// </summary>
    public virtual void ImportFromBase(UnitEquipAbilityMasterBaseModel model)
    {
        unitId                          = model.unitId;
        // The player side has its own leaderAbilityId plus seven normal slots, eight ids in all.
        leaderAbilityId                 = model.leaderAbilityId;
        ability1Id                      = model.ability1Id;
        ability2Id                      = model.ability2Id;
        ability3Id                      = model.ability3Id;
        ability4Id                      = model.ability4Id;
        ability5Id                      = model.ability5Id;
        ability6Id                      = model.ability6Id;
        ability7Id                      = model.ability7Id;
        // The enemy side also has seven ids, but by the field summaries its leader sits in
        // eneAbility1Id, leaving eneAbility2Id to eneAbility7Id for normal abilities.
        eneAbility1Id                   = model.eneAbility1Id;
        eneAbility2Id                   = model.eneAbility2Id;
        eneAbility3Id                   = model.eneAbility3Id;
        eneAbility4Id                   = model.eneAbility4Id;
        eneAbility5Id                   = model.eneAbility5Id;
        eneAbility6Id                   = model.eneAbility6Id;
        // Fixed numbered fields mean a new slot needs a field, a line here and a matching change
        // wherever the slots are read.
        eneAbility7Id                   = model.eneAbility7Id;
    }
}
