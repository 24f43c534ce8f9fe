/*
 * Fills trader name slots, in list order, with names looked up by trader id in the trader master
 * table.
 */
using UnityEngine;

public class MapDetailListTradersController : MonoBehaviour
{
	[SerializeField]
	TextMesh[] traderNames;

	public void Setup(PlayerMapModel model)
	{
		for (int i = 0; i < model.param.traders.Length; i++)
		{
			var traderId = model.param.traders[i];
			traderNames[i].text = SingletonMonoBehaviour<MasterManager>.Instance.MapItemTraderMasters[traderId].name;
		}
	}
}
