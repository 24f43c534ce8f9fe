/*
 * Defines the layout data of one quest run as returned by the start request. StartOperationResult
 * carries FloorModel and BossFloorModel arrays. A floor holds RoomModel entries, each room holds a
 * normal and a special PieceModel grouping enemies, treasures, traps and obstacles, and boss
 * floors split into BossFloorPartModel parts. The types only hold fields, apart from the copy
 * constructors of EnemyModel and TreasureModel, which let a caller duplicate an entry and then
 * change the copy on its own.
 */
using System;
using QuestIngameConcepts;
namespace QuestIngameConcepts
{
    using System.Collections.Generic;
    
    
    public class EnemyModel
    {
        
        public int unitId;
        
        public int level;
        
        public int pop;
        
        /// <summary>
        /// Both constructors allocate exactly four entries here.
        /// </summary>
        public int[] drops;
        
        public int focus;
        
        /// <summary>
        /// Preallocating drops lets callers index slots 0 to 3 right after construction instead of
        /// meeting null.
        /// </summary>
        public EnemyModel()
        {
            this.drops = new int[4];
        }
        
        public EnemyModel(EnemyModel e)
        {
            this.unitId = e.unitId;
            this.level = e.level;
            this.pop = e.pop;
            this.focus = e.focus;
            // The copy gets a new array rather than sharing e.drops, so editing its drops leaves
            // the source untouched. CopyTo throws if e.drops is longer than four, and a shorter
            // source leaves the remaining slots at 0.
            this.drops = new int[4];
            e.drops.CopyTo(this.drops, 0);
        }
    }

    public class TreasureModel
    {
        
        public int itemId;
        
        public int itemNum;
        
        public int pop;
        
        public TreasureModel()
        {
        }
        
        /// <summary>
        /// Every field is an int, so this field-by-field copy already gives a fully separate
        /// treasure.
        /// </summary>
        public TreasureModel(TreasureModel model)
        {
            this.itemId = model.itemId;
            this.itemNum = model.itemNum;
            this.pop = model.pop;
        }
        
        /// <summary>
        /// Arguments fill itemId, itemNum and pop in that order.
        /// </summary>
        public TreasureModel(int id, int num, int p)
        {
            this.itemId = id;
            this.itemNum = num;
            this.pop = p;
        }
    }
    
    public class TrapModel
    {
        
        public int trapId;
        
        public int trapLevel;
        
        public int pop;
        
        public TrapModel()
        {
        }
        
        /// <summary>
        /// Arguments fill trapId, trapLevel and pop in that order.
        /// </summary>
        public TrapModel(int tid, int tlv, int c)
        {
            this.trapId = tid;
            this.trapLevel = tlv;
            this.pop = c;
        }
    }
    
    public class ObstacleModel
    {
        
        public int obsId;
        
        public int obsLevel;
        
        public int pop;
        
        public ObstacleModel()
        {
        }
        
        /// <summary>
        /// Arguments fill obsId, obsLevel and pop in that order, mirroring TrapModel.
        /// </summary>
        public ObstacleModel(int oid, int olv, int c)
        {
            this.obsId = oid;
            this.obsLevel = olv;
            this.pop = c;
        }
    }

    public class PieceModel
    {
        
        public EnemyModel[] enemies;
        
        public TreasureModel[] items;
        
        public TrapModel[] traps;
        
        public ObstacleModel[] obss;

        /// <summary>
        /// The empty constructor leaves all four arrays null until they are assigned.
        /// </summary>
        public PieceModel()
        {
        }
    }
    
    public class RoomModel
    {
        
        /// <summary>
        /// Neither piece group is created by RoomModel, so each stays null until set.
        /// </summary>
        public PieceModel normals;
        
        public PieceModel specials;
        
        public int popType;
        
        public int roomSize;
        
        public int isClosable;
        
        public int startP;
        
        public int exitP;
        
        public int rescueP;
        
        public int roomFunc;
        
        public int openFunc;
        
        public int roomLog;
        
        public int openLog;
        
        public int setupId;
        
        public int presetRoom;
        
        public int traderId;
    }
    
    public class FloorModel
    {
        
        public int fseed;
        
        public int pseed;
        
        public RoomModel[] rooms;
        
        public int routeCount;
        
        public int branchCount;
        
        public EnemyModel[] enemies;
        
        public TreasureModel[] items;
        
        public int floorLevel;
        
        public int bossFloorIndex;
        
        public int dropLevel;

        public int floorLevelWidth;
    }
    
    public class RescueModel
    {
        
        public int playerId;
        
        public byte deckId;
        
        public int leaderId;
        
        public string playerName;
        
        public int itemId;
        
        public int itemNum;
        
        public int playerLevel;
        
        public int emblemId;
        
        public byte isLockEmblem;
    }

    public class BossFloorPartModel
    {
        
        public int partId;
        
        public int popType;
        
        public EnemyModel[] enemies;
        
        public TreasureModel[] items;

        public int trapPattern;

        public int trapCount;

        public int obstaclePattern;

        public int obstacleCount;
    }
    
    public class BossFloorModel
    {
        
        public int floorId;
        
        public EnemyModel[] enemies;
        
        public TreasureModel[] items;
        
        public EnemyModel[] bosses;
        
        public BossFloorPartModel[] parts;
    }

    /// <summary>
    /// Derives from WWWModel like the other operation results here.
    /// </summary>
    public class StartOperationResult : WWWModel
    {
        public PlayerQuestStateModel playerQuestState;

        public int blockId;

        public int startSector;

        public int tilesetId;

        public string mapName;

        public RescueModel rescue;

        public int rescueFloor;

        public FloorModel[] floors;

        public BossFloorModel[] bossFloors;

        public BonusEventMasterBaseModel bonus;

        public bool isRescue;

        public bool isContinue;

        /// <summary>
        /// Being a QuestResult.ItemModel, rItem can resolve its display name from the item master
        /// through ItemName.
        /// </summary>
        public QuestResult.ItemModel rItem;

        public int traderId;

        public int totalEnemyCount;

        public string textViewMessage;
    }
}
