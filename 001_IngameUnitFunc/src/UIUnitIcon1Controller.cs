/*
 * Shows a unit thumbnail: setting UnitImageId first hides the sprite, and for any non-zero id
 * swaps it to that unit's icon in the thumbnail collection through BundleSpriteSwitcher, then
 * shows it; zero leaves it hidden.
 */
using UnityEngine;

public class UIUnitIcon1Controller : MonoBehaviour
{
	[SerializeField]
	private tk2dBaseSprite sprite;

	public tk2dBaseSprite Sprite
	{
		get { return sprite; }
	}

	private int unitImageId;
	public int UnitImageId
	{
		get { return unitImageId; }
		set
		{
			unitImageId = value;
			sprite.enabled = false;

			if (unitImageId != 0)
			{
				var collectionName = ResourceHelper.GetUnitThumbnailSpriteCollectionDataName();
				var spriteName = ResourceHelper.GetUnitIconName(unitImageId);
				BundleSpriteSwitcher.AddComponentTo(sprite).Switch(collectionName, spriteName);
				sprite.enabled = true;
			}
		}
	}
}
