using System;
using UnityEngine;

/// <summary>
/// An integer rectangle of grid cells: x and y are the first cell, xMax and yMax one past the last.
/// </summary>
[Serializable]
public struct RectI : IEquatable<RectI>
{
	public int x;
	public int y;
	public int width;
	public int height;

	public RectI(int x, int y, int width, int height)
	{
		this.x = x;
		this.y = y;
		this.width = width;
		this.height = height;
	}

	public int xMin { get { return x; } }
	public int yMin { get { return y; } }
	public int xMax { get { return x + width; } }
	public int yMax { get { return y + height; } }

	public Vector2I position
	{
		get { return new Vector2I(x, y); }
		set { x = value.x; y = value.y; }
	}

	public Vector2I size
	{
		get { return new Vector2I(width, height); }
		set { width = value.x; height = value.y; }
	}

	/// <summary>The cell at the middle (for an even size, the one right and up of it).</summary>
	public Vector2I center { get { return new Vector2I(x + width / 2, y + height / 2); } }

	public bool Contains(Vector2I pos)
	{
		return pos.x >= x && pos.x < xMax && pos.y >= y && pos.y < yMax;
	}

	public bool Equals(RectI o) { return x == o.x && y == o.y && width == o.width && height == o.height; }
	public override bool Equals(object obj) { return obj is RectI && Equals((RectI)obj); }
	public override int GetHashCode() { return x ^ (y << 8) ^ (width << 16) ^ (height << 24); }
	public override string ToString() { return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")"; }
}
