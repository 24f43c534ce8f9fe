/*
 * Fills one treasure tier row: the rank index picks the treasure piece sprite and the item frame,
 * and item names go into text slots in order. The piece sprite is loaded through a bundle sprite
 * switcher added in Setup, whose component is torn down in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapDetailListTreasureItemController : MonoBehaviour
{
	[SerializeField]
	TextMesh[] treasureNames;

	[SerializeField]
	GameObject treasureSpriteObj;
	tk2dSprite treasureSprite;

	[SerializeField]
	tk2dSprite treasureFrameSprite;

	/// <summary>
	/// Indexed by the rank passed to Setup, so only ranks 0 to 4 are valid.
	/// </summary>
	readonly string[] SpriteNames = new string[]
	{
		"piece_treasure_01",
		"piece_treasure_02",
		"piece_treasure_03",
		"piece_treasure_04",
		"piece_treasure_05",
	};

	/// <summary>
	/// Turns the zero-based rank into a one-based frame rank, e.g. rank 0 uses frame rank 1.
	/// </summary>
	readonly int[] FrameRanks = new int[]
	{
		1,
		2,
		3,
		4,
		5,
	};

	void OnDestroy()
	{
		GameObjectHelper.GetComponent<BundleSpriteSwitcher>(treasureSpriteObj).Destroy();
	}


	public void Setup(int rank, List<int> itemIds)
	{
		GameObjectHelper.GetComponent<tk2dSprite>(treasureSpriteObj, out treasureSprite);
		BundleSpriteSwitcher.AddComponentTo(treasureSprite).SwitchByPieceSpriteName(SpriteNames[rank]);
		treasureFrameSprite.SetSprite(ResourceHelper.GetItemFrameName(FrameRanks[rank]));

		for (int i = 0; i < itemIds.Count; i++)
		{
			treasureNames[i].text = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemIds[i]).name;
		}
	}
}
