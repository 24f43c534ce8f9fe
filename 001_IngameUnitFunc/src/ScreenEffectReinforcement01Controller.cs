using UnityEngine;

/// <summary>
/// The first stage of the reinforcement (compound) effect: the unit, and its material units
/// flying into it (one sprite a material slot; unused slots are hidden).
/// </summary>
public class ScreenEffectReinforcement01Controller : ScreenEffectController
{
	[SerializeField]
	private tk2dSprite unitSprite;
	[SerializeField]
	private tk2dSprite[] materialSprites;

	public void Setup(PlayerUnitModel unit, PlayerUnitModel[] materialUnits)
	{
		SetUnitImage(unitSprite, unit.Master);
		for (int i = 0; i < materialSprites.Length; i++)
		{
			bool used = i < materialUnits.Length;
			materialSprites[i].gameObject.SetActive(used);
			if (used)
			{
				SetUnitImage(materialSprites[i], materialUnits[i].Master);
			}
		}
	}
}
