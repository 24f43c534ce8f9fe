/// <summary>
/// Codes of the unit masters under the names the master models use; the values are those of
/// UnitFuncConst and of the sides (1 player, 2 enemy).
/// </summary>
public static class GlobalVariables
{
	/// <summary>Which side a unit is on (IActor.SideId).</summary>
	public static class SideId
	{
		public const int PLAYER = 1;
		public const int ENEMY = 2;
	}

	/// <summary>Target bits of an action (atkRangeMask): a unit is a target when its SideId shares a bit.</summary>
	public static class SideFlag
	{
		public const int PLAYER = SideId.PLAYER;
		public const int ENEMY = SideId.ENEMY;
	}

	/// <summary>actTypeId of m_unit_funcs: a unit's action id * 10 + this.</summary>
	public static class ActionTypeId
	{
		public const int NORMAL = UnitFuncConst.ActionType.Normal;
		public const int SKILL = UnitFuncConst.ActionType.Skill;
	}

	public static class ActionFuncType
	{
		public const int ATTACK = UnitFuncConst.FuncType.Damage;
	}

	public static class GainRelationType
	{
		/// <summary>The gain is a percentage of the actor's parameter.</summary>
		public const int DEFAULT = UnitFuncConst.GainRelationType.AtkFactor;
	}

	public static class DisplayStartEffectType
	{
		public const int NONE = 0;
	}

	/// <summary>A 0/1 flag of the master data.</summary>
	public static class ValueFlag
	{
		public const int OFF = 0;
		public const int ON = 1;
	}

	public static class SubstitutionSlotCnt
	{
		/// <summary>Star fusion slots of a unit (Constants.UnitFusionSlotIndex.SLOT1 to SLOT8).</summary>
		public const int FUSION_UNIT_CNT_MAX = Constants.UnitFusionSlotIndex.SLOT8;
	}
}
