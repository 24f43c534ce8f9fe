/*
 * Builds the in-game quest layout from a server quest-start result by handing out traps, treasures
 * and enemies to the rooms of each floor. Convert reseeds the shared rnd first. It then builds one
 * RoomWorkModel list per floor with toRoomWorkModel, which places treasures and enemies using rnd.
 * Next it spreads traps over those rooms and finally turns each room into a RoomModel with
 * toRoomModel. The array overload of Convert runs this per sector and merges the floors,
 * renumbering boss floor links so they stay valid.
 */
using UnityEngine;
using System.Collections.Generic;

public static class QuestDataHelper
{
	/// <summary>
	/// Shared random source read by toTrapModels and toRoomWorkModel; it is only set inside
	/// Convert(MapStartResult), so those helpers depend on that Convert having run first.
	/// </summary>
	public static RandomWrapper rnd;

	/// <summary>
	/// Returns one TrapModel per entry of traps, in the same order, each at trapLevel and starting
	/// at pop 0. It then adds count placements, each picking a trap type with chance proportional
	/// to its weight w.
	/// </summary>
	public static List<QuestIngameConcepts.TrapModel> toTrapModels(int count, List<MapOperation.MapTrapModel> traps, int trapLevel)
	{
		int max = 0;
		List<QuestIngameConcepts.TrapModel> trapModel = new List<QuestIngameConcepts.TrapModel>();
		foreach (MapOperation.MapTrapModel trap in traps)
		{
			max += trap.w;
			trapModel.Add(new QuestIngameConcepts.TrapModel(trap.tid, trapLevel, 0));
		}

		for (int i = 0; i < count; i++)
		{
			// Weighted pick: the draw is reduced by each weight in turn until it fits. With
			// weights 3 and 5, a draw of 4 exceeds 3 and becomes 1, which lands on the second
			// trap.
			int random = rnd.RangeInt(1, max);
			for (int j = 0; j < traps.Count; j++)
			{
				if (random <= traps[j].w)
				{
					trapModel[j].pop++;
					break;
				}
				else
				{
					random -= traps[j].w;
				}
			}
		}
		return trapModel;
	}

	/// <summary>
	/// Result that carries only a message; every other field keeps its default value.
	/// </summary>
	public static QuestIngameConcepts.StartOperationResult Convert(string textViewMessage)
	{
		QuestIngameConcepts.StartOperationResult result = new QuestIngameConcepts.StartOperationResult();
		result.textViewMessage = textViewMessage;
		return result;
	}

	/// <summary>
	/// Merges several sectors into a single result whose other fields come from the first sector's
	/// result.
	/// </summary>
	public static QuestIngameConcepts.StartOperationResult Convert(MapOperation.MapStartResult[] sectors)
	{
		if (sectors == null)
			return null;
		List<QuestIngameConcepts.FloorModel> floors = new List<QuestIngameConcepts.FloorModel>();
		List<QuestIngameConcepts.BossFloorModel> bossFloors = new List<QuestIngameConcepts.BossFloorModel>();
		List<QuestIngameConcepts.StartOperationResult> results = ListHelper.Map(sectors, (sector) => Convert(sector));
		results.ForEach((sector) =>
			{
				// Boss floors of earlier sectors come first in the merged array, so a 1-based
				// bossFloorIndex is shifted by their count. If the first sector had 2 boss floors,
				// index 1 in the second sector becomes 3; 0 means no boss floor and stays 0.
				int bossOffset = bossFloors.Count;
				sector.floors.Foreach((floor) =>
					{
						if (floor.bossFloorIndex != 0)
						{
							floor.bossFloorIndex += bossOffset;
						}
					});
				floors.AddRange(sector.floors);
				bossFloors.AddRange(sector.bossFloors);
			});
		QuestIngameConcepts.StartOperationResult res = results[0];
		res.floors = floors.ToArray();
		res.bossFloors = bossFloors.ToArray();
		return res;
	}

