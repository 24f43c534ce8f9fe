/*
 * Builds the event menu from the events the master data currently shows, highest priority first.
 * Each item stores its event id in QuestSelect.selectEventDetail and pushes the event detail view,
 * which reads that id when it is created.
 */
using System;
using System.Collections.Generic;

public class EventListViewController : MenuListBaseController
{
	protected override List<UniRx.Tuple<string, Action>> GetListItems()
	{
		List<EventDetailMasterModel> eventDetailsShowNow = SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsShowNow();
		// y - x sorts in descending order, so priorities 2 and 5 come out as 5 then 2.
		eventDetailsShowNow.Sort((EventDetailMasterModel x, EventDetailMasterModel y) => y.priority - x.priority);
		return ListHelper.Map(eventDetailsShowNow, delegate(EventDetailMasterModel detail)
		{
			EventDetailMasterModel detail2 = detail;
			return new UniRx.Tuple<string, Action>(detail.title, delegate
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectEventDetail = detail2.id;
				navigation.PushView(MenuFactory.CreateEventDetailView);
			});
		});
	}

	protected override string GetMenuTitle()
	{
		return "menu_sub_title_event_01";
	}
}
