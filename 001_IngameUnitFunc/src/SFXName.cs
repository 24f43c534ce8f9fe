/// <summary>
/// Sound effects of the in-game pick-up effects, by what they sound like; the ids are those of
/// Defs.SoundId.
/// </summary>
public static class SFXName
{
	/// <summary>
	/// An item, coin or exp drop popping out.
	/// </summary>
	public const int Ingame_PopRing = Defs.SoundId.SE_DROP_ITEM;

	/// <summary>
	/// A drop arriving at its counter on the HUD.
	/// </summary>
	public const int Ingame_GoldGet = Defs.SoundId.SE_GET_ITEM;
}
