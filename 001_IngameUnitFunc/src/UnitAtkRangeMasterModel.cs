/*
 * Turns an attack-range master row into a byte grid of hit cells and projects that grid onto map
 * cells around a unit. Decode parses the flag text, pads it when the anchor is not Center, and
 * passes it through IngameHelper.FlipX; the result is kept in Data, and Encode writes it back as
 * text. GetCells rotates each set cell's offset with rotate45 to face the attack direction and
 * widens it for units larger than one cell. GetBullets then groups those cells by start position.
 * Both methods return lists owned by the instance, which are cleared and refilled on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class UnitAtkRangeMasterModel : UnitAtkRangeMasterBaseModel
{
	public const int IdOwnCell = 1;

	private Dictionary<Vector2I, UnitBulletFireModel> cachedBulletWorkMap = new Dictionary<Vector2I, UnitBulletFireModel>();
	private ListPair<UnitBulletFireModel> cachedBullets = new ListPair<UnitBulletFireModel>();
	private ListPair<UnitAtkRangeCell> cachedCells = new ListPair<UnitAtkRangeCell>();

	public UnitAtkRangeMasterModel()
	{
	}

	public UnitAtkRangeMasterModel(UnitAtkRangeMasterBaseModel model) : base(model)
	{
		// When atkRangeFlag is null or empty, Data and AtkRangePos are left unset.
		if (!String.IsNullOrEmpty(model.atkRangeFlag)) {
			UnitAtkRangePos tmpAtkRangePos;
			Data = Decode(model.atkRangePos, model.atkRangeFlag, out tmpAtkRangePos);
			AtkRangePos = tmpAtkRangePos;
		}
	}

	public byte[,] Data {
		get;
		set;
	}

	public UnitAtkRangePos AtkRangePos {
		get;
		set;
	}

	public UnitFuncConst.AtkRangeSpreadType AtkRangeSpreadType {
		get {
			// A stored value of None (0) is read as Rain.
			if (atkRangeSpreadType == (int)UnitFuncConst.AtkRangeSpreadType.None) {
				return UnitFuncConst.AtkRangeSpreadType.Rain;
			}
			return (UnitFuncConst.AtkRangeSpreadType)atkRangeSpreadType;
		}
	}

	/// <param name="dir">must be dir8</param>
	public IList<UnitBulletFireModel> GetBullets(RectI centerRect, Vector2I dir)
	{
		// The first cell seen for a start position sets the bullet's Dir, and each later cell with
		// the same start only adds its Pos.
		var cells = GetCells(centerRect, dir);
		var map = cachedBulletWorkMap;
		map.Clear();
		cachedBullets.ListW.Clear();

		for (var i = 0; i < cells.Count; i++) {
			var cell = cells[i];
			UnitBulletFireModel bullet;
			if (!map.TryGetValue(cell.StartPos, out bullet)) {
				bullet = new UnitBulletFireModel();
				bullet.StartPos = cell.StartPos;
				bullet.Dir = cell.Dir;
				bullet.MoveCellCount = 0;
				map[cell.StartPos] = bullet;
			}
			// This is the offset from the square just behind the start (StartPos - Dir), and its
			// Chebyshev length is the travel distance: StartPos (1,0), Dir (1,0) and Pos (3,0)
			// give moveCount 3.
			var startPos = cell.Pos - (cell.StartPos - cell.Dir);
			var moveCount = Mathf.Max(Mathf.Abs(startPos.x), Mathf.Abs(startPos.y));
			bullet.Poses.Add(cell.Pos);
			if (bullet.MoveCellCount < moveCount) {
				bullet.MoveCellCount = moveCount;
			}
		}

		cachedBullets.ListW.AddRange(map.Values);
		return cachedBullets.ListR;
	}

	public IList<UnitAtkRangeCell> GetCells(RectI centerRect, Vector2I dir)
	{
		cachedCells.ListW.Clear();
		GetCells(centerRect, dir, cachedCells.ListW);
		return cachedCells.ListR;
	}

	public static Vector2I ConvertCellDir(Vector2I fromRangeCenter)
	{
		// Reduces an offset to a single unit step, and the sign of y takes priority over x: (2,-3)
		// gives (0,-1), (5,0) gives (1,0) and (0,0) stays (0,0).
		var cellDir = Vector2I.zero;

		if (fromRangeCenter.x == 0 && fromRangeCenter.y == 0) {
			cellDir = new Vector2I(0, 0);
		} else if (fromRangeCenter.y > 0) {
			cellDir = new Vector2I(0, 1);
		} else if (fromRangeCenter.y < 0) {
			cellDir = new Vector2I(0, -1);
		} else if (fromRangeCenter.x < 0) {
			cellDir = new Vector2I(-1, 0);
		} else if (fromRangeCenter.x > 0) {
			cellDir = new Vector2I(1, 0);
		}

		return cellDir;
	}

	public static void GetStartPos(Vector2I centerSize,
		Vector2I fromRangeCenter,
		out Vector2I startPos,
		out Vector2I startDir)
	{
		startPos = Vector2I.zero;
		startDir = Vector2I.zero;
		// An offset inside the center stays where it is with no direction. An offset beside it on
		// the same rows starts one step out along x, and any other offset, diagonals included,
		// starts one step out along y and keeps its own x. With centerSize (1,1), (3,0) gives
		// (1,0) and (1,0), and (-1,-2) gives (-1,-1) and (0,-1).
		var inX = MathHelper.IsInRange(fromRangeCenter.x, 0, centerSize.x - 1);
		var inY = MathHelper.IsInRange(fromRangeCenter.y, 0, centerSize.y - 1);

		if (inX && inY) {
			startPos = fromRangeCenter;
			startDir = new Vector2I(0, 0);
		} else if (inY) {
			if (fromRangeCenter.x < 0) {
				startPos = new Vector2I(-1, fromRangeCenter.y);
				startDir = new Vector2I(-1, 0);
			} else if (0 < fromRangeCenter.x) {
				startPos = new Vector2I(1, fromRangeCenter.y);
				startDir = new Vector2I(1, 0);
			}
		} else {
			if (fromRangeCenter.y < 0) {
				startPos = new Vector2I(fromRangeCenter.x, -1);
				startDir = new Vector2I(0, -1);
			} else if (0 < fromRangeCenter.y) {
				startPos = new Vector2I(fromRangeCenter.x, 1);
				startDir = new Vector2I(0, 1);
			}
		}
	}

	//dirする方向のセルリスト
	public void GetCells(RectI centerRect, Vector2I dir, List<UnitAtkRangeCell> outList)
	{
		// When 8-direction attacks are disabled in settings, dir is first reduced to one of four
		// directions.
		if (!SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsEnable8DirAttack) {
			dir = IngameDir8.Normalize4Dir(dir);
		}

		var atkRangeW = Data.GetLength(1);
		var atkRangeH = Data.GetLength(0);
		var poss = new Vector2I(atkRangeW / 2, atkRangeH / 2);
		// dirId is the number of one-eighth ring turns that rotate45 applies.
		var dirId = IngameDir8.GetIdBy(dir) - 1;

		var centerSize = centerRect.position;

		outList.Clear();

		for (var y = 0; y < atkRangeH; y++) {
			for (var x = 0; x < atkRangeW; x++) {
				if (Data[y, x] == 0) {
					continue;
				}
				var fromRangeCenter0 = new Vector2I(x, y) - poss;
				Vector2I preStartPos;
				Vector2I preStartDir;
				// The start point and its direction are worked out on the unrotated grid for a
				// one-cell unit, then rotated with the offset so all three stay aligned.
				GetStartPos(Vector2I.one, fromRangeCenter0, out preStartPos, out preStartDir);
				var tmpFromRangeCenter = rotate45(fromRangeCenter0, dirId);
				var fromRangeCenter = tmpFromRangeCenter + centerSize;
				var startPos = centerSize + rotate45(preStartPos, dirId);
				var startDir = rotate45(preStartDir, dirId);

				if (centerRect.width == 1 && centerRect.height == 1) {
					var cell = new UnitAtkRangeCell(startPos, startDir, fromRangeCenter);
					outList.Add(cell);
					continue;
				}

				// For larger units, a positive axis offset is applied from the far edge of the
				// rectangle, and a zero one spans its full width or height. A 2x2 unit at (5,5)
				// with rotated offset (1,0) yields the 1x2 strip (7,5), (7,6).
				var ajustRect = new RectI();
				ajustRect.x = tmpFromRangeCenter.x > 0 ? centerRect.width - 1 : 0;
				ajustRect.width = tmpFromRangeCenter.x == 0 ? centerRect.width : 1;
				ajustRect.y = tmpFromRangeCenter.y > 0 ? centerRect.height - 1 : 0;
				ajustRect.height = tmpFromRangeCenter.y == 0 ? centerRect.height : 1;
				ajustRect.position += tmpFromRangeCenter + centerSize;

				for (var y2 = 0; y2 < ajustRect.height; y2++) {
					for (var x2 = 0; x2 < ajustRect.width; x2++) {
						var pos = new Vector2I(ajustRect.x + x2, ajustRect.y + y2);
						var nextStartPos = startPos;
						// When VectorHelper.GetStrong of the offset is positive, the start moves
						// one more step along startDir before the per-cell shift by (x2, y2).
						if (VectorHelper.GetStrong(tmpFromRangeCenter) > 0) {
							nextStartPos += startDir;
						}
						var nextStartPos2 = new Vector2I(nextStartPos.x + x2, nextStartPos.y + y2);
						var cell = new UnitAtkRangeCell(nextStartPos2, startDir, pos);
						outList.Add(cell);
					}
				}
			}
		}
	}

	/// <summary>v を amount 分回転する</summary>
	public static Vector2I rotate45(Vector2I v, int amount)
	{
		var normX = Mathf.Max(Mathf.Abs(v.x), Mathf.Abs(v.y));
		if (normX == 0) {
			return v;
		}
		var normX2 = normX * 2;
		var perimeter = normX2 * 4;

		// Cells of ring normX are numbered 0 to 8*normX-1 from the corner (-normX,-normX): up the
		// left edge, right along the top, down the right edge and back along the bottom.
		var corner = new Vector2I(-normX, -normX);
		var diffToCorner = v - corner;

		var fundi = 0;
		if (diffToCorner == Vector2I.zero) {
			fundi = 0;
		} else if (v.x <= -normX) {
			fundi = normX2 * 0 + diffToCorner.y;
		} else if (normX <= v.y) {
			fundi = normX2 * 1 + diffToCorner.x;
		} else if (normX <= v.x) {
			fundi = normX2 * 3 - diffToCorner.y;
		} else if (v.y <= -normX) {
			fundi = normX2 * 4 - diffToCorner.x;
		}

		// Each amount step moves normX places, one eighth of the ring, and mode picks the edge.
		// For example, (1,0) has index 5, and with amount 2 it moves to 7, mode 3, which gives
		// (0,-1).
		var fundi2 = (fundi + normX * amount) % perimeter;
		var mode = fundi2 / normX2;

		var ans = Vector2I.zero;
		switch (mode) {
			case 0:
				ans.x = -normX;
				ans.y = fundi2 - normX;
				break;

			case 1:
				ans.x = fundi2 - normX2 * mode - normX;
				ans.y = normX;
				break;

			case 2:
				ans.x = normX;
				ans.y = normX2 - (fundi2 - normX2 * mode) - normX;
				break;

			case 3:
				ans.x = normX2 - (fundi2 - normX2 * mode) - normX;
				ans.y = -normX;
				break;
		}

		return ans;
	}

	public override string ToString()
	{
		return "id: " + id + ", data: " + Encode(Data);
	}

	public static UnitAtkRangeMasterModel ConvertStringToModel(string rangeFlagText, string rangePos)
	{
		var m = new UnitAtkRangeMasterModel();
		m.id = 0;
		UnitAtkRangePos tmpAtkRangePos;
		m.Data = UnitAtkRangeMasterModel.Decode(rangePos, rangeFlagText, out tmpAtkRangePos);
		m.AtkRangePos = tmpAtkRangePos;
		return m;
	}

	static Regex removeTarget1 = new Regex("[^0-9;]");
	static Regex removeTarget2 = new Regex(";$");

	public static byte[,] Decode(string rangePosName, string rangeFlagText, out UnitAtkRangePos rp)
	{
		var pos = UnitAtkRangePos.GetByName(rangePosName, UnitAtkRangePos.Center);
		rp = pos;
		byte[,] results = null;
		if (pos == UnitAtkRangePos.Center) {
			results = Decode(rangeFlagText);
		} else {
			var orig = Decode(rangeFlagText);
			var w = orig.GetLength(1);
			var h = orig.GetLength(0);
			// The padded grid's middle cell sits next to the pattern on the side given by pos.v.
			// With pos.v (1,0) and a 3-wide pattern, the width is 7 and x0 is 4, so columns 4-6
			// border the middle column 3; pos.v (-1,0) fills columns 0-2 instead.
			var shift = new Vector2I(pos.v.x * w, pos.v.y * h);
			var w2 = w;
			var h2 = h;
			var x0 = 0;
			var y0 = 0;
			if (shift.x != 0) {
				w2 = 1 + Mathf.Abs(shift.x * 2);
				if (0 < shift.x) {
					x0 = 1 + w;
				}
			}
			if (shift.y != 0) {
				h2 = 1 + Mathf.Abs(shift.y * 2);
				if (0 < shift.y) {
					y0 = 1 + h;
				}
			}

			results = new byte[h2, w2];
			for (var y = 0; y < h; ++y) {
				for (var x = 0; x < w; ++x) {
					results[y0 + y, x0 + x] = orig[y, x];
				}
			}
		}

		IngameHelper.FlipX(results);
		return results;
	}

	public static string Encode(byte[,] src)
	{
		var sb = new StringBuilder();
		var h = src.GetLength(0);
		var w = src.GetLength(1);
		for (var y = 0; y < h; ++y) {
			for (var x = 0; x < w; ++x) {
				// Each row is written from its last column to its first, and ';' follows every
				// row, the last included.
				sb.Append(src[y, w - x - 1]);
			}
			sb.Append(";");
		}
		return sb.ToString();
	}

	static byte[,] Decode(string rangeFlagText)
	{
		var text = rangeFlagText;
		text = removeTarget1.Replace(text, string.Empty);
		text = removeTarget2.Replace(text, string.Empty);
		var lines = text.Split(new char[] { ';' });
		var h = lines.Length;
		var w = ListHelper.GetMax<string, int>(lines, line => line.Length);
		var bytes = new byte[h, w];
		for (var i = 0; i < h; ++i) {
			var line = lines[i];
			for (var j = 0; j < line.Length; ++j) {
				var c = line[j];
				// Any digit other than '0' marks a hit cell, stored as 1, and shorter rows keep
				// zeros at their ends; "010;111;" decodes to two rows of three.
				bytes[i, j] = (byte)(c == '0' ? 0 : 1);
			}
		}
		return bytes;
	}
}
