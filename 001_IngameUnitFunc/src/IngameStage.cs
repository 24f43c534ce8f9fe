using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The floor being played: its tile map, its rooms (with the start room) and three grids of the
/// floor's size: the room of each cell, the stage piece id of the piece on each cell and the stage
/// piece id of the unit on each cell. A cell outside every room is road (or wall). Ids of 0 mean
/// "nothing here".
/// </summary>
public class IngameStage
{
	/// <summary>
	/// A grid of values over the floor. Reads outside the grid give the fallback value and writes
	/// outside it are dropped.
	/// </summary>
	public class Sheet<T>
	{
		readonly T[] cells;

		public int width { get; private set; }
		public int height { get; private set; }

		public Sheet(int w, int h)
		{
			width = Mathf.Max(0, w);
			height = Mathf.Max(0, h);
			cells = new T[width * height];
		}

		public bool IsInside(int x, int y)
		{
			return 0 <= x && x < width && 0 <= y && y < height;
		}

		public T GetOr(int x, int y, T defaultValue = default(T))
		{
			return IsInside(x, y) ? cells[y * width + x] : defaultValue;
		}

		public T GetOr(Vector2I pos, T defaultValue = default(T))
		{
			return GetOr(pos.x, pos.y, defaultValue);
		}

		public T GetOr(ref Vector2I pos, T defaultValue = default(T))
		{
			return GetOr(pos.x, pos.y, defaultValue);
		}

		public void Set(int x, int y, T value)
		{
			if (IsInside(x, y))
			{
				cells[y * width + x] = value;
			}
		}

		public void SafeSet(ref Vector2I pos, T value)
		{
			Set(pos.x, pos.y, value);
		}

		public void SafeSet(RectI rect, T value)
		{
			SafeSet(ref rect, value);
		}

		/// <summary>
		/// Sets every cell of rect that lies on the grid.
		/// </summary>
		public void SafeSet(ref RectI rect, T value)
		{
			for (var y = rect.y; y < rect.y + rect.height; ++y)
			{
				for (var x = rect.x; x < rect.x + rect.width; ++x)
				{
					Set(x, y, value);
				}
			}
		}

