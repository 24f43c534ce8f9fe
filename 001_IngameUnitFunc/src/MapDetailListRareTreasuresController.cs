/*
 * Lays out twelve copies of a template object in a two-column grid and labels them with the names
 * of a map's distinct rare-treasure items. Treasure ids from the map's pattern string are turned
 * into item ids through the rare-treasure master and deduplicated before their item masters are
 * looked up.
 */
using UnityEngine;
using System.Linq;

public class MapDetailListRareTreasuresController : MonoBehaviour
{
	private const int listMax = 12;

	[SerializeField]
	GameObject OriginalObj;

	[SerializeField]
	int xStart = -130;

	[SerializeField]
	int yStart = 60;

	[SerializeField]
	int xOffset = 260;

	[SerializeField]
	int yOffset = -34;

	[SerializeField]
	TextMesh title;

	public void Setup(PlayerMapModel model)
	{
		var treasures = StringHelper.GetIntArrayOr(model.map.patternRareTreasures).ToList();
		var items = treasures.Map(treasureId => SingletonMonoBehaviour<MasterManager>.Instance.mapRareTreasureMasters.GetOrException(treasureId, "m_map_rare_treasure / id = " + treasureId).itemId).Distinct();
		var itemMasters = items.Map(itemId => SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId));

		for (int i = 0; i < listMax; i++)
		{
			var item = Instantiate<GameObject>(OriginalObj);
			item.transform.SetParent(transform);
			// Column is i % 2 and row is i / 2; with the defaults, slot 3 sits at x = -130 + 260 =
			// 130 and y = 60 - 34 = 26.
			item.transform.localPosition = new Vector3(xStart + xOffset * (i % 2), yStart + yOffset * (i / 2), -2);
			item.transform.localScale = Vector3.one;
			item.SetActive(true);

			// Slots beyond the item count are still created and shown but keep the template's
			// text.
			if (itemMasters.Count > i)
			{
				TextMesh text = GameObjectHelper.GetComponent<TextMesh>(item.transform.GetChild(0).gameObject);
				text.text = itemMasters[i].Name;
			}
		}

		title.text = TextHelper.Get(17029);
	}
}
