using System.Collections.Generic;

/// <summary>
/// A tileset: its tile maps are named after the ids ("tile_001", "river_tile_001"), and its
/// alternate tiles come from m_tileset_alt_tiles.
/// </summary>
public class TilesetMasterModel : TilesetMasterBaseModel
{
	static readonly IList<TilesetAltTileMasterModel> NoAltTiles = new List<TilesetAltTileMasterModel>();

	public TilesetMasterModel()
	{
	}

	public TilesetMasterModel(TilesetMasterBaseModel baseModel) : base(baseModel)
	{
	}

	/// <summary>Tile map of the floor, e.g. id 1 gives "tile_001".</summary>
	public string TilesetName { get { return string.Format("tile_{0:D3}", id); } }

	/// <summary>Tile map of the rivers, e.g. riverTilesetId 1 gives "river_tile_001".</summary>
	public string RiverTilesetName { get { return string.Format("river_tile_{0:D3}", riverTilesetId); } }

	/// <summary>The alternate tiles of this tileset; none when it has no entry.</summary>
	public IList<TilesetAltTileMasterModel> AltTiles
	{
		get
		{
			IList<TilesetAltTileMasterModel> altTiles;
			var masters = SingletonMonoBehaviour<MasterManager>.Instance.TilesetAltTileMasters;
			return masters != null && masters.TryGetValue(id, out altTiles) ? altTiles : NoAltTiles;
		}
	}
}
