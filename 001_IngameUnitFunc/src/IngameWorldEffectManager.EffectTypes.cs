/// <summary>
/// Effect master ids that the scene creates by name.
/// </summary>
public partial class IngameWorldEffectManager
{
	/// <summary>
	/// Effects drawn in the world, with CreateWorldEffect.
	/// </summary>
	public enum EnType_WorldEffect
	{
		/// <summary>
		/// The screen darkening behind a unit's skill. Its id sits just before the cut-in's.
		/// </summary>
		SAct = Defs.EffectId.Cutin - 1,
		/// <summary>
		/// A unit appearing on the field, as for a mimic or a summon.
		/// </summary>
		Spawn = 95,
	}

	/// <summary>
	/// Effects drawn on the HUD, with CreateUI_Effect. A boss drops the largest coin and exp.
	/// </summary>
	public enum EnType_UIEffect
	{
		Cutin = Defs.EffectId.Cutin,
		GetCoinBoss = Defs.EffectId.Coin01,
		GetExpBoss = Defs.EffectId.Exp01,
	}
}