	/// <summary>
	/// Per-room working state that collects pieces while distribution runs, before toRoomModel
	/// turns it into a RoomModel.
	/// </summary>
	private class RoomWorkModel
	{
		public MapConceptMasterModel concept;
		public MapFloorMasterModel floor;
		public List<QuestIngameConcepts.EnemyModel> enemies = new List<QuestIngameConcepts.EnemyModel>();
		public List<QuestIngameConcepts.TreasureModel> treasures = new List<QuestIngameConcepts.TreasureModel>();
		public List<QuestIngameConcepts.TrapModel> traps = new List<QuestIngameConcepts.TrapModel>();
		public List<QuestIngameConcepts.ObstacleModel> obss = new List<QuestIngameConcepts.ObstacleModel>();
		public List<QuestIngameConcepts.TreasureModel> specialTreasures = new List<QuestIngameConcepts.TreasureModel>();
		public RoomWorkModel(MapConceptMasterModel c, MapOperation.MapFloorModel f, MapOperation.MapEnemyModel[] e, int floorVersion, bool isTechquest)
		{
			this.concept = c;
			// The floor master is looked up from the techquest table or from the versioned map
			// table, and its trapLevel is used later when traps are created.
			this.floor = isTechquest ? SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloor(f.f).toMapFloor() : SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToFloor(f.f, floorVersion);

			// e copy to List<EnemyModel>
			e.Foreach(m =>
				{
					QuestIngameConcepts.EnemyModel enemy = new QuestIngameConcepts.EnemyModel();
					enemy.unitId = m.uid;
					enemy.pop = m.pop;
					// Enemy level is the floor level plus the enemy's own offset, so with lv 12
					// and lb 3 the level is 15.
					enemy.level = f.lv + m.lb;
					enemy.focus = m.fc;
					m.ds.CopyTo(enemy.drops, 0);
					this.enemies.Add(enemy);
				});
		}
	}

