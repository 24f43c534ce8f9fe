using UnityEngine;

/// <summary>
/// The last stage of the evolution effect: the evolved unit appears.
/// </summary>
public class ScreenEffectEvolution03Controller : ScreenEffectController
{
	[SerializeField]
	private tk2dSprite unitSprite;

	public void Setup(UnitMasterModel evolvedUnit)
	{
		SetUnitImage(unitSprite, evolvedUnit);
	}
}
