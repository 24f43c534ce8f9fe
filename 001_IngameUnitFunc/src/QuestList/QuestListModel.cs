/*
 * Holds the models behind the quest list and quest result screens. A BlockModel groups SectorModel
 * entries and derives its entry sector, total stamina and a combined state from them. SectorModel
 * links back to master data through an XquestSectorId, and FriendModel measures time since the
 * last login on the shared clock. The QuestResult types carry drops, trades and clear results to
 * and from the server: ItemModel resolves display names from the item master, and ItemNameModel
 * replaces that lookup with a fixed name.
 */
using System;
using QuestList;
using UnityEngine;
namespace QuestList
{
    public class BlockModel
    {
        /// <summary>
        /// These are the values the type property returns.
        /// </summary>
        public const int BLOCK_IS_NEW = 0;

        public const int BLOCK_IS_NORMAL = 1;

        public const int BLOCK_IS_CLEAR = 2;

        public const int BLOCK_IS_DISABLE = 3;

        public int id;

        public string name;

        public SectorModel[] sectors;

        public int start;

        public BonusEventMasterModel bonus;

        public QuestBlockMasterModel blockBase;

        /// <summary>
        /// A nonzero start is returned as is. Otherwise the sector with the smallest start is
        /// chosen and its id returned; the comparison is strict, so on a tie the earlier sector
        /// stays, and starts 5, 2, 2 pick the second sector. Null or empty sectors give 0.
        /// </summary>
        public int sectorId
        {
            get
            {
                if (this.start != 0)
                {
                    return this.start;
                }
                if (this.sectors == null || this.sectors.Length == 0)
                {
                    return 0;
                }
                SectorModel sectorModel = this.sectors[0];
                foreach (SectorModel sectorModel2 in this.sectors)
                {
                    if (sectorModel.start > sectorModel2.start)
                    {
                        sectorModel = sectorModel2;
                    }
                }
                return sectorModel.id;
            }
        }

        /// <summary>
        /// Sum of every sector's stamina, or 0 with no sectors; sectors costing 10 and 15 give 25.
        /// </summary>
        public int stamina
        {
            get
            {
                if (this.sectors == null || this.sectors.Length == 0)
                {
                    return 0;
                }
                int num = 0;
                foreach (SectorModel sectorModel in this.sectors)
                {
                    num += sectorModel.stamina;
                }
                return num;
            }
        }

        /// <summary>
        /// No sectors gives BLOCK_IS_DISABLE, and the first sector with questState 0 returns
        /// BLOCK_IS_NEW at once. If every state is 2 the result is BLOCK_IS_CLEAR, otherwise
        /// BLOCK_IS_NORMAL; states 2, 1, 2 give 1, and states 2, 0, 2 give 0.
        /// </summary>
        public int type
        {
            get
            {
                if (this.sectors == null || this.sectors.Length == 0)
                {
                    return 3;
                }
                bool flag = true;
                foreach (SectorModel sectorModel in this.sectors)
                {
                    if (sectorModel.questState == 0)
                    {
                        return 0;
                    }
                    if (sectorModel.questState != 2)
                    {
                        flag = false;
                    }
                }
                if (flag)
                {
                    return 2;
                }
                return 1;
            }
        }
    }

    public class MissionModel
    {
        public int clear;
    }

    public class SectorModel
    {
        public int questType;

        public int id;

        public long blockId;

        public int start;

        public int end;

        public int stamina;

        public int recommend;

        public int recommendForSkip;

        public int questState;

        public MissionModel[] missions;

        public XquestSectorId GetXquestSectorId()
        {
            return new XquestSectorId(this.questType, this.blockId, this.id);
        }

        public QuestBlockMasterModel GetBlock()
        {
            // blockId is a long and is cast to int for the master lookup, so it has to fit in int
            // range.
            return SingletonMonoBehaviour<MasterManager>.Instance.GetQuestBlockMaster((int)this.GetXquestSectorId().blockId);
        }

        /// <summary>
        /// Multiplying before dividing means integer division drops only the final fraction:
        /// endFloor 30 at 80 percent gives 2400 / 100 = 24, and endFloor 7 at 50 percent gives 3.
        /// </summary>
        public static int CalcRecommendByEndFloor(int endFloor)
        {
            return endFloor * SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_EndFloorToRecommendLvPercent / 100;
        }
    }

    public class FriendModel
    {
        public int id;

