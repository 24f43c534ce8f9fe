/*
 * Wraps the result of a quest start operation and the current in-game rule to answer questions
 * about the area being played. It finds the sector master for the current floor, the tileset and
 * BGM, the floor and boss-floor models, and a per-floor slot label. Sector and tileset data are
 * read from the StagePrepare held by GameRuleManager, while GetCluster walks master data chosen by
 * quest format. The static toEnemyList expands enemy records into one EnemyUnitModel per spawn,
 * with drop-carrying units first and plain units after.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// プレイシーケンスの生成した、現在進行中エリアの情報
/// </summary>
public class SectorConceptModel
{

	/// <summary>
	/// Set once in the constructor; the floor members and GetCluster read the floor index from rule
	/// on each call instead of storing it here.
	/// </summary>
	private readonly QuestIngameConcepts.StartOperationResult result;
	private readonly IngameSceneController.IngameRule rule;

	public SectorConceptModel(QuestIngameConcepts.StartOperationResult _result, IngameSceneController.IngameRule _rule)
	{
		result = _result;
		rule = _rule;
	}
	#region sector

    //キャラクター用Sector
	public StagePrepareModel.SectorWrap GetSector()
        {
            // Returns StagePrepare.sector, which is built from the quest's first floor (index 0)
            // whatever the current floor is; GetCluster gives the sector of the current floor.
            return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector;
        }

	//背景用Sector
	public StagePrepareModel.SectorWrap GetCluster()
	{
		Types.QuestFormatType questFormat = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.questFormatType;
		// Formats other than the three below fall through and return null.
		switch (questFormat)
		{
			case Types.QuestFormatType.StoryOrEvent:
				{
					IList<QuestSectorMasterModel> questSectorMasters = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[result.startSector];
					var floorIndex = rule.floorIndex;

					// Story sectors cover consecutive floor ranges, so floorCount is subtracted
					// until the index falls inside one. For example, with floorCounts 3 and 5,
					// index 4 skips the first (4-3=1) and lands in the second. An index past the
					// total ends the loop, breaks and returns null.
					foreach (QuestSectorMasterModel master in questSectorMasters)
					{
						if (master.floorCount > floorIndex)
						{
							return new StagePrepareModel.SectorWrap(master);
						}
						floorIndex -= master.floorCount;
					}
				}
				break;
			case Types.QuestFormatType.Map:
				var mapPattern = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.activeMapData.map.mapPattern;
				int mapFloorVer = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(mapPattern).mapFloorVer;
				// Map quests index the start sector's floor list, taken for the map pattern's
				// floor version, directly by floorIndex.
				return new StagePrepareModel.SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToSector(result.startSector, mapFloorVer)[rule.floorIndex]);

			case Types.QuestFormatType.Tech:
				// Tech floors are looked up by floor index alone; the start sector is not used.
				return new StagePrepareModel.SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloorIndex(rule.floorIndex));
		}

		return null;
	}
	#endregion

	#region tileset

	public TilesetMasterModel Tileset
	{
		get
		{
			// Uses the tilesetId of the first-floor sector, looked up again on every read, as
			// BgmId does through this property.
			return SingletonMonoBehaviour<MasterManager>.Instance.GetTileset(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.tilesetId);
		}
	}

	public int BgmId { get { return Tileset.bgmId; } }

	#endregion

	#region floor

	public int FloorCount { get { return result.floors.Length; } }

	public int FloorIndex
	{
		get
		{
			return rule.floorIndex;
		}
	}
	public QuestIngameConcepts.FloorModel GetFloor()
	{
		// An index outside result.floors throws IndexOutOfRangeException.
		return result.floors[FloorIndex];
	}

	public QuestIngameConcepts.BossFloorModel GetBossFloor()
	{
		// bossFloorIndex is one-based: 1 selects bossFloors[0], so the floor needs a value of at
		// least 1.
		return result.bossFloors[GetFloor().bossFloorIndex - 1];
	}

	#endregion

	public QuestIngameConcepts.StartOperationResult Result { get { return result; } }

	/// <summary>
	/// Names the floor's drop slot: the sector id and the floor index, e.g. "12-0", so rooms used
	/// for a drop are counted per floor (IngameRule.roomHistogram).
	/// </summary>
	public string SlotLabel { get { return string.Format("{0}-{1}", GetSector().id, FloorIndex); } }

	#region static methods
	/// <summary>
	/// For each enemy, every non-zero drops[i] slot adds drops[i] units carrying that slot's item,
	/// then plain units fill up to pop. For example, drops {0,2,1} with pop 5 gives 2 units with
	/// slot 1's item, 1 unit with slot 2's item and 2 plain units. If the drops add up to pop or
	/// more, no plain units are added. Each unit's level is enemy.level plus a random offset from
	/// RangeInt(0, levelWidth).
	/// </summary>
	public static List<EnemyUnitModel> toEnemyList(QuestIngameConcepts.EnemyModel[] enemies, int levelWidth)
	{
		List<EnemyUnitModel> enemyModels = new List<EnemyUnitModel>();
		RandomWrapper randomWrapper = RandomWrapper.DefaultInstance;
		foreach (var enemy in enemies)
		{
			UnitDropMasterModel dropMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitDropMasters.GetOrNullWithAssert(enemy.unitId);
			var drop_count = 0;

			for (int i = 0; i < enemy.drops.Length; i++)
			{
				// An empty slot is skipped before any drop item is looked up.
				if (enemy.drops[i] == 0)
				{
					continue;
				}
				int itemId = 0;
				int itemType = 0;

				//クエスト形式ごとにドロップが異なる
				switch (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.questFormatType)
				{
					case Types.QuestFormatType.Tech:
						// Tech quests draw their drop without a slot; the other formats pass the
						// one-based slot number i + 1.
						dropMaster.GetTechquestDropItem(ref itemId, ref itemType);
						break;

					default:
						dropMaster.GetDropItem(i + 1, ref itemId, ref itemType);
						break;
				}
				for (int j = 0; j < enemy.drops[i]; j++)
				{

					var offset = randomWrapper.RangeInt(0, levelWidth);
					enemyModels.Add(new EnemyUnitModel(
									enemy.unitId,
									enemy.level + offset,
									itemId,
									itemType,
									enemy.focus != 0
					));
					drop_count++;
				}
			}

			for (int i = drop_count; i < enemy.pop; i++)
			{
				var offset = randomWrapper.RangeInt(0, levelWidth);
				enemyModels.Add(new EnemyUnitModel(enemy.unitId, enemy.level + offset,
					enemy.focus != 0
				));
			}
		}
		return enemyModels;
	}
	#endregion
}