	public static QuestIngameConcepts.StartOperationResult Convert(MapOperation.MapStartResult res)
	{
		if (res == null || res.sector == null)
			return null;
		// Reseeded from the current time ticks on every call, so trap, treasure and enemy
		// placement differs between calls with the same input.
		rnd = RandomWrapper.CreateXorshift((int)SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst.Ticks);
		QuestIngameConcepts.StartOperationResult q = new QuestIngameConcepts.StartOperationResult();
		q.playerQuestState = res.playerQuestState;
		q.blockId = 0;
		q.startSector = res.sectorId;
		q.tilesetId = res.tilesetId;
		q.mapName = res.mapName;
		q.isRescue = res.isRescue;
		q.isContinue = res.isContinue;
		q.traderId = res.sector.tr;

		// Holds one inner list per floor, kept in the same order as res.sector.fs so that
		// roomWorks[i] matches fs[i] when floors are built below.
		List<List<RoomWorkModel>> roomWorks = new List<List<RoomWorkModel>>();

		res.sector.fs.Foreach(floor =>
			{
				// 部屋本来の コンセプトを拾ってくる。
				roomWorks.Add(toRoomWorkModel(floor, res.floorVersion, res.isTechquest));
			});
		{
			// trap generate
			List<MapOperation.MapTrapModel> traps = res.sector.ts.ToList();
			int trapCount = res.sector.tc;

			// 通常のトラップを生成
			roomWorks.Foreach(rooms =>
				{
					rooms.Foreach(room =>
						{
							if (room.concept.trapWeight > 0)
							{
								// Rooms draw from the sector budget tc in visiting order. With
								// trapCount 40 and weight 250 a room gets ceil(10) = 10 traps and
								// 30 remain; with weight 50 it would get ceil(2) = 2, raised to 5.
								int count = Mathf.Max((int)Mathf.Ceil(trapCount * room.concept.trapWeight / 1000f), 5);   // roomにtrapを用意するのは最低5個
								room.traps = toTrapModels(count, traps, room.floor.trapLevel);
								trapCount = Mathf.Max(0, trapCount - count); // trapCount がマイナスになりえないように
							}
						});
				});

			// trapの重みが0のものに残りの罠を配置 
			if (trapCount > 0)
			{
				// Zero-weight rooms get one zero-pop entry per trap type, appended in the order of
				// traps. Because of this, index j below points to the same trap type in every
				// target list.
				List<List<QuestIngameConcepts.TrapModel>> targets = new List<List<QuestIngameConcepts.TrapModel>>();
				roomWorks.Foreach(rooms =>
					{
						rooms.Foreach(room =>
							{
								if (room.concept.trapWeight == 0)
								{
									foreach (MapOperation.MapTrapModel t in traps)
									{
										room.traps.Add(new QuestIngameConcepts.TrapModel(t.tid, room.floor.trapLevel, 0));
									}
									targets.Add(room.traps);
								}
							});
					});
				int max = 0;
				foreach (MapOperation.MapTrapModel t in traps)
				{
					max += t.w;
				}
				// Leftover traps are dropped when no room has zero weight or when every weight is
				// 0.
				if (targets.Count > 0 && max > 0)
				{
					// 残りのtrapCount数だけやる。
					for (int i = 0; i < trapCount; i++)
					{
						int random = rnd.RangeInt(1, max);
						for (int j = 0; j < traps.Count; j++)
						{
							if (random <= traps[j].w)
							{
								// Each leftover trap picks its type by weight and then picks a
								// target room list through rnd. Entries still at pop 0 are
								// filtered out later in toRoomModel.
								rnd.GetAtRandom(targets)[j].pop++;
								break;
							}
							else
							{
								random -= traps[j].w;
							}
						}
					}
				}
			}
		}

		{
			// floors model build
			List<QuestIngameConcepts.FloorModel> floors = new List<QuestIngameConcepts.FloorModel>();
			List<QuestIngameConcepts.BossFloorModel> bossFloors = new List<QuestIngameConcepts.BossFloorModel>();
			for (int i = 0; i < res.sector.fs.Length; i++)
			{
				MapOperation.MapFloorModel f = res.sector.fs[i];
				List<RoomWorkModel> rooms = roomWorks[i];
                // Same master lookup as in RoomWorkModel, used here for the size, branch and level
                // fields of the floor.
                MapFloorMasterModel fm = res.isTechquest ? SingletonMonoBehaviour<MasterManager>.Instance.GetTechquestFloorMasterToFloor(f.f).toMapFloor() : SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToFloor(f.f, res.floorVersion);
				// 各部屋を回してコンセプトから部屋情報を作る
				QuestIngameConcepts.FloorModel floor = new QuestIngameConcepts.FloorModel();
				floor.fseed = f.fseed;
				floor.pseed = f.pseed;
				floor.routeCount = fm.floorSize;
				floor.branchCount = fm.branchCount;
				floor.floorLevel = f.lv;
				floor.dropLevel = fm.dropEnemyLevel;
				floor.floorLevelWidth = fm.levelWidth;

				var list = new List<QuestIngameConcepts.RoomModel>();

				rooms.Foreach(room =>
				{
					list.Add(toRoomModel(room));
				});

				floor.rooms = list.ToArray();

				if (f.floorId > 0)
				{
					// Stored as a 1-based position in bossFloors, so 0 can mark a normal floor.
					floor.bossFloorIndex = bossFloors.Count + 1;
					QuestIngameConcepts.BossFloorModel bossFloor = new QuestIngameConcepts.BossFloorModel();
					bossFloor.floorId = f.floorId;
					bossFloor.bosses = MapEnemiesToEnemies(f, f.es).ToArray();
					bossFloor.enemies = MapEnemiesToEnemies(f, f.ces).ToArray();
					bossFloor.items = ListHelper.Map(f.its, (item) => new QuestIngameConcepts.TreasureModel(item.iid, item.c, 1)).ToArray();
					bossFloor.parts = f.parts;
					bossFloors.Add(bossFloor);
				}

				floors.Add(floor);
			}


			// Only the first lim floors are returned, while bossFloors keeps the boss data of
			// every floor.
			q.floors = floors.GetRange(0, res.sector.lim).ToArray();
			q.bossFloors = bossFloors.ToArray();

		}


		return q;
	}

	/// <summary>
	/// Applies the same enemy mapping as the RoomWorkModel constructor, using the floor's level as
	/// the base.
	/// </summary>
	private static List<QuestIngameConcepts.EnemyModel> MapEnemiesToEnemies(MapOperation.MapFloorModel f, MapOperation.MapEnemyModel[] e)
	{
		List<QuestIngameConcepts.EnemyModel> enemies = new List<QuestIngameConcepts.EnemyModel>();

		e.Foreach(m =>
		{
			QuestIngameConcepts.EnemyModel enemy = new QuestIngameConcepts.EnemyModel();
			enemy.unitId = m.uid;
			enemy.pop = m.pop;
			enemy.level = f.lv + m.lb;
			enemy.focus = m.fc;
			m.ds.CopyTo(enemy.drops, 0);
			enemies.Add(enemy);
		});
		return enemies;
	}

