/*
 * Shows one unit's name, icon, level and experience gain on the result screen and animates its
 * experience gauge. SetParam fills the labels from the before and after unit models. It then calls
 * whenEnd at once if the unit was already at its level cap or gained nothing, and otherwise starts
 * StartProgress after a one-second delay. Each level-up reported by the gauge raises the shown
 * level and plays the level-up animation, and whenEnd is passed on as the gauge's completion
 * callback.
 */
using System.Collections;
using UnityEngine;

namespace QuestResult
{
    public class LevelUnitUIController : MonoBehaviour
    {
        [SerializeField]
        private TextMesh tkName;

        [SerializeField]
        private TextMesh tkNameSdw;

        [SerializeField]
        private TextMesh tkExp;

        [SerializeField]
        private TextMesh tkLevel;

        [SerializeField]
        private MenuGaugeController gauge;

        [SerializeField]
        private PrefabInPrefab iconPrefab;

        private UnitIconController icon;

        [SerializeField]
        private GameObject levelUpObj;

        public void SetParam(PlayerUnitModel before, PlayerUnitModel after, System.Action whenEnd)
        {
            // The icon controller is looked up from the prefab's child on every call.
            this.iconPrefab.GetComponentFromChild<UnitIconController>(out this.icon);

            tkNameSdw.text = tkName.text = before.Master.name;
            // The gain is clamped at 0, so a lower after value never shows as negative.
            tkExp.text = Mathf.Max(0, after.exp - before.exp) + "";
            tkLevel.text = "LV." + before.level;
            this.icon.SetUnit(after);
            this.icon.LabelType = Types.UnitLabelType.None;

            this.levelUpObj.SetActive(false);

            // 最大Lv
            if (before.level == before.Master.lvMax)
            {
                // At the cap the gauge value is never set.
                whenEnd();
            }
            else
            {
                this.gauge.SetValue(UnitLevelHelper.GetExpProgressOfLevel(before)); // ゲージ値を調整
                if (before.exp == after.exp)
                {
                    whenEnd();
                }
                else
                {
                    StartCoroutine(this.StartProgress(before, after, whenEnd));
                }
            }
        }

        private IEnumerator StartProgress(PlayerUnitModel before, PlayerUnitModel after, System.Action whenEnd)
        {
            yield return new WaitForSeconds(1f);

            // When the unit ends at its cap, the gauge fills to full with one fewer wrap. Example:
            // levels 8 to 10 with a cap of 10 give one wrap and a fill to 1, while levels 3 to 5
            // below the cap give two wraps and stop at level 5's progress.
            float exp_gauge_value = (after.level != after.Master.lvMax) ? UnitLevelHelper.GetExpProgressOfLevel(after) : 1f; // 経験値ゲージの加算量.
            int loop_count = (after.level != after.Master.lvMax) ? after.level - before.level : (after.level - before.level) - 1; // ゲージループ回数
            int level_in_view = before.level; // 現在のゲージで見せているレベル
            float gauge_speed = 1f; // ゲージの移動速度

            // 経験値ゲージの加算演出.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3007);
            // No per-frame callback is passed, so the labels change only on level-ups.
            this.gauge.StartProgress(
                exp_gauge_value,
                loop_count,
                gauge_speed,
                null,
                () =>
                {
                    level_in_view++;
                    tkLevel.text = "LV." + level_in_view;
                    // The level-up marker, hidden in SetParam, is shown and its animation replayed
                    // on every level gained.
                    this.levelUpObj.SetActive(true);
                    this.levelUpObj.GetComponent<Animation>().Play("Levelup");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3086);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3007);
                },
                whenEnd);
        }

        public void Flash()
        {
            this.gauge.Flash(100);
        }
    }
}
