/*
 * Lays out a floor's rooms on a grid of equal square cells and hands each finished room to
 * caller-supplied callbacks. ConceptGenerate picks the start and exit rooms with GetPriorityRoom
 * and walks a main route cell by cell from (500,500). It then attaches the remaining rooms as
 * branches beside main-route cells. getSetupBlock turns each room's setupId into a Block subclass,
 * and Block.Link records the doorway between neighbouring cells. The static Block.rnd and
 * Block.ObstacleLevel are set before any block is built and act as shared state; at the end the
 * grid is shifted to start at (0,0), size gets the total tile size, and draw and extra run once
 * per block.
 */
using System;
using System.Collections.Generic;
using IngameAutomaticRoom;

public class IngameAutomaticGeneration
{

    /// <summary>
    /// Unit steps to the four orthogonal neighbours; a fixed floorDirection n selects entry n-1, so
    /// 1 is +y, 2 is +x, 3 is -y and 4 is -x.
    /// </summary>
    static Vector2I[] Around4Dirs = new Vector2I[] {
        new Vector2I( 0, 1), 
        new Vector2I( 1, 0), 
        new Vector2I( 0,-1),
        new Vector2I(-1, 0)
    };

    /// <summary>
    /// Takes the largest priority over the list, then picks at random among the rooms sharing it;
    /// the delegate runs twice per room. Example: priorities 2, 7, 7 give max 7 and a choice
    /// between the two 7 rooms.
    /// </summary>
    QuestIngameConcepts.RoomModel GetPriorityRoom(RandomWrapper rnd,List<QuestIngameConcepts.RoomModel> list,Func<QuestIngameConcepts.RoomModel,int> priority)
    {
        int max = 0;
        foreach (var item in list)
        {
            max = UnityEngine.Mathf.Max(max, priority(item));
        }
        var cand = new List<QuestIngameConcepts.RoomModel>();
        foreach (var item in list)
        {
            if(max == priority(item))
            {
                cand.Add(item);
            }
        }
        return rnd.GetAtRandom(cand);
    }

    /// <summary>
    /// A traderId of 0 falls back to the stage's item trader; any other id is looked up in the
    /// sector trader masters.
    /// </summary>
    int getTraderUnitId(QuestIngameConcepts.RoomModel room)
    {
        if(room.traderId == 0)
        {
            return GameRuleManager.Instance.StagePrepare.getItemTrader().unitId;
        }
        else
        {
            return MasterManager.Instance.SectorTraderMasters.GetOrDefault(room.traderId).unitId;
        }
    }

    /// <summary>
    /// Maps setupId onto the Block subclass that builds the room's layout; 0 and any id matched by
    /// none of the three switches fall through to a plain RectBlock.
    /// </summary>
    Block getSetupBlock(QuestIngameConcepts.RoomModel room,int roomId,int x,int y,int roomSize,int maxRoomSize)
    {              
        var setupId = room.setupId;
        switch(setupId)
        {
            case 0:
            break;
            case 1:
            return new CornerEnemyBlock(roomId,x,y,roomSize,maxRoomSize);
            case 2:
            return new StoneGuardianBlock(roomId,x,y,roomSize,maxRoomSize);
            case 3:
            return new RiverGuardianBlock(roomId,x,y,roomSize,maxRoomSize);
            case 4:
            return new RiverTreasureBlock(roomId,x,y,roomSize,maxRoomSize);
            case 5:
            return new RandomStoneBlock(roomId,x,y,roomSize,maxRoomSize);
            case 6:
            return new DamageFloorBlock(roomId,x,y,roomSize,maxRoomSize);
            case 7:
            return new IncloseTreasureBlock(roomId,x,y,roomSize,maxRoomSize);
            case 8:
            return new CrossRoadBlock(roomId,x,y,roomSize,maxRoomSize);
            case 9:
            return new PanelFloorBlock(roomId,x,y,roomSize,maxRoomSize);
            case 10:
            return new FakeTreasureBlock(roomId,x,y,roomSize,maxRoomSize);
            case 11:
            return new IslandBlock(roomId,x,y,roomSize,maxRoomSize);
            case 12:
            return new ClosedRoomBlock(roomId,x,y,roomSize,maxRoomSize);
            case 13:
            return new MazeTypeDBlock(roomId,x,y,roomSize,maxRoomSize);
            case 14:
            return new MazeTypeABlock(roomId,x,y,roomSize,maxRoomSize);
            case 15:
            return new MazeTypeRBlock(roomId,x,y,roomSize,maxRoomSize);
            case 16:
            return new MazeTypeKBlock(roomId,x,y,roomSize,maxRoomSize);
            case 21:
            case 22:
            case 23:
            case 24:
            // These four ids share one class, which receives setupId to tell them apart.
            return new InnerWallBlock(roomId,x,y,roomSize,maxRoomSize,setupId);
            case 10000001:
            return new ItemTraderRoom(roomId,x,y,roomSize,maxRoomSize,getTraderUnitId(room));
            case 10000002:
            return new RareTreasureRoom(roomId,x,y,roomSize,maxRoomSize);
            case 10000003:
            return new ItemTraderRoom2(roomId,x,y,roomSize,maxRoomSize,getTraderUnitId(room));
            case 99900211:
            return new Tutorial2_1Block(roomId,x,y,roomSize,maxRoomSize);
            case 99900212:
            return new Tutorial2_2Block(roomId,x,y,roomSize,maxRoomSize);
            case 99900213:
            return new Tutorial2_3Block(roomId,x,y,roomSize,maxRoomSize);
        }
        switch(setupId)
        {
            case 99900111:
            return new Tutorial1_1Block(roomId,x,y,roomSize,maxRoomSize);
            case 99900112:
            return new Tutorial1_2Block(roomId,x,y,roomSize,maxRoomSize);
        }
        switch(setupId)
        {
            case 999:
            return new RescueBlock(roomId,x,y,roomSize,maxRoomSize);
        }
        return new RectBlock(roomId,x,y,roomSize,maxRoomSize);
    }

