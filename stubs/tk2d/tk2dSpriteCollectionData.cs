// Stand-in for 2D Toolkit's tk2dSpriteCollectionData and tk2dSpriteDefinition: a named list of sprite
// definitions looked up by name or id. Holds no textures, so UnloadTextures has nothing to do.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class tk2dSpriteDefinition
{
	public string name = "";
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

	/// The collection in use for this platform: this one.
	public tk2dSpriteCollectionData inst { get { return this; } }

	public int GetSpriteIdByName(string name)
	{
		return GetSpriteIdByName(name, -1);
	}

	public int GetSpriteIdByName(string name, int defaultValue)
	{
		for (int i = 0; i < spriteDefinitions.Length; ++i)
		{
			var def = spriteDefinitions[i];
			if (def != null && def.name == name) return i;
		}
		return defaultValue;
	}

	public bool IsValidSpriteId(int id)
	{
		return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
	}

	public void UnloadTextures()
	{
	}
}
