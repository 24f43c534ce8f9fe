/*
 * Holds one alternate-tile row linking a tileset to a replacement tile asset name, the replacement
 * timing as a raw int, and one parameter for it.
 */
using Extensions;
using Types;

public class TilesetAltTileMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>本体のTilesetMaster.id</summary>
    public int          tilesetId                           = default(int);
    /// <summary>置き換極めるTileAsset名</summary>
    public string       altTileName                         = default(string);
    /// <summary>置きかえるタイミング types.TilesetReplaceType
    /// </summary>
    public int          replaceType                         = default(int);
    /// <summary>置き換えに必要なパラメータ</summary>
    public int          prm1                                = default(int);

    public TilesetAltTileMasterBaseModel()
    {
    }

    public TilesetAltTileMasterBaseModel(TilesetAltTileMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Copies each of the five fields; replaceType stays an int and is not checked against
    /// types.TilesetReplaceType.
    /// </summary>
    public virtual void ImportFromBase(TilesetAltTileMasterBaseModel model)
    {
        id                              = model.id;
        tilesetId                       = model.tilesetId;
        altTileName                     = model.altTileName;
        replaceType                     = model.replaceType;
        // prm1 is copied as a plain int, and altTileName shares its string reference with model.
        prm1                            = model.prm1;
    }
}
