using System;
using System.Collections.Generic;
using IngameAutomaticRoom;

/// <summary>
/// Builds a boss floor from its masters. The floor master's mapping is a grid of land ids (0 for
/// an empty cell), written like preset rooms: rows split by '\n', values by ',', the last text
/// line is row 0. Every land becomes one room, centered in a square cell as large as the largest
/// land plus Block.ROOM_MARGIN, and neighbouring lands are joined by corridors that meet on the
/// middle of the shared cell edge.
///
/// A land's own mapping gives one value per tile: the ones digit is the simple tile id (0 wall, 1
/// plane, 2 stair, 3 river, 4 bridge, 5 close trigger) and the tens digit what stands there, as
/// in IngameArrangeImage: 1 enemy, 2 trap, 3 treasure, 4 obstacle, 7 breakable rock, 8
/// unbreakable rock, 9 boss. So 91 is a boss on plane and 71 a breakable rock on plane.
///
/// The land named by startLinkLand is the start room and the one named by exitLinkLand gets the
/// stair; rooms with a boss spot are boss rooms.
/// </summary>
public class IngameBossFloorGeneration
{
    class Land
    {
        public int landId;
        public int col;
        public int row;
        public int[][] values;
        public int width;
        public int height;
    }

    static readonly Vector2I[] Around4 = new Vector2I[] {
        new Vector2I( 0,-1),
        new Vector2I( 1, 0),
        new Vector2I( 0, 1),
        new Vector2I(-1, 0)
    };

    /// <summary>
    /// Calls size once, then draw for every room (x and y in tiles), and only then places pieces
    /// room by room: bosses, rocks, then the room's part content, which returns the tiles it left
    /// free. The floor-wide content finally goes into the non-start room with the most free tiles
    /// left (the start room when it is the only one).
    /// </summary>
    public void Generate(
        IngameSceneController.IngameRule rule,
        Action<int, int> size,
        Action<int, int, IngameRoom> draw,
        Action<IngameRoom> addBoss,
        Action<IList<ExtraPiece>> addExtraObstacle,
        Func<QuestIngameConcepts.BossFloorPartModel, IngameRoom, RectI, List<Vector2I>> addPart,
        Action<QuestIngameConcepts.BossFloorModel, IngameRoom, List<Vector2I>> addFloor)
    {
        var masters = SingletonMonoBehaviour<MasterManager>.Instance;
        var bossFloor = rule.ConceptModel.GetBossFloor();
        var floorMaster = masters.GetBossFloorMaster(bossFloor.floorId);
        // Rock pieces take their level from here, as on generated floors.
        Block.ObstacleLevel = rule.FloorModel.floorLevel;

        // Lands, by grid position.
        var grid = PresetBlock.toValues(floorMaster.mapping);
        var lands = new Dictionary<Vector2I, Land>();
        int cols = 0;
        int maxLand = 1;
        for (int row = 0; row < grid.Length; row++)
        {
            cols = Math.Max(cols, grid[row].Length);
            for (int col = 0; col < grid[row].Length; col++)
            {
                var landId = grid[row][col];
                if (landId == 0)
                {
                    continue;
                }
                var land = new Land();
                land.landId = landId;
                land.col = col;
                land.row = row;
                land.values = PresetBlock.toValues(masters.GetBossFloorLandMaster(landId).landMapping);
                land.height = land.values.Length;
                foreach (var line in land.values)
                {
                    land.width = Math.Max(land.width, line.Length);
                }
                maxLand = Math.Max(maxLand, Math.Max(land.width, land.height));
                lands[new Vector2I(col, row)] = land;
            }
        }

        int cell = maxLand + Block.ROOM_MARGIN;
        size(cols * cell, grid.Length * cell);

        var rooms = new List<IngameRoom>();
        var extras = new List<List<ExtraPiece>>();
        var landOf = new List<Land>();
        int roomId = 1;

        foreach (var land in lands.Values)
        {
            var extra = new List<ExtraPiece>();
            var room = BuildRoom(land, lands, cell, floorMaster, extra);
            room.roomId = roomId++;
            rooms.Add(room);
            extras.Add(extra);
            landOf.Add(land);
        }

        foreach (var room in rooms)
        {
            draw(room.outsideGridRect.x, room.outsideGridRect.y, room);
        }

        IngameRoom floorRoom = null;
        List<Vector2I> floorPoses = null;
        for (int i = 0; i < rooms.Count; i++)
        {
            var room = rooms[i];
            addBoss(room);
            addExtraObstacle(extras[i]);

            var part = FindPart(bossFloor, landOf[i].landId);
            var left = (part != null) ? addPart(part, room, room.insideGridRect) : new List<Vector2I>();
            if (left == null)
            {
                left = new List<Vector2I>();
            }

            var better = floorRoom == null
                || (floorRoom.isStart && !room.isStart)
                || (floorRoom.isStart == room.isStart && floorPoses.Count < left.Count);
            if (better)
            {
                floorRoom = room;
                floorPoses = left;
            }
        }

        if (floorRoom != null)
        {
            addFloor(bossFloor, floorRoom, floorPoses);
        }
    }

