using UnityEngine;

/// <summary>
/// The first stage of the evolution effect: the unit and the materials of the chosen recipe (one
/// icon a material slot; unused slots are hidden).
/// </summary>
public class ScreenEffectEvolution01Controller : ScreenEffectController
{
	[SerializeField]
	private tk2dSprite unitSprite;
	[SerializeField]
	private PrefabInPrefab[] materialIconPrefabs;

	public void Setup(UnitMasterModel baseUnit, int recipeId)
	{
		SetUnitImage(unitSprite, baseUnit);

		var evolved = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit(baseUnit.id);
		var recipe = evolved != null ? evolved.GetEvoMaster(recipeId) : null;
		for (int i = 0; i < materialIconPrefabs.Length; i++)
		{
			bool used = recipe != null && recipe.HasEvoMaterial(i);
			materialIconPrefabs[i].gameObject.SetActive(used);
			if (used)
			{
				materialIconPrefabs[i].GetComponentFromChild<CommonIconController>().Setup(recipe.GetEvoMaterial(i), MaterialCount(recipe, i));
			}
		}
	}

	private static int MaterialCount(UnitEvoMasterModel recipe, int index)
	{
		switch (index)
		{
			case 0: return recipe.evoMaterialCount1;
			case 1: return recipe.evoMaterialCount2;
			case 2: return recipe.evoMaterialCount3;
			default: return recipe.evoMaterialCount4;
		}
	}
}
