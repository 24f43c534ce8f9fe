using UnityEngine;

/// <summary>
/// A treasure on the floor: an item lying in the open, or a chest (isInbox) holding it. A treasure
/// with a SummonUnitStageId is a mimic: opening it makes that unit appear instead.
/// </summary>
public class IngameTreasurePieceController : IngamePieceController
{
	/// <summary>
	/// Chest sprites by item rarity 1 to 5.
	/// </summary>
	static readonly string[] ChestSpriteNames = new string[]
	{
		Defs.SpriteName.PIECE_TREASURE_01,
		Defs.SpriteName.PIECE_TREASURE_02,
		Defs.SpriteName.PIECE_TREASURE_03,
		Defs.SpriteName.PIECE_TREASURE_04,
		Defs.SpriteName.PIECE_TREASURE_05,
	};

	public int itemId;
	public int itemNum;
	public bool isInbox;

	/// <summary>
	/// Stage id of the unit this treasure summons when opened, 0 for a plain treasure.
	/// </summary>
	public int SummonUnitStageId { get; set; }

	/// <summary>
	/// Set once the mimic has been revealed; it then shows as an enemy on the mini map.
	/// </summary>
	public bool IsShowMimic { get; set; }

	/// <summary>
	/// Base Setup first, then the type id, the contents and the body view, put on the world.
	/// A mimic (SummonUnitStageId set before Setup) always looks like a chest.
	/// </summary>
	public void Setup(int _itemId, int _itemNum, bool _isInbox = false)
	{
		base.Setup();
		PieceTypeId = IngamePieceTypeIds.Tresure;
		itemId = _itemId;
		itemNum = _itemNum;
		isInbox = _isInbox || SummonUnitStageId > 0;
		AntiWalkLv = 0;

		var w = IngamePieceViewController.CreatePieceView();
		w.SetSpriteByName(GetSpriteName());
		BodyObj = w.gameObject;
		IngameHelper.SetLayerParams(BodyObj, "Ingame", "Ingame", IngameLayerSortOrder.Piece);
		BodyObj.transform.rotation = Quaternion.Euler(90, 0, 0);
		IngameSceneController.Instance.PutToWorld(BodyObj.transform);
	}

	/// <summary>
	/// A treasure saved with the floor, set up again from its model as a trap is: the contents and
	/// the mimic's unit first, then the shared piece fields read back.
	/// </summary>
	public void Setup(IngameProgress.TreasurePiece baseModel)
	{
		SummonUnitStageId = baseModel.summonUnitId;
		Setup(baseModel.itemId, baseModel.itemCount, baseModel.isInBox);
		Read(baseModel);
		IsShowMimic = baseModel.isShowMimic;
	}

	string GetSpriteName()
	{
		if (!isInbox)
		{
			return ResourceHelper.GetSpriteNameByItemId(itemId);
		}

		var rarity = 1;
		if (SummonUnitStageId <= 0 && !MasterDataId.IsAnyUnit(itemId))
		{
			var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
			if (itemMaster != null)
			{
				rarity = itemMaster.GetRarityWithCount(itemNum);
			}
		}
		return ChestSpriteNames[Mathf.Clamp(rarity, 1, ChestSpriteNames.Length) - 1];
	}

	public void Write(IngameProgress.TreasurePiece baseModel)
	{
		base.Write(baseModel);
		baseModel.isInBox = isInbox;
		baseModel.itemId = itemId;
		baseModel.itemCount = itemNum;
		baseModel.summonUnitId = SummonUnitStageId;
		baseModel.isShowMimic = IsShowMimic;
	}
}
