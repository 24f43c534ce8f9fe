/*
 * Holds the master tables received from the server in memory as keyed dictionaries and answers
 * lookups over them for the rest of the game. Awake creates the build info and host table once and
 * then calls Clear, which gives almost every other table a fresh empty collection. Import calls
 * Clear again and then fills each table from one MasterAllResult, either row by row under a unique
 * key, by grouping rows that share a key, or by handing the rows to a per-table manager object.
 * BuildInfo and HostMasters sit outside Clear, so only ImportBuildInfo and ImportHosts change
 * them. The getters read the filled tables, and the theater story methods also read the current
 * user's story progress.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System;

/*
Acccess to Master To Server。
server上のMasterを参照するマネージャークラス。
*/
public class MasterManager : SingletonMonoBehaviour<MasterManager>
{
    /// <summary>
    /// Set to an empty model in Awake and replaced as a whole by ImportBuildInfo; Clear and Import
    /// leave it alone.
    /// </summary>
    public BuildInfoModel BuildInfo { get; private set; }
    /// <summary>
    /// Keyed by each host row's keyStr; only ImportHosts fills or empties it, so it survives a full
    /// Import.
    /// </summary>
    public IDictionary<string, HostMasterModel> HostMasters { get; private set; }
    public IDictionary<int, SoundMasterModel> SoundMasters { get; private set; }
    /// <summary>
    /// The training quest's waves; none until a training master is loaded.
    /// </summary>
    public TrainingMasterModel training = new TrainingMasterModel();
    /// <summary>
    /// Keyed by theater script id, one model per row.
    /// </summary>
    public IDictionary<int, TheaterScriptMasterModel> TheaterScriptMasters { get; private set; }
    /// <summary>
    /// Keyed by story id; GetTheaterStory reads it and ImportTheaterStories derives the trigger map
    /// from it.
    /// </summary>
    public IDictionary<int, TheaterStoryMasterModel> TheaterStoryMasters { get; private set; }
    /// <summary>
    /// Groups the entries of TheaterStoryMasters by triggerType, each list in ascending story id
    /// order. Clear does not reset it and it stays null until the first ImportTheaterStories, so
    /// lookups by trigger type need a completed Import.
    /// </summary>
    public IDictionary<int, IList<TheaterStoryMasterModel>> TheaterStoriesTriggerTypeMap { get; private set; }
    public IDictionary<int, PlayerLevelMasterBaseModel> PlayerLevelMasters { get; private set; }
    /// <summary>
    /// Each value holds 11 entries: index 0 is int.MaxValue and indexes 1 to 10 are the grow1 to
    /// grow10 columns of that level, so a grow number can be used directly as the index.
    /// </summary>
    public IDictionary<int, IList<int>> UnitLevelMasters { get; private set; }
    /// <summary>
    /// unit_growe
    /// </summary>
    public UnitGrowMasterManager UnitGrowMasterManager { get; private set; }
    /// <summary>
    /// 技巧ユニットLv
    /// </summary>
    public IDictionary<int, IList<int>> UnitTechquestLevelMasters { get; private set; }
    /// <summary>
    /// Keyed by item id; the imported models are stored as they arrive, without wrapping.
    /// </summary>
    public IDictionary<int, ItemMasterModel> ItemMasters { get; private set; }
    /// <summary>
    /// Trap rows grouped by trap id, one list per id with one row per level; GetTrap chooses within
    /// the list.
    /// </summary>
    public IDictionary<int, IList<TrapMasterModel>> TrapMasters { get; private set; }
    /// <summary>
    /// Obstacle rows grouped by obstacle id; GetObstacle scans each list by lvMax in stored order.
    /// </summary>
    public IDictionary<int, IList<ObstacleMasterModel>> ObstacleMasters { get; private set; }
    /// <summary>
    /// Keyed by presetId rather than a row id.
    /// </summary>
    public IDictionary<int, PresetFloorMasterModel> FloorMasters { get; private set; }
    public IDictionary<int, PresetRoomMasterModel> RoomMasters { get; private set; }
    public IDictionary<int, MissionTypeMasterModel> MissionTypeMasters { get; private set; }
    public MissionMasterManager MissionMasterManager { get; private set; }
    public IDictionary<int, QuestAreaMasterModel> QuestAreaMasters { get; private set; }
    public IDictionary<int, QuestBlockMasterModel> QuestBlockMasters { get; private set; }
    /// <summary>
    /// Sector rows per quest block id, built by ImportQuestSectors from consecutive rows that share
    /// an id.
    /// </summary>
    public IDictionary<int, IList<QuestSectorMasterModel>> QuestSectorMasters { get; private set; }
    /// <summary>
    /// Rows grouped by loginType, built from consecutive rows that share a type.
    /// </summary>
    public IDictionary<int, IList<LoginBonusMasterBaseModel>> LoginBonusMasters { get; private set; }
    public IDictionary<int, GachaParamMasterModel> GachaParamMasters { get; private set; }
    /// <summary>
    /// Rows grouped by target, built from consecutive rows that share a target;
    /// GetBonusEventMasters searches one group.
    /// </summary>
    public IDictionary<int, IList<BonusEventMasterModel>> BonusEventMasters { get; private set; }
    public IDictionary<int, string> TextMasters { get; private set; }
    public IDictionary<int, NpcMasterModel> NpcMasters { get; private set; }
    /// <summary>
    /// Version, then sectorId, then the floor rows of that sector; built from the same input rows
    /// as MapFloorMasters.
    /// </summary>
    public IDictionary<int, IDictionary<int, IList<MapFloorMasterModel>>> MapFloorSectorMasters { get; private set; }
    /// <summary>
    /// Version, then floor number, then the single row for that floor.
    /// </summary>
    public IDictionary<int, IDictionary<int, MapFloorMasterModel>> MapFloorMasters { get; private set; }//version, <floor, masterData>
    public IDictionary<int, MapConceptMasterModel> MapConceptMasters { get; private set; }
    /// <summary>
    /// Growth rows per pattern id, each list sorted by ascending level.
    /// </summary>
    public IDictionary<int, IList<MapGrowthMasterModel>> MapGrowthMasters { get; private set; }
    public IDictionary<int, MapItemTraderMasterModel> MapItemTraderMasters { get; private set; }
    /// <summary>
    /// Keyed by rank, storing the incoming models directly.
    /// </summary>
    public IDictionary<int, MapRankMasterBaseModel> MapRankMasters { get; private set; }
    public IDictionary<int, TilesetMasterModel> TilesetMasters { get; private set; }
    /// <summary>
    /// 床差分
    /// </summary>
    public IDictionary<int, IList<TilesetAltTileMasterModel>> TilesetAltTileMasters { get; private set; }
    public IDictionary<int, RankingMasterModel> RankingMasters { get; private set; }
    /// <summary>
    /// 汚染地引き出しにより、一つの攻撃に対して、複数セクターから参照される可能性が出てきました
    /// damage_minによりソート済
    /// </summary>
    public IDictionary<int, IList<IngameDamageShakeMasterModel>> IngameDamageShakeMasters { get; private set; }
    /// <summary>
    /// Obstacle placement rows grouped by patternId.
    /// </summary>
    public IDictionary<int, IList<SectorObstacleMasterModel>> SectorObstacleMasters { get; private set; }
    public IDictionary<int, BossFloorMasterModel> BossFloorMasters { get; private set; }
    /// <summary>
    /// Part rows grouped by floorId; GetBossFloorPartMaster picks one by landId.
    /// </summary>
    public IDictionary<int, IList<BossFloorPartMasterModel>> BossFloorPartMasters { get; private set; }
    public IDictionary<int, BossFloorLandMasterModel> BossFloorLandMasters { get; private set; }
    /// <summary>
    /// Trap placement rows grouped by patternId.
    /// </summary>
    public IDictionary<int, IList<SectorTrapMasterModel>> SectorTrapMasters { get; private set; }
    /// <summary>
    /// Enemy placement rows grouped by patternId.
    /// </summary>
    public IDictionary<int, IList<SectorEnemyMasterModel>> SectorEnemyMasters { get; private set; }
    public IDictionary<int, SectorTraderMasterModel> SectorTraderMasters { get; private set; }
    public TutorialStepMasterManager TutorialStepMasterManager { get; private set; }
    /// <summary>
    /// Keyed by floor number, which both techquest floor getters rely on.
    /// </summary>
    public IDictionary<int, TechquestFloorMasterModel> TechquestFloorMasters { get; private set; }
    public IDictionary<int, TechquestMasterModel> TechquestMasters { get; private set; }
    public IDictionary<int, TechquestScheduleMasterModel> TechquestScheduleMasters { get; private set; }
    public TechquestFirstRewardMasterManager TechquestFirstRewardMasterManager { get; private set; }
    /// <summary>
    /// Grouped by id, so one id can carry several rules.
    /// </summary>
    public IDictionary<int, IList<DeckRuleMasterModel>> DeckRuleMasters { get; private set; }
    public IDictionary<int, SupportNpcMasterModel> SupportNpcMasters { get; private set; } //m_support_npcs
    /// <summary>
    /// entblemはシンボルと読む
    /// </summary>
    public EmblemMasterManager EmblemMasterManager { get; private set; }
    /// <summary>
    /// 次 mapPatternConstantMasters
    /// </summary>
    public IDictionary<int, MapPatternConstantMasterModel> mapPatternConstantMasters { get; private set; }
    public IDictionary<int, MapTreasureMasterModel> mapTreasureMasters { get; private set; }
    /// <summary>
    /// レアtreasureデータ
    /// </summary>
    public IDictionary<int, MapRareTreasureMasterModel> mapRareTreasureMasters { get; private set; }
    /// <summary>
    /// 行軍任務caving
    /// </summary>
    public ActmissionMasterManager ActmissionMasterManager { get; private set; }
    /// <summary>
    /// event_detailesデータ
    /// </summary>
    public IDictionary<int, EventDetailMasterModel> eventDetailMasters { get; private set; }
    //スカウト実装
    public IDictionary<int, IList<UnitSummonMasterModel>> UnitSummonMasters { get; private set; }

