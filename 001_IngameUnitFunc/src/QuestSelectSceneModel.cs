/*
 * Keeps the quest selection state and builds quest block lists from master data. CreateQuestBlocks
 * filters block masters by their area's questType, their start/end window and openWeek on the
 * shared clock, and attaches an in-schedule bonus. It turns each sector group into a SectorModel
 * and returns the blocks reversed, with block 999 singled out by tutorial progress. Normal blocks
 * are built once and cached on GameRuleManager's QuestSelect instance, while event and tech blocks
 * are rebuilt on every call. GetSector rebuilds the lists before searching them, and the
 * constructor starts from Clear.
 */
using System;
using QuestList;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class QuestSelectSceneModel
{
    public Types.QuestStartRoute questStartRoute;

    public QuestList.BlockModel[] questList;

    public QuestList.FriendModel[] friendList;

    public int selectQuest;

    public int selectFriend;

    public QuestList.SectorModel selectSector;

    public PlayerMapModel activeMapData;

    public byte isMapGrow;

    public int map_CountRemain;

    public int selectMapFriend;

    public int questType;

    public int supportNpcId;

    public int selectEventDetail;

    public QuestList.BlockModel[] NormalBlocks;

    public QuestList.BlockModel[] EventBlocks;

    public QuestList.BlockModel[] TechBlocks;

    public PlayerMapBaseModel[] FriendMaps;

    public PlayerMapBaseModel[] OtherMaps;

    public QuestSelectSceneModel()
    {
        this.Clear();
    }

    public Types.QuestFormatType QuestFormatType
    {
        get
        {
            // questType 1 and 2 share the story/event format, 3 is map and 4 is tech; any other
            // value, 0 included, gives None.
            switch (this.questType)
            {
                case 1:
                case 2:
                    return Types.QuestFormatType.StoryOrEvent;
                case 3:
                    return Types.QuestFormatType.Map;
                case 4:
                    return Types.QuestFormatType.Tech;
                default:
                    return Types.QuestFormatType.None;
            }
        }
    }

    public QuestList.BlockModel activeQuest
    {
        get
        {
            if (this.questList == null)
            {
                return null;
            }
            // Linear search for the block whose id equals selectQuest. It returns null without a
            // list or without a match, which covers the -1 set by Clear unless some block has that
            // id.
            foreach (QuestList.BlockModel blockModel in this.questList)
            {
                if (blockModel.id == this.selectQuest)
                {
                    return blockModel;
                }
            }
            return null;
        }
    }

    public QuestList.FriendModel SelectedFriend
    {
        get
        {
            // The friend list is searched first. Only when no friend matches selectFriend is a
            // nonzero supportNpcId turned into a FriendModel from its master; otherwise the result
            // is null.
            if (this.friendList != null)
            {
                foreach (QuestList.FriendModel friendModel in this.friendList)
                {
                    if (friendModel.id == this.selectFriend)
                    {
                        return friendModel;
                    }
                }
            }
            if (this.supportNpcId != 0)
            {
                SupportNpcMasterModel orNullWithAssert = SingletonMonoBehaviour<MasterManager>.Instance.SupportNpcMasters.GetOrNullWithAssert(this.supportNpcId, string.Empty);
                if (orNullWithAssert != null)
                {
                    return orNullWithAssert.toFriendModel();
                }
            }
            return null;
        }
    }

    public static QuestList.BlockModel[] CreateNormalQuest()
    {
        // Later calls return the cached blocks even after the clock or user state changes, until
        // NormalBlocks is set back to null.
        if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.NormalBlocks == null)
        {
            SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.NormalBlocks = QuestSelectSceneModel.CreateQuestBlocks(1);
        }
        return SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.NormalBlocks;
    }

    public static QuestList.BlockModel[] CreateEventQuest()
    {
        // Event blocks are rebuilt and overwrite the cache on every call.
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.EventBlocks = QuestSelectSceneModel.CreateQuestBlocks(2);
        return SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.EventBlocks;
    }

    private static QuestList.BlockModel[] CreateQuestBlocks(int questType)
    {
        // Bonus masters are read under key 2; with none, the empty list makes the bonus loop below
        // find nothing.
        IList<BonusEventMasterModel> questBonuses = SingletonMonoBehaviour<MasterManager>.Instance.BonusEventMasters.getOr(2, EmptyCollections<BonusEventMasterModel>.List);
        List<QuestList.BlockModel> blocks = new List<QuestList.BlockModel>();
        EnumerableHelper.Foreach<KeyValuePair<int, QuestBlockMasterModel>>(SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters, delegate (KeyValuePair<int, QuestBlockMasterModel> block)
        {
            if (SingletonMonoBehaviour<MasterManager>.Instance.QuestAreaMasters[block.Value.areaId].questType != questType)
            {
                return;
            }
            // A block with startAt is listed only from startAt to endAt, both ends inclusive, so
            // such a block also needs endAt.
            if (block.Value.startAt != null)
            {
                DateTime dateTime = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
                if (block.Value.startAt.Value > dateTime || dateTime > block.Value.endAt.Value)
                {
                    return;
                }
            }
            // This is the same openWeek rule as QuestBlockMasterModel.isOpen.
            int[] intArrayOr = StringHelper.GetIntArrayOr(block.Value.openWeek, null);
            if (intArrayOr != null && !ArrayHelper.Contains<int>(intArrayOr, 0))
            {
                int borderWeekInt = SingletonMonoBehaviour<DateTimeManager>.Instance.BorderWeekInt;
                if (!ArrayHelper.Contains<int>(intArrayOr, borderWeekInt))
                {
                    return;
                }
            }
            BonusEventMasterModel bonus = null;
            // The loop has no break, so when several in-schedule bonuses target this block the
            // last one in the list wins.
            foreach (BonusEventMasterModel current in questBonuses)
            {
                if (current.subTarget == block.Value.id && current.InSchedule)
                {
                    bonus = current;
                }
            }
            List<QuestList.SectorModel> sectors = new List<QuestList.SectorModel>();
            EnumerableHelper.Foreach<KeyValuePair<int, IList<QuestSectorMasterModel>>>(SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters, delegate (KeyValuePair<int, IList<QuestSectorMasterModel>> sector)
            {
                // Each entry groups the master rows of one sector, and the first row supplies the
                // block, stopper, start floor and stamina.
                QuestSectorMasterModel questSectorMasterModel = sector.Value[0];
                if (questSectorMasterModel.blockId != block.Key)
                {
                    return true;
                }
                // A sector whose stopper sector is not in state 2, the value BlockModel.type
                // counts as cleared, is left out, and the callback returns false instead of true.
                if (questSectorMasterModel.stopper != 0 && SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(questSectorMasterModel.stopper) != 2)
                {
                    return false;
                }
                // The end floor is floorStart minus one plus every row's floorCount: floorStart 11
                // with counts 5 and 5 gives 10 + 10 = 20, covering floors 11 to 20.
                int num = questSectorMasterModel.floorStart - 1;
                foreach (QuestSectorMasterModel current2 in sector.Value)
                {
                    num += current2.floorCount;
                }
                QuestList.SectorModel sectorModel = new QuestList.SectorModel();
                sectorModel.questType = questType;
                sectorModel.id = sector.Key;
                sectorModel.blockId = questSectorMasterModel.blockId;
                sectorModel.start = questSectorMasterModel.floorStart;
                sectorModel.end = num;
                sectorModel.stamina = questSectorMasterModel.stamina;
                sectorModel.recommend = questSectorMasterModel.recommendLevel;
                sectorModel.recommendForSkip = sectorModel.recommend;
                sectorModel.questState = SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(sectorModel.id);
                sectors.Add(sectorModel);
                return true;
            });
            // A block left with no sectors is not listed at all.
            if (sectors.Count > 0)
            {
                BlockModel blockModel = new BlockModel();
                blockModel.id = block.Key;
                blockModel.name = block.Value.name;
                // The master's sectorId goes into start, which BlockModel.sectorId returns ahead
                // of scanning the sectors.
                blockModel.start = block.Value.sectorId;
                blockModel.sectors = sectors.ToArray();
                blockModel.bonus = bonus;
                blockModel.blockBase = block.Value;
                blocks.Add(blockModel);
            }
        });
        // The predicate is true only for block 999 while tutorialId is below Finish, and for every
        // block except 999 afterwards.
        ListHelper.Filter<QuestList.BlockModel>(blocks, delegate (QuestList.BlockModel block)
        {
            UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
            if (user.tutorialId < Defs.TutorialStepId.Finish)
            {
                return block.id == 999;
            }
            return block.id != 999;
        });
        blocks.Reverse();
        return blocks.ToArray();
    }

    public QuestList.SectorModel GetSector(int sectorId)
    {
        // The loops read this instance's NormalBlocks and EventBlocks, which these calls fill only
        // when this is the QuestSelect held by GameRuleManager. Normal blocks are searched before
        // event blocks, and the first sector with a matching id is returned.
        QuestSelectSceneModel.CreateNormalQuest();
        QuestSelectSceneModel.CreateEventQuest();
        foreach (QuestList.BlockModel blockModel in this.NormalBlocks)
        {
            foreach (QuestList.SectorModel sectorModel in blockModel.sectors)
            {
                if (sectorModel.id == sectorId)
                {
                    return sectorModel;
                }
            }
        }
        foreach (QuestList.BlockModel blockModel2 in this.EventBlocks)
        {
            foreach (QuestList.SectorModel sectorModel2 in blockModel2.sectors)
            {
                if (sectorModel2.id == sectorId)
                {
                    return sectorModel2;
                }
            }
        }
        return null;
    }

    public bool IsPlayableSector(int sectorId)
    {
        // Tech blocks are not searched, so a tech sector id counts as playable only if it also
        // matches a normal or event sector.
        QuestList.SectorModel sector = this.GetSector(sectorId);
        return sector != null;
    }

    public static QuestList.BlockModel[] CreateTechQuest()
    {
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.TechBlocks = QuestSelectSceneModel.CreateTechBlocks();
        return SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.TechBlocks;
    }

    private static QuestList.BlockModel[] CreateTechBlocks()
    {
        return ListHelper.Collect<TechquestScheduleMasterModel, QuestList.BlockModel>(SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters.Values, delegate (TechquestScheduleMasterModel schedule)
        {
            // Outside its startAt to endAt window a schedule yields null instead of a block.
            if (schedule.startAt != null)
            {
                DateTime nowJst = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
                if (schedule.startAt.Value > nowJst || nowJst > schedule.endAt.Value)
                {
                    return null;
                }
            }
            TechquestMasterModel result = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters[schedule.id];
            // The floor at index 0 is looked up the same way for every schedule, and its stamina,
            // or 0 when there is none, becomes the sector's cost.
            TechquestFloorMasterModel floor0 = SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloorIndex(0);
            int floor0Stamina = (floor0 != null) ? floor0.stamina : 0;
            return new QuestList.BlockModel
            {
                id = result.id,
                name = result.questName,
                sectors = new QuestList.SectorModel[]
                {
                    new QuestList.SectorModel
                    {
                        // Each tech block has one sector, id 1, spanning floors 1 to questLevel.
                        // questState 1 makes BlockModel.type report BLOCK_IS_NORMAL.
                        questType = 4,
                        id = 1,
                        blockId = (long)result.id,
                        start = 1,
                        end = result.questLevel,
                        stamina = floor0Stamina,
                        recommend = 0,
                        recommendForSkip = 0,
                        questState = 1,
                        missions = new QuestList.MissionModel[0]
                    }
                },
                start = 1,
                bonus = null,
                blockBase = null
            };
        }).ToArray();
    }

    /// <summary>
    /// selectSector, questType, map_CountRemain, selectMapFriend, selectEventDetail and the three
    /// cached block lists are left as they are.
    /// </summary>
    public void Clear()
    {
        this.questStartRoute = Types.QuestStartRoute.FirstStart;
        this.questList = null;
        this.friendList = null;
        this.activeMapData = null;
        this.selectQuest = -1;
        this.selectFriend = -1;
        this.FriendMaps = null;
        this.OtherMaps = null;
        this.isMapGrow = 0;
        this.supportNpcId = 0;
    }
}