        public string name;

        public int level;

        public int leaderId;

        public int leaderLevel;

        public int leaderFusion;

        public int emblemId;

        public byte isLockEmblem;

        public bool friend;

        public int supportPoint;

        public DateTime lastLogin;

        public TimeSpan GetLoginTimeSpan()
        {
            // The result is negative if lastLogin lies after NowJst.
            return SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst - this.lastLogin;
        }
    }

    public class ListOperationResult : WWWModel
    {
        public FriendModel[] friends;
    }
}

public class QuestNextOperationResult : WWWModel
{
}

public class QuestContinueOperationResult : WWWModel
{
    public int gem;

    public PlayerQuestStateModel playerQuestState;
}

public class QuestRescueOperationResult : WWWModel
{
    public PlayerQuestStateBaseModel state;

    public string[] names;
}

namespace QuestResult
{

    public class DropModel
    {
        public int itemId;

        public int dropTotal;

        public int dropLevel;

        public DropModel()
        {
        }

        public DropModel(int i, int d, int level)
        {
            this.itemId = i;
            this.dropTotal = d;
            this.dropLevel = level;
        }
    }

    public class UnitStockModel
    {
        public int stockId;

        public int getTotal;

        public bool isNew;
    }

    public class ItemModel
    {
        public int itemId;

        public int getTotal;

        /// <summary>
        /// Looks the id up in the item master and falls back to "itemId:" plus the number, such as
        /// "itemId:105", when the lookup returns null.
        /// </summary>
        public virtual string ItemName
        {
            get
            {
                ItemMasterModel orNullWithAssert = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.GetOrNullWithAssert(this.itemId, string.Empty);
                if (orNullWithAssert != null)
                {
                    return orNullWithAssert.Name;
                }
                return "itemId:" + this.itemId;
            }
        }
    }

    /// <summary>
    /// Uses a name fixed at construction, and its ItemName never consults the item master or
    /// itemId.
    /// </summary>
    public class ItemNameModel : ItemModel
    {
        private string itemName;

        public ItemNameModel(string name)
        {
            this.itemName = name;
        }

        public override string ItemName
        {
            get
            {
                return this.itemName;
            }
        }
    }

    public class LevelupModel
    {
        public short staminaMax;
    }

    public class SectorResultOperationRequest
    {
        public PlayerUnitBaseModel[] earnedUnits;

        public int rescueId;

        public byte rescueDeck;

        public PlayerMissionBaseModel[] playerMissions;

        public int playerExp;

        public int score;
    }

    public class SectorResultOperationResult : WWWModel
    {
        public int afterExp;

        public PlayerUnitBaseModel[] earnedUnits;

        public LevelupModel levelup;

        public ItemModel item;
    }

    public class ItemTradeModel
    {
        /// <summary>tradeType of a trade the player accepted: giveId goes, takeId comes.</summary>
        public const int TRADE_0 = 1;
        /// <summary>tradeType of the trader's gift: favorId comes.</summary>
        public const int TRADE_ELEM = 2;

        public int traderId;

        public int tradeType;
    }

    public class ResultOperationRequest
    {
        public int coin;

        public DropModel[] drops;

        public int[] encount;

        public int[] rescueIds;

        public ItemTradeModel[] trades;

        public int trade;

        /// <summary>
        /// Only encount is created here, so it is never null after construction, while drops,
        /// rescueIds and trades start as null.
        /// </summary>
        public ResultOperationRequest()
        {
            this.encount = new int[0];
        }
    }

    public class ResultOperationResult : WWWModel
    {
        public QuestCommonResult commonResult;

        public QuestClearResult clearResult;

        public ScoreOperation.QuestScoreResult scoreResult;
    }

    public class QuestCommonResult
    {
        public bool cleared;

        public bool skiped;

        public long afterExp;

        public PlayerUnitBaseModel[] earnedUnits;

        public UserItemModel[] afterPlayerItems;

        public PlayerMapModel playerMap;

        public TextDialogDataModel[] infoDialogs;
    }

    public class QuestClearResult
    {
        public int afterCoin;

        public PlayerUnitBaseModel[] units;

        public ItemModel[] items;

        public int afterGem;

        public ItemModel sItem;

        public ItemModel rItem;

        public bool hasMapGrowth;

        public int[] growth;

        public byte mapCopied;

        public bool canRequest;
    }
}