    //==============================================================================
    #region MasterManager_Initialize

    protected override void Awake()
    {
        // The base setup runs before any table is created.
        base.Awake();

        this.BuildInfo = new BuildInfoModel();

        // The host table is created here only, not in Clear, so a later Import keeps whatever
        // hosts were loaded.
        this.HostMasters = new SortedDictionary<string, HostMasterModel>();

        // Clear gives the remaining tables empty collections, so lookups made before the first
        // Import find nothing instead of hitting null, apart from the two tables left null.
        this.Clear();
    }

    private void Clear()
    {
        // Each table gets a new instance instead of being emptied in place, so references handed
        // out before a reimport keep pointing at the old data.
        this.SoundMasters = new SortedDictionary<int, SoundMasterModel>();
        this.TheaterScriptMasters = new SortedDictionary<int, TheaterScriptMasterModel>();
        this.TheaterStoryMasters = new SortedDictionary<int, TheaterStoryMasterModel>();
        this.PlayerLevelMasters = new SortedDictionary<int, PlayerLevelMasterBaseModel>();
        this.UnitLevelMasters = new SortedDictionary<int, IList<int>>();
        this.UnitGrowMasterManager = new UnitGrowMasterManager();
        this.UnitTechquestLevelMasters = new SortedDictionary<int, IList<int>>();
        this.ItemMasters = new SortedDictionary<int, ItemMasterModel>();
        this.TrapMasters = new SortedDictionary<int, IList<TrapMasterModel>>();
        this.ObstacleMasters = new SortedDictionary<int, IList<ObstacleMasterModel>>();
        this.FloorMasters = new SortedDictionary<int, PresetFloorMasterModel>();
        this.RoomMasters = new SortedDictionary<int, PresetRoomMasterModel>();
        this.MissionTypeMasters = new SortedDictionary<int, MissionTypeMasterModel>();
        this.MissionMasterManager = new MissionMasterManager();
        this.QuestAreaMasters = new SortedDictionary<int, QuestAreaMasterModel>();
        this.QuestBlockMasters = new SortedDictionary<int, QuestBlockMasterModel>();
        this.QuestSectorMasters = new SortedDictionary<int, IList<QuestSectorMasterModel>>();
        this.LoginBonusMasters = new SortedDictionary<int, IList<LoginBonusMasterBaseModel>>();
        this.GachaParamMasters = new SortedDictionary<int, GachaParamMasterModel>();
        this.BonusEventMasters = new SortedDictionary<int, IList<BonusEventMasterModel>>();
        this.TextMasters = new SortedDictionary<int, string>();
        this.MapFloorSectorMasters = new SortedDictionary<int, IDictionary<int, IList<MapFloorMasterModel>>>();
        this.MapFloorMasters = new SortedDictionary<int, IDictionary<int, MapFloorMasterModel>>();
        this.MapConceptMasters = new SortedDictionary<int, MapConceptMasterModel>();
        this.MapGrowthMasters = new SortedDictionary<int, IList<MapGrowthMasterModel>>();
        this.MapItemTraderMasters = new SortedDictionary<int, MapItemTraderMasterModel>();
        this.MapRankMasters = new SortedDictionary<int, MapRankMasterBaseModel>();
        this.NpcMasters = new SortedDictionary<int, NpcMasterModel>();
        this.TilesetMasters = new SortedDictionary<int, TilesetMasterModel>();
        this.TilesetAltTileMasters = new SortedDictionary<int, IList<TilesetAltTileMasterModel>>();
        this.RankingMasters = new SortedDictionary<int, RankingMasterModel>();
        this.SectorObstacleMasters = new SortedDictionary<int, IList<SectorObstacleMasterModel>>();
        this.BossFloorMasters = new SortedDictionary<int, BossFloorMasterModel>();
        this.BossFloorPartMasters = new SortedDictionary<int, IList<BossFloorPartMasterModel>>();
        this.BossFloorLandMasters = new SortedDictionary<int, BossFloorLandMasterModel>();
        this.SectorTrapMasters = new SortedDictionary<int, IList<SectorTrapMasterModel>>();
        this.SectorEnemyMasters = new SortedDictionary<int, IList<SectorEnemyMasterModel>>();
        this.SectorTraderMasters = new SortedDictionary<int, SectorTraderMasterModel>();
        this.TutorialStepMasterManager = new TutorialStepMasterManager();
        this.TechquestFloorMasters = new SortedDictionary<int, TechquestFloorMasterModel>();
        this.TechquestMasters = new SortedDictionary<int, TechquestMasterModel>();
        this.TechquestScheduleMasters = new SortedDictionary<int, TechquestScheduleMasterModel>();
        this.TechquestFirstRewardMasterManager = new TechquestFirstRewardMasterManager();
        this.DeckRuleMasters = new SortedDictionary<int, IList<DeckRuleMasterModel>>();
        this.SupportNpcMasters = new SortedDictionary<int, SupportNpcMasterModel>();
        this.EmblemMasterManager = new EmblemMasterManager();
        this.mapPatternConstantMasters = new SortedDictionary<int, MapPatternConstantMasterModel>();
        this.mapTreasureMasters = new SortedDictionary<int, MapTreasureMasterModel>();
        this.mapRareTreasureMasters = new SortedDictionary<int, MapRareTreasureMasterModel>();
        this.ActmissionMasterManager = new ActmissionMasterManager();
        this.eventDetailMasters = new SortedDictionary<int, EventDetailMasterModel>();
        this.UnitSummonMasters = new SortedDictionary<int, IList<UnitSummonMasterModel>>();
        this.IngameDamageShakeMasters = null;
    }

