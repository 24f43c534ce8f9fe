using System;
using UnityEngine;

/// <summary>
/// The overlay of the unit sell screen: how many units can be sold, how many are picked (out of the
/// most that can be picked at once) and their price, with the sell and clear buttons. The sell
/// button is grayed while nothing is picked.
/// </summary>
public class UnitSellUIController : MonoBehaviour
{
	[SerializeField]
	private GameObject unitCountTextObj;
	[SerializeField]
	private GameObject selectCountTextObj;
	[SerializeField]
	private GameObject priceTextObj;
	[SerializeField]
	private GameObject sellButtonObj;
	[SerializeField]
	private GameObject clearButtonObj;

	public void Setup(int unitCount, Action whenSell, Action whenClear)
	{
		SetButton(sellButtonObj, whenSell);
		SetButton(clearButtonObj, whenClear);
		Refresh(unitCount);
	}

	/// <summary>
	/// After a sale: the new count of sellable units, and nothing picked.
	/// </summary>
	public void Refresh(int unitCount)
	{
		AnyTextMeshController.GetOrAddComponent(unitCountTextObj).Text = unitCount.ToString();
		SetSelectCount(0);
		SetPrice(0);
	}

	public void SetSelectCount(int count)
	{
		AnyTextMeshController.GetOrAddComponent(selectCountTextObj).Text = count + "/" + Constants.UNIT_COMPOUND_SELECT_MAX;
		if (sellButtonObj != null)
		{
			GameObjectHelper.GetOrAddComponent<UIButtonGrayout>(sellButtonObj).Grayout(count <= 0);
		}
	}

	public void SetPrice(int price)
	{
		AnyTextMeshController.GetOrAddComponent(priceTextObj).Text = price.ToString();
	}

	public void Hide()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}

	private static void SetButton(GameObject buttonObj, Action action)
	{
		if (buttonObj == null)
		{
			return;
		}
		var touch = buttonObj.GetComponent<UITouchController>();
		if (touch != null)
		{
			touch.onClick = () => Util.Invoke(action);
		}
	}
}
