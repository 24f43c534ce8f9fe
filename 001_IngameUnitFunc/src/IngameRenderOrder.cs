/// <summary>
/// Sorting orders of world effects, taken from IngameLayerSortOrder. OverViewEffect is a second
/// spelling of OverviewEffect.
/// </summary>
public enum IngameRenderOrder
{
	Effect = IngameLayerSortOrder.UnitParticle,
	ShootingEffect = IngameLayerSortOrder.UnitParticle,
	OverviewEffect = IngameLayerSortOrder.DamageNumber,
	OverViewEffect = OverviewEffect,
}
