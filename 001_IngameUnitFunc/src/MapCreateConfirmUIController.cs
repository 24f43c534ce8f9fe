using System;
using UnityEngine;

/// <summary>
/// The confirmation overlay before a map is made: what the making will do (from a base map or new,
/// with items, a pattern change, a reincarnation, the sake bonus) and its two prices. Coins can pay
/// while the map-making gauge is below its limit; gems always can. A map that comes out reincarnated
/// (from a base map that is, or with a rebirth item) has the reincarnation's prices, and coins pay for
/// it only when map_ReincarnateCoinEnable is on (and the gauge is below its limit when
/// map_ReincarnateCoinGaugeLink counts it there).
/// </summary>
public class MapCreateConfirmUIController : MonoBehaviour
{
	[SerializeField]
	private GameObject fromBaseMapObj;
	[SerializeField]
	private GameObject newMapObj;
	[SerializeField]
	private GameObject itemSelectedObj;
	[SerializeField]
	private GameObject changingObj;
	[SerializeField]
	private GameObject reincarnateObj;
	[SerializeField]
	private GameObject nihonshuTextObj;
	[SerializeField]
	private GameObject coinCostTextObj;
	[SerializeField]
	private GameObject gemCostTextObj;
	[SerializeField]
	private GameObject coinButtonObj;
	[SerializeField]
	private GameObject gemButtonObj;
	[SerializeField]
	private GameObject cancelButtonObj;

	/// <summary>
	/// hasBaseMap: made from a base map. nihonshu: the sake item's bonus rate (0 for none).
	/// whenGem and whenCoin pay with gems or coins; whenCancel goes back.
	/// </summary>
	public void Setup(bool hasBaseMap, bool isItemSelected, float nihonshu, bool isChanging, bool isReincarnate, Action whenGem, Action whenCoin, Action whenCancel)
	{
		SetActive(fromBaseMapObj, hasBaseMap);
		SetActive(newMapObj, !hasBaseMap);
		SetActive(itemSelectedObj, isItemSelected);
		SetActive(changingObj, isChanging);
		SetActive(reincarnateObj, isReincarnate);
		if (nihonshuTextObj != null)
		{
			nihonshuTextObj.SetActive(0f < nihonshu);
			AnyTextMeshController.GetOrAddComponent(nihonshuTextObj).Text = "x" + nihonshu.ToString("0.0#");
		}

		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		bool reincarnation = hasBaseMap && (isChanging || isReincarnate);
		if (coinCostTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(coinCostTextObj).Text = (reincarnation ? settings.map_ReincarnateCoinBase : settings.map_CreateCoinBase).ToString();
		}
		if (gemCostTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(gemCostTextObj).Text = (reincarnation ? settings.map_ReincarnateCost : settings.map_CreateCost).ToString();
		}

		bool belowGauge = SingletonMonoBehaviour<UserManager>.Instance.GetMapCreateCount() < settings.map_CreateGaugeLimit;
		bool canPayCoin = reincarnation ? settings.map_ReincarnateCoinEnable && (belowGauge || !settings.map_ReincarnateCoinGaugeLink) : belowGauge;
		SetButton(coinButtonObj, whenCoin);
		if (coinButtonObj != null)
		{
			GameObjectHelper.GetOrAddComponent<UIButtonGrayout>(coinButtonObj).Grayout(!canPayCoin);
		}
		SetButton(gemButtonObj, whenGem);
		SetButton(cancelButtonObj, whenCancel);
	}

	public void Hide()
	{
		if (this != null)
		{
			Destroy(gameObject);
		}
	}

	private static void SetActive(GameObject obj, bool active)
	{
		if (obj != null)
		{
			obj.SetActive(active);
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
