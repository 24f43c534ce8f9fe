using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The row of unit panels on the in-game HUD, one UIUnit2BaseController per unit of the player's
/// group, laid out in formation order. Tapping a panel asks the HUD for that unit's menu.
/// </summary>
public class IngameUIUnitGroupController : MonoBehaviour
{
	[SerializeField]
	UIUnit2BaseController uiUnitPrefab;

	/// <summary>
	/// Distance between two panels, left to right in formation order.
	/// </summary>
	[SerializeField]
	float unitSpace = 124f;

	public IngameHudController hud;

	List<UIUnit2BaseController> uiUnits = new List<UIUnit2BaseController>();

	/// <summary>
	/// Rebuilds the panels for the group's first form; earlier panels are destroyed.
	/// </summary>
	public void Setup(IngameUnitGroup group)
	{
		foreach (var old in this.uiUnits)
		{
			Destroy(old.gameObject);
		}
		this.uiUnits.Clear();

		foreach (var unit in group.firstForm)
		{
			var uiUnit = GameObjectHelper.Instantiate<UIUnit2BaseController>(this.uiUnitPrefab);
			uiUnit.transform.parent = this.transform;
			uiUnit.transform.localPosition = Vector3.zero;
			uiUnit.Setup(unit);
			var target = uiUnit;
			uiUnit.UITouch.onClick += () => this.OnTapUnit(target);
			this.uiUnits.Add(uiUnit);
		}

		this.SetFormation(group);
		this.Reflesh(group);
	}

	void OnTapUnit(UIUnit2BaseController uiUnit)
	{
		if (!uiUnit.isEnableTap || this.hud == null)
		{
			return;
		}
		this.hud.AddRequestIfUnbusy(new IngameUIRequest.ShowUnitMenu(uiUnit.stageUnitId));
	}

	/// <summary>
	/// The panel of the unit with this stage piece id, or null.
	/// </summary>
	public UIUnit2BaseController GetUIUnit(int stagePieceId)
	{
		return this.uiUnits.Find(u => u.stageUnitId == stagePieceId);
	}

	public void EachUIUnits(Action<UIUnit2BaseController> action)
	{
		foreach (var uiUnit in this.uiUnits)
		{
			action(uiUnit);
		}
	}

	public void SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags flags, bool isEnable)
	{
		foreach (var uiUnit in this.uiUnits)
		{
			if (uiUnit.uiEnable != null)
			{
				uiUnit.uiEnable.SetEnable(flags, isEnable);
			}
		}
	}

	/// <summary>
	/// Puts every panel's numbers and marks in step with its unit, without gauge effects.
	/// </summary>
	public void Reflesh(IngameUnitGroup group)
	{
		foreach (var unit in group.firstForm)
		{
			var uiUnit = this.GetUIUnit(unit.StagePieceId);
			if (uiUnit != null)
			{
				uiUnit.Reflesh(unit, false);
			}
		}
	}

	/// <summary>
	/// Orders the panels as the group stands now, leader first, and moves each to its home.
	/// </summary>
	public void SetFormation(IngameUnitGroup group)
	{
		for (int i = 0; i < group.units.Count; i++)
		{
			var uiUnit = this.GetUIUnit(group.units[i].StagePieceId);
			if (uiUnit == null)
			{
				continue;
			}
			uiUnit.ingroupIndex = i;
			uiUnit.HomeLocalPosition = new Vector3(i * this.unitSpace, 0, 0);
			uiUnit.transform.localPosition = uiUnit.HomeLocalPosition;
		}
	}
}
