/*
 * Plain enemy unit piece. Setup looks up the unit master by id, applies its level data, copies
 * side, drop and focus settings from the enemy entry, and then sets up the AI. Write also stores
 * the enemy level.
 */
using UnityEngine;

public class IngameEnemyUnitPieceController : IngameUnitPieceController
{
	public void Setup(PlayerUnitModel unit, int _sideId, EnemyUnitModel enemy)
	{
		BunitMasterModel bunit = SingletonMonoBehaviour<UnitManager>.Instance.BunitMasters.GetOrNullWithAssert(unit.unitId);
		IUnitWithLvModel unitWithLv = bunit.GetWithLv(unit.level);
		Setup(unitWithLv);

		SideId = _sideId;
		DropId = enemy.dropId;
		DropCount = enemy.dropCount;
		IsNeedFocus = enemy.isNeedFocus;
		unitAI.Setup(this);
	}
	#region Write / Read
	public void Write(IngameProgress.EnemyUnitPiece piece)
	{
		base.Write(piece);
		piece.enemyLv = unitWithLv.Lv;
	}

	public void Read(IngameProgress.EnemyUnitPiece piece)
	{
		base.Read(piece);
	}
	#endregion
}
