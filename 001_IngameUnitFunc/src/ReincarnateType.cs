/// <summary>
/// Rebirth kinds of a map pattern (MapPatternConstantMasterBaseModel.reincarnateType) and of the
/// rebirth items that fit it (funcVal of a MapReincarnate item).
/// </summary>
public enum ReincarnateType
{
	/// <summary>
	/// 0: a pattern without rebirth of its own; an item of this kind fits every map.
	/// </summary>
	Normal = 0,
}
