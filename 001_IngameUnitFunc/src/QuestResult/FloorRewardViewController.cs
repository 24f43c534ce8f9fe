/*
 * Plays the floor-reward part of a quest result screen. A counter rolls up to the cleared floor,
 * then a vertical list of per-floor first-clear rewards scrolls until the cleared floor's row is
 * focused, and an optional second reward is revealed on a card. Setup builds the rows and the
 * second reward's icon from the stage result before the fade-in. Once activation finishes, a chain
 * of coroutines plays each stage in turn. Two touch handlers share the isWaitTouch, isSkipEffect
 * and isAllEffectEnd flags with those coroutines: they release touch waits, cut the scroll short,
 * and after the last stage lead to the mission check and the menu scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Constants;

namespace QuestResult
{
    public class FloorRewardViewController : ResultViewController
    {
        #region constant        
        /// <summary>
        /// Height of one reward row; it sets the row spacing, the distance of each scroll step and
        /// the starting offsets.
        /// </summary>
        private const float itemIconSize = 160f;
        #endregion

        private TechquestFirstRewardMasterManager firstRewardManager;
        /// <summary>
        /// Row that gets the focus animation at the end of the scroll and whose effect is destroyed
        /// before the second reward plays; Routine_FirstRewardEffect replaces it with the row for
        /// the cleared floor.
        /// </summary>
        private FloorRewardItemController targetItem = new FloorRewardItemController(); // 最後のは強調して
        [SerializeField]
        private GameObject listAnchorObj;
        [SerializeField]
        private tk2dTextMesh clearFloorText;
        /// <summary>
        /// Visible rows in top-to-bottom order; ItemSwap rotates this list so that index 0 stays
        /// the topmost row.
        /// </summary>
        private List<FloorRewardItemController> showItemList;

        /// <summary>
        /// Resting local position of the top row, two rows above the anchor (y = 320); row n rests
        /// at 320 - 160n before each scroll step.
        /// </summary>
        private Vector3 basePos = Vector3.up * itemIconSize * 2;

        [SerializeField]
        private GameObject secondRewardEffects;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private GameObject touchScreenObj;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private GameObject textBoxAnchorObj;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private GameObject itemIconAnchorObj;  // 2つ目の報酬演出用オブジェクト        
        [SerializeField]
        private GameObject cardObj;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private GameObject cardFrontObj;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private GameObject cardBackObj;  // 2つ目の報酬演出用オブジェクト
        [SerializeField]
        private TextMeshController itemNametext;  // 2つ目の報酬演出用オブジェクト        
        [SerializeField]
        private GameObject nextBtnObj;
        [SerializeField]
        private GameObject contentObj;
        [SerializeField]
        private GameObject screenBtnObj;  

        private RewardItemModel firstRewardItem;
        private RewardItemModel secondRewardItem;

        /// <summary>
        /// Floor reached in this run, read from the stage result in Setup.
        /// </summary>
        private int clearFloor;

        /// <summary>
        /// Set only once Routine_ViewEffects has finished every stage; TriggerNext leaves the
        /// screen only after this.
        /// </summary>
        private bool isAllEffectEnd;
        /// <summary>
        /// Set while a coroutine spins waiting for a touch; either touch handler clears it to let
        /// the coroutine continue.
        /// </summary>
        private bool isWaitTouch = false;
        /// <summary>
        /// Set by the first screen touch and never cleared; Routine_FirstRewardEffect checks it
        /// before each scroll step.
        /// </summary>
        private bool isSkipEffect = false;

        /// <summary>
        /// Makes the mission reward check run only on the first press of the next button after the
        /// effects end.
        /// </summary>
        private bool missionChecked = false;

        private void Awake()
        {
            this.firstRewardManager = TechquestFirstRewardMasterManager.Instance;
            this.showItemList = new List<FloorRewardItemController>();

            var nextBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.nextBtnObj);
            var screenBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.screenBtnObj);
            // Handlers are subscribed here, before any activation, so touches made during the
            // effects already reach TriggerNext and TriggerTouchScreen.
            nextBtn.onClick += this.TriggerNext;
            screenBtn.onClick += this.TriggerTouchScreen;

            screenBtn.SetInputLockSecToShort();
        }

        public override void OnActivated(System.Action whenFinished)
        {
            // Setup runs before the fade-in so the rows and icon are in place when the screen
            // becomes visible; the effect chain starts only after the base activation completes
            // and the caller's callback has run.
            this.Setup();
            SingletonMonoBehaviour<FadeManager>.Instance.Fadein();
            base.OnActivated(() =>
            {
                Util.Invoke(whenFinished);

                StartCoroutine(this.Routine_AfterActivated());
            });
        }

        private void Setup()
        {
            // Resets the list anchor so the rows built in CreateFirstRewardList sit at their
            // intended offsets.
            this.listAnchorObj.transform.localPosition = Vector3.zero;
            this.clearFloor = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techResult.commonResult.floor;

            this.firstRewardItem = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techResult.commonResult.floorFirstRewardItem;
            this.secondRewardItem = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.techResult.commonResult.floorSecondRewardItem;

            // Rows are built only when the first-reward master has records; otherwise showItemList
            // stays empty and Routine_ViewEffects skips the scroll.
            if (this.firstRewardManager.RecordList.Count > 0)
            {
                this.CreateFirstRewardList();
            }
            
            // アイテム（2つめ）
            if (this.secondRewardItem != null && this.secondRewardItem.itemId > 0)
            {
                // Icon and name are built only for an item id above zero; a second reward with id
                // 0 still reaches Routine_SecondRewardEffect, which then plays the no-item card
                // animation.
                var itemIcon = UIFactory.CreateCommonIcon();
                itemIcon.Setup(this.secondRewardItem.itemId, this.secondRewardItem.cnt);
                itemIcon.gameObject.transform.parent = this.itemIconAnchorObj.transform;
                itemIcon.gameObject.transform.localPosition = Vector3.zero;
                itemIcon.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
                itemIcon.SetLayer(5, "Menu");

                var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(this.secondRewardItem.itemId);
                this.itemNametext.Text = itemMaster.Name;
            }
        }
        // 報酬テーブル作成
        private void CreateFirstRewardList()
        {
            // Rows start at y = 320 (the value is negated when placed) and step down 160 per row.
            float startY = -320;

            var prefab = GameObjectHelper.GetPrefab(ResourceHelper.GetResultPrefabPath("FloorRewardItemPrefab"));
            // Builds rows for record indices -2 up to clearFloor, capped at index 5, so there are
            // at most eight rows. Example: clearFloor 3 gives indices -2 to 3, six rows from y =
            // 320 down to y = -480.
            var floorEndIndex = Mathf.Min(clearFloor + 1, 6);
            
            for (int i = -2; i < floorEndIndex; ++i)
            {
                // Indices outside the record list, including the two negative ones, get
                // Setup(null) and become empty rows above the first real reward.
                bool isValidIndex = MathHelper.IsInRange(i, 0, firstRewardManager.RecordList.Count - 1);
                
                var obj = GameObjectHelper.Instantiate(prefab);
                obj.transform.parent = this.listAnchorObj.transform;
                obj.transform.localPosition = new Vector3(0, -startY, -1);

                var controller = obj.GetComponent<FloorRewardItemController>();
                if (isValidIndex)
                {
                    controller.Setup(this.firstRewardManager.RecordList[i]);
                }
                else
                {
                    controller.Setup(null);
                }

                this.showItemList.Add(controller);
                startY += itemIconSize;
            }
        }

        #region effect

        IEnumerator Routine_AfterActivated()
        {
            var slideAnim = GameObjectHelper.GetComponentWithAssert<UISlideInObject>(this.contentObj);
            slideAnim.PlayEffect();

            // Waits for the slide's duration and delay plus half a second, so the effects start
            // after the content has settled.
            var waitTime = slideAnim.timeSec + slideAnim.waitSec;
            
            yield return new WaitForSeconds(waitTime + 0.5f);

            StartCoroutine(this.Routine_ViewEffects());
        }

        /// 演出実行
        IEnumerator Routine_ViewEffects()
        {
            // Each nested routine is stepped by hand, so its yields, including WaitForSeconds,
            // pass through this coroutine to Unity and the stages run strictly one after another.
            var clearFloorRoutine = this.Routine_ClearFloorEffect();
            while (clearFloorRoutine.MoveNext()) yield return clearFloorRoutine.Current;
            yield return new WaitForSeconds(0.5f);
            if (this.showItemList.Count > 0)
            {
                var firstRewardRoutine = this.Routine_FirstRewardEffect();
                while (firstRewardRoutine.MoveNext()) yield return firstRewardRoutine.Current;
            }
            // Before the second reward, waits for a touch on either the screen or the next button.
            if (this.secondRewardItem != null)
            {
                // タッチ待ちループ
                this.isWaitTouch = true;
                while (this.isWaitTouch) yield return null;
            }
            if (this.secondRewardItem != null)
            {
                // Clears the focused row's effect so it does not keep playing under the
                // second-reward card.
                this.targetItem.DestroyEffect();
                var secondRewardRoutine = this.Routine_SecondRewardEffect();
                while (secondRewardRoutine.MoveNext()) yield return secondRewardRoutine.Current;
            }

            this.isAllEffectEnd = true;
            yield break;
        }

        // クリア階層演出（テキスト更新）
        IEnumerator Routine_ClearFloorEffect()
        {
            float time = 0f;
            float totalTime = 1.0f;

            int floor = 1;
            int lastFloor = 1;

            // テキストの更新
            while (time <= totalTime)
            {
                time += Time.deltaTime;

                float progress = Mathf.Min(1f, time / totalTime);
                // Interpolates from floor 1 to clearFloor over one second and truncates. Example:
                // clearFloor 5 at progress 0.5 gives (5 - 1) * 0.5 + 1 = 3, shown as B3F; a tick
                // sound plays each time the shown number goes up.
                int value = (int)((this.clearFloor - floor) * (progress) + floor);
                this.clearFloorText.text = string.Format("B{0}F", value);
                if (value > lastFloor)
                {
                    lastFloor = value;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3010);
                }

                yield return null;
            }
            // Writes the exact final floor after the loop, because the truncated value may stop
            // short of it.
            this.clearFloorText.text = string.Format("B{0}F", clearFloor);
        }

        // 成功報酬演出
        IEnumerator Routine_FirstRewardEffect()
        {
            // First non-empty row, that is, the first real reward after the blank rows.
            int focusIndex = this.showItemList.FindIndex(item => !item.IsEmpty);

            var nextItem = this.showItemList[focusIndex];
            var backItem = this.showItemList[focusIndex + 1];
            float barTime = 0f;
            float barTotalTime = 1;

            // One scroll step per floor below the cleared one; clearFloor 1 gives zero steps and
            // no looping sound.
            int firstFloor = clearFloor - 1; // 初めて到達階層-1
            if (clearFloor > 1)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(3125, true);
            }

            // 次の報酬に移動するだけの処理
            for (int floor = 1; floor <= firstFloor; ++floor)
            {
                var nextRate = (float)floor / firstFloor;

                // Skip is checked only between steps, so a step that is already running finishes
                // first.
                if (this.isSkipEffect)
                {
                    break;
                }

                // Slides every row up one slot over barTotalTime seconds, from its resting
                // position 320 - 160 * index to 160 above it.
                while (barTime <= barTotalTime)
                {
                    barTime += Time.deltaTime;

                    for (int index = 0; index < showItemList.Count; ++index)
                    {
                        var orgPos = this.basePos + Vector3.down * itemIconSize * index;
                        var newPos = orgPos + Vector3.up * itemIconSize;
                        var vector = VectorHelper.Lerp(orgPos, newPos, (barTime) / barTotalTime);
                        this.showItemList[index].gameObject.transform.localPosition = vector;
                    }
                    yield return null;
                }

                // After every step except the last, the top row is recycled to the bottom so the
                // list keeps its length, and the next step's duration is tuned.
                if (floor != firstFloor)
                {
                    barTime = 0;

                    // On runs past floor 5, early steps get 0.2 s shorter each, down to 0.1 s, and
                    // steps from 90 percent on grow back toward 1 s. Example: clearFloor 11 gives
                    // ten steps lasting 1, 0.8, 0.6, 0.4, about 0.2, 0.1, 0.1, 0.1, 0.1 and 0.3 s.
                    if (nextRate < 0.7f && this.clearFloor > 5)
                    {
                        barTotalTime = Mathf.Max(barTotalTime - 0.2f, 0.1f);
                    }
                    else if (nextRate >= 0.9f)
                    {
                        barTotalTime = Mathf.Min(barTotalTime + 0.2f, 1);
                    }

                    nextItem = backItem;
                    backItem = this.showItemList[this.showItemList.Count - 1];
                    this.ItemSwap();
                }
                yield return null;
            }

            //最後のバー
            this.targetItem = this.showItemList.FindFirst(item => item.RewardFloor == this.clearFloor);

            // スキップされたら演出なしで上書き
            if (this.isSkipEffect)
            {
                // On skip, rows are snapped into place and refilled for floors clearFloor - 2
                // onward, so the cleared floor lands on the third row at y = 0, and that row
                // becomes the target.
                var firstPos = new Vector3(0, itemIconSize * 2, 0);
                var alreadyFloor = this.clearFloor - 2;
                foreach (var item in this.showItemList)
                {
                    item.gameObject.transform.localPosition = firstPos;
                    // A floor with no record gets null and shows as an empty row.
                    item.Setup(this.firstRewardManager.RecordDict.getOr(alreadyFloor, null));
                    if (alreadyFloor == this.clearFloor)
                    {
                        this.targetItem = item;
                    }
                    firstPos += Vector3.down * itemIconSize;
                    ++alreadyFloor;
                }
            }

            // Stops the looping sound started before the scroll, then plays the focus sound for
            // the target row.
            SingletonMonoBehaviour<SoundManager>.Instance.StopSe(3125);
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3126);
            this.targetItem.PlayFocusAnim();
        }

        // 報酬切り替え
        private void ItemSwap()
        {
            // Moves the top row below the current bottom row and refills it with the record for
            // the floor after the bottom row's (null if none). The list is then rotated so its
            // order still matches the rows from top to bottom.
            var first = this.showItemList[0];
            var last = this.showItemList[this.showItemList.Count - 1];

            // 最後要素の階層への移動
            first.gameObject.transform.localPosition =  last.gameObject.transform.localPosition + Vector3.down * itemIconSize;
            // 最後要素の階層
            var floor = this.firstRewardManager.RecordDict.getOrNull(last.RewardFloor + 1);
            first.Setup(floor);

            for (int i = 0; i < this.showItemList.Count - 1; ++i)
            {
                this.showItemList[i] = this.showItemList[i + 1];
            }
            this.showItemList[this.showItemList.Count - 1] = first;
        }

        // 最終報酬演出
        IEnumerator Routine_SecondRewardEffect()
        {
            // An item id of 0 selects the no-item card animation and skips the particle effects.
            var isNotItem = this.secondRewardItem.itemId == 0;

            var slide = this.textBoxAnchorObj.GetComponent<UISlideInObject>();
            slide.PlayEffect();
            
            // Text box built from text id 23005, placed under the text box anchor and given the
            // Menu sorting layer and this view's layer.
            var lock_Monologue = UIFactory.CreateTextBox1(TextHelper.Get(23005));
            GameObjectHelper.SetSortingLayerRecursively(lock_Monologue.gameObject, "Menu");
            GameObjectHelper.SetLayerRecursively(lock_Monologue.gameObject, this.gameObject.layer);
            lock_Monologue.transform.parent = this.textBoxAnchorObj.transform;
            lock_Monologue.transform.localPosition = Vector3.zero;

            this.secondRewardEffects.SetActive(true);
            this.touchScreenObj.SetActive(true);

            this.textBoxAnchorObj.SetActive(true);
            slide.PlayEffect();
            // タッチ待ちループ
            this.isWaitTouch = true;
            while (this.isWaitTouch) yield return null;
            
            // Hides the touch prompt once the touch wait has been released.
            this.touchScreenObj.SetActive(false);
            
            slide.PlayEffect();
            
            yield return null;

            var animName = !isNotItem ? "RewardResultCardAnim" : "RewardResultNotItemAnim";
            
            var anim = this.cardObj.GetComponent<Animation>();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3127);
            anim.Play(animName);
            if (anim.isPlaying)
            {
                yield return null;
            }

            if (!isNotItem)
            {
                // Both effects are created fresh on each call, one over the reward area and one on
                // the card, which is scaled up by 1.5.
                var resultEffect = this.FireEffect("Effects/screen_effect_font_tech_result_02", this.secondRewardEffects.transform, new Vector3(0.0f, 250.0f, -4.0f));
                var itemEffect = this.FireEffect("Effects/effect_result_tech_line_01", this.cardObj.transform, Vector3.zero);
                itemEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
            }

            // Short pause before the routine returns and Routine_ViewEffects sets isAllEffectEnd.
            yield return new WaitForSeconds(0.5f);
        }

        private GameObject FireEffect(string effectPath, Transform anchor, Vector3 position)
        {
            var prefab = GameObjectHelper.GetPrefab(effectPath);
            var addtionalEffectObj = GameObjectHelper.Instantiate(prefab);

            // Gives the effect sorting order 4 through the helper, then parents it to the anchor
            // at the given local position.
            GameObjectHelper.SetSortingOrderRecursively(addtionalEffectObj, 4);

            addtionalEffectObj.transform.parent = anchor;
            addtionalEffectObj.transform.localPosition = position;

            return addtionalEffectObj;
        }

        #endregion effect

        private void TriggerNext()
        {
            // Before the effects end, a press only releases a touch wait; unlike a screen touch,
            // it does not set skip.
            if (isWaitTouch && !isAllEffectEnd)
            {
                this.isWaitTouch = false;
            }

            if (this.isAllEffectEnd)
            {
                // The mission check runs on the first press after the effects end. If it reports a
                // reward, a dialog opens whose callback calls TriggerNext again, which now, with
                // missionChecked set, goes straight to the menu scene.
                if (!this.missionChecked)
                {
                    this.missionChecked = true;

                    XquestSectorId xquestSectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.XquestSectorId;
                    PlayerQuestStateModel playerQuestStateModel = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.playerQuestState;
                    bool flag = LevelViewController.CheckMissionReward(xquestSectorId, playerQuestStateModel);
                    if (flag)
                    {
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(2002);
                        SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(xquestSectorId, playerQuestStateModel.startTime, true, delegate
                        {
                            this.TriggerNext();
                        }, null);
                        return;
                    }
                }

                SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Scene.Menu);
            }
        }

        private void TriggerTouchScreen()
        {
            // A screen touch releases any touch wait and also sets skip; skip stays on, so later
            // touches only release waits.
            if (isWaitTouch)
            {
                this.isWaitTouch = false;
            }
            if (!this.isSkipEffect)
            {
                this.isSkipEffect = true;
            }
        }

    }
}
