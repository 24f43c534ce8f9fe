/*
 * Each public method builds the prefab path from a fixed folder and the prefab name, instantiates
 * a fresh copy, and fetches the controller type from it. The overloads that take data then call
 * that controller's own Set, Setup or SetUnit method before returning. No class state is kept
 * beyond the folder constant, so every call gives a new, independent object that the caller must
 * parent and position. The nested classes hold the creators for one menu, home or friend screen
 * each, and reach the same private helpers.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds the UI parts (list items, banners, icons, badges) from their prefabs under the UI prefab
/// folder, the way MenuFactory builds screens: each call instantiates a new copy and returns its
/// controller, already set up where the call passes the data.
/// </summary>
public static class UIFactory
{
	/// <summary>
	/// Prefixed to every prefab name, so "UnitIcon" is looked up as "Prefabs/UI/UnitIcon"; changing
	/// it moves every lookup in this class at once.
	/// </summary>
	private const string UIPrefabFolder = "Prefabs/UI/";

	/// <summary>
	/// Every creation in this class passes through here, and each call instantiates a new copy;
	/// nothing is cached or reused between calls.
	/// </summary>
	private static GameObject CreateObject(string prefabName)
	{
		return GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(UIPrefabFolder + prefabName));
	}

	/// <summary>
	/// Asks GameObjectHelper for T on the new copy's root object, so the prefab named must carry
	/// the T that the caller asks for.
	/// </summary>
	private static T Create<T>(string prefabName) where T : Component
	{
		return GameObjectHelper.GetComponent<T>(CreateObject(prefabName));
	}

	/// <summary>
	/// Public access to the same path for prefabs that have no dedicated creator below.
	/// </summary>
	public static T CreateByName<T>(string prefabName) where T : Component
	{
		return Create<T>(prefabName);
	}

	/// <summary>
	/// The setup callback runs on the new component before it is returned, so the caller gets an
	/// already prepared object.
	/// </summary>
	public static T CreateByName<T>(string prefabName, Action<T> setup) where T : Component
	{
		var component = Create<T>(prefabName);
		Util.Invoke(setup, component);
		return component;
	}

	public static UnitIconController CreateUnitIcon()
	{
		return Create<UnitIconController>("UnitIcon");
	}

	/// <summary>
	/// Builds the bare icon first, then fills it from the player's unit.
	/// </summary>
	public static UnitIconController CreateUnitIcon(PlayerUnitModel unitModel)
	{
		var icon = CreateUnitIcon();
		icon.SetUnit(unitModel);
		return icon;
	}

	public static DraggableUnitIconController CreateDraggableUnitIcon()
	{
		return Create<DraggableUnitIconController>("DraggableUnitIcon");
	}

	public static CommonIconController CreateCommonIcon()
	{
		return Create<CommonIconController>("CommonIcon");
	}

	/// <summary>
	/// The unit's full picture, as a sprite object.
	/// </summary>
	public static GameObject CreateUnitThumbnail(UnitMasterModel unitMaster)
	{
		// Returns the object rather than a controller: only its sprite is changed to show the
		// unit.
		var obj = CreateObject("UnitThumbnail");
		var sprite = GameObjectHelper.GetComponent<tk2dSprite>(obj);
		// The sprite collection name and the sprite name are both derived from this one image id.
		var imageId = unitMaster.Img.imageId;
		BundleSpriteSwitcher.AddComponentTo(sprite).Switch(ResourceHelper.GetUnitThumbnailSpriteCollectionName(imageId), ResourceHelper.GetUnitThumbnailName(imageId), null);
		return obj;
	}

	public static GameObject CreateShadowText()
	{
		return CreateObject("ShadowText");
	}

	/// <summary>
	/// A message box with the text in it.
	/// </summary>
	public static AnyTextMeshController CreateTextBox1(string text)
	{
		var obj = CreateObject("TextBox1");
		// FindChild looks only among the direct children for one named "Text"; when there is none,
		// the label goes on the box's root object.
		var textObj = obj.transform.FindChild("Text");
		var label = AnyTextMeshController.GetOrAddComponent(textObj != null ? textObj.gameObject : obj);
		label.Text = text;
		return label;
	}

	public static GameObject CreateTutorialTapHand()
	{
		return CreateObject("TutorialTapHand");
	}

	public static GameObject CreateTutorialSwipeHand()
	{
		return CreateObject("TutorialSwipeHand");
	}

	/// <summary>
	/// Text-only row; the overload below uses the same prefab and also passes a sprite collection
	/// name.
	/// </summary>
	public static MenuListItemController CreateMenuListItem(GameObject content, int index, int startPos, string label, Action whenSelect)
	{
		var item = Create<MenuListItemController>("MenuListItem");
		item.SetTextLabel(content, index, startPos, label, whenSelect);
		return item;
	}

	public static MenuListItemController CreateMenuListItem(GameObject content, int index, int startPos, string spriteCollectionName, string label, Action whenSelect)
	{
		var item = Create<MenuListItemController>("MenuListItem");
		item.Set(content, index, startPos, spriteCollectionName, label, whenSelect);
		return item;
	}

	/// <summary>
	/// The badge is placed by its own Set call from the content object and the bonus event.
	/// </summary>
	public static MenuListBadgeController CreateMenuListBadge(GameObject content, BonusEventMasterModel bonusModel)
	{
		var badge = Create<MenuListBadgeController>("MenuListBadge");
		badge.Set(content, bonusModel);
		return badge;
	}

	public static UIActmissionItemController CreateActmissionItem(ActmissionWihtPlayerModel actmission, Action whenSelect)
	{
		var item = Create<UIActmissionItemController>("ActmissionItem");
		item.Setup(actmission, whenSelect);
		return item;
	}

	public static EmblemItemController CreateEmblemItem(Transform parent, PlayerEmblemModel emblem, Action whenYes)
	{
		var item = Create<EmblemItemController>("EmblemItem");
		item.Set(parent, emblem, whenYes);
		return item;
	}

	public static GachaBannerController CreateGachaBannerSingle(GameObject content, GachaParamMasterModel gachaParam, Action<int, int, bool, Action> whenDraw)
	{
		var banner = Create<GachaBannerController>("GachaBannerSingle");
		banner.Set(content, gachaParam, whenDraw);
		return banner;
	}

	public static GemItemController CreateGemItem()
	{
		return Create<GemItemController>("GemItem");
	}

	public static PurchaseLogItemController CreatePurchaseLogItem()
	{
		return Create<PurchaseLogItemController>("PurchaseLogItem");
	}

	public static MapFriendController CreateMapFriend()
	{
		return Create<MapFriendController>("MapFriend");
	}

	public static QuestSelect.QuestNormalBannerController CreateQuestNormalBanner(GameObject content, QuestList.BlockModel model, int offset, Action<int> whenSelect)
	{
		var banner = Create<QuestSelect.QuestNormalBannerController>("QuestNormalBanner");
		banner.Set(content, model, offset, whenSelect);
		return banner;
	}

	public static QuestSelect.QuestEventBannerController CreateQuestEventBanner(GameObject content, QuestList.BlockModel model, int offset, Action<int> whenSelect)
	{
		var banner = Create<QuestSelect.QuestEventBannerController>("QuestEventBanner");
		banner.Set(content, model, offset, whenSelect);
		return banner;
	}

	/// <summary>
	/// Tech quests use the normal banner's controller on their own prefab.
	/// </summary>
	public static QuestSelect.QuestNormalBannerController CreateQuestTechBanner(GameObject content, QuestList.BlockModel model, int offset, Action<int> whenSelect)
	{
		// Same controller and Set call as the normal banner, but built from the "QuestTechBanner"
		// prefab.
		var banner = Create<QuestSelect.QuestNormalBannerController>("QuestTechBanner");
		banner.Set(content, model, offset, whenSelect);
		return banner;
	}

	public static QuestSelect.QuestSectorController CreateQuestSector(GameObject content, QuestList.SectorModel model, int offset, Action<QuestList.SectorModel> whenMission, Action<QuestList.SectorModel> whenStart)
	{
		var sector = Create<QuestSelect.QuestSectorController>("QuestSector");
		sector.Set(content, model, offset, whenMission, whenStart);
		return sector;
	}

	/// <summary>
	/// Differs from CreateQuestSector only in the prefab name, which selects the sector view with a
	/// score.
	/// </summary>
	public static QuestSelect.QuestSectorController CreateQuestSectorWithScore(GameObject content, QuestList.SectorModel model, int offset, Action<QuestList.SectorModel> whenMission, Action<QuestList.SectorModel> whenStart)
	{
		var sector = Create<QuestSelect.QuestSectorController>("QuestSectorWithScore");
		sector.Set(content, model, offset, whenMission, whenStart);
		return sector;
	}

	/// <summary>
	/// Both handlers are optional and default to null; they are handed on to Set as given.
	/// </summary>
	public static QuestSelect.QuestSupportController CreateQuestSupportUser(GameObject content, QuestList.FriendModel model, int offset, Action<int> whenSelect = null, Action<PlayerUnitModel> whenIcon = null)
	{
		var support = Create<QuestSelect.QuestSupportController>("QuestSupportUser");
		support.Set(content, model, offset, whenSelect, whenIcon);
		return support;
	}

	/// <summary>
	/// Creators for the menu screens.
	/// </summary>
	public static class UIMenu
	{
		/// <summary>
		/// Opens the unit detail of a player's unit under root.
		/// </summary>
		public static UnitDetailUIController ShowUnitDetail(GameObject root, PlayerUnitModel unitModel, Action whenEnd)
		{
			var detail = Create<UnitDetailUIController>("UnitDetail");
			// The parent is set before the position so that the zero below is relative to root;
			// setting Transform.parent keeps the world position, so without the reset the detail
			// would stay wherever it was instantiated.
			detail.transform.parent = root.transform;
			detail.transform.localPosition = Vector3.zero;
			// Setup runs last, once the detail is in place under root; whenEnd is passed through
			// to it.
			detail.Setup(unitModel, whenEnd);
			return detail;
		}
	}

	/// <summary>
	/// Creators for the home screen.
	/// </summary>
	public static class UIHome
	{
		public static HomeMessageController CreateHomeMessage()
		{
			return Create<HomeMessageController>("HomeMessage");
		}
	}

	/// <summary>
	/// Creators for the friend screens; each returns a bare controller that the caller sets up.
	/// </summary>
	public static class UIFriend
	{
		public static FriendList.FriendListController CreateFriendList()
		{
			return Create<FriendList.FriendListController>("FriendList");
		}

		public static FriendList.FriendConsentController CreateFriendConsent()
		{
			return Create<FriendList.FriendConsentController>("FriendConsent");
		}

		public static FriendList.FriendRescueController CreateFriendRescue()
		{
			return Create<FriendList.FriendRescueController>("FriendRescue");
		}

		public static FriendList.FriendRescueLogController CreateFriendRescueLog()
		{
			return Create<FriendList.FriendRescueLogController>("FriendRescueLog");
		}

		public static FriendList.FriendDetailController CreateFriendDetail()
		{
			return Create<FriendList.FriendDetailController>("FriendDetail");
		}
	}
}
