/*
 * Offers two buttons that open the ranking view for either the latest or the previous tech quest
 * ranking. Click handlers are attached once in OnCreate, while the ranking orders are rebuilt on
 * every activation and kept in fields so the handlers pass the current orders to the pushed
 * ranking view.
 */
using UnityEngine;
using System;

/// <summary>
/// クエスト選択（技巧ランキング選択）ビューコントローラクラス
/// </summary>
public class QuestSelectTechRankingSelectViewContoller : MenuViewController
{
	[SerializeField]
	GameObject latestRankingBtnObj;        // 最新の技巧ランキングボタンオブジェクト

	[SerializeField]
	GameObject prevRankingBtnObj;        // 前回の技巧ランキングボタンオブジェクト


	RankingViewController.RankingOrder[] latestRankingOrders;		// 最新ランキング順序
	RankingViewController.RankingOrder[] prevRankingOrders;			// 前回ランキング順序

	#region override methods
	public override void OnCreate()
	{
		base.OnCreate();

		GameObjectHelper.GetComponentWithAssert<UITouchController>(latestRankingBtnObj).onClick += TriggerLatestRanking;
		GameObjectHelper.GetComponentWithAssert<UITouchController>(prevRankingBtnObj).onClick += TriggerPrevRanking;
	}

	public override void OnActivated(Action whenFinished)
	{
		latestRankingOrders = RankingViewController.CreateTechquestlatestRankingOrders();
		// A button is grayed out when its orders are null or empty, and the check is repeated on
		// each activation because the orders are recreated.
		GameObjectHelper.GetComponentWithAssert<UIButtonGrayout>(latestRankingBtnObj).Grayout(latestRankingOrders.IsNullOrEmpty());

		prevRankingOrders = RankingViewController.CreateTechquestPrevRankingOrders();
		GameObjectHelper.GetComponentWithAssert<UIButtonGrayout>(prevRankingBtnObj).Grayout(prevRankingOrders.IsNullOrEmpty());

		base.OnActivated(() => {
			Util.Invoke(whenFinished);
		});
	}

	public override void OnDeactivated(Action _onDeactivatedComplete)
	{
		base.OnDeactivated(() => {
			Util.Invoke(_onDeactivatedComplete);
		});
	}
	#endregion

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("map_title_05", TriggerBack, -10f);
	}

	/// <summary>
	/// 最新ランキング表示
	/// </summary>
	void TriggerLatestRanking()
	{
		// The setup callback hands the ranking view the stored orders and the canvas index for the
		// latest ranking; the previous-ranking handler below does the same with its own pair.
		navigation.PushView(MenuFactory.CreateRankingView, (obj) => {
			(obj as RankingViewController).Setup(latestRankingOrders, ViewCanvasIndex.techRankingLatest
			);
		});
	}
	/// <summary>
	/// 前回ランキング表示
	/// </summary>
	void TriggerPrevRanking()
	{
		navigation.PushView(MenuFactory.CreateRankingView, (obj) => {
			(obj as RankingViewController).Setup(prevRankingOrders, ViewCanvasIndex.techRankingPrev
			);
		});
	}

}