    public void ConceptGenerate(
        IngameSceneController.IngameRule rule,
        Action<int,int> size,
        Action<int,int,int,IngameRoom> draw,
        Action<List<ExtraPiece>,int,int,IngameRoom> extra)
    {
        var sectorWrap = GameRuleManager.Instance.StagePrepare.sector;
        var clusterWrap = GameRuleManager.Instance.StagePrepare.getCluster(rule.floorIndex);

        var floorModel = rule.ConceptModel.GetFloor();   
        var rnd = rule.rndFloor;
        int route = floorModel.routeCount;
        var num = floorModel.rooms.Length;

        // riverLevel indexes this table, so it must be 0 to 3; the result is the ratio passed to
        // rnd.Bool_100 when flagging main-route rooms as river, and level 0 gives 0.
        int percRatio = new int[]{0,30,70,100}[sectorWrap.riverLevel];

        // Only a floor with more than one room gets a route longer than one; a negative
        // branchCount replaces routeCount with a random length from RangeInt(2, routeCount).
        if(num > 1)
        {
            if(floorModel.branchCount < 0)
            {
                route = rnd.RangeInt(2,route);
            }
        }
        else
        {
            route = 1;
        }
        
        var list = new List<QuestIngameConcepts.RoomModel>(floorModel.rooms);

        // The cell size is the largest of the sector default and every room size, plus 5; Block
        // subtracts ROOM_MARGIN (also 5) again. Example: sizes 10, 8 and 12 give 17-tile cells
        // with a room size of 12.
        int roomMaxSize = sectorWrap.roomSize;

        foreach(var room in list)
        {
            roomMaxSize = UnityEngine.Mathf.Max(room.roomSize,roomMaxSize);
        }

        roomMaxSize += 5;
        
        // Start and exit leave the list first so they can be reinserted at fixed route positions;
        // with a single room the exit is the start itself.
        var startRoom = GetPriorityRoom(rnd,list,r => r.startP);
        list.Remove(startRoom);
        
        QuestIngameConcepts.RoomModel exitRoom = startRoom;
        if(list.Count > 0)
        {
            exitRoom = GetPriorityRoom(rnd,list,r => r.exitP);
        
        list.Remove(exitRoom);

        // With branchCount >= 0 only the other rooms are shuffled, so start stays at index 0 and
        // exit at route-1, ending the main route; with a negative branchCount the whole list is
        // shuffled afterwards and neither position holds. route must not exceed the room count for
        // the insert to succeed.
        if(floorModel.branchCount >= 0)
        {
            rnd.ShuffleList(list);
        }

        list.Insert(0,startRoom);        
        list.Insert(route-1,exitRoom);

        if(floorModel.branchCount < 0)
        {
            rnd.ShuffleList(list);
        }
        }
        else
        {
            list.Insert(0,startRoom);
        }

        // Blocks read these statics while they are built, so they must be set before the first
        // getSetupBlock call.
        Block.rnd = rnd;

        Block.ObstacleLevel = rule.FloorModel.floorLevel;
        //======================
        // ブロック生成
        //======================
        Dictionary<int,Block> roomMap = new Dictionary<int, Block>();
        List<Vector2I> activeRoom = new List<Vector2I>();
        List<Vector2I> beforeRoom = new List<Vector2I>();

        // The first cell sits at (500,500) so the grid can grow in every direction while keeping
        // non-negative coordinates.
        beforeRoom.Add(new Vector2I(500,500));

        int roomId = 1;

        // Rooms are consumed strictly from the front of the list and roomId rises by one per
        // placed room, so the start room's id is its index plus 1.
        int startId = list.FindIndex(model => model == startRoom) + 1;

        Block beforeBlock = null;

        for(int i=0;i<route;i++)
        {
            var pos = beforeRoom[beforeRoom.Count - 1];
            // Packs a cell into one int key, e.g. (501,499) becomes 501 + 499000 = 499501; keys
            // stay unique while x stays below 1000.
            var key = pos.x + pos.y * 1000;
            QuestIngameConcepts.RoomModel currentRoom = null;
            currentRoom = list[0];
            list.RemoveAt(0);

            var currentSize = currentRoom.roomSize == 0 ? sectorWrap.roomSize : currentRoom.roomSize;
            
            if(currentRoom.presetRoom == 0)
            {
                roomMap[key] = getSetupBlock(currentRoom,roomId++,pos.x,pos.y,currentSize,roomMaxSize);
            }
            else
            {
                roomMap[key] = new IngameAutomaticRoom.PresetBlock(currentRoom.presetRoom,roomId++,pos.x,pos.y,currentSize,roomMaxSize);
            }
            roomMap[key].concept = currentRoom;
            if(currentRoom == exitRoom)
            {
                roomMap[key].IsExit = true;
            }
            activeRoom.Add(pos);

            if(beforeBlock != null)
            {
                // Each main-route room is linked only to the room placed just before it, forming a
                // chain.
                Block.Link(beforeBlock,roomMap[key]);
            }

            beforeBlock = roomMap[key];

            // Only main-route rooms can be flagged as river; branch rooms never are.
            if(rnd.Bool_100(percRatio))
            {
                roomMap[key].IsRiver = true;
            }
            
            if(route - i == 1)
            {
                continue;
            }
            
            var nextDir = new List<Vector2I>();

            // Direction 0 lets the route turn toward any unoccupied neighbour; any other value
            // forces a straight line in one direction without an occupancy check, which a straight
            // walk never needs.
            if(clusterWrap.floorDirection == 0)
            {   
                foreach(var dir in Around4Dirs)
                {
                    var ch = pos + dir;
                    bool already = false;
                    foreach (var v in activeRoom)
                    {
                        if(v.x == ch.x && v.y == ch.y)
                        {
                            already = true;
                            break;
                        }
                    }
                    if(!already)
                    {
                        nextDir.Add(ch);
                    }
                }
            }
            else
            {
                nextDir.Add(pos + Around4Dirs[clusterWrap.floorDirection - 1]);
            }

            // When every neighbour is occupied the route stops early, and the rooms not yet placed
            // are left to the branch phase.
            if(nextDir.Count == 0)
            {
                break;
            }
    
            Vector2I nextPos = rnd.GetAtRandom(nextDir);
            beforeRoom.Add(nextPos);
        }

        // Branch phase: each pass tries to place the next remaining room beside a random
        // main-route cell, since beforeRoom holds only main-route cells, so branches never grow
        // from branches. The limit caps the passes, after which any rooms still in the list stay
        // unplaced.
        int limit = 1000;
        while(activeRoom.Count < num)
        {
            if(limit-- < 0)
            {
                break;
            }
            var nextDir = new List<Vector2I>();
            var pos = rnd.GetAtRandom(beforeRoom);
            foreach(var dir in Around4Dirs)
            {
                var ch = pos + dir;
                bool already = false;
                foreach (var v in activeRoom)
                {
                    if(v.x == ch.x && v.y == ch.y)
                    {
                        already = true;
                        break;
                    }
                }
                if(!already)
                {
                    nextDir.Add(ch);
                }
            }

            // A fully surrounded cell costs a pass but no room, so list order and id numbering
            // stay intact.
            if(nextDir.Count == 0)
            {
                continue;
            }
        
            var nextPos = rnd.GetAtRandom(nextDir);
            var key = nextPos.x + nextPos.y * 1000;
            QuestIngameConcepts.RoomModel currentRoom = null;
            currentRoom = list[0];
            list.RemoveAt(0);

            var currentSize = currentRoom.roomSize == 0 ? sectorWrap.roomSize : currentRoom.roomSize;

            if(currentRoom.presetRoom == 0)
            {
                roomMap[key] = getSetupBlock(currentRoom,roomId++,nextPos.x,nextPos.y,currentSize,roomMaxSize);
            }
            else
            {
                roomMap[key] = new IngameAutomaticRoom.PresetBlock(currentRoom.presetRoom,roomId++,nextPos.x,nextPos.y,currentSize,roomMaxSize);
            }
            roomMap[key].concept = currentRoom;
            if(currentRoom == exitRoom)
            {
                roomMap[key].IsExit = true;
            }
            activeRoom.Add(nextPos);

            // Gathers every occupied neighbour of the new cell, which always includes the cell it
            // grew from, and links to a random number of them; removing each chosen cell keeps a
            // pair from being linked twice.
            var nowPos = nextPos;
            nextDir.Clear();
            foreach(var dir in Around4Dirs)
            {
                var ch = nowPos + dir;
                foreach (var v in activeRoom)
                {
                    if(v.x == ch.x && v.y == ch.y)
                    {
                        nextDir.Add(ch);
                        break;
                    }
                }
            }
            int need = rnd.RangeInt(1,nextDir.Count);
            for(int i=0;i<need;i++)
            {
                var place = rnd.GetAtRandom(nextDir);
                nextDir.Remove(place);
                int otherKey = place.x + place.y * 1000;
                Block.Link(roomMap[otherKey],roomMap[key]);
            }
        }

        //========================
        // 限界サイズの確認
        //========================
        int sizeMinX = 1000;
        int sizeMinY = 1000;
        int sizeMaxX = 0;
        int sizeMaxY = 0;

        // Finds the bounding box of used cells; the 1000 and 0 seeds work because cells stay near
        // (500,500).
        foreach(var block in roomMap.Values)
        {
            sizeMinX = UnityEngine.Mathf.Min(sizeMinX,block.xPos);
            sizeMinY = UnityEngine.Mathf.Min(sizeMinY,block.yPos);
            sizeMaxX = UnityEngine.Mathf.Max(sizeMaxX,block.xPos);
            sizeMaxY = UnityEngine.Mathf.Max(sizeMaxY,block.yPos);
        }
        // Total map size in tiles is the cell span times the cell size, e.g. x from 499 to 501
        // with 17-tile cells gives 3 * 17 = 51.
        size((sizeMaxX - sizeMinX + 1) * roomMaxSize,(sizeMaxY - sizeMinY + 1) * roomMaxSize);

        foreach(var block in roomMap.Values)
        {
            // Shifting puts the lowest cell at (0,0); OutSide and RemoveList are derived from xPos
            // and yPos, so this must happen before they are read.
            block.xPos -= sizeMinX;
            block.yPos -= sizeMinY;
            block.IsStart = block.roomId == startId;
            
            var room = new IngameRoom();
            room.roomId = block.roomId;

            #region Presetの場合
            // An exact type test, so only blocks whose runtime type is PresetBlock itself are
            // marked.
            if (block.GetType() == typeof(PresetBlock))
            {
                room.isPreset = true;
            }
            #endregion

            room.outsideGridRect = block.OutSide;

            room.insideGridRect = block.InSide;
            // The image is sized to the whole cell and the block's own layout is drawn into it at
            // the origin.
            room.image = IngameTileImage.CreateEmpty(room.outsideGridRect.width,
            room.outsideGridRect.height,0);
            
            room.image.DrawImage(0,0,block.roomImage());
            
            room.arrange = block.arrangeImage;
            room.removeList = block.RemoveList;

            room.isStart = block.roomId == startId;
            room.ConceptRoom = block.concept;
            // Only an isClosable value of exactly 1 makes the room closable.
            room.isClosable = room.ConceptRoom.isClosable == 1;

            room.startGridPos = block.StartGrid;

            // AfterSet runs before the callbacks, so whatever it changes on the room is what draw
            // and extra receive.
            block.AfterSet(room);
            draw(block.xPos,block.yPos,roomMaxSize,room);
            extra(block.extraPieces,block.xPos,block.yPos,room);
        }
    }
}
