/// <summary>
/// Names for the layers of a unit body's IngameLayeredColor (IngameUnitViewController.BodyColor),
/// for effects that tint a unit for a while without touching its base colour.
/// </summary>
public static class UnitColorController
{
	public enum LayerType
	{
		/// <summary>
		/// A passing colour, such as the fade into a changed element's colour.
		/// </summary>
		TMP = IngameUnitViewController.BodyColorLayers.ElemChange,
		/// <summary>
		/// An effect's colour over everything but damage, such as a summoned unit fading in.
		/// </summary>
		EFF_2 = IngameUnitViewController.BodyColorLayers.SkillFocus,
	}
}
