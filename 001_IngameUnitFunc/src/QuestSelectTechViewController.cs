/*
 * Lists tech quest blocks as banners 150 apart and opens the tech quest detail view for the chosen
 * one, after storing its id and the active quest's first sector in the shared model. The ranking
 * button handler is attached in Awake, and the banners are built in OnCreate from the quest list
 * stored by the quest-type selection view.
 */
using UnityEngine;
using System;

using QuestSelect;

/// <summary>
/// クエスト選択（技巧）ビューコントローラクラス
/// </summary>
public class QuestSelectTechViewController : MenuViewController
{
	int bannerSize = 150;

	[SerializeField]
	GameObject content;

	[SerializeField]
	tk2dUIScrollableArea area;

	[SerializeField]
	GameObject rankingBtnObj;        // ランキングボタンオブジェクト
	UITouchController rankingBtn;

	void Awake()
	{
		rankingBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(rankingBtnObj);
		rankingBtn.onClick += TriggerRanking;
	}

	#region MenuControllerBase methods
	public override void OnCreate()
	{
		base.OnCreate();
		CreateList(GameRuleManager.Instance.QuestSelect.questList);
	}

	/// <summary>
	/// アクティブ時イベント
	/// </summary>
	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(whenFinished);
	}

	/// <summary>
	/// 非アクティブ時イベント
	/// </summary>
	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	#endregion
	void CreateList(QuestList.BlockModel[] list)
	{
		int position = 0;

		foreach(QuestList.BlockModel model in list)
			{
				UIFactory.CreateQuestTechBanner(content, model, position, whenSelect);
				position += bannerSize;
			}

		area.ContentLength = Mathf.Max(0, position);
	}

	void whenSelect(int id)
	{
		GameRuleManager.Instance.QuestSelect.selectQuest = id;
		// sectors[0] assumes the active quest has at least one sector; an empty array throws.
		GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0];

		navigation.PushView(MenuFactory.CreateQuestDetailTechView);
	}

	void TriggerRanking()
	{
		// The setup callback is empty, because the ranking select view builds its own orders when
		// activated.
		navigation.PushView(
			MenuFactory.CreateQuestSelectTechRankingSelectView,
			obj =>
			{
			}
		);
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("tech_title_01", TriggerBack, -10f);
	}
}
