/*
 * Lists the two map ranking menus, play count and then score, each opening a ranking view set up
 * with its own order array. AddListItem drops an entry when its text lookup is empty or its order
 * array is null or empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingMapListViewController : MenuListBaseController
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
		// Entries appear in the order of these calls.
		this.AddListItem(22052, RankingViewController.CreateMapPlayCountOrders(), ref list);
		this.AddListItem(22053, RankingViewController.CreateMapScoreOrders(), ref list);
		return list;
	}

	protected override string GetMenuTitle()
	{
		return "map_title_08";
	}
}
