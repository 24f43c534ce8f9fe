/*
 * Integer 2D vector with value equality, arithmetic operators and conversions to and from Unity's
 * float Vector2; going to Vector2 is implicit, and coming back is explicit and rounds each
 * component.
 */
using System;
using UnityEngine;

/// <summary>
/// An integer 2D vector: grid positions, sizes and directions of the in-game map.
/// </summary>
[Serializable]
public struct Vector2I : IEquatable<Vector2I>
{
	public int x;
	public int y;

	public Vector2I(int x, int y)
	{
		this.x = x;
		this.y = y;
	}

	public static Vector2I zero { get { return new Vector2I(0, 0); } }
	public static Vector2I one { get { return new Vector2I(1, 1); } }
	public static Vector2I up { get { return new Vector2I(0, 1); } }
	public static Vector2I right { get { return new Vector2I(1, 0); } }

	/// <summary>
	/// This is the squared length, with no square root. For example, (3, 4) gives 9 + 16 = 25.
	/// </summary>
	public int sqrMagnitude { get { return x * x + y * y; } }
	public Vector2 normalized { get { return ((Vector2)this).normalized; } }

	/// <summary>
	/// For example, a = (1, 2) and b = (4, 6) give a - b = (-3, -4), so the result is 25.
	/// </summary>
	public static int SqrDistance(Vector2I a, Vector2I b)
	{
		return (a - b).sqrMagnitude;
	}

	public static Vector2I operator +(Vector2I a, Vector2I b) { return new Vector2I(a.x + b.x, a.y + b.y); }
	public static Vector2I operator -(Vector2I a, Vector2I b) { return new Vector2I(a.x - b.x, a.y - b.y); }
	public static Vector2I operator *(Vector2I a, int d) { return new Vector2I(a.x * d, a.y * d); }
	public static bool operator ==(Vector2I a, Vector2I b) { return a.x == b.x && a.y == b.y; }
	public static bool operator !=(Vector2I a, Vector2I b) { return !(a == b); }

	public static implicit operator Vector2(Vector2I v) { return new Vector2(v.x, v.y); }
	/// <summary>Rounds each component to the nearest integer.</summary>
	public static explicit operator Vector2I(Vector2 v) { return new Vector2I(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y)); }

	public bool Equals(Vector2I other) { return x == other.x && y == other.y; }
	public override bool Equals(object obj) { return obj is Vector2I && Equals((Vector2I)obj); }
	/// <summary>
	/// Both components are scaled by fixed multipliers and XORed, so vectors that are equal by
	/// Equals get equal hashes.
	/// </summary>
	public override int GetHashCode() { return x * 73856093 ^ y * 19349663; }
	public override string ToString() { return "(" + x + ", " + y + ")"; }
}
