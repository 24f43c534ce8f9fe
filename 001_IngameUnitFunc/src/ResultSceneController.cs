/*
 * Drives the result scene. On show it builds one observable chain that sends the quest result to
 * the server, applies the response to local state and opens the first result view. The request
 * depends on the case: none for a skipped run, the tech request for TECH quests, the clear request
 * for cleared runs and the fail request otherwise. Later steps delete the saved in-progress
 * session and copy the server's cleared and skipped flags, so the views created at the end see the
 * server's verdict. Any error in the chain goes to the reboot handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using TechQuestOperation;
using QuestResult;

public class ResultSceneController : SceneController
{
	[SerializeField]
	private GameObject navigationObj;
	private ResultViewNavigation navigation;

	[SerializeField]
	private GameObject HeaderObj;

	[SerializeField]
	private GameObject UIRoot;

	/// <summary>
	/// Resolves the view navigation and hands UIRoot to the scene manager as its UI root.
	/// </summary>
	void Awake()
	{
		navigation = GameObjectHelper.GetComponent<ResultViewNavigation>(navigationObj);

		SceneManager.Instance.uiRoot = UIRoot;
	}

	public override void OnShow()
	{
		base.OnShow();

		FadeManager.Instance.ShowFader();

		IObservable<Unit> observer = InitStream();
		observer.Subscribe(_ => {}, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
	}

	IObservable<Unit> InitStream()
	{
		IObservable<Unit> observer = UniRxHelper.ReturnUnitDefault();

		var questType = GameRuleManager.Instance.StagePrepare.progress.preStartInfo.questType;

		observer = observer.Do(_ =>
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(1002);
		});

		// During the tutorial, the tutorial id is set to a fixed step and sent to the server
		// before any result request.
		if(SingletonMonoBehaviour<UserManager>.Instance.User.IsInTutorial)
		{
			SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = 5830;
			observer = observer.SelectMany(WWWHelper.RequestTutorial(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId));
		}

		// A skipped run sends no result request, so the steps below use whatever apiResult and
		// techResult the stage result already holds.
		if (SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isSkiped)
		{
		}
		else if(questType == Types.QuestType.TECH)
		{
			int deckId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId;
			TechQuestRequestModel request = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techRequest;

			// The TECH response is stored as techResult rather than apiResult, and the user's tech
			// quest state is updated from it.
			var techResObserver = observer
				.SelectMany(WWWHelper.RequestTechQuestResult(deckId, request))
				.Select(techResult =>
				{
					SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techResult = techResult;
					SingletonMonoBehaviour<UserManager>.Instance.User.UpdateTechquestState(techResult.commonResult.techquestState);
					return Unit.Default;
				});
			observer = techResObserver;
		}
		else if(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isCleared)
		{
			int deckId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId;
			ResultOperationRequest survival = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.survival;
			SectorResultOperationRequest sector = GameRuleManager.Instance.StageResult.sector;
			var clearResObserver = observer
				.SelectMany(WWWHelper.RequestQuestResult(survival, sector, deckId))
				.Select(apiResult =>
				{
					// Once the clear result is stored, the tutorial moves to the step after the
					// current id.
					GameRuleManager.Instance.StageResult.apiResult = apiResult;

					// クエストのチュートリアル更新
					if(SingletonMonoBehaviour<UserManager>.Instance.User.IsInTutorial)
					{
						var nextStep = TutorialStepMasterManager.Instance.GetNextStep(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId);
						SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = nextStep;
					}
					return Unit.Default;
				});
			observer = clearResObserver;
		}
		else
		{
			// Unlike the other branches, the fail request takes its deck id from the stage result
			// rather than the stage preparation.
			int deckId = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.deckId;
			SectorResultOperationRequest sector = GameRuleManager.Instance.StageResult.sector;
			var faileResObserver = WWWHelper.RequestQuestFailResult(sector, deckId);
			var failResult = faileResObserver.Select(apiResult =>
			{
				GameRuleManager.Instance.StageResult.apiResult = apiResult;
				return Unit.Default;
			});
			observer = observer.SelectMany(failResult);
		}

		// Runs after whichever request finished. It removes the in-progress session from the
		// progress manager and saves it. For non-tech results it replaces the cleared and skipped
		// flags with the server's values, which the level view later reads. It also sets each item
		// count from the stage result.
		observer = observer.Do(_ =>
		{
			// 進行中セッションを削除
			var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
			SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Remove(progress);
			SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Save();

			if(!SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isTechResult)
			{
				var common = GameRuleManager.Instance.StageResult.apiResult.commonResult;

				// 成功、失敗の取得
				SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isCleared = common.cleared;
				// スキップの取得
				SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isSkiped = common.skiped;
			}

			// アイテムの個数を差し替え
			foreach(var item in SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.AfterPlayerItems)
			{
				SingletonMonoBehaviour<UserManager>.Instance.User.SetItemCount(item.itemId, item.count);
			}

			// For RAID, the previous map is kept in beforePlayerMap for later views; the user's
			// map is replaced only when a previous entry with that map id exists.
			if(questType == Types.QuestType.RAID)
			{
				PlayerMapModel afterPlayerMap = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.commonResult.playerMap;
				PlayerMapModel beforePlayerMap = SingletonMonoBehaviour<UserManager>.Instance.User.GetPlayerMap(afterPlayerMap.map.id);
				GameRuleManager.Instance.StageResult.beforePlayerMap = beforePlayerMap;

				if(beforePlayerMap != null)
				{ // UserModel内のプレイヤーのマップを更新 (if後半で更新したらあかんやつです(ミッション未クリアにしたいので))
					SingletonMonoBehaviour<UserManager>.Instance.User.SetPlayerMap(afterPlayerMap);
				}
			}
		});

		// Shows the server's info dialogs, taken from techResult for TECH and from apiResult for
		// BATTLE, STORY and RAID; any other quest type throws, which ends the chain in the reboot
		// handler.
		observer = observer.SelectMany(_ =>
		{
			switch(questType)
			{
			case Types.QuestType.BATTLE:
			case Types.QuestType.STORY:
			case Types.QuestType.RAID:
				return SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialogsStream(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.commonResult.infoDialogs);

			case Types.QuestType.TECH:
				return SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialogsStream(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techResult.commonResult.infoDialogs);
			}

			throw new System.NotSupportedException("questType: " + questType);
		});

		// Picks the first result view. BATTLE and STORY get the level view and TECH gets the score
		// view. RAID gets the score view only when the run was not skipped and the score setting
		// is on.
		observer = observer.Do(_ =>
		{
			switch(questType)
			{
			case Types.QuestType.BATTLE:
			case Types.QuestType.STORY:
				this.navigation.SwapView(ResultFactory.CreateLevelView, res => {});
				break;

			case Types.QuestType.RAID:
				if(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isSkiped)
				{ // スキップならスコアボード出ないのでレベルビューへ
					this.navigation.SwapView(ResultFactory.CreateLevelView, res => {});
				}
				else if(SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_IsEnableScore)
				{ // リザルト表示。スキップ非表示表示
					this.navigation.SwapView(ResultFactory.CreateScoreView, res => {});
				}
				else
				{ // スコア非表示設定ならレベルビューへ
					this.navigation.SwapView(ResultFactory.CreateLevelView, res => {});
				}
				break;

			case Types.QuestType.TECH:
				this.navigation.SwapView(ResultFactory.CreateScoreView, res => {});
				break;

			default:
				throw new System.NotSupportedException("questType: " + questType);
			}
		});

		return observer;
	}

	/// <summary>
	/// Hides the back button before handing over to the base hide.
	/// </summary>
	public override void OnHide(System.Action onHideComplete)
	{
		OverlayManager.Instance.HideBackButton();
		base.OnHide(onHideComplete);
	}

	/// <summary>
	/// Plays the header animation forward from its start, or, with reverse set, backward from the
	/// clip's end at speed -1.
	/// </summary>
	public void HideHeader(bool reverse = false)
	{
		if(!reverse)
		{
			HeaderObj.GetComponent<Animation>()[HeaderObj.GetComponent<Animation>().clip.name].time = 0f;
			HeaderObj.GetComponent<Animation>()[HeaderObj.GetComponent<Animation>().clip.name].speed = 1f;

			HeaderObj.GetComponent<Animation>().Play();
		}
		else
		{
			HeaderObj.GetComponent<Animation>()[HeaderObj.GetComponent<Animation>().clip.name].time = HeaderObj.GetComponent<Animation>().clip.length;
			HeaderObj.GetComponent<Animation>()[HeaderObj.GetComponent<Animation>().clip.name].speed = -1f;
			HeaderObj.GetComponent<Animation>().Play();
		}
	}
}
