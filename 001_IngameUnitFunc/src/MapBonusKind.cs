/// <summary>
/// What the bonus box at a floor's end holds.
/// </summary>
public enum MapBonusKind
{
	None,
	Item,
	Coin,
}
