/// <summary>
/// Gacha state kept across the gacha screens, held by GameRuleManager.
/// </summary>
public class GachaResultManager
{
	/// <summary>
	/// Banner the gacha list opens at; 0 opens the default banner.
	/// </summary>
	public int StartBannerId { get; set; }
}
