/*
 * Runs the quest result's experience step. It records sector progress, animates the player's
 * experience bar and each earned unit's gain, and lets the next button either skip the animations
 * or move on. OnActivated arms the two busy flags and runs AfterActivated, which calls
 * SectorResultAction; that starts Routine_ResultExp, whose player callback releases the wait
 * before the unit gains animate. PlayerUI_Active and UnitUI_Active are shared with TriggerNext.
 * While either is set, TriggerNext flashes the UIs; otherwise it checks mission rewards once, then
 * fades to the drop view, or to the menu scene when the quest was not cleared.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

namespace QuestResult
{
	public class LevelViewController : ResultViewController
	{
		[SerializeField]
		private GameObject nextBtnObj;
		/// <summary>
		/// True from OnActivated until the player bar's finish callback runs; while it is true,
		/// TriggerNext only skips the animations.
		/// </summary>
		private bool PlayerUI_Active = false;
		/// <summary>
		/// Counts unit slots still animating. OnActivated sets it to the slot count, and it drops
		/// once per hidden slot and once per finished unit animation. Example: 3 slots and 2 earned
		/// units give 3, then 2 after hiding one slot, then 0 after both callbacks.
		/// </summary>
		private int UnitUI_Active = 0;
		/// <summary>
		/// Set on the first completed TriggerNext of a cleared quest, so the mission-reward check
		/// and dialog run only once; the dialog's callback re-enters TriggerNext and falls through
		/// to the fade.
		/// </summary>
		bool missionChecked;

		[SerializeField]
		private GameObject topAnchorObj;
		[SerializeField]
		private GameObject playerUIObj;
		private LevelPlayerUIController PlayerUI;
		[SerializeField]
		private GameObject[] unitUIObj;
		/// <summary>
		/// One entry per unitUIObj in the same order, so index i of UnitPrefabs, UnitUIs and
		/// unitUIObj all refer to the same slot.
		/// </summary>
		private List<PrefabInPrefab> UnitPrefabs;
		/// <summary>
		/// Stays null until Routine_ResultExp fills it, which is why TriggerNext checks it before
		/// flashing.
		/// </summary>
		private List<LevelUnitUIController> UnitUIs;
		/// <summary>
		/// Registers the debug page, routes the next button to TriggerNext and collects one
		/// PrefabInPrefab per unit slot; OnActivated later uses that count to seed UnitUI_Active.
		/// </summary>
		private void Awake()
		{
			SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(this.gameObject, DrawDebugMenu);

			var nextBtn = nextBtnObj.GetComponentWithAssert<UITouchController>();
			nextBtn.onClick += TriggerNext;

			playerUIObj.GetComponent<LevelPlayerUIController>(out PlayerUI);
			UnitPrefabs = new List<PrefabInPrefab>();
			foreach (var uiObj in unitUIObj)
			{
				UnitPrefabs.Add(GameObjectHelper.GetComponent<PrefabInPrefab>(uiObj));
			}
		}

		private void OnDestroy()
		{
			nextBtnObj = null;
			PlayerUI = null;
			UnitPrefabs = null;
			UnitUIs = null;
		}

		/// <summary>
		/// Story or event sector state only rises. A clear raises it to 2 and a run that is not
		/// cleared raises it to 1, and neither branch lowers a higher value. So a repeated clear
		/// counts the stage and sends the clear events only the first time, and the story event
		/// only for areas of Story type.
		/// </summary>
		private void SectorResultAction()
		{
			int sectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sectorId;

			if (SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isCleared)
			{
				if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent
					&& SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(sectorId) < 2)
				{	// ストーリー or イベントでクリアしていなければ
					// ステージクリア数を１つカウント
					SingletonMonoBehaviour<UserManager>.Instance.User.SetQuestSectorState(sectorId, 2);
					EeafSdkHelper.QuestCPA(sectorId);

					var sector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.GetSector(sectorId);
					if (sector != null)
					{
						if (sector.GetBlock().GetArea().questType == (int)QuestList.EnQuestType.Story)
						{	// クエストがストーリータイプだったらイベント送信
							FoxSdkHelper.StoryStageClear();
						}
					}
				}
			}
			else
			{
				if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.questFormatType == Types.QuestFormatType.StoryOrEvent
					&& SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(sectorId) < 1)
				{
					// 始めていなければ始めたと記録しておく
					SingletonMonoBehaviour<UserManager>.Instance.User.SetQuestSectorState(sectorId, 1);
				}
			}

			// ブロック情報を破棄
			SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.EventBlocks = null;
			SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.NormalBlocks = null;

			// deckのストーリー復帰アイテム使用状態クリア
			SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck.rescue = 0;

			// リザルトテキスト表示
			var plResultText = UIFactory.CreateTextBox1(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.GetResultText());
			plResultText.gameObject.SetSortingLayerRecursively("Menu");
			plResultText.gameObject.SetLayerRecursively(gameObject.layer);
			plResultText.transform.parent = topAnchorObj.transform;
			plResultText.transform.localPosition = new Vector3(0, 240f, -5f);

			StartCoroutine(Routine_ResultExp());
		}

		private IEnumerator Routine_ResultExp()
		{
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			var commonRes = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.commonResult;

			// Cleared by the player bar's finish callback; the unit animations that show real
			// gains wait on it.
			bool isNeedWait = true;

			// Player Exp差分
			var plExpDiff = new NumberDiffModel<long>(user.exp, commonRes.afterExp);
			// The callback clears PlayerUI_Active. Only when the level computed from the before
			// and after experience differs does it apply the new level, recover stamina and save
			// the level locally. The user's experience is then written either way.
			PlayerUI.SetParam(SingletonMonoBehaviour<UserManager>.Instance.UserName, plExpDiff, () =>
			{
				PlayerUI_Active = false;
				var lvlAfter = LevelHelper.GetLevelByExp(plExpDiff.afterValue);
				if(LevelHelper.GetLevelByExp(plExpDiff.beforeValue) != lvlAfter)
				{
					FoxSdkHelper.UpdateLevel(lvlAfter);
					SingletonMonoBehaviour<UserManager>.Instance.User.SetLevel(lvlAfter);
					// レベルが変化するなら、回復させる
					SingletonMonoBehaviour<UserManager>.Instance.RecoverStamina();
					// ローカルデータ書き出し
					SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userLv = SingletonMonoBehaviour<UserManager>.Instance.GetLevel();
					SingletonMonoBehaviour<SaveManager>.Instance.Save();
				}
				user.exp = plExpDiff.afterValue;
				isNeedWait = false;
			});

			// Unit Exp差分
			UnitUIs = new List<LevelUnitUIController>();
			foreach(var prefab in UnitPrefabs)
			{
				UnitUIs.Add(prefab.GetComponentFromChild<LevelUnitUIController>());
			}
			// The first pass gives each earned unit the same model on both sides, so its slot
			// shows without a gain while the player bar plays; earned units beyond the slot count
			// are ignored.
			for(int i = 0; i < commonRes.earnedUnits.Length; i++)
			{
				if(i >= UnitUIs.Count)	{ break; }

				var unit = commonRes.earnedUnits[i];

				UnitUIs[i].SetParam(
					user.GetUnit(unit.id),
					user.GetUnit(unit.id),
					() => {}
				);
			}
			// Slots with no earned unit are hidden and taken off UnitUI_Active at once, since no
			// finish callback will lower the count for them.
			for(int i = commonRes.earnedUnits.Length; i < UnitUIs.Count; i++)
			{
				UnitUIs[i].gameObject.SetActive(false);
				UnitUI_Active--;
			}

			while(isNeedWait)
			{	yield return null;	}

			// The second pass runs after the player bar. It derives the unit's new level from its
			// earned experience, then animates the slot from the user's stored unit to the earned
			// one. The before model is built before the lines that overwrite the stored exp and
			// level.
			for(int i = 0; i < commonRes.earnedUnits.Length; i++)
			{
				if(i >= UnitUIs.Count)	{ break; }

				var unit = commonRes.earnedUnits[i];
				unit.level = UnitLevelHelper.GetLevelByExp(new PlayerUnitModel(unit));

				UnitUIs[i].SetParam(
					new PlayerUnitModel((PlayerUnitBaseModel)user.GetUnit(unit.id)),
					new PlayerUnitModel(unit),
					() => { UnitUI_Active--; }
				);

				var PlUnit = user.GetUnit(unit.id);
				PlUnit.exp = unit.exp;
				PlUnit.level = unit.level;
			}
		}

		/// <summary>
		/// Both flags are set before any animation starts, so a tap on next during them only skips;
		/// errors from AfterActivated go to the reboot handler.
		/// </summary>
		public override void OnActivated(Action whenFinished)
		{
			base.OnActivated(whenFinished);

			PlayerUI_Active = true;
			UnitUI_Active = UnitPrefabs.Count;

			SingletonMonoBehaviour<FadeManager>.Instance.Fadein();

			IObservable<Unit> observer = UniRxHelper.ReturnUnitDefault();
			observer = observer.SelectMany(AfterActivated);
			observer.Subscribe(_ => {}, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
		}

		IEnumerator AfterActivated()
		{
			SectorResultAction();

			playerUIObj.GetComponentWithAssert<UISlideInObject>().PlayEffect();
			foreach(var unit in unitUIObj)
			{
				unit.GetComponentWithAssert<UISlideInObject>().PlayEffect();
			}

			yield break;
		}

		/// <summary>
		/// While anything animates, a tap flashes the player and unit UIs instead of advancing.
		/// Otherwise a cleared, not-skipped quest checks mission rewards once. If any were earned,
		/// the sound and mission dialog play, and closing the dialog calls this method again, which
		/// now skips the check and fades to the drop view.
		/// </summary>
		private void TriggerNext()
		{
			// 演出中なら演出スキップ
			if(PlayerUI_Active || UnitUI_Active > 0)
			{
				PlayerUI.Flash();
				if(UnitUIs != null)
				{
					foreach(var unit in UnitUIs)
						unit.Flash();
				}
			}
			else
			{
				// 完了
				if(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isCleared)
				{
					if(!missionChecked)
					{
						missionChecked = true;

						// スキップ出ない場合は報酬達成チェック
						if(!SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.isSkiped)
						{
							var xsectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.XquestSectorId;
							var playerQuestState = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.playerQuestState;

							bool ret = CheckMissionReward(xsectorId, playerQuestState);

							// 報酬あったら達成ダイアログ表示
							if(ret)
							{
								// SE再生
								SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(2002);
								SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(xsectorId, playerQuestState.startTime, true, () =>
								{
									TriggerNext();
								});
								return;
							}
						}
					}

					// フェードしスワップ
					SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream().Subscribe(_ =>
					{
						navigation.SwapView(ResultFactory.CreateDropView, res => {});
					});
				}
				// 撤退
				else
				{
					// フェードしスワップ
					SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream().Subscribe(_ =>
					{
						SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
					});
				}
			}
		}

		/// <summary>
		/// 報酬クリアチェック
		/// </summary>
		public static bool CheckMissionReward(XquestSectorId xsectorId, PlayerQuestStateModel playerQuestState)
		{
			int ret = 0;

			// 該当セクターの報酬ミッションを調査、報酬クリアしたら記録
			var missions = SingletonMonoBehaviour<UserManager>.Instance.User.GetMissionsByQuestSectorId(xsectorId);
			foreach (var miss in missions)
			{
				if (miss.GetStateByQuestState(playerQuestState) != PlayerMissionModel.EnState.Reward)
				{	// リワードゲット可能でない
					continue;
				}

				// ミッションを完了へ
				miss.SetState(PlayerMissionModel.EnState.Completed, playerQuestState.startTime);
				ret++;
			}
			return 0 < ret;
		}

		/// <summary>
		/// The debug page button adds 1000 experience to the player and 10000 to the first earned
		/// unit in the stored result, then replays Routine_ResultExp.
		/// </summary>
		private void DrawDebugMenu()
		{
			if(GUILayout.Button("start exp test"))
			{
				var result = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.commonResult;
				result.afterExp += 1000;
				result.earnedUnits[0].exp += 10000;
				StartCoroutine(Routine_ResultExp());
			}
		}
	}
}
