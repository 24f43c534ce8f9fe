using UnityEngine;

/// <summary>
/// Names and paths of the game's resources: prefab paths under Resources, sprite and sprite
/// collection names built from master ids, and loading of the collections shipped with the app.
/// </summary>
public static class ResourceHelper
{
	const string SpriteCollectionSuffix = "_SpriteCollection";
	const string LocalSpriteCollectionFolder = "SpriteCollections/";

	/// <summary>The full picture of a unit, formatted with its image id.</summary>
	public const string UNIT_THUMBNAIL_BASE_NAME = "unit_thumbnail_{0:D4}";

	#region Prefab paths

	/// <summary>A scene prefab (see SceneHelper.GetPrefabName).</summary>
	public static string GetScenePrefabPath(string name)
	{
		return "Prefabs/Scene/" + name;
	}

	/// <summary>A view of the menu scene (MenuFactory).</summary>
	public static string GetMenuPrefabPath(string name)
	{
		return "Prefabs/Menu/" + name;
	}

	/// <summary>A view of the result scene (ResultFactory).</summary>
	public static string GetResultPrefabPath(string name)
	{
		return "Prefabs/Result/" + name;
	}

	public static TextAsset LoadTextAsset(string path)
	{
		return Resources.Load<TextAsset>(path);
	}

	#endregion

	#region Sprite collections

	/// <summary>True when the collection ships with the app (under Resources) instead of in a bundle.</summary>
	public static bool IsLocalLodableSpriteCollection(string spriteCollectionDataName)
	{
		return Resources.Load<GameObject>(LocalSpriteCollectionFolder + spriteCollectionDataName) != null;
	}

	/// <summary>A collection that ships with the app, e.g. "unit_thumb_opts_SpriteCollection"; null when there is none.</summary>
	public static tk2dSpriteCollectionData LoadLocalSpriteCollectionData(string spriteCollectionDataName)
	{
		var prefab = Resources.Load<GameObject>(LocalSpriteCollectionFolder + spriteCollectionDataName);
		return prefab == null ? null : prefab.GetComponent<tk2dSpriteCollectionData>();
	}

	public static tk2dSpriteCollectionData LoadCommonSpriteCollectionData()
	{
		return LoadLocalSpriteCollectionData(Defs.SpriteCollectionName.COMMON);
	}

	public static tk2dSpriteCollectionData LoadMenu2SpriteCollectionData()
	{
		return LoadLocalSpriteCollectionData("menu2" + SpriteCollectionSuffix);
	}

	/// <summary>The in-game body sprites of a unit image (9999 is the stand-in body); null when missing.</summary>
	public static tk2dSpriteCollectionData LoadUnitCharaSpriteCollectionData(int imageId)
	{
		return LoadLocalSpriteCollectionData(GetUnitCharaPrefabName(imageId));
	}

	/// <summary>The collection of a unit's full picture (one a unit, in the UnitThumbnail bundles).</summary>
	public static string GetUnitThumbnailSpriteCollectionName(int imageId)
	{
		return GetUnitThumbnailName(imageId) + SpriteCollectionSuffix;
	}

	/// <summary>The shared collection of the unit icons.</summary>
	public static string GetUnitThumbnailSpriteCollectionDataName()
	{
		return Defs.SpriteCollectionName.UNIT_THUMBNAIL;
	}

	/// <summary>
	/// The collection of a story character, by its sprite name ("story_chara_001", or a face such as
	/// "story_chara_001_smile", which is in the same collection as the body).
	/// </summary>
	public static string GetNpcSpriteCollectionName(string spriteName)
	{
		const int BaseNameLength = 15; // "story_chara_" and the 3-digit number
		var baseName = spriteName.Length > BaseNameLength ? spriteName.Substring(0, BaseNameLength) : spriteName;
		return baseName + SpriteCollectionSuffix;
	}

	#endregion

	#region Units

	/// <summary>The id a unit image's sprites are named with, e.g. "unit_0012" (motion frames add "_10_MM_DD_FF").</summary>
	public static string GetUnitStringId(int imageId)
	{
		return string.Format("unit_{0:D4}", imageId);
	}

	/// <summary>The collection of a unit image's in-game body.</summary>
	public static string GetUnitCharaPrefabName(int imageId)
	{
		return GetUnitStringId(imageId) + SpriteCollectionSuffix;
	}

	public static string GetUnitThumbnailName(int imageId)
	{
		return string.Format(UNIT_THUMBNAIL_BASE_NAME, imageId);
	}

	/// <summary>A unit's icon in the unit icon collection.</summary>
	public static string GetUnitIconName(int imageId)
	{
		return string.Format("unit_icon_{0:D4}", imageId);
	}

	public static string GetUnitFrameName(int rarity) { return string.Format("unit_frame_{0:D2}", rarity); }
	public static string GetUnitRankIconName(int rarity) { return string.Format("unit_rank_icon_{0:D2}", rarity); }
	public static string GetUnitRankBadgeName(int rarity) { return string.Format("unit_rank_badge_{0:D2}", rarity); }
	public static string GetUnitSoulIconName(int rarity) { return string.Format("unit_soul_icon_{0:D2}", rarity); }
	public static string GetUnitRarityName(int rarity) { return string.Format("unit_rarity_{0:D2}", rarity); }
	public static string GetUnitRaritySpriteName(int rarity) { return string.Format("unit_rarity_font_{0:D2}", rarity); }
	public static string GetUnitRaritySpriteNameWithIcon(int rarity) { return string.Format("unit_rarity_icon_{0:D2}", rarity); }
	public static string GetUnitElementName(int elemId) { return string.Format("unit_element_{0:D2}", elemId); }

	#endregion

	#region Items, elements, quests, banners

	/// <summary>An item's sprite, e.g. "item_0010" (Defs.SpriteName.ITEM_0010).</summary>
	public static string GetItemIconName(int imageId)
	{
		return string.Format("item_{0:D4}", imageId);
	}

	public static string GetItemFrameName(int rarity)
	{
		return string.Format("item_frame_{0:D2}", rarity);
	}

	/// <summary>The sprite of a master data id: a unit's icon for a unit, the item's icon otherwise (empty when unknown).</summary>
	public static string GetSpriteNameByItemId(int itemId)
	{
		if (MasterDataId.IsAnyUnit(itemId))
		{
			var unit = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.getOrNull(MasterDataId.GetSubId(itemId));
			return unit == null ? string.Empty : GetUnitIconName(unit.Img.imageId);
		}
		var item = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
		return item == null ? string.Empty : item.SpriteName;
	}

	public static string GetElementName(Types.ElementType elem)
	{
		return string.Format("element_{0:D2}", (int)elem);
	}

	public static string GetQuestIconName(int iconId)
	{
		return string.Format("quest_icon_{0:D3}", iconId);
	}

	public static string GetEventBannerName(int bannerId) { return string.Format("event_banner_{0:D3}", bannerId); }
	public static string GetHomeBannerName(int bannerId) { return string.Format("home_banner_{0:D3}", bannerId); }

	/// <summary>The collection (bundle) of a gacha's banner and parts.</summary>
	public static string GetGachaBannerName(int bannerId) { return string.Format("gacha_banner_{0:D3}", bannerId) + SpriteCollectionSuffix; }
	public static string GetGachaButtonName(int partId) { return string.Format("gacha_button_{0:D3}", partId); }
	public static string GetGachaPossessionName(int partId) { return string.Format("gacha_possession_{0:D3}", partId); }
	public static string GetGachaTitleName(int partId) { return string.Format("gacha_title_{0:D3}", partId); }

	#endregion
}
