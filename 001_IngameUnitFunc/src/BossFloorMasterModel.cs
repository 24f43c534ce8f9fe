/*
 * Wraps a boss floor master row, adding only constructors that forward to the base.
 */
using UnityEngine;
using Types;

public class BossFloorMasterModel : BossFloorMasterBaseModel 
{
	// コンストラクタ
	public BossFloorMasterModel() { }

	// コンストラクタ
	public BossFloorMasterModel(BossFloorMasterBaseModel baseModel): base(baseModel) { }
}
