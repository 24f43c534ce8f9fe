using UnityEngine;

/// <summary>
/// The fusion effect: the base unit and the material unit that melts into it.
/// </summary>
public class ScreenEffectFusionController : ScreenEffectController
{
	[SerializeField]
	private tk2dSprite baseUnitSprite;
	[SerializeField]
	private tk2dSprite materialUnitSprite;

	public void Setup(UnitMasterModel baseUnit, UnitMasterModel materialUnit)
	{
		SetUnitImage(baseUnitSprite, baseUnit);
		SetUnitImage(materialUnitSprite, materialUnit);
	}
}
