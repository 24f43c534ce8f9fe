/*
 * In-memory player state, filled by UserLoadModelHelper.ToUserBaseModel from a UserLoadModel.
 * Array fields hold whatever arrays the load data had. Every keyed collection is created empty at
 * construction, so it is non-null until something reassigns it.
 */
using System;
using System.Collections.Generic;
public class UserBaseModel
{
    public int id;
    public int level;
    public long exp;
    public int stamina;
    public System.DateTime staminaUpdateAt;

    public PlayerUnitBaseModel[] units;
    public UnitDeckModel[] unitDecks;
    public int activeDeckId;

    public int coin;
    public int gem;
    public UserItemModel[] items;
    public List<PlayerMapModel> maps;
    public int reviewed;
    public int tutorialId;
    public int tutorialIdWork;
    public int inviteCnt;

    public IDictionary<int, PlayerMissionModel> missionMap
        = new SortedDictionary<int, PlayerMissionModel>();
    public IDictionary<int, PlayerTheaterStoryModel> theaterStoryMap
        = new SortedDictionary<int, PlayerTheaterStoryModel>();
    /// <summary>
    /// Maps a unit id to its stats type; the conversion builds it from the stats rows of the load
    /// data.
    /// </summary>
    public Dictionary<int, Types.UnitStats> stats
        = new Dictionary<int, Types.UnitStats>();
    /// <summary>
    /// Keyed by sectorId and filled only with sectors whose mapId is 0.
    /// </summary>
    public IDictionary<int, PlayerQuestSectorBaseModel> normalSectors
        = new SortedDictionary<int, PlayerQuestSectorBaseModel>();
    /// <summary>
    /// Keyed by deckId, not by a quest id.
    /// </summary>
    public IDictionary<int, PlayerQuestStateModel> questStates
        = new SortedDictionary<int, PlayerQuestStateModel>();

    // ユニット所持キャパシティ
    public int unitBox;

    // 表示称号
    public int emblemId;

    // 称号ロック
    public byte isLockEmblem;

    // 実績
    public IDictionary<int, PlayerAchievementTimeModel> achievements
        = new SortedDictionary<int, PlayerAchievementTimeModel>();

	//　テクニカル演習
	public IDictionary<int, PlayerTechquestModel> techquestStates 
		= new SortedDictionary<int, PlayerTechquestModel>();

	// クエストブロック
	public IDictionary<int, PlayerQuestBlockModel> questBlocks 
		= new SortedDictionary<int, PlayerQuestBlockModel>();

	//　称号
	public IDictionary<int, PlayerEmblemModel> emblems 
		= new SortedDictionary<int, PlayerEmblemModel>();

    public bool hasPayment;

    public string offerWallUrl;

    public UserBaseModel() { }

}