    static QuestIngameConcepts.BossFloorPartModel FindPart(QuestIngameConcepts.BossFloorModel floor, int landId)
    {
        if (floor.parts == null)
        {
            return null;
        }
        foreach (var part in floor.parts)
        {
            if (part.partId == landId)
            {
                return part;
            }
        }
        return null;
    }

    IngameRoom BuildRoom(Land land, Dictionary<Vector2I, Land> lands, int cell, BossFloorMasterModel floorMaster, List<ExtraPiece> extra)
    {
        var ox = land.col * cell;
        var oy = land.row * cell;
        var lx = (cell - land.width) / 2;
        var ly = (cell - land.height) / 2;

        var field = new byte[cell, cell];
        var arrange = new byte[cell, cell];
        var room = new IngameRoom();
        bool hasStair = false;

        for (int y = 0; y < land.height; y++)
        {
            for (int x = 0; x < land.values[y].Length; x++)
            {
                var v = Math.Max(0, land.values[y][x]);
                var tile = (byte)(v % 10);
                var what = (byte)(v / 10 % 10);
                int cx = lx + x, cy = ly + y;
                field[cy, cx] = tile;
                hasStair |= tile == 2;

                var floorPos = new Vector2I(ox + cx, oy + cy);
                switch (what)
                {
                    case 0:
                        break;
                    case IngameArrangeImage.ARRANGE_OBSTACLE_BREAKABLE:
                        extra.Add(ExtraPiece.CreateBrakableRock(floorPos));
                        room.removeList.Add(floorPos);
                        break;
                    case IngameArrangeImage.ARRANGE_OBSTACLE_UNBREAKABLE:
                        extra.Add(ExtraPiece.CreateUnbrakableRock(floorPos));
                        room.removeList.Add(floorPos);
                        break;
                    default:
                        arrange[cy, cx] = what;
                        room.removeList.Add(floorPos);
                        if (what == IngameArrangeImage.ARRANGE_BOSS)
                        {
                            room.isBossRoom = true;
                        }
                        break;
                }
            }
        }

        // Corridors to the neighbouring lands, from the middle of the shared edge inward until
        // they reach the land's floor.
        var mid = cell / 2;
        foreach (var d in Around4)
        {
            if (!lands.ContainsKey(new Vector2I(land.col + d.x, land.row + d.y)))
            {
                continue;
            }
            int x = d.x == 0 ? mid : (d.x > 0 ? cell - 1 : 0);
            int y = d.y == 0 ? mid : (d.y > 0 ? cell - 1 : 0);
            while (0 <= x && x < cell && 0 <= y && y < cell && field[y, x] == 0)
            {
                field[y, x] = 1;
                if (x == mid && y == mid)
                {
                    break;
                }
                x -= d.x;
                y -= d.y;
            }
        }

        var inside = new RectI(ox + lx, oy + ly, land.width, land.height);
        var centerLocal = new Vector2I(lx + land.width / 2, ly + land.height / 2);

        room.isStart = land.landId == floorMaster.startLinkLand;
        if (room.isStart)
        {
            var p = NearestFree(field, arrange, centerLocal, lx, ly, land.width, land.height);
            room.startGridPos = new Vector2I(ox + p.x, oy + p.y);
            room.removeList.Add(room.startGridPos.Value);
        }

        if (land.landId == floorMaster.exitLinkLand && !hasStair)
        {
            // Off the start tile when the start land is also the exit.
            var p = NearestFree(field, arrange, centerLocal, lx, ly, land.width, land.height,
                room.isStart ? (Vector2I?)new Vector2I(room.startGridPos.Value.x - ox, room.startGridPos.Value.y - oy) : null);
            field[p.y, p.x] = 2;
            room.removeList.Add(new Vector2I(ox + p.x, oy + p.y));
        }

        room.outsideGridRect = new RectI(ox, oy, cell, cell);
        room.insideGridRect = inside;
        room.image = IngameTileImage.Create(field);
        room.arrange = IngameArrangeImage.Create(arrange, new Vector2I(ox, oy));

        var concept = new QuestIngameConcepts.RoomModel();
        concept.normals = EmptyPieces();
        concept.specials = EmptyPieces();
        if (room.isBossRoom)
        {
            concept.roomFunc = floorMaster.roomFunction;
            concept.roomLog = floorMaster.roomLog;
        }
        room.ConceptRoom = concept;
        return room;
    }

