/*
 * Records the starting colors of every tk2dBaseSprite, tk2dTextMesh and Unity TextMesh on this
 * object and its children, inactive ones included, and then recolors them relative to those
 * recorded colors. Awake calls Reset to take the snapshot. ResetColor, SetBrightness and SetColor
 * walk each component list in step with its parallel list of stored colors. SetAlpha works from
 * each component's current color and leaves the snapshot alone. Call Reset again after children
 * are added or their base colors change, or the new children are not touched.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColoredObjectCollection : MonoBehaviour
{
	/// <summary>
	/// Each component list has a color list kept at the same index: entry i holds the color that
	/// component i had at the last Reset.
	/// </summary>
	List<tk2dBaseSprite> sprites = new List<tk2dBaseSprite>();
	List<Color> spritesOriginal = new List<Color>();

	List<tk2dTextMesh> texts = new List<tk2dTextMesh>();
	List<Color> textsOriginal = new List<Color>();

	List<TextMesh> textMeshes = new List<TextMesh>();
	List<Color> textMeshesOriginal = new List<Color>();
	
	private List<tk2dSlicedSprite> slicedTexts = new List<tk2dSlicedSprite>();
	private List<Color> slicedTextMeshesOriginal = new List<Color>();
	
	void Awake()
	{
		Reset();
	}

	/// <summary>
	/// Clears and rebuilds all three component/color pairs together so the indexes stay aligned;
	/// passing true to GetComponentsInChildren includes inactive children as well as this object
	/// itself.
	/// </summary>
	public void Reset()
	{
		sprites.Clear();
		spritesOriginal.Clear();
		tk2dBaseSprite[] sprits = this.gameObject.GetComponentsInChildren<tk2dBaseSprite>(true);
		foreach( tk2dBaseSprite child in sprits )
		{
			sprites.Add(child);
			spritesOriginal.Add(child.color);
		}
		
		texts.Clear();
		textsOriginal.Clear();
		tk2dTextMesh[] texists = this.gameObject.GetComponentsInChildren<tk2dTextMesh>(true);
		if (texists != null)
		{
			foreach (tk2dTextMesh child in texists)
			{
				texts.Add(child);
				textsOriginal.Add(child.color);
			}
		}
		
		textMeshes.Clear();
		textMeshesOriginal.Clear();
		TextMesh[] textMeshExists = this.gameObject.GetComponentsInChildren<TextMesh>(true);
		if (textMeshExists != null)
		{
			foreach (TextMesh child in textMeshExists)
			{
				textMeshes.Add(child);
				textMeshesOriginal.Add(child.color);
			}
		}
	}

	public void ResetColor()
	{
		// Both enumerators advance together and the loop stops as soon as either list runs out, so
		// if a pair ever differed in length only the shorter span would be updated.
		var n = sprites.GetEnumerator();
		var o = spritesOriginal.GetEnumerator();
		while (n.MoveNext() && o.MoveNext())
		{
			var s = n.Current;
			var c = o.Current;
			s.color = c;
		}
		var n2 = texts.GetEnumerator();
		var o2 = textsOriginal.GetEnumerator();
		while (n2.MoveNext() && o2.MoveNext())
		{
			var s = n2.Current;
			var c = o2.Current;
			s.color = c;
			// A tk2dTextMesh must be committed to rebuild its mesh, otherwise the new color is not
			// shown.
			s.Commit();
		}
		var n3 = textMeshes.GetEnumerator();
		var o3 = textMeshesOriginal.GetEnumerator();
		while (n3.MoveNext() && o3.MoveNext())
		{
			var s = n3.Current;
			var c = o3.Current;
			s.color = c;
		}
	}

	public void SetBrightness(float brightness) {
		var n = sprites.GetEnumerator();
		var o = spritesOriginal.GetEnumerator();
		while (n.MoveNext() && o.MoveNext())
		{
			var s = n.Current;
			var c = o.Current;
			// Scales the stored RGB and keeps the stored alpha; stored (1, 0.5, 0.2, 0.8) with
			// brightness 0.5 gives (0.5, 0.25, 0.1, 0.8). Because it starts from the stored color,
			// repeated calls do not compound.
			s.color = new Color(c.r * brightness, c.g * brightness, c.b * brightness, c.a);
		}
		var n2 = texts.GetEnumerator();
		var o2 = textsOriginal.GetEnumerator();
		while (n2.MoveNext() && o2.MoveNext())
		{
			var s = n2.Current;
			var c = o2.Current;
			s.color = new Color(c.r * brightness, c.g * brightness, c.b * brightness, c.a);
			s.Commit();
		}
		var n3 = textMeshes.GetEnumerator();
		var o3 = textMeshesOriginal.GetEnumerator();
		while (n3.MoveNext() && o3.MoveNext())
		{
			var s = n3.Current;
			var c = o3.Current;
			s.color = new Color(c.r * brightness, c.g * brightness, c.b * brightness, c.a);
		}
	}
		
	public void SetColor(Color color)
	{
		var n = sprites.GetEnumerator();
		var o = spritesOriginal.GetEnumerator();
		while (n.MoveNext() && o.MoveNext())
		{
			var s = n.Current;
			var c = o.Current;
			// Takes RGB from the argument and alpha from the stored color, so a faded child stays
			// faded while being tinted.
			s.color = new Color(color.r, color.g, color.b, c.a);
		}
		var n2 = texts.GetEnumerator();
		var o2 = textsOriginal.GetEnumerator();
		while (n2.MoveNext() && o2.MoveNext())
		{
			var s = n2.Current;
			var c = o2.Current;
			s.color = new Color(color.r, color.g, color.b, c.a);
			s.Commit();
		}
		var n3 = textMeshes.GetEnumerator();
		var o3 = textMeshesOriginal.GetEnumerator();
		while (n3.MoveNext() && o3.MoveNext())
		{
			var s = n3.Current;
			var c = o3.Current;
			s.color = new Color(color.r, color.g, color.b, c.a);
		}
	}

	/// <summary>
	/// Reads each component's current color rather than the stored one, so a tint from SetColor or
	/// SetBrightness survives; the stored colors are not updated, so a later ResetColor brings back
	/// the original alpha too.
	/// </summary>
	public void SetAlpha(float alpha)
	{
		var n = sprites.GetEnumerator();
		while (n.MoveNext())
		{
			var s = n.Current;
			var c = s.color;
			c.a = alpha;
			s.color = c;
		}
		var n2 = texts.GetEnumerator();
		while (n2.MoveNext())
		{
			var s = n2.Current;
			var c = s.color;
			c.a = alpha;
			s.color = c;
			s.Commit();
		}
		var n3 = textMeshes.GetEnumerator();
		while (n3.MoveNext())
		{
			var s = n3.Current;
			var c = s.color;
			c.a = alpha;
			s.color = c;
		}
	}
}
