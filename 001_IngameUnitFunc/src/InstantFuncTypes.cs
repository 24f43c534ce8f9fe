/// <summary>
/// Func types (UnitFuncConst.FuncType ids without a name there) whose targets are taken when the
/// func fires, from a range of grids or from the actor's group, so they may find none: such a func
/// spends no AP when its range is empty.
/// </summary>
public static class InstantFuncTypes
{
	public const int GridAll = 11;
	public const int Dummy1 = 12;
	public const int GroupMember = 13;
}
