/*
 * Splits a map's treasure pattern into groups of three, one per treasure row, and hands each
 * group's item ids to that row's item controller. An optional additional pattern adds one more
 * treasure id per row; zero ids are dropped and duplicate items merged before each row's Setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MapDetailListTreasuresController : MonoBehaviour
{
	[SerializeField]
	GameObject[] treasureItemObjs;

	public void Setup(PlayerMapModel model)
	{
		var treasures = StringHelper.GetIntArrayOr(model.map.patternTreasures).ToList();
		List<int> addTreasures = null;
		if (model.map.patternAddTreasures != null && model.map.patternAddTreasures != string.Empty)
		{
			addTreasures = StringHelper.GetIntArrayOr(model.map.patternAddTreasures).ToList();
		}
		var treasureItemCtrls = treasureItemObjs.Map(obj =>
		{
			var prefabController = GameObjectHelper.GetComponent<PrefabInPrefab>(obj);
			var itemCtrl = prefabController.GetComponentFromChild<MapDetailListTreasureItemController>();
			return itemCtrl;
		});

		for (int i = 0; i < treasureItemCtrls.Count; i++)
		{
			// Row i takes entries 3i to 3i+2, e.g. row 1 gets indices 3, 4 and 5.
			var t = treasures.GetRange(i * 3, 3);
			if (addTreasures != null)
			{
				// Row i takes the additional pattern's entry at index i.
				t.AddRange(addTreasures.GetRange(i, 1));
			}
			// Zero ids are removed before the master lookup below, so they never reach it.
			t.RemoveAll(n => n == 0);
			var tms = t.Map(treasureId => SingletonMonoBehaviour<MasterManager>.Instance.mapTreasureMasters.GetOrException(treasureId, "m_map_treasure / id = " + treasureId).itemId);
			// The row index doubles as the rank that chooses the row's sprite and frame.
			treasureItemCtrls[i].Setup(i, tms.Distinct().ToList());
		}
	}
}
