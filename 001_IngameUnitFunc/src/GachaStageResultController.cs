/*
 * Shows a single gacha result unit with its rank sprite, its message text and its name, driven by
 * the "GachaStageResult" animation. Setup stores the end callback, which Skip and OnFinish later
 * invoke.
 */
using System;
using UnityEngine;

public class GachaStageResultController : MonoBehaviour
{
	[SerializeField] GameObject UnitParent;
	[SerializeField] tk2dSprite RankSprite;
	[SerializeField] IngameColorAnimController UnitColor;
	[SerializeField] TextMesh GachaMessage;
	[SerializeField] TextMesh GachaUnitName;

	Action whenEnd;
	/// <summary>
	/// Indexed by unit rarity, with an empty name at index 0; a rarity above 6 throws.
	/// </summary>
	readonly string[] _RankSpriteNames =
	{
		String.Empty,
		"scfx_gacha_30_e",
		"scfx_gacha_29_d",
		"scfx_gacha_28_c",
		"scfx_gacha_27_b",
		"scfx_gacha_26_a",
		"scfx_gacha_25_s",
	};

	/// <summary>
	/// Destroys any previously shown unit first, so repeated Setup calls keep one thumbnail.
	/// </summary>
	public void Setup(int unitId, Action _whenEnd)
	{
		whenEnd = _whenEnd;

		//  設定済みのUnit削除
		foreach (Transform _child in UnitParent.transform)
		{
			Destroy(_child.gameObject);
		}

		var _unit_master = SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(unitId);
		var _unit_thumbnail = UIFactory.CreateUnitThumbnail(_unit_master);
		_unit_thumbnail.transform.SetParent(UnitParent.transform);
		_unit_thumbnail.transform.ResetLocal();
		var _unit_gachascale = _unit_master.Img.GachaScale;
		// The offset is multiplied by GachaScale so that placement stays proportional to the scale
		// applied next.
		_unit_thumbnail.transform.SetLocalPositionXY(_unit_master.Img.GachaOffset * _unit_gachascale);
		_unit_thumbnail.transform.SetLocalScale(_unit_gachascale);
		// fxSortingLayerをMenu指定
		GameObjectHelper.SetSortingLayerRecursively(_unit_thumbnail.gameObject ,"Menu");
		RankSprite.SetSprite(_RankSpriteNames[_unit_master.rarity]);
		UnitColor.SetComponent(GameObjectHelper.GetComponent<tk2dSprite>(_unit_thumbnail.gameObject));
		GachaMessage.text = _unit_master.Text.text4.InsertReternForMultiLine (20);
 
		GachaUnitName.text = _unit_master.name;
	}

	public void Skip()
	{
		// The first Skip jumps the animation to 4 s; a Skip after that point ends the result
		// through whenEnd.
		if (GetComponent<Animation>()["GachaStageResult"].time > 4f)
		{
			Util.Invoke(whenEnd);
		}
		else
		{
			GetComponent<Animation>()["GachaStageResult"].time = 4f;
		}
	}

	public void OnFinish()
	{
		if (whenEnd != null) whenEnd();
	}

	public void OnResultLoop()
	{
		GetComponent<Animation>().Play("GachaStageResultLoop");
	}
}
