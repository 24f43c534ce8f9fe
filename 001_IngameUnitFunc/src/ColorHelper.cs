using System.Globalization;
using UnityEngine;

/// <summary>
/// Colour helpers.
/// </summary>
public static class ColorHelper
{
	/// <summary>The two colours multiplied component by component (a tint).</summary>
	public static Color Mul(Color a, Color b)
	{
		return new Color(a.r * b.r, a.g * b.g, a.b * b.b, a.a * b.a);
	}

	/// <summary>
	/// A colour from hex "RRGGBB" or "RRGGBBAA" (a leading '#' is allowed); white when the text is
	/// empty or not hex.
	/// </summary>
	public static Color32 HexStringToColor32(string hex)
	{
		var white = new Color32(255, 255, 255, 255);
		if (string.IsNullOrEmpty(hex))
		{
			return white;
		}
		if (hex.StartsWith("#"))
		{
			hex = hex.Substring(1);
		}
		if (hex.Length != 6 && hex.Length != 8)
		{
			return white;
		}
		uint value;
		if (!uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
		{
			return white;
		}
		if (hex.Length == 6)
		{
			return new Color32((byte)(value >> 16), (byte)(value >> 8), (byte)value, 255);
		}
		return new Color32((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
	}
}
