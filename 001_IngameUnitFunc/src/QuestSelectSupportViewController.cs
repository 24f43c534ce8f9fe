/*
 * Shows up to 15 support players for the selected quest and, when one is chosen, stores its id and
 * opens the quest start view. On first activation the friend list comes from the shared model,
 * from a network request when that list is null, or from a single built-in supporter during the
 * tutorial, so the entries may be created after activation has finished. A coroutine started after
 * activation waits until the entries exist, then runs either the tutorial tap step or any
 * pre-sector theater story for the selected sector.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

using QuestSelect;

/// <summary>
/// クエスト選択（救援召喚）ビューコントローラクラス
/// </summary>
public class QuestSelectSupportViewController : MenuViewController
{
	int bannerSize = 115;

	[SerializeField]
	GameObject content;

	[SerializeField]
	tk2dUIScrollableArea area;

	bool init;

	List<QuestSupportController> uiQuestSupports;

	#region MenuControllerBase methods
	/// <summary>
	/// アクティブ時イベント
	/// </summary>
	public override void OnActivated(Action whenFinished)
	{
		if (!init)
			{
				if (UserManager.Instance.User.IsInTutorial)
					{
						var tutorialUser
							= new QuestList.FriendModel()
						{
							id = 1,
							name = SettingManager.Instance.Settings.root_TutorialSupporterName,
							friend = false,
							lastLogin = DateTimeManager.Instance.NowJst.AddMinutes(-5),
							leaderId = SettingManager.Instance.Settings.root_TutorialSupporterUnitId,
							leaderLevel = 1,
							level = 1,
							supportPoint = SettingManager.Instance.Settings.ticket_SupportUser
						};
						// The built-in supporter replaces any existing list, so the network
						// request below is skipped while in the tutorial.
						GameRuleManager.Instance.QuestSelect.friendList = new QuestList.FriendModel[] {tutorialUser};
					}

				if (GameRuleManager.Instance.QuestSelect.friendList == null)
					{
						WWWHelper
							.RequestQuestList()
							.Subscribe(
							res =>
							{
								GameRuleManager.Instance.QuestSelect.friendList = res.friends;
								CreateList(GameRuleManager.Instance.QuestSelect.friendList);
							},
							ex =>
							{
								// A failed request leaves the list unbuilt and navigates back.
								TriggerBack();
							});
					}
				else
					{
						CreateList(GameRuleManager.Instance.QuestSelect.friendList);
					}

				init = true;
			}

		base.OnActivated(() =>
		{
			Util.Invoke(whenFinished);
			StartCoroutine(Routine_AfterActivated());
		});
	}

	/// <summary>
	/// 非アクティブ時イベント
	/// </summary>
	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	#endregion
	IEnumerator Routine_AfterActivated()
	{
		// Polls once per frame because CreateList may run later, inside the network response.
		while (uiQuestSupports == null)
			yield return null;

		if (UserManager.Instance.User.tutorialId == 4140)
			{
				var focusTarget = uiQuestSupports[0].gameObject;

				GameRuleManager.Instance.tutorialStep
					= new Tutorial.TutorialStepAnyButtonTap(
						UserManager.Instance.User.tutorialId,
						0.5f,
						MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
						focusTarget
						);
				GameRuleManager.Instance.tutorialStep.Enter()
					.ToObservable()
					.Subscribe();
				DeactivateStream
					.First()
					.Subscribe(_ =>
					{
						GameRuleManager.Instance.ExitTutorialStep();
					});
				yield break;
			}

		var routine = MasterManager.Instance.CheckAndPlayTheaterStory(
			new TheaterStoryTriggerChecker(TheaterStoryTriggerType.QuestSectorPre, story =>
			{
				int sectorId = story.triggerPrm1;   //外部キー
				return sectorId == GameRuleManager.Instance.QuestSelect.selectSector.id;
			}));
		// Steps the story enumerator by hand and yields each value so its waits run inside this
		// coroutine.
		while (routine.MoveNext())
			{
				yield return routine.Current;
			}
	}

	void CreateList(QuestList.FriendModel[] supportList)
	{
		// 表示順を並び替え
		List<QuestList.FriendModel> list = supportList.ToList();
		// サポート友達ポイント, リーダーレベルで降順
		list.Sort((x, y) =>
		{
			// Example: supporters with (points, level) of (10,5), (10,8) and (20,1) sort as
			// (20,1), (10,8), (10,5): points decide first, leader level only on a tie.
			int t = y.supportPoint - x.supportPoint;        // サポート友達ポイントで降順
			int t2 = y.leaderLevel - x.leaderLevel;     // リーダークラスのレベルの降順
			if (t != 0)
				return t;
			else
				return t2;
		});

		int position = 0;
		int showCnt = 15;	// 表示枠
		uiQuestSupports = new List<QuestSupportController>();

		foreach(QuestList.FriendModel model in list)
			{
				// The friend matching RescueFriendId is skipped and does not use up one of the 15
				// slots.
				if (MenuManager.Instance.RescueFriendId == model.id)
					continue;

				QuestSupportController controller
					= UIFactory.CreateQuestSupportUser(content, model, position, whenSelect, whenIcon);

				uiQuestSupports.Add(controller);

				position += bannerSize;

				// 表示枠分作成したら終了
				if (--showCnt == 0)
					break;
			}
					
		area.ContentLength = Mathf.Max(0, position);
	}

	void whenSelect(int id)
	{
		GameRuleManager.Instance.QuestSelect.selectFriend = id;
		navigation.PushView(MenuFactory.CreateQuestStartView);
	}

	void whenIcon(PlayerUnitModel model)
	{
		// Unit details are not opened from the icon while in the tutorial.
		if (UserManager.Instance.User.IsInTutorial)
			return;

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model);
	}

	IEnumerator ShowDetail(PlayerUnitModel model)
	{
		yield return new WaitForSeconds(1);

		SoundManager.Instance.PlayOpenWindow();

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model, () => {});
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("support_icon_01", TriggerBack, -10f);
	}
}