	/// <summary>
	/// Creates one working room per entry in floor.rs, starting with that room's own enemies. It
	/// then places normal treasures, special items, ces enemies and es enemies in that order, using
	/// the room concept's weights.
	/// </summary>
	private static List<RoomWorkModel> toRoomWorkModel(MapOperation.MapFloorModel floor, int floorVersion, bool isTechquest)
	{
		List<RoomWorkModel> works = new List<RoomWorkModel>();
		floor.rs.Foreach(room =>
		{
			works.Add(new RoomWorkModel(SingletonMonoBehaviour<MasterManager>.Instance.MapConceptMasters[room.cid], floor, room.es, floorVersion, isTechquest));
		});

		if (works.Count == 0)
		{
			// この部屋決まらないのおかしい。
			return works;
		}

		{
			// 通常アイテム振り分け
			List<MapOperation.MapTreasureModel> treasures = floor.its.ToList();
			if (treasures.Count > 0)
			{
				works.Foreach(work =>
					{
						// A weight above 1000 takes exactly one treasure, and these rooms are
						// served before the proportional pass.
						if (work.concept.treasureWeight > 1000)
						{
							MapOperation.MapTreasureModel t = treasures.Pop();
							work.treasures.Add(new QuestIngameConcepts.TreasureModel(t.iid, t.c, 1));
						}
					});
			}
			if (treasures.Count > 0)
			{
				works.Foreach(work =>
					{
						if (1000 >= work.concept.treasureWeight && work.concept.treasureWeight > 0)
						{
							// The share is computed from what is left at that moment. With 10 left
							// and weight 300 the room takes 3; the next room with weight 300 then
							// takes ceil(7 × 0.3) = 3.
							float count = Mathf.Ceil(treasures.Count * (work.concept.treasureWeight / 1000f));
							for (int i = 0; i < count; i++)
							{
								MapOperation.MapTreasureModel t = treasures.Pop();
								work.treasures.Add(new QuestIngameConcepts.TreasureModel(t.iid, t.c, 1));
							}
						}
					});
			}
			if (treasures.Count > 0)
			{
				// 残りはweightを見ずに確定でロード。
				List<List<QuestIngameConcepts.TreasureModel>> targets = new List<List<QuestIngameConcepts.TreasureModel>>();
				works.Foreach(work =>
					{
						if (work.concept.treasureWeight == 0)
						{
							targets.Add(work.treasures);
						}
					});

				// With no zero-weight room present, every room becomes a candidate for the
				// remaining treasures.
				if (targets.Count == 0)
				{
					works.Foreach(work => targets.Add(work.treasures));
				}

				// Everything still left goes to randomly chosen zero-weight rooms, or to any room
				// when there are none.
				do
				{
					MapOperation.MapTreasureModel t = treasures.Pop();
					rnd.GetAtRandom(targets).Add(new QuestIngameConcepts.TreasureModel(t.iid, t.c, 1));
				} while (treasures.Count > 0);
			}
		}

		// フロアギミックアイテム振り分け。
		if (floor.specialItems != null && floor.specialItems.Length > 0)
		{
			// Every room whose rareTreasureCount is at least 1 takes one special item in room
			// order.
			List<MapOperation.MapTreasureModel> treasures = floor.specialItems.ToList();
			works.Foreach(work =>
				{
					if (work.concept.rareTreasureCount >= 1)
					{
						MapOperation.MapTreasureModel t = treasures.Pop();
						work.specialTreasures.Add(new QuestIngameConcepts.TreasureModel(t.iid, t.c, 1));
					}
				});
		}

		// ccsがある場合はccs
		{
			List<MapOperation.MapEnemyModel> enemies = floor.ces.ToList();
			// enemy振り分け
			if (enemies.Count > 0)
			{
				// Each room with a positive enemy weight receives a full copy of every ces enemy,
				// each keeping its full pop and drops.
				works.Foreach(work =>
					{
						if (work.concept.enemyWeight > 0)
						{
							foreach (MapOperation.MapEnemyModel e in enemies)
							{
								QuestIngameConcepts.EnemyModel enemy = new QuestIngameConcepts.EnemyModel();
								enemy.unitId = e.uid;
								enemy.pop = e.pop;
								enemy.level = floor.lv + e.lb;
								enemy.focus = e.fc;
								e.ds.CopyTo(enemy.drops, 0);
								work.enemies.Add(enemy);
							}
						}
					});
			}
		}
		// あわせてc_enemyを配置
		List<MapOperation.MapEnemyModel> cEnemies = floor.es.ToList();
		{
			// Only zero-weight rooms share the es enemies; the pop of each enemy is split among
			// them below.
			List<List<QuestIngameConcepts.EnemyModel>> targets = new List<List<QuestIngameConcepts.EnemyModel>>();
			works.Foreach(work =>
				{
					if (work.concept.enemyWeight == 0)
					{
						targets.Add(work.enemies);
					}
				});

			foreach (MapOperation.MapEnemyModel e in cEnemies)
			{
				// Acts as a template with pop 0. Each target room gets its own copy, and
				// placements then raise pop on randomly chosen copies.
				QuestIngameConcepts.EnemyModel eBase = new QuestIngameConcepts.EnemyModel();
				eBase.unitId = e.uid;
				eBase.pop = 0;
				eBase.level = floor.lv + e.lb;
				eBase.focus = e.fc;

				List<QuestIngameConcepts.EnemyModel> eAdd = new List<QuestIngameConcepts.EnemyModel>();
				foreach (List<QuestIngameConcepts.EnemyModel> rooms in targets)
				{
					QuestIngameConcepts.EnemyModel enemy = new QuestIngameConcepts.EnemyModel(eBase);
					rooms.Add(enemy);
					eAdd.Add(enemy);
				}

				// With no zero-weight rooms there is nowhere to place any es enemy, so the loop
				// stops.
				if (eAdd.Count == 0)
				{
					break;
				}

				// Units carrying drops are placed first, one per count in ds, and each raises both
				// pop and that drop slot. With pop 5 and ds [2, 1], 3 units carry drops and the
				// loop below places 2 plain units.
				int drop = e.pop;
				for (int i = 0; i < e.ds.Length; i++)
				{
					for (int j = 0; j < e.ds[i]; j++)
					{
						QuestIngameConcepts.EnemyModel target = rnd.GetAtRandom(eAdd);
						target.pop++;
						target.drops[i]++;
						drop--;
					}
				}

				for (; drop > 0; drop--)
				{
					QuestIngameConcepts.EnemyModel target = rnd.GetAtRandom(eAdd);
					target.pop++;
				}
			}
		}

		return works;
	}

