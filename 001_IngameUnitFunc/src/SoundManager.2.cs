/// <summary>
/// Named sound ids (m_sounds) for the growth and result animations. Each name takes the id that
/// the same kind of sound plays with elsewhere in the game: 3007 a gauge filling, 3086 a level up,
/// 3091 the tick of a rising count, 3118 the ring of an opening effect, 3126 the end of a run.
/// </summary>
public partial class SoundManager
{
	public static class SEID
	{
		public const int INGAME_UI_UPGAUGE = 3007;
		public const int INGAME_UI_UP_LVUP = 3086;
		public const int INGAME_UI_UP_POINT_1 = 3091;
		public const int INGAME_UI_UP_GAUGE_CUT = 3126;
		public const int INGAME_UI_TERRAIN_OPEN = 3118;
	}

	public static class SEType
	{
		public const int RESULT_EXP_INCREASE = 3007;
		public const int RESULT_EXP_LEVELUP = 3086;
		public const int RESULT_EXP_END = 3126;
		public const int RESULT_STAR_NUM_INCREASE = 3091;
	}
}
