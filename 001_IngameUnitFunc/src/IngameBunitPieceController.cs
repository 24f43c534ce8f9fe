/*
 * Boss variant of the unit piece that keeps its master record in Bunit. Setup applies the level
 * data, copies side, drop and focus settings, and marks the piece as a boss before setting up its
 * AI. Read takes the drop values from saved progress.
 */
using UnityEngine;

public class IngameBunitPieceController : IngameUnitPieceController
{
	public BunitMasterModel Bunit { get; private set; }

	#region Setup
	public void Setup(PlayerUnitModel unit, int _sideId, EnemyUnitModel enemy)
	{
		Bunit = SingletonMonoBehaviour<UnitManager>.Instance.BunitMasters.GetOrNullWithAssert(unit.unitId);
		Setup(Bunit.GetWithLv(unit.level));

		SideId = _sideId;
		DropId = enemy.dropId;
		DropCount = enemy.dropCount;
		IsNeedFocus = enemy.isNeedFocus;
		IsBoss = true;
		unitAI.Setup(this);
	}
	#endregion
	#region Write / Read
	public void Read(IngameProgress.EnemyUnitPiece piece)
	{
		base.Read(piece);
		//Writeとの相違 以下はIngameProgressのものを使用する。
		this.DropId = piece.dropId;
		this.DropCount = piece.dropCount;
	}
	#endregion

}
