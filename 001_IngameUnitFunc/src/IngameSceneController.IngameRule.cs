using System;
using System.Collections.Generic;
using IngameSliceParam = BattleManager.IngameSliceParam;

public partial class IngameSceneController : SceneController
{
	/// <summary>
	/// The floor's part of the rule: what a floor loads, its rooms, its bonus slots and the items
	/// the player brought.
	/// </summary>
	public partial class IngameRule
	{
		/// <summary>
		/// The own leader of the sector, read when the sector's first floor loads.
		/// </summary>
		public BattleManager.IngameOwnLeaderParam ownLeaderParam;

		/// <summary>
		/// This floor still drops the map's limited item (it has not been got on this floor).
		/// </summary>
		public bool isMapLimitedDrop;

		/// <summary>
		/// The treasure drop room of the floor has been chosen (once a floor).
		/// </summary>
		public bool dropSlotDecided;

		/// <summary>
		/// Stage room id of the room the floor's treasure drops in; 0 for none. The room chosen is
		/// marked used under the floor's slot label.
		/// </summary>
		public int treasureDropRoomId
		{
			get { return dropRoomId; }
			set { dropRoomId = value; roomHistogram.Add(ConceptModel.SlotLabel, value); }
		}
		int dropRoomId;

		/// <summary>
		/// Rooms already used, by slot label (see SectorConceptModel.SlotLabel); Read takes them
		/// from the quest's progress, which keeps them.
		/// </summary>
		public readonly RoomHistogram roomHistogram = new RoomHistogram();

		/// <summary>
		/// The rooms of the floor being played, set once the floor is built.
		/// </summary>
		public readonly FloorRooms rooms = new FloorRooms();

		public readonly PersonalItemManager personalItemManager = new PersonalItemManager();

		/// <summary>
		/// Items the player took into the quest: item kind to count. Nothing fills it yet.
		/// </summary>
		public readonly Dictionary<int, int> selectedItemMap = new Dictionary<int, int>();

		/// <summary>
		/// The own party's leader.
		/// </summary>
		public IngameUnitPieceController ownUnit
		{
			get { return IngameSceneController.Instance.unitManager.ownUnit; }
		}

		/// <summary>
		/// Preset room ids of every floor of the sector, each once: the rooms whose tiles the
		/// sector's tile map needs.
		/// </summary>
		public IEnumerable<int> roomResIds
		{
			get
			{
				var ids = new List<int>();
				foreach (var floor in ConceptModel.Result.floors)
				{
					foreach (var room in floor.rooms)
					{
						if (room.presetRoom != 0 && !ids.Contains(room.presetRoom)) { ids.Add(room.presetRoom); }
					}
				}
				return ids;
			}
		}

		/// <summary>
		/// Unit ids whose resources this floor needs: its enemies, those of its rooms and, on a
		/// boss floor, its bosses.
		/// </summary>
		public HashSet<int> loadUnitResourceSet
		{
			get
			{
				var set = new HashSet<int>();
				var floor = ConceptModel.GetFloor();
				AddUnitIds(set, floor.enemies);
				foreach (var room in floor.rooms)
				{
					if (room.normals != null) { AddUnitIds(set, room.normals.enemies); }
					if (room.specials != null) { AddUnitIds(set, room.specials.enemies); }
				}
				if (floor.bossFloorIndex > 0) { AddUnitIds(set, ConceptModel.GetBossFloor().bosses); }
				return set;
			}
		}

		static void AddUnitIds(HashSet<int> set, QuestIngameConcepts.EnemyModel[] enemies)
		{
			if (enemies == null) { return; }
			foreach (var e in enemies) { set.Add(e.unitId); }
		}

		/// <summary>
		/// The floor starts: the stage info lists its rooms and its end room is the room the concept
		/// ranks highest as exit. No slot is offered through onGotSlot: nothing the quest start gives
		/// names the map's limited item (the sector's rItem is the rescue reward), so the end room's
		/// box is only the one a resumed floor kept.
		/// </summary>
		public void FloorStart(IngameStage stage, IngameUnitManager unitManager, Action<int, IngameSliceParam, IngameSliceParam> onGotSlot)
		{
			var endRoom = IngameState.FloorArguments.endRoom;
			IngameRoom exit = null;
			foreach (var room in stage.rooms)
			{
				if (room.isStart || room.ConceptRoom == null) { continue; }
				if (exit == null || exit.ConceptRoom.exitP < room.ConceptRoom.exitP) { exit = room; }
			}
			endRoom.uref.roomId = exit != null ? exit.stageRoomId : 0;

			var roomsInfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.stageInfo.roomsInfo;
			roomsInfo.Clear();
			foreach (var room in stage.rooms)
			{
				roomsInfo.Add(new StagePrepareModel.RoomInfo { roomId = room.stageRoomId });
			}
		}

		/// <summary>
		/// Room ids used under each label.
		/// </summary>
		public class RoomHistogram
		{
			public Dictionary<string, List<int>> result = new Dictionary<string, List<int>>();

			public void Add(string label, int roomId)
			{
				List<int> ids;
				if (!result.TryGetValue(label, out ids)) { result[label] = ids = new List<int>(); }
				if (!ids.Contains(roomId)) { ids.Add(roomId); }
			}
		}

		public class FloorRooms : List<IngameRoom>
		{
			public void Set(IEnumerable<IngameRoom> floorRooms)
			{
				Clear();
				AddRange(floorRooms);
			}

			public class RoomSlot
			{
				public readonly IngameState.EndRoom.RoomRef uref = new IngameState.EndRoom.RoomRef();
			}

			/// <summary>
			/// The first room that may hold the floor's treasure: not the start, not a house, not a
			/// boss room and not among usedRooms. Null when none is left.
			/// </summary>
			public RoomSlot FindCanSpawnTreasureRoom(List<int> usedRooms)
			{
				foreach (var room in this)
				{
					if (room.isStart || room.IsHouse || room.isBossRoom || usedRooms.Contains(room.stageRoomId)) { continue; }
					var slot = new RoomSlot();
					slot.uref.roomId = room.stageRoomId;
					return slot;
				}
				return null;
			}
		}

		/// <summary>
		/// The items the player took into the quest that are used by themselves.
		/// </summary>
		public class PersonalItemManager
		{
			/// <summary>
			/// Item kind to count set to be used automatically. Nothing fills it yet.
			/// </summary>
			public readonly Dictionary<int, int> useItems = new Dictionary<int, int>();

			/// <summary>
			/// How many of the item kind are set to be used (0 for none).
			/// </summary>
			public int IsUseItem(int itemKind)
			{
				int num;
				return useItems.TryGetValue(itemKind, out num) ? num : 0;
			}
		}
	}
}
