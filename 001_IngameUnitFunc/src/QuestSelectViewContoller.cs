/*
 * Lets the player pick a quest type and, for the chosen type, fills the shared quest-selection
 * model with a quest list and quest type before pushing the matching view. The model is cleared on
 * every activation, while the button layout is worked out only once: the map and tech buttons are
 * hidden when their conditions fail, and the visible buttons are stacked downward. After
 * activation completes, tutorial step 4110 points the player at the normal button.
 */
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// クエスト選択（タイプ選択）ビューコントローラクラス
/// </summary>
public class QuestSelectViewContoller : MenuViewController
{
	//-------- Constant --------
	const int bannerSize = 160;
	const int bannerCount = 4;

	//-------- Field --------
	[SerializeField]
	GameObject NormalBtnObj;

	[SerializeField]
	GameObject EventBtnObj;

	[SerializeField]
	GameObject TechBtnObj;
	

	[SerializeField]
	GameObject MapBtnObj;


	GameObject[] bannerList;

	bool init;

	//-------- Method --------
	#region MenuControllerBase methods
	/// <summary>
	/// アクティブ時イベント
	/// </summary>
	public override void OnActivated(Action whenFinished)
	{
		GameRuleManager.Instance.QuestSelect.Clear();
		
		if (!init)
			{
				// タイトル画像を変更する
				MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuHeader.SetTitle("dungeon_select_icon_01");

				bannerList = new GameObject[bannerCount];

				// The map button stays hidden until the sector named in the map-open setting is
				// cleared; turning off both renderer and collider means it can neither be seen nor
				// tapped.
				if (UserManager.Instance.User.GetQuestSectorState(SettingManager.Instance.Settings.root_QuestMapOpenTrigger)
					!= UserModel.QUESTSTATE_CLEAR)
					{
						GameObjectHelper.GetComponent<MeshRenderer>(MapBtnObj).enabled = false;
						GameObjectHelper.GetComponent<BoxCollider>(MapBtnObj).enabled = false;
					}

				if(!SettingManager.Instance.Settings.techquest_IsEnable)
					{
					    GameObjectHelper.GetComponentWithAssert<MeshRenderer>(TechBtnObj).enabled = false;
					    GameObjectHelper.GetComponentWithAssert<BoxCollider>(TechBtnObj).enabled = false;
					}

				bannerList[0] = NormalBtnObj;
				bannerList[1] = EventBtnObj;
				bannerList[2] = TechBtnObj;
				bannerList[3] = MapBtnObj;

				int activeCount = 0;
				bannerList.Foreach(banner => {
					// Visibility is judged only by the MeshRenderer, which is what the two checks
					// above switch off.
					if(GameObjectHelper.GetComponent<MeshRenderer>(banner).enabled)
						++activeCount;
				});


				int position = 0;
				// With two or fewer visible buttons the stack starts one slot lower, leaving the
				// top slot empty.
				if(activeCount <= 2)
					position = 1;


				for (int i = 0; i < bannerCount; ++i)
					{
						var banner = bannerList[i];

						if (GameObjectHelper.GetComponent<MeshRenderer>(banner).enabled)
							{
								// Example: with the tech and map buttons hidden, activeCount is 2,
								// so normal and event land at y -160 and -320; with all four
								// visible they sit at 0, -160, -320 and -480.
								var p = Vector3.down * bannerSize * position;
								bannerList[i].transform.localPosition = p;
								++position;
							}
					}

				// With zero here, the support list skips only a friend whose id is 0.
				MenuManager.Instance.RescueFriendId = 0;

				init = true;
			}

		base.OnActivated(() => {
			Util.Invoke(whenFinished);

			if (UserManager.Instance.User.tutorialId == 4110)
				{
					GameRuleManager.Instance.tutorialStep
						= new Tutorial.TutorialStepAnyButtonTap(
							UserManager.Instance.User.tutorialId,
							0.5f,
							MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
							NormalBtnObj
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
				}
		});
	}

	public override void OnDeactivated(Action _onDeactivatedComplete)
	{
		base.OnDeactivated(_onDeactivatedComplete);
	}
	#endregion
	//-------- Method --------
	/// <summary>
	/// 通常ボタン処理
	/// </summary>
	void TriggerNormal()
	{
		var model = GameRuleManager.Instance.QuestSelect;

		model.questList = QuestSelectSceneModel.CreateNormalQuest();
		model.questType = QuestType.STORY;

		navigation.PushView(MenuFactory.CreateQuestSelectNormalView);
	}

	void TriggerEvent()
	{
		var model = GameRuleManager.Instance.QuestSelect;

		model.questList = QuestSelectSceneModel.CreateEventQuest();
		model.questType = QuestType.BATTLE;

		navigation.PushView(MenuFactory.CreateQuestSelectEventView);
	}

	/// <summary>
	/// 技巧ボタン処理
	/// </summary>
	void TriggerTech()
	{
		var model = GameRuleManager.Instance.QuestSelect;

		model.questList = QuestSelectSceneModel.CreateTechQuest();
		model.questType = QuestType.TECH;

		navigation.PushView(MenuFactory.CreateQuestSelectTechView);
	}

	/// <summary>
	/// 救援召喚ボタン処理
	/// </summary>
	void TriggerFriend()
	{
		// No quest list is built here; only the quest type is set to RAID.
		navigation.PushView(MenuFactory.CreateMapRootView); 

		var model = GameRuleManager.Instance.QuestSelect;
		model.questType = QuestType.RAID;
	}
}
