/*
 * Builds the event ranking menu from the events shown now: each event with rankings becomes an
 * entry that opens a ranking view for that event's ranking ids.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RankingEventListViewController : MenuListBaseController
{
	protected override List<UniRx.Tuple<string, Action>> GetListItems()
	{
		var notices = SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsShowNow();
		// Descending by priority, so higher-priority events come first.
		notices.Sort( (x, y) => (y.priority - x.priority));

		return notices.Collect(detail => {
			if (detail.rankings != string.Empty) {
				return UniRx.Tuple.Create(detail.title, (Action)(() => {
					navigation.PushView(MenuFactory.CreateRankingView, _obj => {
						var rankings = detail.RankingIds;
						var cursor = ListHelper.GetMinItem(rankings, value => value);
						var orders = RankingViewController.CreateEventRankingOrders(rankings);
						(_obj as RankingViewController).Setup(orders, cursor);
					});
				}));
			}
			// An event with an empty rankings string yields null here instead of an entry.
			return null;
		});
	}

	protected override string GetMenuTitle()
	{
		return "menu_sub_title_event_01";
	}
}
