/// <summary>
/// The dress side of the unit funcs.
/// </summary>
public static class UnitDressFunc
{
	/// <summary>
	/// How a dress's gain relates to the unit wearing it (UnitFuncConst.GainRelationType values):
	/// the turn end recomputes such a gain from the unit's current values.
	/// </summary>
	public enum RelationType
	{
		StrAttackSpeed = UnitFuncConst.GainRelationType.TargetAp,	// AP
		HpMax = UnitFuncConst.GainRelationType.TargetHpMax,	// HP（上限値）
	}
}
