/// <summary>
/// Effects shown on a unit by kind (effect ids of Defs.EffectId).
/// </summary>
public enum UnitEffectKind
{
	/// <summary>Damage that came to nothing: shown as the miss effect.</summary>
	GUARD = Defs.EffectId.Miss,
}
