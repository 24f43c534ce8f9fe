using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;
using static IngameTileMap.SimpleTileId;

/// <summary>Floor generation as IngameSceneController joins it: the quest start result and the masters as the server's JSON gives them, then IngameAutomaticGeneration / IngameBossFloorGeneration drawing rooms into one floor image.</summary>
public class FloorGenerationTests
{
	class Floor
	{
		public IngameTileImage image;
		public List<IngameRoom> rooms = new List<IngameRoom>();
		public List<IngameAutomaticRoom.ExtraPiece> extras = new List<IngameAutomaticRoom.ExtraPiece>();
		public IngameRoom Start { get { return rooms.Single(r => r.isStart); } }
	}

	static IngameSceneController.IngameRule Prepare(string sectorJson, string startJson)
	{
		BootTests.StartFresh();
		SingletonMonoBehaviour<MasterManager>.Instance.ImportQuestSectors(JsonMapper.ToObject<QuestSectorMasterModel[]>(sectorJson));
		// A preset room 5 wide and 3 tall with trap 3001 on its first text line, which is the room's top row (2).
		SingletonMonoBehaviour<MasterManager>.Instance.ImportRooms(JsonMapper.ToObject<PresetRoomMasterBaseModel[]>(
			"[{\"presetId\":77,\"mapping\":\"3001,1,1,1,1\\n1,1,1,1,1\\n1,1,1,1,1\"}]"));
		var result = JsonMapper.ToObject<QuestIngameConcepts.StartOperationResult>(startJson);
		var progress = new IngameProgressModel { playSector = result };
		progress.preStartInfo.questFormatType = Types.QuestFormatType.StoryOrEvent;
		SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress = progress;
		var rule = new IngameSceneController.IngameRule();
		rule.ConceptModel = new SectorConceptModel(result, rule);
		rule.rnd = RandomWrapper.CreateXorshift(rule.FloorModel.pseed);
		rule.rndFloor = RandomWrapper.CreateXorshift(rule.FloorModel.fseed);
		return rule;
	}

	static Floor Generate(IngameSceneController.IngameRule rule)
	{
		var floor = new Floor();
		new IngameAutomaticGeneration().ConceptGenerate(rule,
			(w, h) => floor.image = IngameTileImage.CreateEmpty(w, h),
			(x, y, size, room) => { floor.rooms.Add(room); floor.image.DrawImage(x * size, y * size, room.image); },
			(pieces, x, y, room) => floor.extras.AddRange(pieces.Select(p => { p.pos += room.insideGridRect.position; return p; })));
		return floor;
	}

	static Vector2I StartPos(IngameRoom start)
	{
		return start.startGridPos ?? IngameGridModel.Default.GetGridRectCenterGridPos(start.insideGridRect);
	}

	/// <summary>Walkable tiles (neither wall nor river) that a walk from start over walkable tiles never reaches; seen gets the tiles it does reach.</summary>
	static List<Vector2I> Unreached(IngameTileImage image, Vector2I start, ISet<Vector2I> rocks = null, HashSet<Vector2I> seen = null)
	{
		Func<Vector2I, bool> walkable = p => { var t = image.GetTileIdOr(p.x, p.y, Wall); return t != Wall && t != River && (rocks == null || !rocks.Contains(p)); };
		seen = seen ?? new HashSet<Vector2I>();
		seen.Add(start);
		var open = new Queue<Vector2I>(seen);
		while (open.Count > 0)
		{
			var p = open.Dequeue();
			foreach (var d in new[] { new Vector2I(1, 0), new Vector2I(-1, 0), new Vector2I(0, 1), new Vector2I(0, -1) })
			{
				var n = p + d;
				if (walkable(n) && seen.Add(n)) { open.Enqueue(n); }
			}
		}
		var left = new List<Vector2I>();
		for (var y = 0; y < image.height; y++)
			for (var x = 0; x < image.width; x++)
				if (walkable(new Vector2I(x, y)) && !seen.Contains(new Vector2I(x, y))) { left.Add(new Vector2I(x, y)); }
		return left;
	}

	static List<Vector2I> TilesOf(IngameTileImage image, int id)
	{
		var list = new List<Vector2I>();
		for (var y = 0; y < image.height; y++)
			for (var x = 0; x < image.width; x++)
				if (image.GetTileId(x, y) == id) { list.Add(new Vector2I(x, y)); }
		return list;
	}

	const string Sector = "[{\"id\":7,\"roomSize\":10,\"riverLevel\":3,\"floorStart\":1,\"floorCount\":3,\"floorDirection\":0,\"tilesetId\":1}]";

	static string Room(int setupId, int startP = 0, int exitP = 0, int preset = 0)
	{
		return "{\"setupId\":" + setupId + ",\"startP\":" + startP + ",\"exitP\":" + exitP + ",\"roomSize\":0,\"isClosable\":0,\"presetRoom\":" + preset + "}";
	}

