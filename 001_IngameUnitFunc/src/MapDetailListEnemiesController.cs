/*
 * Lists a map's published floors with enemy names: floors of the map pattern with nonzero
 * specialIndex and publishLevel at most the map level are paired by position with
 * model.param.enemies and the text slots.
 */
using UnityEngine;

public class MapDetailListEnemiesController : MonoBehaviour
{
	[SerializeField] private TextMesh[] enemyNameTexts;
	[SerializeField] private TextMesh[] floorNumberTexts;

	public void Setup(PlayerMapModel model)
	{
		var patternMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(model.map.mapPattern);
		var floorData = CollectionHelper.ToList(patternMaster.floorMaster.Values)
			.FindAll(floor => { 
				//表示するフロア条件
				return floor.specialIndex != 0 && //特別フロアではない
					floor.publishLevel <= model.map.mapLevel; //公開済み
			});

		// Every floor slot first reads "?F", so slots without a matching floor keep it.
		floorNumberTexts.Foreach((text) => text.text = "?F");

		int index = 0;
		floorData.ForEach((floor) => {
			var enemyUnitId = model.param.enemies[index];
			floorNumberTexts[index].text = floor.floor + "F" ;

			// An enemy id of 0 leaves that name text unchanged.
			if (enemyUnitId != 0)
			{
				enemyNameTexts[index].text = SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(enemyUnitId).name;
			}
			index ++;
		}
		);
	}
}
