/// <summary>
/// In-game constants the battle names under IngameConst. The values are those of UnitFuncConst,
/// GlobalVariables and IngameLayerSortOrder; this class only gives them the names its callers use.
/// </summary>
public static class IngameConst
{
	/// <summary>
	/// The player's side; IngamePieceController.IsPlayerSide tests SideId against 1.
	/// </summary>
	public const int SIDE_ID_ALLY = GlobalVariables.SideId.PLAYER;

	/// <summary>
	/// UnitFuncConst and its nested kinds, reached as IngameConst.UnitFuncConst.
	/// </summary>
	public class UnitFuncConst : global::UnitFuncConst { }

	/// <summary>
	/// UnitFuncConst.GainRelationType under the names BaseUnitFunc uses.
	/// </summary>
	public static class GainRelationType
	{
		public const int NONE = global::UnitFuncConst.GainRelationType.None;
		public const int ATK = global::UnitFuncConst.GainRelationType.AtkFactor;
		public const int SPECIFIED = global::UnitFuncConst.GainRelationType.Fixed;
		public const int ENEMY = global::UnitFuncConst.GainRelationType.TargetXMax;
		public const int ENEMY_ATK = global::UnitFuncConst.GainRelationType.TargetAtk;
		public const int ENEMY_DFS = global::UnitFuncConst.GainRelationType.TargetDfs;
		public const int ENEMY_AP = global::UnitFuncConst.GainRelationType.TargetAp;
		public const int ENEMY_HP_2 = global::UnitFuncConst.GainRelationType.TargetHpMax;
		public const int ENEMY_AP_MAX = global::UnitFuncConst.GainRelationType.TargetApMax;
		public const int ENEMY_HP = global::UnitFuncConst.GainRelationType.TargetHp;
		public const int PRM_RAND = global::UnitFuncConst.GainRelationType.RandomGain;
	}

	/// <summary>
	/// Sorting orders (and z offsets under the screen effect anchor) of in-game effects and HUD
	/// parts, taken from IngameLayerSortOrder.
	/// </summary>
	public static class Layers
	{
		public const int Effect = IngameLayerSortOrder.UnitParticle;
		public const int HudLogMsg = IngameLayerSortOrder.AttackMarker;
		public const int Hud = IngameLayerSortOrder.HpGauge;
		public const int HudMessage = IngameLayerSortOrder.DressText;
	}
}
