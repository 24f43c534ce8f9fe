/// <summary>
/// Named sound ids (m_sounds) for the growth and result animations, under the names their callers
/// use; each takes the Defs.SoundId of the same kind of sound (a gauge filling, a level up, the
/// tick of a rising count, a drum roll's end, the map generation sound).
/// </summary>
public partial class SoundManager
{
	public static class SEID
	{
		public const int INGAME_UI_UPGAUGE = Defs.SoundId.SE_SYS_UP_GAUGE;
		public const int INGAME_UI_UP_LVUP = Defs.SoundId.SE_UNIT_LEVELUP;
		public const int INGAME_UI_UP_POINT_1 = Defs.SoundId.SE_COUNT_NUMBER;
		public const int INGAME_UI_UP_GAUGE_CUT = Defs.SoundId.SE_DRUMROLL_B;
		public const int INGAME_UI_TERRAIN_OPEN = Defs.SoundId.SE_MAP_GENERATION;
	}

	public static class SEType
	{
		public const int RESULT_EXP_INCREASE = Defs.SoundId.SE_SYS_UP_GAUGE;
		public const int RESULT_EXP_LEVELUP = Defs.SoundId.SE_UNIT_LEVELUP;
		public const int RESULT_EXP_END = Defs.SoundId.SE_DRUMROLL_B;
		public const int RESULT_STAR_NUM_INCREASE = Defs.SoundId.SE_COUNT_NUMBER;
	}
}