    #endregion

    /// <summary>
    /// master_all関数
    /// </summary>
    /// <param name="masters"></param>
    public void Import(MasterAllResult masters)
    {
        // Clearing first makes Import a full replacement: every table filled key by key starts
        // empty, so rows from an earlier import are never mixed with new ones.
        this.Clear();
        this.ImportSounds(masters.sounds);
        this.ImportTheaterScripts(masters.theaterScripts);
        // Also rebuilds the trigger type map, which is derived from the story table.
        this.ImportTheaterStories(masters.theaterStories);
        this.ImportPlayerLevels(masters.playerLevels);
        this.ImportUnitLevels(masters.unitLevels);
        this.ImportItems(masters.items);
        this.ImportTraps(masters.traps);
        this.ImportObstacles(masters.obstacles);
        this.ImportFloors(masters.presetFloors);
        this.ImportRooms(masters.presetRooms);
        this.ImportMissionTypeMasters(masters.missionTypes);
        // The manager-backed tables were recreated by Clear just above, so they receive the new
        // rows into fresh objects.
        this.MissionMasterManager.Import(masters.missions);
        this.ImportQuestAreas(masters.questAreas);
        this.ImportQuestBlocks(masters.questBlocks);
        this.ImportQuestSectors(masters.questSectors);
        this.ImportLoginBonusMasters(masters.loginBonuses);
        this.ImportGachaParamMasters(masters.gachaParams);
        this.ImportBonusEventMasters(masters.bonusEvents);
        this.ImportTextMasters(masters.texts);
        // Both map floor imports read masters.mapFloors and each builds its own
        // MapFloorMasterModel objects, so the two tables hold separate objects for the same row.
        this.ImportMapFloorSectorMasters(masters.mapFloors);
        this.ImportMapFloorMasters(masters.mapFloors);
        this.ImportMapConceptMasters(masters.mapConcepts);
        this.ImportMapGrowthMasters(masters.mapGrowths);
        this.ImportMapItemTraderMasters(masters.mapTraders);
        this.ImportMapRankMasters(masters.mapRanks);
        this.ImportNpcMasters(masters.npcs);
        this.ImportTilesetAltTileMasters(masters.tilesetAltTiles);
        this.ImportTilesetMasters(masters.tilesets);
        this.ImportRankingMasters(masters.rankings);
        // Replaces the null left by Clear with the grouped damage shake table.
        this.ImportIngameDamageShakeMasters(masters.ingameDamageShakes);
        this.ImportSectorObstacleMasters(masters.sectorObstacles);
        this.ImportBossFloorMasters(masters.bossFloors);
        this.ImportBossFloorPartMasters(masters.bossFloorParts);
        this.ImportSectorTrapMasters(masters.sectorTraps);
        this.ImportSectorEnemyMasters(masters.sectorEnemies);
        this.ImportSectorTraderMasters(masters.sectorTraders);
        this.ImportBossFloorLandMasters(masters.bossFloorLands);
        this.TutorialStepMasterManager.Import(masters.tutorialSteps);
        this.UnitGrowMasterManager.Import(masters.unitGrows);
        this.ImportTechquestFloorMasters(masters.techquestFloors);
        this.ImportTechquestMasters(masters.techquests);
        this.ImportTechquestScheduleMasters(masters.techquestSchedules);
        this.ImportDeckRuleMasters(masters.deckRules);
        this.ImportSuportNpcMasters(masters.supportNpcs);
        this.ImportUnitTechquestLevels(masters.unitTechquestLevels);
        this.TechquestFirstRewardMasterManager.Import(masters.techquestFirstRewards);
        this.EmblemMasterManager.Import(masters.emblems);
        this.ImportMapPatternConstants(masters.mapPatternConstants);
        this.ImportMapTreasures(masters.mapTreasures);
        this.ImportMapRareTreasures(masters.mapRareTreasures);
        this.ActmissionMasterManager.Import(masters.actmissions);
        this.ImportEventDetails(masters.eventDetails);
        this.ImportUnitSummonMasters(masters.unitSummons);
    }

