/// <summary>
/// Sound effects by screen; the ids are those of Defs.SoundId.
/// </summary>
public static class SoundSE
{
	public static class Ingame
	{
		/// <summary>
		/// The combo counter going up.
		/// </summary>
		public const int COMBO_UP = Defs.SoundId.SE_COMBO;
	}
}
