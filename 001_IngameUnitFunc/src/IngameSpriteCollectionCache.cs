/*
 * On first lookup, maps each listed text mesh's object name to its font, later duplicates
 * overwriting earlier ones, then answers lookups with getOrNull.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameSpriteCollectionCache : MonoBehaviour
{
	[SerializeField]
	tk2dBaseSprite[] sprites;
	[SerializeField]
	tk2dTextMesh[] textMeshes;

	Dictionary<string, tk2dFontData> fonts;

	public tk2dFontData GetFontByName(string name)
	{
		if (fonts == null)
		{
			fonts = new Dictionary<string, tk2dFontData>();

			foreach (var textMesh in textMeshes)
			{
				var font = textMesh.font;
				fonts[textMesh.name] = font;
			}
		}

		var value = fonts.getOrNull(name);
		return value;
	}
}
