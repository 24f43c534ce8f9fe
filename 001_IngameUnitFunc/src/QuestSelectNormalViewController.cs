/*
 * Lists normal quest blocks as banners and opens the normal quest detail view for the chosen one.
 * The banners are built in OnCreate, before any activation, and kept in a list so the tutorial
 * step on activation can point at the first one. Choosing a banner stores its id and the first
 * sector of the active quest in the shared quest-selection model.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;

using QuestSelect;

/// <summary>
/// クエスト選択（通常）ビューコントローラクラス
/// </summary>
public class QuestSelectNormalViewController : MenuViewController
{
	//-------- Constant --------
	int bannerSize = 150;

	//-------- Field --------
	[SerializeField]
	GameObject content;

	[SerializeField]
	tk2dUIScrollableArea area;

	List<QuestNormalBannerController> banners;

	//-------- Method --------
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
		// At tutorial step 4120 the first banner becomes the tap target, which relies on
		// CreateList having produced at least one banner, since banners[0] throws on an empty
		// list.
		if (UserManager.Instance.User.tutorialId == 4120)
			{
				GameRuleManager.Instance.tutorialStep
					= new Tutorial.TutorialStepAnyButtonTap(
						UserManager.Instance.User.tutorialId,
						0.5f,
						MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
						banners[0].gameObject
						);
				GameRuleManager.Instance.tutorialStep.Enter()
					.ToObservable()
					.Subscribe();
				// The step is exited on the first deactivation only, because First completes the
				// subscription after one event.
				DeactivateStream
					.First()
					.Subscribe(_ =>
					{
						GameRuleManager.Instance.ExitTutorialStep();
					});
			}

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
	/// <summary>
	/// 探索エリアのリストを作成する
	/// </summary>
	void CreateList(QuestList.BlockModel[] list)
	{
		int position = 0;
		banners = new List<QuestNormalBannerController>();

		foreach(QuestList.BlockModel model in list)
			{
				QuestNormalBannerController qnbc
					= UIFactory.CreateQuestNormalBanner(content, model, position, whenSelect);
				banners.Add(qnbc);
				position += bannerSize;
			}

		area.ContentLength = Mathf.Max(0, position);
	}

	void whenSelect(int id)
	{
		GameRuleManager.Instance.QuestSelect.selectQuest = id;
		GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0];

		navigation.PushView(MenuFactory.CreateQuestDetailNormalView);
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("nomal_dungeon_icon_01", TriggerBack, -10f);
	}
}
