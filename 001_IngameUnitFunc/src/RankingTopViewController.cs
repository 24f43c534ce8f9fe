/*
 * Top ranking menu with entries for the event, Techquest and map ranking lists. Each entry pushes
 * a common list view built for the controller type passed to AddListItem.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankingTopViewController : MenuListBaseController
{
	public void AddListItem<T>(int textId, ref List<UniRx.Tuple<string, System.Action>> list) where T : MenuListBaseController
	{
		//-- リスト表示テキスト.
		var text = TextHelper.Get(textId);
		// An entry is added only when its text lookup is non-empty.
		if (text != string.Empty) {
			list.Add(UniRx.Tuple.Create(text, (System.Action)(() => {
				navigation.PushView(MenuFactory.CreateCommonListView<T>, null);
			})));
		}
	}

	protected override List<UniRx.Tuple<string, System.Action>> GetListItems()
	{
		var list = new List<UniRx.Tuple<string, System.Action>>();
		this.AddListItem<RankingEventListViewController>(22047, ref list);
		this.AddListItem<RankingTechListViewController>(22048, ref list);
		this.AddListItem<RankingMapListViewController>(22049, ref list);
		return list;
	}
    protected override string GetMenuTitle()
	{
		return "map_title_05";
	}
}
