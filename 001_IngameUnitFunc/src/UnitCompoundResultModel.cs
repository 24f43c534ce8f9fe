/// <summary>
/// Holds the bonus, coin, exp and lv values of a compound result.
/// </summary>
public class UnitCompoundResultModel : WWWModel
{
	// Fields
	public int bonus;

	public int coin;

	public int exp;

	public int lv;
}
