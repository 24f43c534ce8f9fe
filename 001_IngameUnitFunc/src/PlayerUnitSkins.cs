using System;

/// <summary>
/// The skins a player holds for one unit, the value type of the gacha result screens' serializable
/// unit-id dictionary.
/// </summary>
[Serializable]
public class PlayerUnitSkins
{
}
