/*
 * Shows event quest blocks as a vertical list of banners and, when a banner is chosen, records it
 * as the selected quest and opens the event quest detail view. The banners and the event-detail
 * button are built once, on the first activation, from the quest list already stored in the shared
 * quest-selection model. The button appears only when the setting allows it and a currently shown
 * event detail carries the quest-open flag.
 */
using UnityEngine;
using System;

/// <summary>
/// クエスト選択（イベント）ビューコントローラクラス
/// </summary>
public class QuestSelectEventViewController : MenuViewController
{
	//-------- Constant --------
	int bannerSize = 150;

	//-------- Field --------
	[SerializeField]
	GameObject content;

	[SerializeField]
	tk2dUIScrollableArea area;

	[SerializeField]
	GameObject detailObj;
	UITouchController detailTouch;

	bool init;

	//-------- Method --------
	#region MenuControllerBase methods
	/// <summary>
	/// アクティブ時イベント
	/// </summary>
	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(whenFinished);

		// The init flag keeps the banners and the click handler from being added again each time
		// the view is reactivated.
		if (!init)
			{
				CreateList(GameRuleManager.Instance.QuestSelect.questList);

				if (SettingManager.Instance.Settings.root_EtcEventPageActive)
					{
						var details = MasterManager.Instance.GetEventDetailsShowNow();
						// Bitwise test: a detail counts when its eventType includes the
						// EventQuestOpen flag, possibly alongside other flags.
						bool isShowDetail = details.FindIndex(e => (e.eventType & EventRewardUIModel.EventType.EventQuestOpen) != 0) >= 0;

						detailObj.SetActive(isShowDetail);

						GameObjectHelper.GetComponent(detailObj, out detailTouch);
						detailTouch.onClick += () =>
						{
							navigation.PushView(MenuFactory.CreateEventListView);
						};
					}
				else
					{
						detailObj.SetActive(false);
					}

				init = true;
			}
	}

	/// <summary>
	/// 非アクティブ時イベント
	/// </summary>
	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	#endregion

	/// <summary>
	/// 探索エリアのリストを作成する
	/// </summary>
	void CreateList(QuestList.BlockModel[] list)
	{
		int position = 0;

		foreach(QuestList.BlockModel model in list)
			{
				UIFactory.CreateQuestEventBanner(content, model, position, whenSelect);
				position += bannerSize;
			}

		// Banners are spaced 150 apart, so three blocks end at 450, which becomes the scroll
		// length; an empty list gives 0.
		area.ContentLength = Mathf.Max(0, position);
	}

	void whenSelect(int id)
	{
		GameRuleManager.Instance.QuestSelect.selectQuest = id;
		GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0];

		navigation.PushView(MenuFactory.CreateQuestDetailEventView);
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("event_icon_01", TriggerBack, -10f);
	}
}
