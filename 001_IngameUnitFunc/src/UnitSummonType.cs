/// <summary>
/// What a unit summon master row (summonsType) brings out: a unit, or a trap.
/// </summary>
public enum UnitSummonType
{
	Unit = 0,
	Trap = 1,
}