	static string Start(int fseed, string rooms, int routeCount, int branchCount)
	{
		return "{\"startSector\":7,\"floors\":[{\"fseed\":" + fseed + ",\"pseed\":" + (fseed + 1) + ",\"routeCount\":" + routeCount
			+ ",\"branchCount\":" + branchCount + ",\"floorLevel\":3,\"rooms\":[" + rooms + "]}],\"bossFloors\":[]}";
	}

	[Fact]
	public void NormalFloorsFromEveryBlockAndPresetAreConnectedWithTreasuresInReachAndOneStairInTheExitRoom()
	{
		var setups = new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 21, 22, 23, 24, 10000002 };
		for (var seed = 0; seed < 12; seed++)
		{
			// Seven block rooms and a preset room a floor (a route of two holds eight), the blocks taken in turn; the first is the start (top startP), the second the exit (top exitP).
			var floorSetups = Enumerable.Range(seed * 7, 7).Select(i => setups[i % setups.Length]).ToArray();
			var rooms = string.Join(",", floorSetups.Select((s, i) => Room(s, i == 0 ? 9 : 1, i == 1 ? 9 : 1))) + "," + Room(0, 1, 1, 77);
			// Odd seeds take the branchless path (negative branchCount: random route length, whole order shuffled).
			var floor = Generate(Prepare(Sector, Start(seed * 7919 + 1, rooms, 4, seed % 2 == 0 ? 2 : -1)));

			Assert.Equal(8, floor.rooms.Count);
			Assert.Equal(9, floor.Start.ConceptRoom.startP);
			var reached = new HashSet<Vector2I>();
			Assert.Empty(Unreached(floor.image, StartPos(floor.Start), null, reached));
			// The scene puts the blocks' treasures (3) and traps (2) straight on their arranged tiles: the player must be able to get there.
			foreach (var room in floor.rooms.Where(r => r.arrange != null))
			{
				var placed = room.arrange.GetArrangeTargets(IngameArrangeImage.ARRANGE_TREASURE).Concat(room.arrange.GetArrangeTargets(IngameArrangeImage.ARRANGE_TRAP));
				Assert.All(placed, p => Assert.True(reached.Contains(p), "seed " + seed + ", setup " + room.ConceptRoom.setupId + ": " + p + " is out of reach"));
			}
			var stair = Assert.Single(TilesOf(floor.image, Stair));
			var exit = floor.rooms.Single(r => r.ConceptRoom.exitP == 9);
			Assert.True(exit.outsideGridRect.Contains(stair), "seed " + seed + ": the stair lies outside the exit room");
			var preset = floor.rooms.Single(r => r.isPreset);
			var trap = Assert.Single(floor.extras, p => p.pieceTypeId == IngamePieceTypeIds.Trap);
			Assert.Equal(3001, trap.pieceId);
			Assert.Equal(preset.insideGridRect.position + new Vector2I(0, 2), trap.pos);
			Assert.Equal(Plane, floor.image.GetTileId(trap.pos.x, trap.pos.y));
		}
	}

	[Fact]
	public void ASingleRoomFloorIsBothStartAndExitWithTheStairOffTheSpawn()
	{
		var floor = Generate(Prepare(Sector, Start(5, Room(0), 3, 1)));

		var room = Assert.Single(floor.rooms);
		Assert.True(room.isStart);
		var stair = Assert.Single(TilesOf(floor.image, Stair));
		Assert.True(room.insideGridRect.Contains(stair));
		Assert.NotEqual(StartPos(room), stair);
	}

	[Fact]
	public void AFixedFloorDirectionLaysTheRouteInOneStraightLine()
	{
		var sector = Sector.Replace("\"floorDirection\":0", "\"floorDirection\":2");
		var rooms = string.Join(",", Enumerable.Range(0, 5).Select(i => Room(0, i == 0 ? 9 : 1, i == 4 ? 9 : 1)));
		var rule = Prepare(sector, Start(11, rooms, 5, 0));
		var sizes = new List<int[]>();
		var cells = new List<RectI>();
		new IngameAutomaticGeneration().ConceptGenerate(rule, (w, h) => sizes.Add(new[] { w, h }),
			(x, y, size, room) => cells.Add(room.outsideGridRect), (pieces, x, y, room) => { });

		Assert.Equal(5, cells.Count);
		Assert.Single(cells.Select(c => c.y).Distinct());
		Assert.Equal(5, cells.Select(c => c.x).Distinct().Count());
		Assert.Equal(sizes.Single()[0], 5 * sizes.Single()[1]);
	}

	[Fact]
	public void ABossFloorJoinsItsLandsFromTheStartWithOneStairInTheExitLandAndTheBossRoomMarked()
	{
		// Lands 1 | 2 over . | 3 (the last text line is row 0); land 2 holds the boss (91) and an unbreakable rock (81).
		var plain = "1,1,1,1,1\\n1,1,1,1,1\\n1,1,1,1,1\\n1,1,1,1,1\\n1,1,1,1,1";
		var rule = Prepare(Sector, "{\"startSector\":7,\"floors\":[{\"fseed\":3,\"pseed\":4,\"floorLevel\":5,\"bossFloorIndex\":1,\"rooms\":[]}],"
			+ "\"bossFloors\":[{\"floorId\":40,\"enemies\":[],\"items\":[],\"bosses\":[],\"parts\":[{\"partId\":2},{\"partId\":3}]}]}");
		var masters = SingletonMonoBehaviour<MasterManager>.Instance;
		masters.ImportBossFloorMasters(JsonMapper.ToObject<BossFloorMasterBaseModel[]>("[{\"floorId\":40,\"mapping\":\"1,2\\n0,3\",\"startLinkLand\":1,\"exitLinkLand\":3}]"));
		masters.ImportBossFloorLandMasters(JsonMapper.ToObject<BossFloorLandMasterBaseModel[]>("[{\"landId\":1,\"landMapping\":\"" + plain + "\"},"
			+ "{\"landId\":2,\"landMapping\":\"81,1,1,1,1\\n1,1,1,1,1\\n1,1,91,1,1\\n1,1,1,1,1\\n1,1,1,1,1\"},{\"landId\":3,\"landMapping\":\"" + plain + "\"}]"));

		IngameTileImage image = null;
		var rooms = new List<IngameRoom>();
		var rocks = new HashSet<Vector2I>();
		IngameRoom floorRoom = null;
		new IngameBossFloorGeneration().Generate(rule, (w, h) => image = IngameTileImage.CreateEmpty(w, h),
			(x, y, room) => { rooms.Add(room); image.DrawImage(x, y, room.image); }, room => { },
			pieces => rocks.UnionWith(pieces.Where(p => p.pieceId == 60002).Select(p => p.pos)),
			// Part 3 leaves more tiles free than part 2, so the floor's own content goes to land 3's room.
			(part, room, inside) => Enumerable.Repeat(inside.position, part.partId).ToList(),
			(bossFloor, room, poses) => floorRoom = room);

		Assert.Equal(3, rooms.Count);
		var start = rooms.Single(r => r.isStart);
		Assert.Empty(Unreached(image, StartPos(start), rocks));
		var stair = Assert.Single(TilesOf(image, Stair));
		var exit = rooms.Single(r => r.insideGridRect.Contains(stair));
		var boss = Assert.Single(rooms, r => r.isBossRoom);
		Assert.NotSame(start, exit);
		Assert.NotSame(boss, exit);
		// The rock is on the first text line of five, so on the land's top row (4), first column.
		Assert.Equal(boss.insideGridRect.position + new Vector2I(0, 4), Assert.Single(rocks));
		Assert.Same(exit, floorRoom);
	}

	/// <summary>QuestDataHelper.Convert (a map start's reply made into the run's floors, before the scene generates them) with every room of the floor
	/// weighted for treasures: what the weighted rooms leave over still goes to the floor's rooms.</summary>
	[Fact]
	public void TreasuresTheWeightedRoomsLeaveOverGoToTheFloorsRooms()
	{
		BootTests.StartFresh();
		var masters = SingletonMonoBehaviour<MasterManager>.Instance;
		masters.ImportMapFloorMasters(JsonMapper.ToObject<MapFloorMasterBaseModel[]>("[{\"version\":1,\"floor\":1,\"floorSize\":2,\"level\":1,\"trapLevel\":1}]"));
		masters.ImportMapConceptMasters(JsonMapper.ToObject<MapConceptMasterBaseModel[]>("[{\"id\":1,\"patternId\":1,\"treasureWeight\":300},{\"id\":2,\"patternId\":1,\"treasureWeight\":200}]"));
		// Five treasures: the first room takes ceil(5 * 0.3) = 2, the second ceil(3 * 0.2) = 1, two are left over.
		var treasures = string.Join(",", Enumerable.Range(101, 5).Select(id => "{\"iid\":" + id + ",\"c\":1}"));
		var reply = JsonMapper.ToObject<MapOperation.MapStartResult>("{\"sectorId\":1,\"floorVersion\":1,\"sector\":{\"lim\":1,\"ts\":[],\"tc\":0,\"tr\":0,\"fs\":[{\"f\":1,\"lv\":1,"
			+ "\"rs\":[{\"cid\":1,\"es\":[]},{\"cid\":2,\"es\":[]}],\"es\":[],\"ces\":[],\"its\":[" + treasures + "],\"parts\":[],\"fseed\":5,\"pseed\":6,\"floorId\":0,\"specialItems\":[]}]}}");

		var floor = Assert.Single(QuestDataHelper.Convert(reply).floors);
		Assert.Equal(2, floor.rooms.Length);
		Assert.Equal(Enumerable.Range(101, 5), floor.rooms.SelectMany(r => r.normals.items).Select(t => t.itemId).OrderBy(id => id));
	}
}
