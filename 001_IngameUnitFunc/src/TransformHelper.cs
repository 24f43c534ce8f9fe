using UnityEngine;

/// <summary>
/// Setting single components of a transform's position and scale (also as extension methods).
/// </summary>
public static class TransformHelper
{
	public static void SetLocalPositionX(this Transform t, float x)
	{
		var p = t.localPosition;
		p.x = x;
		t.localPosition = p;
	}

	public static void SetLocalPositionY(this Transform t, float y)
	{
		var p = t.localPosition;
		p.y = y;
		t.localPosition = p;
	}

	public static void SetLocalPositionZ(this Transform t, float z)
	{
		var p = t.localPosition;
		p.z = z;
		t.localPosition = p;
	}

	/// <summary>Sets x and y; z stays.</summary>
	public static void SetLocalPositionXY(this Transform t, Vector2 xy)
	{
		t.localPosition = new Vector3(xy.x, xy.y, t.localPosition.z);
	}

	public static void SetLocalScaleX(this Transform t, float x)
	{
		var s = t.localScale;
		s.x = x;
		t.localScale = s;
	}

	public static void SetLocalScaleY(this Transform t, float y)
	{
		var s = t.localScale;
		s.y = y;
		t.localScale = s;
	}

	/// <summary>The same scale on all three axes.</summary>
	public static void SetLocalScale(this Transform t, float scale)
	{
		t.localScale = new Vector3(scale, scale, scale);
	}

	/// <summary>Sets the world position's z.</summary>
	public static void SetPositionZ(this Transform t, float z)
	{
		var p = t.position;
		p.z = z;
		t.position = p;
	}

	/// <summary>Sets the world position's x and z (the in-game ground plane) from xz.x and xz.y; y stays.</summary>
	public static void SetXZ(this Transform t, Vector2 xz)
	{
		t.position = new Vector3(xz.x, t.position.y, xz.y);
	}

	/// <summary>Local position zero, no rotation, scale one.</summary>
	public static void ResetLocal(this Transform t)
	{
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
	}
}
