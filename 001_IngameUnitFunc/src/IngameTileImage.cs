using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A width by height grid of tile ids, stored row-major in tiles (index y * width + x). The
/// generators write simple tile ids (0 wall, 1 plane, 2 stair, 3 river, 4 bridge, 5 close
/// trigger); IngameTileMap converts them into rich and then native ids in images of its own.
/// </summary>
public class IngameTileImage
{
	/// <summary>
	/// Preset values up to this one are tile ids. Larger values are trap ids that stand on plane.
	/// </summary>
	public const int MaxSimpleTileId = 5;

	public int width { get; private set; }
	public int height { get; private set; }
	public List<int> tiles { get; private set; }

	IngameTileImage(int _width, int _height, int fill)
	{
		width = Math.Max(0, _width);
		height = Math.Max(0, _height);
		tiles = new List<int>(width * height);
		for (var i = width * height; 0 < i; --i)
		{
			tiles.Add(fill);
		}
	}

	public static IngameTileImage CreateEmpty(int width, int height, int fill = 0)
	{
		return new IngameTileImage(width, height, fill);
	}

	/// <summary>
	/// Dimension 0 is y and dimension 1 is x, as the blocks write their grids.
	/// </summary>
	public static IngameTileImage Create(byte[,] src)
	{
		var image = new IngameTileImage(src.GetLength(1), src.GetLength(0), 0);
		for (var y = 0; y < image.height; ++y)
		{
			for (var x = 0; x < image.width; ++x)
			{
				image.SetTileIdFast(x, y, src[y, x]);
			}
		}
		return image;
	}

	/// <summary>
	/// Rows may differ in length: the width is the longest row, and missing cells stay wall.
	/// A value above MaxSimpleTileId becomes plane, and onTrap gets its position and the value as
	/// a trap id.
	/// </summary>
	public static IngameTileImage Create(int[][] mapping, Action<int, int, int> onTrap)
	{
		var w = 0;
		foreach (var row in mapping)
		{
			w = Math.Max(w, row.Length);
		}
		var image = new IngameTileImage(w, mapping.Length, 0);
		for (var y = 0; y < mapping.Length; ++y)
		{
			var row = mapping[y];
			for (var x = 0; x < row.Length; ++x)
			{
				var v = row[x];
				if (v > MaxSimpleTileId)
				{
					image.SetTileIdFast(x, y, 1);
					if (onTrap != null)
					{
						onTrap(x, y, v);
					}
				}
				else
				{
					image.SetTileIdFast(x, y, Math.Max(0, v));
				}
			}
		}
		return image;
	}

	public bool IsInside(int x, int y)
	{
		return 0 <= x && x < width && 0 <= y && y < height;
	}

	/// <summary>
	/// -1 outside the image.
	/// </summary>
	public int GetTileId(int x, int y)
	{
		return GetTileIdOr(x, y, -1);
	}

	public int GetTileIdOr(int x, int y, int defaultId)
	{
		return IsInside(x, y) ? tiles[y * width + x] : defaultId;
	}

	/// <summary>
	/// No range check: the caller keeps x and y inside.
	/// </summary>
	public int GetTileIdFast(int x, int y)
	{
		return tiles[y * width + x];
	}

	/// <summary>
	/// Writes outside the image are ignored, so neighbour rules may write at x - 1 or y - 1.
	/// </summary>
	public void SetTileId(int x, int y, int id)
	{
		if (IsInside(x, y))
		{
			tiles[y * width + x] = id;
		}
	}

	public void SetTileIdFast(int x, int y, int id)
	{
		tiles[y * width + x] = id;
	}

	/// <summary>
	/// Copies src with its (0,0) at (x,y). Cells falling outside this image are dropped.
	/// </summary>
	public void DrawImage(int x, int y, IngameTileImage src)
	{
		if (src == null)
		{
			return;
		}
		for (var sy = 0; sy < src.height; ++sy)
		{
			for (var sx = 0; sx < src.width; ++sx)
			{
				SetTileId(x + sx, y + sy, src.GetTileIdFast(sx, sy));
			}
		}
	}

	/// <summary>
	/// Walks the source cells inside both srcArea and srcClip. The clip's corner lands on destPos,
	/// and draw gets (destX, destY, srcX, srcY) for every cell whose destination is inside
	/// destArea.
	/// </summary>
	public static void DrawImage(Rect destArea, Rect srcArea, Rect srcClip, Vector2 destPos, Action<int, int, int, int> draw)
	{
		DrawImage(destArea, srcArea, srcClip, Mathf.RoundToInt(destPos.x), Mathf.RoundToInt(destPos.y), draw);
	}

	public static void DrawImage(Rect destArea, Rect srcArea, Rect srcClip, Vector2I destPos, Action<int, int, int, int> draw)
	{
		DrawImage(destArea, srcArea, srcClip, destPos.x, destPos.y, draw);
	}

	static void DrawImage(Rect destArea, Rect srcArea, Rect srcClip, int destX, int destY, Action<int, int, int, int> draw)
	{
		int dx0 = Mathf.RoundToInt(destArea.x), dy0 = Mathf.RoundToInt(destArea.y);
		int dx1 = dx0 + Mathf.RoundToInt(destArea.width), dy1 = dy0 + Mathf.RoundToInt(destArea.height);
		int cx = Mathf.RoundToInt(srcClip.x), cy = Mathf.RoundToInt(srcClip.y);
		int sx0 = Math.Max(cx, Mathf.RoundToInt(srcArea.x));
		int sy0 = Math.Max(cy, Mathf.RoundToInt(srcArea.y));
		int sx1 = Math.Min(cx + Mathf.RoundToInt(srcClip.width), Mathf.RoundToInt(srcArea.x + srcArea.width));
		int sy1 = Math.Min(cy + Mathf.RoundToInt(srcClip.height), Mathf.RoundToInt(srcArea.y + srcArea.height));

		for (var sy = sy0; sy < sy1; ++sy)
		{
			var wy = destY + sy - cy;
			if (wy < dy0 || dy1 <= wy)
			{
				continue;
			}
			for (var sx = sx0; sx < sx1; ++sx)
			{
				var wx = destX + sx - cx;
				if (wx < dx0 || dx1 <= wx)
				{
					continue;
				}
				draw(wx, wy, sx, sy);
			}
		}
	}
}
