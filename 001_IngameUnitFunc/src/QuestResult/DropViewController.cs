/*
 * Builds the quest-clear reward screen and then sends the player onward. OnActivated hides the
 * screen behind a fader and fills the coin, rescue, unit and item sections of the drop summary in
 * that order. Each section adds its height through a shared ref counter and scales in 0.2 seconds
 * after the one before it. The method then writes the clear result into the local user data and
 * fades in. TriggerNext later chooses between a friend request dialog, a map growth view and the
 * menu. CheckResultMap reads the result stored by OnActivated, so OnActivated must run first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Exceptions;
using UniRx;
using UnityEngine.UI;
using UnityEngine;

namespace QuestResult
{
    public class DropViewController : ResultViewController
    {
        public static int DefaultOffset = 100;

        /// <summary>
        /// ドロップ情報
        /// </summary>
        [SerializeField]
        private PrefabInPrefab uiDropSummaryPrefab;

        [SerializeField]
        private GameObject topAnchorObj;

        private UIDropSummaryController uiDropSummary;

        /// <summary>
        /// 全体の内容
        /// </summary>
        private QuestClearResult result;

        /// <summary>
        /// 現在のコルーチン
        /// </summary>
        private IEnumerator activeCoroutine;

        public override void OnActivated(Action whenFinished)
        {
            SingletonMonoBehaviour<FadeManager>.Instance.ShowFader();

            uiDropSummary = uiDropSummaryPrefab.GetComponentFromChild<UIDropSummaryController>();

            base.OnActivated(whenFinished);

            var resultText = UIFactory.CreateTextBox1(SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.GetResultText());
            resultText.gameObject.SetSortingLayerRecursively("Menu");
            resultText.gameObject.SetLayerRecursively(gameObject.layer);
            resultText.gameObject.SetSortingOrderRecursively(10);
            resultText.transform.parent = topAnchorObj.transform;
            resultText.transform.localPosition = new Vector3(0, 240, -5);

            var user = SingletonMonoBehaviour<UserManager>.Instance.User;
            var clearResult = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.clearResult;
            var preStartInfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;

            // Only the first rescued entry is shown. With no quest or an empty list, the rescue
            // section is hidden.
            QuestIngameConcepts.RescueModel rescueItem = null;
            if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest != null)
            {
                var rescueList = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.rescued;
                if (!ListHelper.IsNullOrEmpty(rescueList))
                {
                    rescueItem = rescueList[0];
                }
            }

            int height = 0;
            float wait = 0;

            // ドロップ情報の位置など
            var coinDiff = new NumberDiffModel<int>(user.coin, clearResult.afterCoin);
            var gemDiff = new NumberDiffModel<int>(user.gem, clearResult.afterGem);

            DropCoinController coinCon;
            DropRescueController rescueCon;
            DropUnitController unitCon;
            DropItemController itemCon;

            ItemModel loginItem = null;
            if (preStartInfo.activeFriend != null && clearResult.sItem != null)
            {
                loginItem = new ItemModel()
                {
                    itemId = clearResult.sItem.itemId,
                    getTotal = clearResult.sItem.getTotal
                };
            }

            ItemModel rescueRewardItem = null;

            uiDropSummary.GetController(out coinCon, out rescueCon, out unitCon, out itemCon);

            // コイン
            coinCon.SetParam(coinDiff.Diff, ref height);
            // Each section's delay is 0.2 seconds later than the one before. That gives coin 0.2,
            // rescue 0.4, units 0.6 and items 0.8, or units 0.4 and items 0.6 when the rescue
            // section is hidden.
            coinCon.ScaleIn(wait += 0.2f, () => { });

            // Both a rescued entry and a server rescue item are needed. If either is missing, the
            // section is hidden and no rescue reward reaches the item list.
            if (rescueItem != null && clearResult.rItem != null)
            {
                // 助けた人
                rescueCon.SetParam(rescueItem, ref height);
                rescueCon.ScaleIn(wait += 0.2f, () => { });

                // The item id comes from the server result, but the count comes from the rescued
                // entry.
                rescueRewardItem = new ItemModel()
                {
                    itemId = clearResult.rItem.itemId,
                    getTotal = rescueItem.itemNum
                };
            }
            else
            {
                rescueCon.gameObject.SetActive(false);
            }

            // 入手キャラクター
            unitCon.SetParam(clearResult.units.ToList(), true, ref height);
            unitCon.ScaleIn(wait += 0.2f, () => { });

            // クリアで入手するアイテム
            itemCon.SetParam(clearResult.items.ToList(), loginItem, rescueRewardItem, ref height);
            itemCon.ScaleIn(wait += 0.2f, () => { });

            // リザルト内容を反映
            user.AddUnits(clearResult.units);
            user.coin = coinDiff.afterValue;
            user.gem = gemDiff.afterValue;

            clearResult.units.Foreach(model =>
            {
                SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(
                    model.unitId,
                    Types.UnitStats.Owned);
            });

            // 上昇成長達成状況など
            result = clearResult;

            // 表示エリア調整
            uiDropSummary.Area.ContentLength = Mathf.Max(0, height);
            // The value is reduced from its current setting, so each activation shortens the
            // visible area by another 100.
            uiDropSummary.Area.VisibleAreaLength -= 100;

            SingletonMonoBehaviour<FadeManager>.Instance.Fadein(null);
        }

        /// <summary>
        /// The tutorial check comes first, so no friend dialog appears during the tutorial even
        /// when a support friend was used. Outside the tutorial, the dialog appears only when a
        /// support friend was used and either the server allows a request or that player is already
        /// a friend. A support friend without either goes straight to CheckResultMap, and play
        /// without a support friend returns to the menu.
        /// </summary>
        public void TriggerNext()
        {
            // チュートリアル中はフレンド申請をできなくするため、常にメニューから来る
            // フレンド申請はしない
            if (SingletonMonoBehaviour<UserManager>.Instance.User.IsInTutorial)
            {
                StartMenu();
            }
            else if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.activeFriend != null)
            {
                // ゲストならフレンドになるか聞けばよい
                if (SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.clearResult.canRequest ||
                    SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.activeFriend.friend)
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowSupportDialog(whenYes, whenNo, whenCancel);
                else
                    CheckResultMap();
            }
            else
            {
                StartMenu();
            }
        }

        private void whenYes()
        {
            var request = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.activeFriend;

            var id = request.id;
            WWWHelper.RequestFriendRequest(id).Subscribe(
                res =>
                {
                    // Every listed result shows a dialog whose close continues to CheckResultMap.
                    // A result code that is not listed falls to default and shows nothing.
                    switch ((FriendOperation.Result)res.result)
                    {
                        case FriendOperation.Result.RequestSuccess:
                            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
                                TextHelper.Get(20006),
                                string.Format(TextHelper.Get(20017), request.name),
                                CheckResultMap);
                            break;
                        case FriendOperation.Result.Duplicate:
                            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
                                TextHelper.Get(20006),
                                string.Format(TextHelper.Get(20013), request.name),
                                CheckResultMap);
                            break;
                        case FriendOperation.Result.FriendNum:
                            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
                                TextHelper.Get(20008),
                                TextHelper.Get(20012),
                                CheckResultMap);
                            break;
                        case FriendOperation.Result.Limit:
                            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
                                TextHelper.Get(20006),
                                string.Format(TextHelper.Get(20014), request.name),
                                CheckResultMap);
                            break;
                        case FriendOperation.Result.AlreadyUsed:
                            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
                                TextHelper.Get(20006),
                                string.Format(TextHelper.Get(20021), request.name),
                                CheckResultMap);
                            break;
                        default:
                            break;
                    }
                },
                (baseEx) =>
                {
                    var err = AppException.Get(baseEx);
                });
        }

        private void CheckResultMap()
        {
            var beforePlayerMap = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.beforePlayerMap;
            var afterPlayerMap = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.apiResult.commonResult.playerMap;

            // With map growth, this view is replaced by the map level-up view, which is given the
            // player map from before and after the quest along with the growth data. Otherwise the
            // menu is reached through Routine_StartMenu.
            if (result.hasMapGrowth)
            {
                this.navigation.SwapView(
                    ResultFactory.CreateMapView,
                    res => ((MapLevelupDetailViewController)res).Setup(beforePlayerMap, afterPlayerMap, result.growth));
            }
            else
            {
                StartCoroutine(Routine_StartMenu());
            }
        }

        private void StartMenu()
        {
            SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
        }

        private IEnumerator Routine_StartMenu()
        {
            // The story check is driven by hand with MoveNext, and each Current is passed on, so
            // any waits it yields finish before the menu scene starts.
            var routine = SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(new[]
            {
                new TheaterStoryTriggerChecker(TheaterStoryTriggerType.QuestSectorResult, story =>
                {
                    var triggerId = story.triggerPrm1;
                    // A story matches when its first trigger parameter equals the current stage's
                    // sector id.
                    return triggerId == SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sectorId;
                }),
            });
            while (routine.MoveNext()) yield return routine.Current;

            SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
        }

        private void whenNo()
        {
            // Declining still continues to the map check, just as a finished request does.
            CheckResultMap();
        }

        private void whenCancel()
        {
            // Cancel leaves the screen as it is, so TriggerNext can be called again.
            return;
        }

        private void StartCoroutineIfUnbusy(IEnumerator coroutine)
        {
            StartCoroutine(_StartCoroutineIfUnbusy(coroutine));
        }

        private IEnumerator _StartCoroutineIfUnbusy(IEnumerator coroutine)
        {
            // A coroutine requested while another is running is dropped, not queued.
            // StartCoroutine runs this check at once, before it returns.
            if (activeCoroutine != null)
                yield break;

            activeCoroutine = coroutine;
            while (activeCoroutine.MoveNext())
            {
                yield return activeCoroutine.Current;
            }
            // The field is cleared only when the wrapped coroutine finishes, which lets the next
            // request through.
            activeCoroutine = null;
        }
    }
}
