/*
 * Wraps a boss floor part master row with two constructors that defer to the base class.
 */
using UnityEngine;
using Types;

public class BossFloorPartMasterModel : BossFloorPartMasterBaseModel 
{
	// コンストラクタ
	public BossFloorPartMasterModel() { }

	// コンストラクタ
	public BossFloorPartMasterModel(BossFloorPartMasterBaseModel baseModel): base(baseModel) { }
}
