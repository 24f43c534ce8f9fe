/// <summary>
/// Holds the coin, items and evolved unit of an evolve result.
/// </summary>
public class UnitEvolveResultModel : WWWModel
{
	// Fields
	public int coin;

	public UserItemModel[] items;

	public PlayerUnitBaseModel unit;
}
