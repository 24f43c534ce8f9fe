/*
 * Wraps a boss floor land master row; both constructors only forward to the base class.
 */
using UnityEngine;
using Types;

public class BossFloorLandMasterModel : BossFloorLandMasterBaseModel 
{
	// コンストラクタ
	public BossFloorLandMasterModel() { }

	// コンストラクタ
	public BossFloorLandMasterModel(BossFloorLandMasterBaseModel baseModel): base(baseModel) { }
}
