/*
 * Sets up a home slot's unit thumbnail and background tint from a unit's master data. Awake caches
 * the sprite components, so Setup must run after it; Setup loads the thumbnail sprite, applies the
 * image offset and scale, and colors the background by the unit's element.
 */
using UnityEngine;

public class HomeSubSlotController : MonoBehaviour
{
	[SerializeField]
	private GameObject thumbnailObj;
	private tk2dBaseSprite thumbnail;
	[SerializeField]
	private GameObject bgSpriteObj;
	private tk2dSprite bgSprite;

	public HomeSubSlotController()
	{
	}

	private void Awake()
	{
		thumbnail = GameObjectHelper.GetComponent<tk2dBaseSprite>(thumbnailObj);
		bgSprite = GameObjectHelper.GetComponent<tk2dSprite>(bgSpriteObj);
	}

	public void Setup(UnitMasterModel unitMaster)
	{
		string spriteCollectionName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unitMaster.Img.imageId);
		string name = ResourceHelper.GetUnitThumbnailName(unitMaster.Img.imageId);
		BundleSpriteSwitcher.AddComponentTo(thumbnail).SwitchJust(spriteCollectionName, name);
		float scale = unitMaster.Img.Scale;
		// The offset is multiplied by the scale so the thumbnail's shift stays in proportion to
		// its size.
		TransformHelper.SetLocalPositionXY(thumbnail.transform, unitMaster.Img.Offset * scale);
		TransformHelper.SetLocalScale(thumbnail.transform, scale);
		bgSprite.color = unitMaster.Element.GetModel().HomeColor;
	}
}
