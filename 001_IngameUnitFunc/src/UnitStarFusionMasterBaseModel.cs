/*
 * Holds the star fusion recipe of one unit, keyed by unitId, as eight numbered slots of source
 * unit ids. ImportFromBase copies all nine fields; unfilled slots keep their stored value, 0 with
 * the default initializers.
 */
using Extensions;
using Types;

public class UnitStarFusionMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          unitId                              = default(int);
    /// <summary>原料ユニットID1</summary>
    public int          fusionUnit1                         = default(int);
    /// <summary>原料ユニットID2</summary>
    public int          fusionUnit2                         = default(int);
    /// <summary>原料ユニットID3</summary>
    public int          fusionUnit3                         = default(int);
    /// <summary>原料ユニットID4</summary>
    public int          fusionUnit4                         = default(int);
    /// <summary>原料ユニットID5</summary>
    public int          fusionUnit5                         = default(int);
    /// <summary>原料ユニットID6</summary>
    public int          fusionUnit6                         = default(int);
    /// <summary>原料ユニットID7</summary>
    public int          fusionUnit7                         = default(int);
    /// <summary>原料ユニットID8</summary>
    public int          fusionUnit8                         = default(int);

    public UnitStarFusionMasterBaseModel()
    {
    }

    /// <summary>
    /// Since every field is an int, the copy is fully independent of model.
    /// </summary>
    public UnitStarFusionMasterBaseModel(UnitStarFusionMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(UnitStarFusionMasterBaseModel model)
    {
        unitId                          = model.unitId;
        // The slots carry only ids and no counts, so a unit needed twice takes two slots.
        fusionUnit1                     = model.fusionUnit1;
        fusionUnit2                     = model.fusionUnit2;
        fusionUnit3                     = model.fusionUnit3;
        fusionUnit4                     = model.fusionUnit4;
        fusionUnit5                     = model.fusionUnit5;
        fusionUnit6                     = model.fusionUnit6;
        fusionUnit7                     = model.fusionUnit7;
        // Slot 8 is the last; a ninth source needs a new field and a new line here.
        fusionUnit8                     = model.fusionUnit8;
    }
}
