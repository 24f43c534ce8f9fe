/// <summary>
/// Colour layers of a unit body (IngameUnitViewController.BodyColor) by the screen that tints
/// them.
/// </summary>
public static class IngameColorController
{
	public static class EnType
	{
		/// <summary>
		/// The pulse on the units a skill menu is choosing for.
		/// </summary>
		public const int Ingame_SkillMenu = IngameUnitViewController.BodyColorLayers.SkillFocus;
	}
}