		/// <summary>
		/// True when any cell of rect on the grid matches.
		/// </summary>
		public bool Any(ref RectI rect, Predicate<T> match)
		{
			for (var y = rect.y; y < rect.y + rect.height; ++y)
			{
				for (var x = rect.x; x < rect.x + rect.width; ++x)
				{
					if (IsInside(x, y) && match(cells[y * width + x]))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Sets to clearValue every cell of rect that holds value.
		/// </summary>
		public void Replace(ref RectI rect, T value, T clearValue)
		{
			var comparer = EqualityComparer<T>.Default;
			for (var y = rect.y; y < rect.y + rect.height; ++y)
			{
				for (var x = rect.x; x < rect.x + rect.width; ++x)
				{
					if (IsInside(x, y) && comparer.Equals(cells[y * width + x], value))
					{
						cells[y * width + x] = clearValue;
					}
				}
			}
		}
	}

	/// <summary>
	/// Which piece (trap, treasure, obstacle, trader, ...) stands on each cell.
	/// </summary>
	public class PieceSheet
	{
		readonly IngameStage stage;
		public Sheet<int> pieceIdGrid = new Sheet<int>(0, 0);

		public PieceSheet(IngameStage _stage)
		{
			stage = _stage;
		}

		public IngamePieceController GetPieceOrNull(Vector2I pos)
		{
			return GetPieceOrNull(ref pos);
		}

		public IngamePieceController GetPieceOrNull(ref Vector2I pos)
		{
			var id = pieceIdGrid.GetOr(ref pos, 0);
			return id != 0 ? stage.Pieces.GetPiece(id) : null;
		}

		public bool IsPieceExist(ref RectI rect)
		{
			return pieceIdGrid.Any(ref rect, id => id != 0);
		}

		/// <summary>
		/// True when a piece that blocks walking (AntiWalkLv above 0: obstacles, closers,
		/// traders) stands in rect.
		/// </summary>
		public bool IsObstaclePieceExist(ref RectI rect)
		{
			return pieceIdGrid.Any(ref rect, id => {
				if (id == 0) { return false; }
				var piece = stage.Pieces.GetPiece(id);
				return piece != null && 0 < piece.AntiWalkLv;
			});
		}
	}

	/// <summary>
	/// Which unit stands on each cell. Units of a group share the leader's cells.
	/// </summary>
	public class UnitSheet
	{
		readonly IngameStage stage;
		public Sheet<int> unitIdGrid = new Sheet<int>(0, 0);

		public UnitSheet(IngameStage _stage)
		{
			stage = _stage;
		}

		public void PutUnit(IngameUnitPieceController unit)
		{
			unitIdGrid.SafeSet(unit.GridRect, unit.StagePieceId);
		}

		/// <summary>
		/// Clears the unit's cells; a group's cells are cleared whichever member was put there.
		/// </summary>
		public void RemoveUnit(IngameUnitPieceController unit)
		{
			var rect = unit.GridRect;
			unitIdGrid.Replace(ref rect, unit.StagePieceId, 0);
			if (unit.Group != null)
			{
				foreach (var member in unit.Group.units)
				{
					unitIdGrid.Replace(ref rect, member.StagePieceId, 0);
				}
			}
		}

		public IngameUnitPieceController GetUnitOrNull(Vector2I pos)
		{
			var id = unitIdGrid.GetOr(ref pos, 0);
			return id != 0 ? stage.Pieces.GetUnit(id) : null;
		}

		public IngameUnitGroup GetGroupOrNull(Vector2I pos)
		{
			var unit = GetUnitOrNull(pos);
			return unit != null ? unit.Group : null;
		}

		public bool IsUnitExist(ref RectI rect)
		{
			return unitIdGrid.Any(ref rect, id => id != 0);
		}
	}

	public IngameTileMap tileMap;
	public List<IngameRoom> rooms = new List<IngameRoom>();
	public IngameRoom startRoom;
	public Sheet<IngameRoom> roomSheet = new Sheet<IngameRoom>(0, 0);
	public PieceSheet pieceSheet;
	public UnitSheet unitSheet;

	/// <summary>
	/// Cells where a treasure may be put: a plane tile with no piece and no unit on it.
	/// </summary>
	public IngameCellMatcher treasurePutableCellMatcher { get; private set; }

	/// <summary>
	/// Resolves stage piece ids; the scene's unit manager unless one is set.
	/// </summary>
	public IngameUnitManager unitManager;

	public IngameStage()
	{
		pieceSheet = new PieceSheet(this);
		unitSheet = new UnitSheet(this);
		treasurePutableCellMatcher = new IngameCellMatcher(IsTreasurePutable);
	}

	IngameUnitManager Pieces
	{
		get { return unitManager ?? IngameSceneController.Instance.unitManager; }
	}

	/// <summary>
	/// Starts a new floor of w by h cells: every grid is emptied and the room list cleared.
	/// </summary>
	public void SetSize(int w, int h)
	{
		roomSheet = new Sheet<IngameRoom>(w, h);
		pieceSheet.pieceIdGrid = new Sheet<int>(w, h);
		unitSheet.unitIdGrid = new Sheet<int>(w, h);
		rooms.Clear();
		startRoom = null;
	}

	/// <summary>
	/// Takes the scene's tile map for this stage, setting it up if it never was. The tileset
	/// itself is loaded per floor (SetupConceptGenerate). roomResIds is not read here.
	/// </summary>
	public void LoadTileMapAlways(IngameTileMap _tileMap, IEnumerable<int> roomResIds)
	{
		tileMap = _tileMap;
		if (tileMap.grid == null)
		{
			tileMap.Setup();
		}
	}

	bool IsTreasurePutable(ref Vector2I pos)
	{
		if (!tileMap.planeTileMatcher.IsMatch(ref pos)) { return false; }
		if (pieceSheet.pieceIdGrid.GetOr(ref pos, 0) != 0) { return false; }
		if (unitSheet.unitIdGrid.GetOr(ref pos, 0) != 0) { return false; }
		return true;
	}

	//================================================================
	// Rooms and roads
	//================================================================
	public IngameRoom GetRoomOrNullById(int stageRoomId)
	{
		return rooms.Find(r => r.stageRoomId == stageRoomId);
	}

	/// <summary>
	/// 0 outside every room.
	/// </summary>
	public int GetStageRoomId(Vector2I pos)
	{
		var room = roomSheet.GetOr(ref pos, null);
		return room != null ? room.stageRoomId : 0;
	}

	public bool IsInRoom(Vector2I pos)
	{
		return roomSheet.GetOr(ref pos, null) != null;
	}

	/// <summary>
	/// A road cell is a walkable cell of the floor that belongs to no room.
	/// </summary>
	public bool IsInRoad(Vector2I pos)
	{
		if (!roomSheet.IsInside(pos.x, pos.y)) { return false; }
		if (IsInRoom(pos)) { return false; }
		return tileMap.walkableTileMatcher.IsMatch(ref pos);
	}

	/// <summary>
	/// True when a road cell touches rect on a side or a corner.
	/// </summary>
	public bool IsNearRoad(ref RectI rect)
	{
		for (var y = rect.y - 1; y <= rect.y + rect.height; ++y)
		{
			for (var x = rect.x - 1; x <= rect.x + rect.width; ++x)
			{
				var isInside = rect.x <= x && x < rect.x + rect.width && rect.y <= y && y < rect.y + rect.height;
				if (!isInside && IsInRoad(new Vector2I(x, y)))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// True when pos is on a road and a room cell is next to it in one of the four directions.
	/// </summary>
	public bool IsNearRoom(ref Vector2I pos)
	{
		if (!IsInRoad(pos)) { return false; }
		foreach (var dir in Dirs4)
		{
			if (IsInRoom(pos + dir)) { return true; }
		}
		return false;
	}

	static readonly Vector2I[] Dirs4 = new Vector2I[] {
		new Vector2I(0, 1), new Vector2I(1, 0), new Vector2I(0, -1), new Vector2I(-1, 0),
	};

	/// <summary>
	/// The road cells that lead into the room: every road cell next (in one of the four
	/// directions) to a cell of the room. Empty for an unknown room or a room without exits.
	/// </summary>
	public List<Vector2I> GetRoadEntrance(int stageRoomId)
	{
		var result = new List<Vector2I>();
		var room = GetRoomOrNullById(stageRoomId);
		if (room == null) { return result; }

		var rect = room.insideGridRect;
		for (var y = rect.y - 1; y <= rect.y + rect.height; ++y)
		{
			for (var x = rect.x - 1; x <= rect.x + rect.width; ++x)
			{
				var pos = new Vector2I(x, y);
				if (!IsInRoad(pos) || result.Contains(pos)) { continue; }
				foreach (var dir in Dirs4)
				{
					if (GetStageRoomId(pos + dir) == stageRoomId)
					{
						result.Add(pos);
						break;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// On a boss floor, the rooms to seal when the boss battle starts: every closable room that
	/// is not the boss room itself.
	/// </summary>
	public List<IngameRoom> FindClosableRoomsForBossFloor()
	{
		return rooms.FindAll(r => r.isClosable && !r.isBossRoom);
	}

	//================================================================
	// Pieces and units
	//================================================================
	public void PutPiece(IngamePieceController piece)
	{
		pieceSheet.pieceIdGrid.SafeSet(piece.GridRect, piece.StagePieceId);
	}

	public void RemovePiece(IngamePieceController piece)
	{
		var rect = piece.GridRect;
		pieceSheet.pieceIdGrid.Replace(ref rect, piece.StagePieceId, 0);
	}

	/// <summary>
	/// Moves the unit (and with it its group) on the unit grid. Rooms and views are the caller's.
	/// </summary>
	public void MoveUnit(IngameUnitPieceController unit, Vector2I pos)
	{
		unitSheet.RemoveUnit(unit);
		unit.GridPos = pos;
		unitSheet.PutUnit(unit);
	}

	/// <summary>
	/// True when rect lies on walkable tiles with no unit and no piece on it.
	/// </summary>
	public bool IsEmpty(ref RectI rect)
	{
		if (!tileMap.walkableTileMatcher.IsMatch(ref rect)) { return false; }
		if (unitSheet.IsUnitExist(ref rect)) { return false; }
		if (pieceSheet.IsPieceExist(ref rect)) { return false; }
		return true;
	}

	static int WalkLvOf(IngameUnitPieceController unit)
	{
		return unit.Group != null ? unit.Group.WalkLv : 1;
	}

	/// <summary>
	/// The unit, put with its size at pos, would be on the floor, on tiles its walk level can
	/// cross, and on no piece that stops that walk level (a piece stops walkers whose level is
	/// not above its AntiWalkLv). Units are not looked at.
	/// </summary>
	public bool CanStandWithoutUnit(ref Vector2I pos, IngameUnitPieceController unit)
	{
		var rect = new RectI(pos.x, pos.y, unit.GridSize.x, unit.GridSize.y);
		var walkLv = WalkLvOf(unit);
		for (var y = rect.y; y < rect.y + rect.height; ++y)
		{
			for (var x = rect.x; x < rect.x + rect.width; ++x)
			{
				if (!roomSheet.IsInside(x, y)) { return false; }
			}
		}
		if (!tileMap.GetWalkableTileMatcherByWalkLv(walkLv).IsMatch(ref rect)) { return false; }
		return !pieceSheet.pieceIdGrid.Any(ref rect, id => {
			if (id == 0) { return false; }
			var piece = Pieces.GetPiece(id);
			return piece != null && walkLv <= piece.AntiWalkLv;
		});
	}

	/// <summary>
	/// CanStandWithoutUnit, and no unit but the unit itself (or one of its group) is there.
	/// </summary>
	public bool CanStand(ref Vector2I pos, IngameUnitPieceController unit)
	{
		if (!CanStandWithoutUnit(ref pos, unit)) { return false; }
		var rect = new RectI(pos.x, pos.y, unit.GridSize.x, unit.GridSize.y);
		return !unitSheet.unitIdGrid.Any(ref rect, id => {
			if (id == 0 || id == unit.StagePieceId) { return false; }
			var other = Pieces.GetUnit(id);
			return other == null || other.Group == null || other.Group != unit.Group;
		});
	}

	public bool CanForwardTo(IngameUnitPieceController unit, Vector2I dir)
	{
		return CanForward(unit, unit.GridPos, dir);
	}

	/// <summary>
	/// The unit can step from pos by dir: it can stand on the next cell, and a diagonal step does
	/// not cut a corner through tiles its walk level cannot cross.
	/// </summary>
	public bool CanForward(IngameUnitPieceController unit, Vector2I pos, Vector2I dir)
	{
		var next = pos + dir;
		return CanStand(ref next, unit) && !IsCornerCut(unit, pos, dir);
	}

	public bool CanForwardWithoutUnit(IngameUnitPieceController unit, Vector2I pos, Vector2I dir)
	{
		var next = pos + dir;
		return CanStandWithoutUnit(ref next, unit) && !IsCornerCut(unit, pos, dir);
	}

	bool IsCornerCut(IngameUnitPieceController unit, Vector2I pos, Vector2I dir)
	{
		if (dir.x == 0 || dir.y == 0) { return false; }
		var matcher = tileMap.GetWalkableTileMatcherByWalkLv(WalkLvOf(unit));
		var sideX = new RectI(pos.x + dir.x, pos.y, unit.GridSize.x, unit.GridSize.y);
		var sideY = new RectI(pos.x, pos.y + dir.y, unit.GridSize.x, unit.GridSize.y);
		return !matcher.IsMatch(ref sideX) || !matcher.IsMatch(ref sideY);
	}
}
