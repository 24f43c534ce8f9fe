/// <summary>
/// Tuning of the battle that depends on the party.
/// </summary>
public static class GameBalance
{
	/// <summary>
	/// Resource folder of the map objects (slots, boxes) of the leader, by its unit id.
	/// </summary>
	public static string IngameMapObjectResourcePath(int attribute)
	{
		return "Prefabs/Scene/Ingame/MapObject/" + attribute;
	}
}