    public void ImportBuildInfo(BuildInfoModel buildInfo)
    {
        // Stores the given reference itself, so later changes to that model are seen through
        // BuildInfo.
        this.BuildInfo = buildInfo;
    }

    /// <summary>
    /// hostsデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportHosts(HostMasterBaseModel[] models)
    {
        // Needed because Clear never touches this table; without it a second call would add the
        // same keys again.
        this.HostMasters.Clear();
        foreach (var m in models)
        {
            // Each raw row is wrapped in a HostMasterModel and keyed by its keyStr.
            this.HostMasters.AddWithAssertUnique(m.keyStr, new HostMasterModel(m));
        }
    }

    /// <summary>
    /// master_sounds関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportSounds(SoundMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Each raw row is wrapped in a SoundMasterModel and keyed by its id.
            this.SoundMasters.AddWithAssertUnique(m.id, new SoundMasterModel(m));
        }
    }

    /// <summary>
    /// master_plscriptes関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportTheaterScripts(TheaterScriptMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.TheaterScriptMasters.AddWithAssertUnique(m.id, new TheaterScriptMasterModel(m));
        }
    }

    /// <summary>
    /// master_plslories関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportTheaterStories(TheaterStoryMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Rows are keyed by id first, so the trigger map below is built from the id-keyed
            // table rather than from the raw array.
            this.TheaterStoryMasters.AddWithAssertUnique(m.id, new TheaterStoryMasterModel(m));
        }

        var tempTheaterStoriesTriggerTypeMap = new SortedDictionary<int, IList<TheaterStoryMasterModel>>();
        // A SortedDictionary enumerates Values in ascending key order, so each trigger list comes
        // out ordered by story id; stories 12 and 5 that both have trigger type 3 give the list
        // [5, 12] under key 3.
        foreach (var m in this.TheaterStoryMasters.Values)
        {
            var stories = tempTheaterStoriesTriggerTypeMap.getOrNull(m.triggerType);
            if (stories == null)
            {
                stories = new List<TheaterStoryMasterModel>();
                tempTheaterStoriesTriggerTypeMap[m.triggerType] = stories;
            }
            stories.Add(m);
        }
        // The map is built in a local and assigned at the end, replacing the whole previous map in
        // one step.
        this.TheaterStoriesTriggerTypeMap = tempTheaterStoriesTriggerTypeMap;
    }
    //==============================================================================

    /// <summary>
    /// master_faith関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportPlayerLevels(PlayerLevelMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Stores the incoming model itself, keyed by level, without wrapping it.
            this.PlayerLevelMasters.AddWithAssertUnique(m.level, m);
        }
    }

    /// <summary>
    /// master_rareity関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportUnitLevels(UnitLevelMasterBaseModel[] models)
    {
        foreach (UnitLevelMasterBaseModel m in models)
        {
            // If a level's grow3 is 40, then UnitLevelMasters[level][3] yields 40, while index 0
            // always holds int.MaxValue.
            this.UnitLevelMasters.AddWithAssertUnique(m.level, new List<int> { int.MaxValue, m.grow1, m.grow2, m.grow3, m.grow4, m.grow5, m.grow6, m.grow7, m.grow8, m.grow9, m.grow10 });
        }
    }
    /// <summary>
    /// 技巧ユニットLv
    /// </summary>
    public void ImportUnitTechquestLevels(UnitTechquestLevelMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Same 11-entry layout as ImportUnitLevels, with the grow number as the index.
            this.UnitTechquestLevelMasters.AddWithAssertUnique(m.level, new List<int> { int.MaxValue, m.grow1, m.grow2, m.grow3, m.grow4, m.grow5, m.grow6, m.grow7, m.grow8, m.grow9, m.grow10 });
        }
    }
    /// <summary>
    /// master_items関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportItems(ItemMasterModel[] models)
    {
        foreach (ItemMasterModel m in models)
        {
            this.ItemMasters.AddWithAssertUnique(m.id, m);
        }
    }

    /// <summary>
    /// master_traps関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportTraps(TrapMasterBaseModel[] models)
    {
        // Replaces the dictionary made by Clear with a new one that groups the wrapped rows by
        // trap id.
        this.TrapMasters = models.Map(m => new TrapMasterModel(m)).ToGroupingSortedDictionary(m => m.id);
    }

    /// <summary>
    /// master_obstacles関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportObstacles(ObstacleMasterBaseModel[] models)
    {
        // Same grouping as traps, keyed by obstacle id.
        this.ObstacleMasters = models.Map(m => new ObstacleMasterModel(m)).ToGroupingSortedDictionary(m => m.id);
    }

    /// <summary>
    /// presetesデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportFloors(PresetFloorMasterBaseModel[] models)
    {
        foreach (PresetFloorMasterBaseModel m in models)
        {
            // Keyed by presetId, so two floor rows must not share a preset.
            this.FloorMasters.AddWithAssertUnique(m.presetId, new PresetFloorMasterModel(m));
        }
    }

    /// <summary>
    /// master_preset_roomsデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportRooms(PresetRoomMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by presetId, like the floor presets.
            this.RoomMasters.AddWithAssertUnique(m.presetId, new PresetRoomMasterModel(m));
        }
    }

    /// <summary>
    /// master_mission_types関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportMissionTypeMasters(MissionTypeMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.MissionTypeMasters.AddWithAssertUnique(m.id, new MissionTypeMasterModel(m));
        }
    }

    /// <summary>
    /// クエストエリアデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportQuestAreas(QuestAreaMasterBaseModel[] models)
    {
        foreach (QuestAreaMasterBaseModel m in models)
        {
            this.QuestAreaMasters.AddWithAssertUnique(m.id, new QuestAreaMasterModel(m));
        }
    }
    //==============================================================================

    /// <summary>
    /// クエストblockデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportQuestBlocks(QuestBlockMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.QuestBlockMasters.AddWithAssertUnique(m.id, new QuestBlockMasterModel(m));
        }
    }

    /// <summary>
    /// クエストsectorデータ
    /// </summary>
    /// <param name="models"></param>
    public void ImportQuestSectors(QuestSectorMasterModel[] models)
    {
        // Rows are grouped by runs of equal id, so the input must list each block's sectors next
        // to each other; ids 5, 5, 7 give 5 → [a, b] and 7 → [c]. A run is stored only when the id
        // changes, which is why one more add follows the loop.
        int questBlockId = 0;
        List<QuestSectorMasterModel> list = null;
        foreach (var m in models)
        {
            if (questBlockId != m.id)
            {
                if (list != null)
                {
                    this.QuestSectorMasters.AddWithAssertUnique(questBlockId, list);
                }

                questBlockId = m.id;
                list = new List<QuestSectorMasterModel>();
            }
            list.Add(m);
        }

        // Stores the last run, which the loop itself never flushes.
        this.QuestSectorMasters.AddWithAssertUnique(questBlockId, list);
    }
    //==============================================================================

    /// <summary>
    /// master_tilesets関数
    /// </summary>
    /// <param name="models"></param>
    public void ImportTilesetMasters(TilesetMasterBaseModel[] models)
    {
        foreach (TilesetMasterBaseModel m in models)
        {
            this.TilesetMasters.AddWithAssertUnique(m.id, new TilesetMasterModel(m));
        }
    }

    /// <summary>
    /// 床差分
    /// </summary>
    public void ImportTilesetAltTileMasters(TilesetAltTileMasterBaseModel[] models)
    {
        // Grouped by tilesetId, so all alternate tiles of one tileset share a list.
        this.TilesetAltTileMasters = models.Map(m => new TilesetAltTileMasterModel(m)).ToGroupingSortedDictionary(m => m.tilesetId);
    }

    //==============================================================================
    /// <summary>
    /// loginbonus?(master_books)データ
    /// </summary>
    public void ImportLoginBonusMasters(LoginBonusMasterBaseModel[] models)
    {
        // Same run grouping as ImportQuestSectors, keyed by loginType; rows of one type must be
        // adjacent in the input.
        int type = 0;
        List<LoginBonusMasterBaseModel> list = null;
        foreach (var m in models)
        {
            if (type != m.loginType)
            {
                if (list != null)
                {
                    this.LoginBonusMasters.AddWithAssertUnique(type, list);
                }

                type = m.loginType;
                list = new List<LoginBonusMasterBaseModel>();
            }

            list.Add(m);
        }

        this.LoginBonusMasters.AddWithAssertUnique(type, list);
    }

    public void ImportGachaParamMasters(GachaParamMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.GachaParamMasters.AddWithAssertUnique(m.id, new GachaParamMasterModel(m));
        }
    }

    public void ImportBonusEventMasters(BonusEventMasterBaseModel[] models)
    {
        // Same run grouping keyed by target; each raw row is wrapped in a BonusEventMasterModel as
        // it is added to the current run.
        var lastTargetType = 0;
        List<BonusEventMasterModel> list = null;

        foreach (var m in models)
        {
            if (lastTargetType != m.target)
            {
                if (list != null)
                {
                    this.BonusEventMasters.AddWithAssertUnique(lastTargetType, list);
                }

                lastTargetType = m.target;
                list = new List<BonusEventMasterModel>();
            }

            list.Add(new BonusEventMasterModel(m));
        }
        this.BonusEventMasters.AddWithAssertUnique(lastTargetType, list);
    }

    public BonusEventMasterModel GetBonusEventMasters(int type, int bonusType)
    {
        // Uses the dictionary indexer, so a type with no rows throws KeyNotFoundException; within
        // the group the first entry whose bonusType matches and whose InSchedule is true is taken,
        // so list order decides between overlapping entries.
        return this.BonusEventMasters[type].FindFirst(master => (master.bonusType == bonusType && master.InSchedule));
    }

    public void ImportTextMasters(TextMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Only the text string is kept, keyed by its id.
            this.TextMasters.AddWithAssertUnique(m.id, m.text);
        }
    }

    public void ImportMapFloorSectorMasters(MapFloorMasterBaseModel[] models)
    {
        // Groups all floor rows by version first, then regroups each version's rows by sectorId; a
        // row with version 1 and sectorId 2 ends up in MapFloorSectorMasters[1][2].
        models.Map(model => new MapFloorMasterModel(model))
            .ToGroupingSortedDictionary(model => model.version)
            .Foreach(param =>
            {
                var sectorMap = param.Value.ToGroupingSortedDictionary(versions => versions.sectorId);

                this.MapFloorSectorMasters.AddWithAssertUnique(param.Key, sectorMap);
            });
    }

    public void ImportMapFloorMasters(MapFloorMasterBaseModel[] models)
    {
        models.Map(model => new MapFloorMasterModel(model))
            .ToGroupingSortedDictionary(model => model.version)
            .Foreach(param =>
            {
                // Within one version the floor number must be unique: SortedDictionary.Add throws
                // ArgumentException on a repeated floor.
                var floorMap = new SortedDictionary<int, MapFloorMasterModel>();
                foreach (var model in param.Value)
                {
                    floorMap.Add(model.floor, model);
                }

                this.MapFloorMasters.AddWithAssertUnique(param.Key, floorMap);
            });
    }

    public void ImportMapConceptMasters(MapConceptMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.MapConceptMasters.AddWithAssertUnique(m.id, new MapConceptMasterModel(m));
        }
    }

    public void ImportMapGrowthMasters(MapGrowthMasterBaseModel[] models)
    {
        // Run grouping keyed by patternId, as in ImportQuestSectors, with each run sorted by level
        // before it is stored.
        int patternId = 0;
        List<MapGrowthMasterModel> list = null;

        foreach (var m in models)
        {
            if (patternId != m.patternId)
            {
                if (list != null)
                {
                    // The comparison subtracts levels, so levels 3, 1, 2 in one run are stored as
                    // 1, 2, 3.
                    list.Sort((a, b) => a.level - b.level);   // マスターデータが昇順でソートしてある事が前提
                    this.MapGrowthMasters.AddWithAssertUnique(patternId, list);
                }

                patternId = m.patternId;
                list = new List<MapGrowthMasterModel>();
            }
            list.Add(new MapGrowthMasterModel(m));
        }
        // Sorts the final run, which the loop never reaches.
        if (list != null)
        {
            list.Sort((a, b) => a.level - b.level);
        }
        this.MapGrowthMasters.AddWithAssertUnique(patternId, list);
    }

    public IList<MapGrowthMasterModel> GetMapGrowthPattern(int patternId, int reincarnateCount = 0)
    {
        // A new list is filled on each call, so the caller may change it without touching the
        // table.
        var list = new List<MapGrowthMasterModel>();
        // Keeps the level order of the stored list and drops rows whose reincarnate differs from
        // reincarnateCount; an unknown patternId throws KeyNotFoundException from the indexer.
        MapGrowthMasters[patternId].FindAll(list, grow => grow.reincarnate == reincarnateCount);

        return list;
    }

    public void ImportMapItemTraderMasters(MapItemTraderMasterBaseModel[] models)
    {
        foreach (MapItemTraderMasterBaseModel m in models)
        {
            this.MapItemTraderMasters.AddWithAssertUnique(m.id, new MapItemTraderMasterModel(m));
        }
    }

    public void ImportMapRankMasters(MapRankMasterBaseModel[] models)
    {
        foreach (MapRankMasterBaseModel m in models)
        {
            // Keyed by rank, storing the incoming models without wrapping.
            this.MapRankMasters.AddWithAssertUnique(m.rank, m);
        }
    }

    /// <summary>
    /// 汚染地引き出しにより、一つの攻撃に対して、複数セクターから参照される可能性が出てきました
    /// </summary>
    public void ImportIngameDamageShakeMasters(IngameDamageShakeMasterBaseModel[] models)
    {
        var rets = models.Map(m => new IngameDamageShakeMasterModel(m));
        // Sorting before grouping gives each side's list ascending damageMin order as long as the
        // grouping keeps input order; List.Sort is not stable, so rows with equal damageMin may
        // come out in either order.
        rets.Sort((a, b) => a.damageMin - b.damageMin);

        // Keyed by sideId, so one side reaches every shake row that carries it.
        this.IngameDamageShakeMasters = rets.ToGroupingSortedDictionary(m => m.sideId);
    }

    /// <summary>
    /// トリガー種別に該当するTheaterStoryを返します
    /// </summary>
    public IList<TheaterStoryMasterModel> GetTheaterStoriesByTriggerType(int triggerType)
    {
        // Falls back to a shared empty list when no story has this trigger type, so callers can
        // iterate without a null check.
        return this.TheaterStoriesTriggerTypeMap.getOr(triggerType, EmptyCollections<TheaterStoryMasterModel>.List);
    }

    public List<TheaterStoryMasterModel> GetPlayableTheaterStory(int triggerType, Predicate<TheaterStoryMasterModel> triggerChecker)
    {
        var stories = new List<TheaterStoryMasterModel>();

        // Reads the trigger map through the singleton instance rather than through this object.
        var matchesMasters = SingletonMonoBehaviour<MasterManager>.Instance.GetTheaterStoriesByTriggerType(triggerType);
        foreach (var story in matchesMasters)
        {
            // Reads the user's progress record for the story to learn how often it has been
            // played.
            var plStory = SingletonMonoBehaviour<UserManager>.Instance.User.GetTheaterStory(story.id);
            // A story marked once is dropped after its first play; this test comes first, so
            // triggerChecker is not called for such stories.
            if (story.IsOnce && 1 <= plStory.playedCount)
            {
                continue; // skip
            }
            else if (!triggerChecker(story))
            {
                continue; // skip
            }
            // Stories keep the order of the trigger list, which is ascending story id.
            stories.Add(story);
        }

        return stories;
    }

    // 再生可能なTheaterStoryをチェックして再生する
    public IEnumerator CheckAndPlayTheaterStory(params TheaterStoryTriggerChecker[] checkkers)
    {
        // All checkers are evaluated before any story plays, so the set of stories is fixed up
        // front; a story matched by two checkers is played twice, and plays during this loop do
        // not remove later entries.
        var stories = new List<TheaterStoryMasterModel>();

        foreach (var checker in checkkers)
        {
            var stories2 = this.GetPlayableTheaterStory(checker.TriggerType, checker.func);
            stories.AddRange(stories2);
        }

        foreach (var story in stories)
        {
            var plStory = SingletonMonoBehaviour<UserManager>.Instance.User.GetTheaterStory(story.id);
            // The progress record is fetched again at play time to start that story's routine.
            var routine = plStory.Routine_PlayTheaterStory();
            // Steps the story's coroutine by hand and passes on every value it yields, so the
            // caller's coroutine waits for each story to finish before the next one starts.
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }

        }

        yield break;
    }

    public ItemMasterModel GetItemMaster(int itemId)
    {
        // The label "m_items.id" is passed along with the id for the lookup helper.
        return this.ItemMasters.GetOrNullWithAssert(itemId, "m_items.id");
    }

    public string GetTextMaster(int textId)
    {
        // Only debug builds put "text" and the id into the fallback, so a missing text shows its
        // id on screen; other builds pass string.Empty as the fallback.
        var warningMessage = string.Empty;
        if (BuildFlags.DEBUG)
        {
            warningMessage = "text " + textId;
        }
        return this.TextMasters.GetOrWithAssert(textId, warningMessage, "m_texts.id");
    }


    public TilesetMasterModel GetTileset(int tilesetId)
    {
        var m = this.TilesetMasters.GetOrNullWithAssert(tilesetId);

        // 存在しない場合はダミーデータを返す
        if (m == null)
        {
            // A missing tileset yields a new model carrying only the requested id, so callers
            // always receive a model.
            m = new TilesetMasterModel { id = tilesetId, };
        }

        return m;
    }

    /// <summary>
    /// 指定lvのトラップマスターデータを取得する
    /// </summary>
    /// <param name="trapId"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public TrapMasterModel GetTrap(int trapId, int lv = 1)
    {
        var traps = this.TrapMasters.GetOrNullWithAssert(trapId, "m_traps.id");
        if (traps == null || traps.Count <= 0)
        {
            return null;
        }

        // Clamps lv into 1 to Count, so with three level rows a request for 5 reads level 3 and a
        // request for 0 reads level 1; a row is found when the list's lv values run from 1 to
        // Count.
        lv = Mathf.Clamp(lv, 1, traps.Count);
        return traps.FindFirst(trap => trap.lv == lv);
    }

    /// <summary>
    /// 指定lvの障害物マスターデータを取得する
    /// </summary>
    /// <param name="obstacleId"></param>
    /// <param name="lv"></param>
    /// <returns></returns>
    public ObstacleMasterModel GetObstacle(int obstacleId, int lv = 1)
    {
        var obstacles = this.ObstacleMasters.GetOrNullWithAssert(obstacleId, "m_obstacles.id");
        if (obstacles == null || obstacles.Count <= 0)
        {
            return null;
        }

        // Takes the first row in stored order whose lvMax is at least lv; with lvMax 3, 6, 10 in
        // that order, lv 7 gives the third row. When no row qualifies, such as lv 12, the first
        // row is used.
        var obs = obstacles.FindFirst(obstacle => (obstacle.lvMax >= lv));
        if (obs == null)
        {
            obs = obstacles[0];
        }

        return obs;
    }

    /// <summary>
    /// 指定storyのplayscriptマスターデータを取得する
    /// </summary>
    /// <param name="storyId"></param>
    /// <returns></returns>
    public TheaterStoryMasterModel GetTheaterStory(int storyId)
    {
        var m = this.TheaterStoryMasters.GetOrNullWithAssert(storyId, "m_theater_stories.id");
        if (m != null)
        {
            // A found story is returned as stored; otherwise a new model holding only the id is
            // built below.
            return m;
        }

        // 存在しない場合はダミーデータを返す
        return new TheaterStoryMasterModel { id = storyId };
    }

    public void ImportNpcMasters(NpcMasterBaseModel[] models)
    {
        foreach (NpcMasterBaseModel m in models)
        {
            this.NpcMasters.AddWithAssertUnique(m.id, new NpcMasterModel(m));
        }
    }

    public NpcMasterModel GetNpcMaster(int id)
    {
        // Lookup without a label argument.
        return this.NpcMasters.GetOrWithAssert(id);
    }

    public void ImportRankingMasters(RankingMasterBaseModel[] models)
    {
        foreach (RankingMasterBaseModel m in models)
        {
            this.RankingMasters.AddWithAssertUnique(m.id, new RankingMasterModel(m));
        }
    }

    public RankingMasterModel GetRankingMaster(int id)
    {
        // A missing ranking id goes through GetOrException with the label "m_rankings".
        return this.RankingMasters.GetOrException(id, "m_rankings");
    }

    public void ImportSectorObstacleMasters(SectorObstacleMasterBaseModel[] models)
    {
        // Replaces the table with the wrapped rows grouped by patternId.
        this.SectorObstacleMasters = models.Map(m => new SectorObstacleMasterModel(m)).ToGroupingSortedDictionary(m => m.patternId);
    }

    public List<SectorObstacleMasterModel> GetSectorObstacleMaster(int patternId)
    {
        var obstacles = this.SectorObstacleMasters.GetOrWithAssert(patternId);

        // ToList copies the group into a new list, so callers can change it without altering the
        // table.
        return obstacles.ToList();
    }

    public void ImportSectorTrapMasters(SectorTrapMasterBaseModel[] models)
    {
        this.SectorTrapMasters = models.Map(m => new SectorTrapMasterModel(m)).ToGroupingSortedDictionary(m => m.patternId);
    }

    public List<SectorTrapMasterModel> GetSectorTrapMaster(int patternId)
    {
        var traps = this.SectorTrapMasters.GetOrWithAssert(patternId);

        // Returns a new list copied from the group, as for obstacles.
        return traps.ToList();
    }

    public void ImportSectorEnemyMasters(SectorEnemyMasterBaseModel[] models)
    {
        this.SectorEnemyMasters = models.Map(m => new SectorEnemyMasterModel(m)).ToGroupingSortedDictionary(m => m.patternId);
    }

    public List<SectorEnemyMasterModel> GetSectorEnemyMaster(int patternId)
    {
        var enemys = this.SectorEnemyMasters.GetOrWithAssert(patternId);

        // Returns a new list copied from the group, as for obstacles.
        return enemys.ToList();
    }

    public void ImportSectorTraderMasters(SectorTraderMasterBaseModel[] models)
    {
        // A null array is allowed here and leaves the table empty.
        if (models != null)
        {
            foreach (var m in models)
            {
                this.SectorTraderMasters.AddWithAssertUnique(m.id, new SectorTraderMasterModel(m));
            }
        }
    }

    public void ImportBossFloorMasters(BossFloorMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by floorId, one boss floor per floor.
            this.BossFloorMasters.AddWithAssertUnique(m.floorId, new BossFloorMasterModel(m));
        }
    }

    public BossFloorMasterModel GetBossFloorMaster(int id)
    {
        return this.BossFloorMasters.GetOrWithAssert(id);
    }

    public void ImportBossFloorPartMasters(BossFloorPartMasterBaseModel[] models)
    {
        this.BossFloorPartMasters = models.Map(m => new BossFloorPartMasterModel(m)).ToGroupingSortedDictionary(m => m.floorId);
    }

    public BossFloorPartMasterModel GetBossFloorPartMaster(int floorId, int landId)
    {
        // Fetches the floor's part list, then takes the first part whose landId matches.
        return this.BossFloorPartMasters.GetOrWithAssert(floorId).FindFirst(model => (model.landId == landId));
    }

    public void ImportBossFloorLandMasters(BossFloorLandMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by landId rather than by floor.
            this.BossFloorLandMasters.AddWithAssertUnique(m.landId, new BossFloorLandMasterModel(m));
        }
    }

    public BossFloorLandMasterModel GetBossFloorLandMaster(int id)
    {
        return this.BossFloorLandMasters.GetOrWithAssert(id);
    }

    public QuestAreaMasterModel GetQuestAreaMaster(int questAreaId)
    {
        return this.QuestAreaMasters.GetOrNullWithAssert(questAreaId, "m_quest_areas.id");
    }

    public QuestBlockMasterModel GetQuestBlockMaster(int questBlockId)
    {
        return this.QuestBlockMasters.GetOrNullWithAssert(questBlockId, "m_quest_blocks.id");
    }

    // Technique略してTech
    public void ImportTechquestFloorMasters(TechquestFloorMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by floor number; GetTechquestFloorMasterToFloorIndex shifts a 0-based index
            // onto these keys.
            this.TechquestFloorMasters.AddWithAssertUnique(m.floor, new TechquestFloorMasterModel(m));
        }
    }

    public void ImportTechquestMasters(TechquestMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.TechquestMasters.AddWithAssertUnique(m.id, new TechquestMasterModel(m));
        }
    }

    public void ImportTechquestScheduleMasters(TechquestScheduleMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.TechquestScheduleMasters.AddWithAssertUnique(m.id, new TechquestScheduleMasterModel(m));
        }
    }

    public void ImportDeckRuleMasters(DeckRuleMasterBaseModel[] models)
    {
        // Replaces the table with rule rows grouped by id, so one id can hold several rules.
        this.DeckRuleMasters = models.Map(m => new DeckRuleMasterModel(m)).ToGroupingSortedDictionary(m => m.id);
    }

    public void ImportSuportNpcMasters(SupportNpcMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            this.SupportNpcMasters.AddWithAssertUnique(m.id, new SupportNpcMasterModel(m));
        }
    }

    public void ImportMapPatternConstants(MapPatternConstantMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by patternId; GetMapPatternConstant supplies a default for patterns without a
            // row.
            this.mapPatternConstantMasters.AddWithAssertUnique(m.patternId, new MapPatternConstantMasterModel(m));
        }
    }

    public MapFloorMasterModel GetMapFloorMasterToFloor(int floor, int version = 1)
    {
        // Looks up version first and floor second, each with a message naming the key that was
        // missing.
        return this.MapFloorMasters.GetOrException(version, "MapFloor / Version = " + version).GetOrException(floor, "MapFloor / floor = " + floor);
    }

    public IDictionary<int, IList<MapFloorMasterModel>> GetMapFloorSectorMasters(int version = 1)
    {
        return this.MapFloorSectorMasters.GetOrException(version, "MapFloor / Version = " + version);
    }

    public IList<MapFloorMasterModel> GetMapFloorMasterToSector(int sector, int version = 1)
    {
        // Returns the whole floor list of one sector within one version.
        return this.MapFloorSectorMasters.GetOrException(version, "MapFloor / Version = " + version).GetOrException(sector, "MapFloor / sector = " + sector);
    }

    public MapFloorMasterModel GetMapFloorMasterToFloorIndex(int floorIndex, int sector, int version = 1)
    {
        // The third lookup takes floorIndex as a position in the sector's floor list, not as a
        // floor number.
        return this.MapFloorSectorMasters.GetOrException(version, "MapFloor / Version = " + version).GetOrException(sector, "MapFloor / sector = " + sector).GetOrException(floorIndex, "MapFloor / index = " + floorIndex);
    }

    public MapPatternConstantMasterModel GetMapPatternConstant(int pattern)
    {
        // A pattern without a row gets a new default whose mapFloorVer is 1, matching the default
        // version of the map floor getters.
        return this.mapPatternConstantMasters.getOr(pattern, new MapPatternConstantMasterModel { mapFloorVer = 1 });
    }

    public TechquestFloorMasterModel GetTechquestFloorMasterToFloor(int floor)
    {
        return this.TechquestFloorMasters.GetOrException(floor, "MapFloor / floor = " + floor);
    }

    public TechquestFloorMasterModel GetTechquestFloorMasterToFloorIndex(int floorIndex)
    {
        // Floor indexes start at 0 while the table keys start at floor 1, so index 0 reads floor 1
        // and index 4 reads floor 5.
        return this.TechquestFloorMasters.GetOrException(floorIndex + 1, "MapFloor / floorIndex = " + floorIndex);
    }

    public void ImportMapTreasures(MapTreasureMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by treasure id.
            this.mapTreasureMasters.AddWithAssertUnique(m.id, new MapTreasureMasterModel(m));
        }
    }

    public void ImportMapRareTreasures(MapRareTreasureMasterBaseModel[] models)
    {
        foreach (var m in models)
        {
            // Keyed by rare treasure id.
            this.mapRareTreasureMasters.AddWithAssertUnique(m.id, new MapRareTreasureMasterModel(m));
        }
    }

    public void ImportEventDetails(EventDetailMasterBaseModel[] models)
    {
        // A null array is allowed here and leaves the table empty.
        if (models != null)
        {
            foreach (var m in models)
            {
                this.eventDetailMasters.AddWithAssertUnique(m.id, new EventDetailMasterModel(m));
            }
        }
    }

    /// <summary>
    /// 表示期間中のイベント
    /// </summary>
    public List<EventDetailMasterModel> GetEventDetailsShowNow()
    {
        var list = new List<EventDetailMasterModel>();
        // Copies the values into a list in ascending id order and keeps details whose range from
        // startAt to closeAt holds the current JST time from DateTimeManager.
        this.eventDetailMasters.Values.ToList().FindAll(list, detail => DateTimeHelper.IsInRange(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst, detail.startAt, detail.closeAt));

        return list;
    }

    /// <summary>
    /// 開催期間中のイベント
    /// </summary>
    public List<EventDetailMasterModel> GetEventDetailsOpenNow()
    {
        var list = new List<EventDetailMasterModel>();
        // Same filter as GetEventDetailsShowNow, but the range ends at endAt instead of closeAt.
        this.eventDetailMasters.Values.ToList().FindAll(list, detail => DateTimeHelper.IsInRange(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst, detail.startAt, detail.endAt));

        return list;
    }

    /// <summary>
    /// 開催終了後、表示終了前のイベント
    /// </summary>
    public List<EventDetailMasterModel> GetEventDetailsPrevNow()
    {
        var list = new List<EventDetailMasterModel>();
        // Here the range runs from endAt to closeAt, the stretch after the event ends while it is
        // still shown.
        this.eventDetailMasters.Values.ToList().FindAll(list, detail => DateTimeHelper.IsInRange(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst, detail.endAt, detail.closeAt));

        return list;
    }

    public void ImportUnitSummonMasters(UnitSummonMasterBaseModel[] models)
    {
        // Replaces the table with summon rows grouped by patternId.
        this.UnitSummonMasters = models.Map(m => new UnitSummonMasterModel(m)).ToGroupingSortedDictionary(m => m.patternId);
    }

    public List<UnitSummonMasterModel> GetUnitSummonMaster(int patternId)
    {
        var summons = this.UnitSummonMasters.GetOrWithAssert(patternId);

        // Returns a new list copied from the group, so the table itself stays unchanged.
        return summons.ToList();
    }
}
