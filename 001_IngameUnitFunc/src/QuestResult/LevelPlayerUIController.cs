/*
 * Shows the player's name, level and experience gain on the result screen and animates the
 * experience gauge from the old total to the new one. SetParam fills the labels and then either
 * calls whenEnd at once, when the level is already at max or there is no gain, or starts
 * StartProgress after a one-second delay. StartProgress hands the gauge controller three
 * callbacks: one updates the remaining-exp label as the gauge moves, one handles each level-up by
 * pausing the gauge behind a dialog, and one writes the final remaining exp and calls whenEnd.
 */
using System.Collections;
using UnityEngine;

namespace QuestResult
{
    public class LevelPlayerUIController : MonoBehaviour
    {
        [SerializeField]
        private TextMesh tkName;

        [SerializeField]
        private TextMesh tkNameSdw;

        [SerializeField]
        private TextMesh tkNextExp;

        [SerializeField]
        private TextMesh tkLevel;

        [SerializeField]
        private TextMesh tkExp;

        [SerializeField]
        private MenuGaugeController gauge;

        public void SetParam(string name, NumberDiffModel<long> expDiff, System.Action whenEnd)
        {
            int beforeLevel = LevelHelper.GetLevelByExp(expDiff.beforeValue);
            int afterLevel = LevelHelper.GetLevelByExp(expDiff.afterValue);

            tkNameSdw.text = tkName.text = name;
            tkLevel.text = "LV." + beforeLevel;
            tkExp.text = expDiff.Diff.ToString();

            if (LevelHelper.IsLevelMax(beforeLevel))
            {
                tkNextExp.text = "0";
                whenEnd();
            }
            else
            {
                // Remaining exp to the next level is the threshold for beforeLevel + 1 minus the
                // current total. Example: a threshold of 1000 with 850 exp shows 150.
                tkNextExp.text = (LevelHelper.GetExpByLevel(beforeLevel + 1) - expDiff.beforeValue).ToString();
                gauge.SetValue(LevelHelper.GetExpProgressOfLevel(expDiff.beforeValue)); // ゲージ値を調整
                if (expDiff.HasDiff)
                {
                    StartCoroutine(this.StartProgress(expDiff, whenEnd));
                }
                else
                {
                    whenEnd();
                }
            }
        }

        private IEnumerator StartProgress(NumberDiffModel<long> expDiff, System.Action whenEnd)
        {
            yield return new WaitForSeconds(1f);

            int before_level = LevelHelper.GetLevelByExp(expDiff.beforeValue);// 演出前レベル
            int after_level = LevelHelper.GetLevelByExp(expDiff.afterValue); // 演出後レベル
            float exp_gauge_value = LevelHelper.GetExpProgressOfLevel(expDiff.afterValue); // 経験値ゲージの加算量.
            int loop_count = after_level - before_level; // ゲージループ回数
            int level_in_view = before_level; // 現在のゲージで見せているレベル
            float gauge_speed = 1f; // ゲージの移動速度

            // 経験値ゲージの加算演出.
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3007);
            // The gauge is asked to wrap loop_count times, once per level gained, and to stop at
            // the new total's progress within its level. The per-frame callback shows what is left
            // of the level in view as that level's exp span times (1 - val); for example, a span
            // of 200 at val 0.25 shows 150.
            this.gauge.StartProgress(
                exp_gauge_value,
                loop_count,
                gauge_speed,
                (val) => tkNextExp.text = (int)((LevelHelper.GetExpByLevel(level_in_view + 1) - LevelHelper.GetExpByLevel(level_in_view)) * (1 - val)) + "",
                () =>
                {
                    level_in_view++;
                    tkLevel.text = "LV." + level_in_view;
                    // Speed 0 holds the gauge while the level-up dialog is open; the dialog's
                    // close callback restores the speed and replays the gauge sound.
                    this.gauge.SetSpeed(0f);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3114);

                    SingletonMonoBehaviour<DialogManager>.Instance.ShowLevelupDialog(() =>
                    {
                        this.gauge.SetSpeed(gauge_speed);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3007);
                    });

                    // After a level-up, shows how far the final total is below the new level's
                    // threshold, or 0 once it has passed that threshold.
                    this.tkNextExp.text =
                        LevelHelper.GetExpByLevel(level_in_view) > expDiff.afterValue ?
                        (LevelHelper.GetExpByLevel(level_in_view) - expDiff.afterValue) + "" :
                        "0";
                },
                () =>
                {
                    // Final label: 0 at max level, otherwise the exp still needed from the new
                    // total to the next threshold.
                    if (LevelHelper.IsLevelMax(after_level))
                    {
                        this.tkNextExp.text = "0";
                    }
                    else
                    {
                        this.tkNextExp.text = (LevelHelper.GetExpByLevel(after_level + 1) - expDiff.afterValue) + "";

                    }

                    whenEnd();
                }
                );
        }

        public void Flash()
        {
            // Delegates the flash to the gauge with the value 100.
            this.gauge.Flash(100);
        }
    }
}