	/// <summary>
	/// Builds the final room. Enemies and traps left at pop 0 by the distribution are removed, and
	/// the specials carry only the room's special treasures, with empty enemy, trap and obstacle
	/// arrays.
	/// </summary>
	private static QuestIngameConcepts.RoomModel toRoomModel(RoomWorkModel room)
	{
		QuestIngameConcepts.PieceModel normals = new QuestIngameConcepts.PieceModel();
		normals.enemies = room.enemies.FindAll(e => e.pop != 0).ToArray();
		normals.items = room.treasures.ToArray();
		normals.traps = room.traps.FindAll(e => e.pop != 0).ToArray();
		normals.obss = room.obss.ToArray();

		QuestIngameConcepts.PieceModel specials = new QuestIngameConcepts.PieceModel();
		specials.enemies = new QuestIngameConcepts.EnemyModel[0];
		specials.items = room.specialTreasures.ToArray();
		specials.traps = new QuestIngameConcepts.TrapModel[0];
		specials.obss = new QuestIngameConcepts.ObstacleModel[0];

		QuestIngameConcepts.RoomModel roomModel = new QuestIngameConcepts.RoomModel();
		roomModel.roomSize = room.concept.roomSize;
		roomModel.isClosable = room.concept.isClosable;
		roomModel.startP = room.concept.startPriority;
		roomModel.exitP = room.concept.exitPriority;
		roomModel.setupId = room.concept.setupId;
		roomModel.normals = normals;
		roomModel.specials = specials;
		roomModel.roomLog = room.concept.roomLog;
		roomModel.openLog = room.concept.openLog;
		roomModel.roomFunc = room.concept.roomFunction;
		roomModel.openFunc = room.concept.openFunction;
		roomModel.presetRoom = room.concept.presetRoom;
		return roomModel;
	}
}
