// Stand-in for 2D Toolkit's tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite and tk2dTiledSprite: sprite
// components that keep their collection, sprite id/name, colour, scale, sorting order and sizes. They
// draw nothing.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteCollectionData collection;
	int spriteId = -1;
	tk2dSpriteDefinition detached;

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
		set { collection = value; }
	}

	/// The definition shown now. A name that the collection lacks is still kept here, in a
	/// definition of its own with that name.
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			if (collection != null && collection.IsValidSpriteId(spriteId)) return collection.spriteDefinitions[spriteId];
			return detached;
		}
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef() { return CurrentSprite; }

	public bool SetSprite(string spriteName)
	{
		return SetSprite(collection, spriteName);
	}

	public void SetSprite(int newSpriteId)
	{
		SetSprite(collection, newSpriteId);
	}

	/// Returns whether the collection holds a sprite of that name.
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
		int id = newCollection != null ? newCollection.GetSpriteIdByName(spriteName, -1) : -1;
		if (id >= 0)
		{
			spriteId = id;
			detached = null;
			return true;
		}
		spriteId = -1;
		detached = new tk2dSpriteDefinition { name = spriteName ?? "" };
		return false;
	}

	public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		collection = newCollection;
		spriteId = newSpriteId;
		detached = null;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50, 50);
}
