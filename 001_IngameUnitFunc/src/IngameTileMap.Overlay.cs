using System;

public partial class IngameTileMap
{
	/// <summary>
	/// Neighbour order of the around array handed to the overlay rules: above (y - 1), right,
	/// below (y + 1), left. Cells outside the image count as wall.
	/// </summary>
	static readonly Vector2I[] OverlayAroundDirs = new Vector2I[]
	{
		new Vector2I(0, -1),
		new Vector2I(1, 0),
		new Vector2I(0, 1),
		new Vector2I(-1, 0),
	};

	/// <summary>
	/// Builds the layer1 image: river cells pick their river piece from the river and bridge
	/// cells around them, bridges pick their direction, and every other cell gets no tile. The
	/// result holds native ids, -1 where nothing is drawn.
	/// </summary>
	IngameTileImage ConvertBaseTileImage_ToOverlay(IngameTileImage srcImage)
	{
		var image = IngameTileImage.CreateEmpty(srcImage.width, srcImage.height, -1);
		var around = new int[OverlayAroundDirs.Length];

		for (var y = 0; y < srcImage.height; ++y)
		{
			for (var x = 0; x < srcImage.width; ++x)
			{
				for (var i = 0; i < OverlayAroundDirs.Length; ++i)
				{
					var d = OverlayAroundDirs[i];
					around[i] = srcImage.GetTileIdOr(x + d.x, y + d.y, SimpleTileId.Wall);
				}

				switch (srcImage.GetTileIdFast(x, y))
				{
				case SimpleTileId.River:
					RiverUpdate(around, image, x, y);
					break;
				case SimpleTileId.Bridge:
					BridgeUpdate(around, image, x, y);
					break;
				default:
					NoneUpdate(around, image, x, y);
					break;
				}
			}
		}

		ReplaceNativeTileImage(image);
		return image;
	}
}
