/// <summary>
/// Tuning of the battle that depends on the party.
/// </summary>
public static class GameBalance
{
	/// <summary>
	/// Resource folder of the map objects (slots, boxes) matching the leader's element.
	/// </summary>
	public static string IngameMapObjectResourcePath(Types.ElementType attribute)
	{
		return "Prefabs/Scene/Ingame/MapObject/" + attribute.ToString();
	}
}
