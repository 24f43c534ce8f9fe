/*
 * Holds the state prepared for a quest run: the progress model, the retire and skip flags, the
 * rooms and bonus buttons of the floor, and score-result data. Most properties read
 * progress.preStartInfo.questFormatType and pick master data by format. StoryOrEvent uses quest
 * sector masters; Map uses map floor masters keyed by start sector and the map pattern's floor
 * version; Tech uses techquest floor masters. sector describes the first floor, getCluster a given
 * floor, and SectorWrap gives the three master kinds one shape. progress must be set before any of
 * these are read, and Clear sets it back to null.
 */
using System.Collections.Generic;
using UnityEngine;

public class StagePrepareModel
{
	/// <summary>
	/// Nearly every property reads through this; only QuestType checks it for null.
	/// </summary>
	public IngameProgressModel progress;
	public bool isRetire;
	public bool isSkip;

	#region プロパティ
	public int sectorId { get { return progress.preStartInfo.sectorId; } }
	public string blockName
	{
		get
		{
			// Story quests name the block of the start sector's first entry; the other formats use
			// the play sector's map name.
			if (progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent)
			{
				var blockId = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[progress.playSector.startSector][0].blockId;
				return SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters[blockId].name;
			}

			return progress.playSector.mapName;
		}
	}

