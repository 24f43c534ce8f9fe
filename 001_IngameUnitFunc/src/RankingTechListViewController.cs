/*
 * Lists the Techquest ranking menus for the latest and previous results, each opening a ranking
 * view set up with its own order array. AddListItem skips an entry when its text is empty or its
 * array is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingTechListViewController : MenuListBaseController
{
	public void AddListItem(int textId, RankingViewController.RankingOrder[] order, ref List<UniRx.Tuple<string, System.Action>> list)
	{
		//-- リスト表示テキスト.
		var text = TextHelper.Get(textId);
		if (text == string.Empty) {
			return;
		}
		//-- ランキング順序.
		if (order == null || order.Length <= 0) {
			return;
		}
		//-- リスト.
		list.Add(UniRx.Tuple.Create(text, (System.Action)(() => {
			navigation.PushView(MenuFactory.CreateRankingView, _obj => {
				(_obj as RankingViewController).Setup(order);
			});
		})));
	}

	protected override List<UniRx.Tuple<string, System.Action>> GetListItems()
	{
		var list = new List<UniRx.Tuple<string, System.Action>>();
		this.AddListItem(22050, RankingViewController.CreateTechquestlatestRankingOrders(), ref list);
		// CreateTechquestPrevRankingOrders returns an empty array when no Techquest has ended yet,
		// and this entry is then left out.
		this.AddListItem(22051, RankingViewController.CreateTechquestPrevRankingOrders(), ref list);
		return list;
	}

	protected override string GetMenuTitle()
	{
		return "tech_title_01";
	}
}
