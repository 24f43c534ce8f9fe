using UnityEngine;

/// <summary>
/// Vector helpers: eased interpolation, plane conversions (the in-game world lies on XZ) and grid
/// direction arithmetic on Vector2I.
/// </summary>
public static class VectorHelper
{
	/// <summary>From a to b at t (0 to 1), each component along the easing (straight when none is given).</summary>
	public static Vector3 Lerp(Vector3 a, Vector3 b, float t, EasingFuncs.EasingFunc easing = null)
	{
		if (easing == null)
		{
			easing = EasingFuncs.Linear;
		}
		return new Vector3(easing(a.x, b.x, t), easing(a.y, b.y, t), easing(a.z, b.z, t));
	}

	public static Vector2 XYZ_to_XY(this Vector3 v) { return new Vector2(v.x, v.y); }
	public static Vector2 XYZ_to_XZ(this Vector3 v) { return new Vector2(v.x, v.z); }
	public static Vector3 XY_to_XY0(this Vector2 v) { return new Vector3(v.x, v.y, 0f); }
	public static Vector3 XY_to_X0Z(this Vector2 v) { return new Vector3(v.x, 0f, v.y); }

	/// <summary>The larger of |x| and |y|: the number of king moves the vector spans.</summary>
	public static int GetAbsMax(this Vector2I v)
	{
		return Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
	}

	public static int AbsMax(this Vector2I v)
	{
		return GetAbsMax(v);
	}

	/// <summary>The component of larger size, with its sign (x when both are the same size).</summary>
	public static int GetStrong(Vector2I v)
	{
		return Mathf.Abs(v.y) > Mathf.Abs(v.x) ? v.y : v.x;
	}

	/// <summary>Turned a quarter clockwise (y up): up becomes right.</summary>
	public static Vector2I RotateRight90(this Vector2I v)
	{
		return new Vector2I(v.y, -v.x);
	}

	/// <summary>Turned a quarter anticlockwise (y up): up becomes left.</summary>
	public static Vector2I RotateLeft90(this Vector2I v)
	{
		return new Vector2I(-v.y, v.x);
	}
}
