/// <summary>
/// Sorting orders of world effects, taken from IngameLayerSortOrder.
/// </summary>
public enum IngameRenderOrder
{
	Effect = IngameLayerSortOrder.UnitParticle,
	ShootingEffect = IngameLayerSortOrder.UnitParticle,
	OverViewEffect = IngameLayerSortOrder.DamageNumber,
}