    static QuestIngameConcepts.PieceModel EmptyPieces()
    {
        var pieces = new QuestIngameConcepts.PieceModel();
        pieces.enemies = new QuestIngameConcepts.EnemyModel[0];
        pieces.items = new QuestIngameConcepts.TreasureModel[0];
        pieces.traps = new QuestIngameConcepts.TrapModel[0];
        pieces.obss = new QuestIngameConcepts.ObstacleModel[0];
        return pieces;
    }

    /// <summary>
    /// The plane tile of the land with nothing arranged on it that is nearest to center (ties go
    /// to the first in row order). center itself when the land has none.
    /// </summary>
    static Vector2I NearestFree(byte[,] field, byte[,] arrange, Vector2I center, int x0, int y0, int w, int h, Vector2I? except = null)
    {
        var best = center;
        var bestDist = int.MaxValue;
        for (int y = y0; y < y0 + h; y++)
        {
            for (int x = x0; x < x0 + w; x++)
            {
                if (field[y, x] != 1 || arrange[y, x] != 0)
                {
                    continue;
                }
                if (except.HasValue && except.Value.x == x && except.Value.y == y)
                {
                    continue;
                }
                var dist = Math.Abs(x - center.x) + Math.Abs(y - center.y);
                if (dist < bestDist)
                {
                    bestDist = dist;
                    best = new Vector2I(x, y);
                }
            }
        }
        return best;
    }

    /// <summary>
    /// Draws count traps from the sector trap pattern, each pick weighted by popWeight, and
    /// gathers equal traps into one model whose pop is how often it was drawn. Pattern 0, a
    /// pattern with no rows or a count of 0 gives an empty list. Draws come from the running
    /// floor's rule.rnd, so they follow the floor seed.
    /// </summary>
    public static List<QuestIngameConcepts.TrapModel> GetTrapList(int pattern, int count)
    {
        var list = new List<QuestIngameConcepts.TrapModel>();
        if (pattern == 0 || count <= 0)
        {
            return list;
        }
        var masters = SingletonMonoBehaviour<MasterManager>.Instance.GetSectorTrapMaster(pattern);
        if (masters == null || masters.Count == 0)
        {
            return list;
        }
        var rnd = IngameSceneController.Instance.rule.rnd;
        for (int i = 0; i < count; i++)
        {
            var m = rnd.GetRandomItem(masters, SectorTrapMasterModel.WaitGetter);
            if (m == null)
            {
                break;
            }
            var model = list.Find(t => t.trapId == m.trapId && t.trapLevel == m.trapLevel);
            if (model == null)
            {
                list.Add(new QuestIngameConcepts.TrapModel(m.trapId, m.trapLevel, 1));
            }
            else
            {
                model.pop++;
            }
        }
        return list;
    }

    /// <summary>
    /// Same as GetTrapList, from the sector obstacle pattern.
    /// </summary>
    public static List<QuestIngameConcepts.ObstacleModel> GetObstacleList(int pattern, int count)
    {
        var list = new List<QuestIngameConcepts.ObstacleModel>();
        if (pattern == 0 || count <= 0)
        {
            return list;
        }
        var masters = SingletonMonoBehaviour<MasterManager>.Instance.GetSectorObstacleMaster(pattern);
        if (masters == null || masters.Count == 0)
        {
            return list;
        }
        var rnd = IngameSceneController.Instance.rule.rnd;
        for (int i = 0; i < count; i++)
        {
            var m = rnd.GetRandomItem(masters, SectorObstacleMasterModel.WaitGetter);
            if (m == null)
            {
                break;
            }
            var model = list.Find(o => o.obsId == m.obstacleId && o.obsLevel == m.obstacleLevel);
            if (model == null)
            {
                list.Add(new QuestIngameConcepts.ObstacleModel(m.obstacleId, m.obstacleLevel, 1));
            }
            else
            {
                model.pop++;
            }
        }
        return list;
    }
}
