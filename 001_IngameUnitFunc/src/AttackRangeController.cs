/*
 * Draws an attack range on a fixed 5×5 grid of cell sprites, indexed x + y·5, so cells needs 25
 * entries. Setup draws one master range and offsets the whole grid. SetupGroup clears the grid and
 * merges the cells hit by several ranges around the center cell (2,2).
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackRangeController : MonoBehaviour {
	private const int CellWidth = 5;
	private const int CellHeight = 5;
	private static readonly Vector2I Center = new Vector2I(2, 2);
	
	[SerializeField]
	private GameObject[] cells;
	private tk2dSprite[] sprites;

	[SerializeField]
	private GameObject selfObj;

	public void Setup(UnitAtkRangeMasterModel attackRange, bool hasFilter)
	{
		// オフセット 1ピクセル = 17.5
		Vector2I mastOffset = attackRange.AtkRangePos.v * 2;
		// Each offset unit moves the grid 17.5·2 = 35 units after doubling, e.g. AtkRangePos (1,0)
		// gives mastOffset (2,0) and x = 70.
		selfObj.transform.localPosition = 
			new Vector3(mastOffset.x * 17.5f * 2f, mastOffset.y * 17.5f * 2f, -0.2f);

		// Data is indexed [row, column]. Dimension 1 is the width and dimension 0 is the height.
		int width = attackRange.Data.GetLength(1);
		int height = attackRange.Data.GetLength(0);
		int offsetX = (CellWidth - width) / 2;
		// Width 3 gives offsetX (5-3)/2 = 1. When mastOffset.y is 0 or less the rows are centered
		// the same way. Otherwise height 3 gives offsetY -1, so grid row y shows data row y+1 and
		// data row 0 is dropped.
		int offsetY = 0 >= mastOffset.y ? (CellHeight - height) / 2 : -height / 2;

		for (int y = 0; y < CellHeight; y++) {
			for (int x = 0; x < CellWidth; x++) {
				int index = x + y * CellWidth;
				var sprite = cells[index].GetComponent<tk2dSprite>();

				// Grid cells outside the shifted data, and data cells that are not 1, get the
				// empty sprite.
				if (0 <= y - offsetY && y - offsetY < height && 0 <= x - offsetX && x - offsetX < width) {
					if (attackRange.Data[y - offsetY, x - offsetX] == 1) {
						if (hasFilter) sprite.SetSprite("unit_details_icon_05_02");
						else sprite.SetSprite("unit_details_icon_05_01");
					} else {
						sprite.SetSprite("unit_details_icon_05_03");
					}
				} else {
					sprite.SetSprite("unit_details_icon_05_03");
				}
			}
		}
	}

	public void SetupGroup(IEnumerable<UnitAtkRangeMasterModel> attackRanges) {
		selfObj.transform.localPosition = new Vector3(0, 0, -0.2f);

		if (sprites == null) {
			// 取得
			sprites = new tk2dSprite[cells.Length];
			for (int i = 0; i < sprites.Length; i++) {
				sprites[i] = GameObjectHelper.GetComponent<tk2dSprite>(cells[i]);
			}
		}
		foreach (tk2dSprite sprite in sprites) {
			sprite.SetSprite("unit_details_icon_05_03");
		}

		foreach (UnitAtkRangeMasterModel attackRange in attackRanges) {
			// Hits are asked for from a 1×1 area at the origin, facing up. Their positions are
			// relative to the unit, so adding Center maps them onto the grid, e.g. (0,1) becomes
			// (2,3), which is index 17.
			IList<UnitAtkRangeCell> hits = attackRange.GetCells(new RectI(0, 0, 1, 1), Vector2I.up);
            for(int i=0; i<hits.Count; i++) {
                UnitAtkRangeCell hit = hits[i];
                var pos = hit.Pos + Center;
				// Hits that fall off the 5×5 grid are skipped. Cells hit by more than one range
				// are simply marked again.
				if (0 <= pos.x && pos.x < CellWidth && 0 <= pos.y && pos.y < CellHeight) {
					int index = pos.x + pos.y * CellWidth;
					sprites[index].SetSprite("unit_details_icon_05_01");
				}
			}
		}
	}
}