	//キャラクター用Sector
	public SectorWrap sector
	{
		get
		{
			// Always the data of floor 0, whatever floor is being played; getCluster gives a
			// specific floor.
			switch (progress.preStartInfo.questFormatType)
			{
				case Types.QuestFormatType.StoryOrEvent:
					return new SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[progress.playSector.startSector][0]);

				case Types.QuestFormatType.Map:
					//  なにかとりあえずmapFloorMasterのうちもっとも小さいidのモデルを返しておく
					var startSector = progress.playSector.startSector;
					var mapPattern = progress.preStartInfo.activeMapData.map.mapPattern;
					int mapFloorVer = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(mapPattern).mapFloorVer;

					return new SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToFloorIndex(0, startSector, mapFloorVer));

				case Types.QuestFormatType.Tech:
					return new SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloorIndex(0));
			}

			return null;
		}
	}

	//背景用Sector
	public SectorWrap getCluster(int floor)
	{
		Types.QuestFormatType questFormat = progress.preStartInfo.questFormatType;
		switch (questFormat)
		{
			case Types.QuestFormatType.StoryOrEvent:
				// Story sectors are walked by subtracting each floorCount: with counts 3 and 5,
				// floor 6 becomes 3 and lands in the second sector. A floor past the total breaks
				// out and returns null.
				foreach (var master in SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[progress.playSector.startSector])
				{
					if (floor < master.floorCount)
					{
						return new SectorWrap(master);
					}
					floor -= master.floorCount;
				}
				break;

			case Types.QuestFormatType.Map:
				var startSector = progress.playSector.startSector;
				var mapPattern = progress.preStartInfo.activeMapData.map.mapPattern;
				int mapFloorVer = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(mapPattern).mapFloorVer;
				// Map floors are looked up by floor index, start sector and the map pattern's
				// floor version.
				return new SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToFloorIndex(floor, startSector, mapFloorVer));

			case Types.QuestFormatType.Tech:
				return new SectorWrap(SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloorIndex(floor));
		}

		return null;
	}
	#endregion
	#region エリア情報

	//全エリアフロア数算出
	public int AllSectorFloorCount
	{
		get
		{
			// Story: sums floorCount over every sector list whose first entry shares the start
			// sector's block. For example, two lists in the block with counts {3,5} and {4} give
			// 12.
			if (progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent)
			{
				int all_floor_count = 0;
				var blockId = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[progress.playSector.startSector][0].blockId;
				var sectors = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters;
				if (progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent)
				{
					foreach (var area in sectors.Values)
					{
						var master = area[0];
						if (master.blockId != blockId)
						{
							continue;
						}
						foreach (var sector in area)
						{
							all_floor_count += sector.floorCount;
						}
					}
				}

				return all_floor_count;
			}
			else if (progress.preStartInfo.questFormatType == Types.QuestFormatType.Map)
			{
				// Map: 10 floors for each start sector before this one, plus the floors of this
				// run; start sector 3 with 4 floors gives 2*10+4 = 24.
				return (progress.playSector.startSector - 1) * 10 + progress.playSector.floors.Length;
			}
			else if (progress.preStartInfo.questFormatType == Types.QuestFormatType.Tech)
			{
				// Tech: the number of quest sector master entries under the start sector.
				return SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[progress.playSector.startSector].Count;
			}

			// Any other format counts as a single floor.
			return 1;
		}
	}

	public class SectorWrap
	{
		public int id;
		public int clusterId;
		public int roomSize;
		public int riverLevel;
		public int floorStart;
		public int floorCount;
		public int floorDirection;
		public int tilesetId;
		public int stamina;
		public int blockId;
		public int playerMag;
		public int expMag;
		public int coinMag;
		/// <summary>
		/// A training quest's sector: its waves (MasterManager.training) say what may drop.
		/// </summary>
		public bool IsTrainingMode { get; set; }

		/// <summary>
		/// Story sectors copy every field from the quest sector master.
		/// </summary>
		public SectorWrap(QuestSectorMasterModel sector)
		{
			id = sector.id;
			clusterId = sector.clusterId;
			roomSize = sector.roomSize;
			riverLevel = sector.riverLevel;
			floorStart = sector.floorStart;
			floorCount = sector.floorCount;
			floorDirection = sector.floorDirection;
			tilesetId = sector.tilesetId;
			stamina = sector.stamina;
			blockId = sector.blockId;
			playerMag = sector.playerMag;
			expMag = sector.expMag;
			coinMag = sector.coinMag;
		}

		/// <summary>
		/// A map floor becomes a one-floor sector whose cluster and start are the floor number. The
		/// tileset comes from the play sector and the three multipliers from the map settings. It
		/// reads GameRuleManager's StagePrepare, so that progress must already be set.
		/// </summary>
		public SectorWrap(MapFloorMasterModel sector)
		{
			//ここの値が入っていないと不安になる要素が多すぎる
			id = sector.sectorId;
			clusterId = sector.floor;
			roomSize = sector.roomSize;
			riverLevel = 1;
			floorStart = sector.floor;
			floorCount = 1;
			floorDirection = sector.floorDirection;
			tilesetId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.tilesetId;
			stamina = sector.stamina;
			blockId = 0;
			playerMag = SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_PlayerMag;
			expMag = SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_ExpMag;
			coinMag = SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CoinMag;
		}

		/// <summary>
		/// A tech floor is shaped like a map floor, but playerMag and coinMag are 0 and expMag is
		/// the techquest drop-exp percent setting.
		/// </summary>
		public SectorWrap(TechquestFloorMasterModel sector)
		{
			//ここの値が入っていないと不安になる要素が多すぎる
			id = sector.sectorId;
			clusterId = sector.floor;
			roomSize = sector.roomSize;
			riverLevel = 1;
			floorStart = sector.floor;
			floorCount = 1;
			floorDirection = sector.floorDirection;
			tilesetId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.tilesetId;
			stamina = sector.stamina;
			blockId = 0;
			playerMag = 0;
			expMag = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_TechquestDropExpPercent;
			coinMag = 0;
		}
	}
	#endregion

	#region 階層情報
	/// <summary>
	/// The rooms of the floor being played and the bonus box each shows.
	/// </summary>
	public StageInfo stageInfo = new StageInfo();

	public class StageInfo
	{
		public List<RoomInfo> roomsInfo = new List<RoomInfo>();
	}

	public class RoomInfo
	{
		public int roomId;
		public BattleManager.BonusButton button;
	}

	/// <summary>
	/// How dropped units are sold by themselves after the quest; the fail dialog shows it.
	/// </summary>
	public object AutoSaleSetting;

	/// <summary>
	/// An item used by itself during the quest.
	/// </summary>
	public struct UseItemModel
	{
		public int itemId;
		public int itemKind;
		public int itemNum;
	}

	/// <summary>
	/// What the score quest's result uses.
	/// </summary>
	public ScoreResult scoreResultModel = new ScoreResult();

	public class ScoreResult
	{
		/// <summary>
		/// The recovery item used by itself when the quest failed.
		/// </summary>
		public UseItemModel autoUseRecoverItem;
	}
	#endregion

	#region public methods
	/// <summary>
	/// Only progress and isRetire are reset; isSkip, stageInfo, scoreResultModel and
	/// AutoSaleSetting keep their values.
	/// </summary>
	public void Clear()
	{
		this.progress = null;
		this.isRetire = false;
	}

	public MapItemTraderMasterModel getItemTrader()
	{
		return SingletonMonoBehaviour<MasterManager>.Instance.MapItemTraderMasters[this.progress.playSector.traderId];
	}

	public int getItemTraderTalk(int textId)
	{
		int talkType = SingletonMonoBehaviour<MasterManager>.Instance.MapItemTraderMasters[progress.playSector.traderId].talkType;
		// Offsets the text id by 10 per talk type above 1: textId 15504 with talkType 2 gives
		// 15514.
		return textId + (talkType - 1) * 10;  // 会話
	}
	#endregion


	#region GameAnalyticsSDKに送信するためのおまじない
	/// <summary>
	/// クエストの種別識別
	/// </summary>
	public int QuestType { get { return progress != null ? progress.preStartInfo.questType : 0; } }

	/// <summary>
	/// クエストの識別値.
	/// </summary>
	public XquestSectorId XquestSectorId
	{
		get
		{
			// Types 1 and 2 and any unknown type use the first sector's block id; 4 uses the tech
			// quest id; 3 uses the map id. The block-id cases read sector, which needs progress to
			// be set.
			switch (QuestType)
			{
				case 1:
				case 2: // 本・サブクエ
					return new XquestSectorId(QuestType, sector.blockId, sectorId);
				case 4: // DQ
					return new XquestSectorId(QuestType, progress.preStartInfo.techQuestId, sectorId);
				case 3: // 砦
					return new XquestSectorId(QuestType, progress.preStartInfo.mapId, sectorId);
				default:
					return new XquestSectorId(QuestType, sector.blockId, sectorId);
			}
		}
	}

	/// <summary>
	/// リアルタイムレベルアップ機能が有効か
	/// </summary>
	public bool IsEnableRealtimeLvup { get { return QuestType == 4; } }
	#endregion
}
