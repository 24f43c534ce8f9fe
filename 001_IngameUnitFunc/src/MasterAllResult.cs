/*
 * One response holding every master table as an array, one field per table, with the common header
 * inherited from WWWModel. Most fields use the base-model types. Items, preset floors and rooms,
 * mission types and missions, settings, quest areas, blocks and sectors, and damage shakes use the
 * derived model types directly. No logic lives here.
 */
using Newtonsoft.Json;

public class MasterAllResult : WWWModel
{
    public SoundMasterBaseModel[] sounds;
    public TheaterStoryMasterBaseModel[] theaterStories;
    public TheaterScriptMasterBaseModel[] theaterScripts;
    public PlayerLevelMasterBaseModel[] playerLevels;
    public UnitLevelMasterBaseModel[] unitLevels;
    public UnitGrowMasterBaseModel[] unitGrows;
    public UnitTechquestLevelMasterBaseModel[] unitTechquestLevels;
    /// <summary>
    /// Unit tables: the main unit rows, then per-unit add-ons such as accessories, evolutions,
    /// images, star fusion and star params, drops, texts and abilities.
    /// </summary>
    public UnitMasterBaseModel[] units;
    public UnitAccessoryMasterBaseModel[] unitAccessories;
    public UnitEquipmentAccessoryMasterBaseModel[] unitEquipmentAccessories;
    public UnitFuncMasterBaseModel[] unitFuncs;
    public UnitEvoMasterBaseModel[] unitEvos;
    public UnitImgMasterBaseModel[] unitImgs;
    public UnitStarFusionMasterBaseModel[] unitStarFusions;
    public UnitStarParamMasterBaseModel[] unitStarParams;
    public UnitDropMasterBaseModel[] unitDrops;
    public UnitTextMasterBaseModel[] unitTexts;
    public UnitAbilityMasterBaseModel[] unitAbilities;
    public UnitEquipAbilityMasterBaseModel[] unitEquipAbilities;
    /// <summary>
    /// Bunit rows sit in their own array; MasterDataId keeps Bunit ids in a separate type range
    /// from ordinary units.
    /// </summary>
    public BunitMasterBaseModel[] bunits;
    /// <summary>
    /// Attack range and AI tables, including the act and judge flow chips.
    /// </summary>
    public UnitAtkRangeMasterBaseModel[] unitAtkRanges;
    public UnitAiMasterBaseModel[] unitAis;
    public UnitAiActFlowChipMasterBaseModel[] unitAiActFlowChips;
    public UnitAiJudgeFlowChipMasterBaseModel[] unitAiJudgeFlowChips;
    public TrapMasterBaseModel[] traps;
    public ObstacleMasterBaseModel[] obstacles;
    /// <summary>
    /// Items, preset floors and preset rooms arrive as derived model types rather than base models.
    /// </summary>
    public ItemMasterModel[] items;
    public PresetFloorMasterModel[] presetFloors;
    public PresetRoomMasterModel[] presetRooms;
    public MissionTypeMasterModel[] missionTypes;
    public MissionMasterModel[] missions;
    public SettingMasterModel[] settings;
    /// <summary>
    /// Quest hierarchy: PlayerQuestStateModel walks from a sector to its block and then to its area
    /// to read questType.
    /// </summary>
    public QuestAreaMasterModel[] questAreas;
    public QuestBlockMasterModel[] questBlocks;
    public QuestSectorMasterModel[] questSectors;
    public LoginBonusMasterBaseModel[] loginBonuses;
    public GachaParamMasterBaseModel[] gachaParams;
    public BonusEventMasterBaseModel[] bonusEvents;
    public TextMasterBaseModel[] texts;
    /// <summary>
    /// Map tables; MapMasterModel.cs has wrapper models whose constructors take the floor, concept,
    /// growth and trader base rows.
    /// </summary>
    public MapFloorMasterBaseModel[] mapFloors;
    public MapConceptMasterBaseModel[] mapConcepts;
    public MapGrowthMasterBaseModel[] mapGrowths;
    public MapItemTraderMasterBaseModel[] mapTraders;
    public MapRankMasterBaseModel[] mapRanks;
    public NpcMasterBaseModel[] npcs;
    public TilesetMasterBaseModel[] tilesets;
    public TilesetAltTileMasterBaseModel[] tilesetAltTiles;
    public RankingMasterBaseModel[] rankings;
    public IngameDamageShakeMasterModel[] ingameDamageShakes;
    public SectorObstacleMasterBaseModel[] sectorObstacles;
    /// <summary>
    /// Boss floor, sector placement and boss floor land tables.
    /// </summary>
    public BossFloorMasterBaseModel[] bossFloors;
    public BossFloorPartMasterBaseModel[] bossFloorParts;
    public SectorEnemyMasterBaseModel[] sectorEnemies;
    public SectorTrapMasterBaseModel[] sectorTraps;
    public SectorTraderMasterBaseModel[] sectorTraders;
    public BossFloorLandMasterBaseModel[] bossFloorLands;
    public TutorialStepMasterBaseModel[] tutorialSteps;
    /// <summary>
    /// Techquest floors, quests, schedules and first-clear rewards.
    /// </summary>
    public TechquestFloorMasterBaseModel[] techquestFloors;
    public TechquestMasterBaseModel[] techquests;
    public TechquestScheduleMasterBaseModel[] techquestSchedules;
    public TechquestFirstRewardMasterBaseModel[] techquestFirstRewards;
    public DeckRuleMasterBaseModel[] deckRules;
    public SupportNpcMasterBaseModel[] supportNpcs;
    public EmblemMasterBaseModel[] emblems;
    /// <summary>
    /// Map pattern constants; the derived model finds its floor table by mapFloorVer.
    /// </summary>
    public MapPatternConstantMasterBaseModel[] mapPatternConstants;
    public MapTreasureMasterBaseModel[] mapTreasures;
    public MapRareTreasureMasterBaseModel[] mapRareTreasures;
    public ActmissionMasterBaseModel[] actmissions;
    public UnitSummonMasterBaseModel[] unitSummons;
    public EventDetailMasterBaseModel[] eventDetails;
}
