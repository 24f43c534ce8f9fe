/*
 * Holds one evolution recipe keyed by recipeId: the resulting unit, an ancestor unit id used only
 * for knowing the recipe, and up to four material units, each with a required count.
 */
using Extensions;
using Types;

public class UnitEvoMasterBaseModel
{
    /// <summary>固有ID。Evolveは転生時に使うので変わるかも</summary>
    public int          recipeId                            = default(int);
    /// <summary>ユニットの固有IDunitsテーブル</summary>
    public int          unitId                              = default(int);
    /// <summary>レシピを知っているためだけのユニットid</summary>
    public int          ancestor                            = default(int);
    /// <summary>生贄が必要なユニットの固有ID1</summary>
    public int          evoMaterial1                        = default(int);
    /// <summary>生贄が必要なユニットの固有ID1数</summary>
    public int          evoMaterialCount1                   = default(int);
    /// <summary>生贄が必要なユニットの固有ID2</summary>
    public int          evoMaterial2                        = default(int);
    /// <summary>生贄が必要なユニットの固有ID2数</summary>
    public int          evoMaterialCount2                   = default(int);
    /// <summary>生贄が必要なユニットの固有ID3</summary>
    public int          evoMaterial3                        = default(int);
    /// <summary>生贄が必要なユニットの固有ID3数</summary>
    public int          evoMaterialCount3                   = default(int);
    /// <summary>生贄が必要なユニットの固有ID4</summary>
    public int          evoMaterial4                        = default(int);
    /// <summary>生贄が必要なユニットの固有ID4数</summary>
    public int          evoMaterialCount4                   = default(int);

    public UnitEvoMasterBaseModel()
    {
    }

    public UnitEvoMasterBaseModel(UnitEvoMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Copies all eleven int fields, so the new object shares no state with model.
    /// </summary>
    public virtual void ImportFromBase(UnitEvoMasterBaseModel model)
    {
        recipeId                        = model.recipeId;
        unitId                          = model.unitId;
        ancestor                        = model.ancestor;
        // Each material is an id and count pair; evoMaterial1 goes with evoMaterialCount1, and so
        // on up to 4.
        evoMaterial1                    = model.evoMaterial1;
        evoMaterialCount1               = model.evoMaterialCount1;
        evoMaterial2                    = model.evoMaterial2;
        evoMaterialCount2               = model.evoMaterialCount2;
        evoMaterial3                    = model.evoMaterial3;
        evoMaterialCount3               = model.evoMaterialCount3;
        evoMaterial4                    = model.evoMaterial4;
        // Unused pairs keep whatever the source holds, which with the default initializers is 0
        // for both id and count.
        evoMaterialCount4               = model.evoMaterialCount4;
    }
}
