/*
 * Holds one tileset row, an id, a BGM id and the id of the tileset used for rivers, with copying
 * through ImportFromBase.
 */
using Extensions;
using Types;

public class TilesetMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>BGM_id(BgmMasterテーブルのid)</summary>
    public int          bgmId                               = default(int);
    /// <summary>河用タイルID</summary>
    public int          riverTilesetId                      = default(int);

    public TilesetMasterBaseModel()
    {
    }

    public TilesetMasterBaseModel(TilesetMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Plain field-by-field copy; since all three fields are ints, the result shares nothing with
    /// model.
    /// </summary>
    public virtual void ImportFromBase(TilesetMasterBaseModel model)
    {
        id                              = model.id;
        bgmId                           = model.bgmId;
        riverTilesetId                  = model.riverTilesetId;
    }
}
