/*
 * Shows one unit's level, star count, four stats and experience gauge, and animates a unit's gain
 * from one model to another. Awake looks up the display components once. Setup draws a unit,
 * SetupPreview overlays a target model in green against the one given to Setup, and StartAnim
 * swaps in both models and runs an experience count-up followed by stat count-ups. StartAnim,
 * CancelAnim and the coroutines share the isAnimating flag: clearing it stops the level handling
 * and makes the stat count-ups jump to their final numbers. StartAnim writes intermediate levels
 * into the model passed as prev.
 */
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class UnitParameterController : MonoBehaviour
{
    [SerializeField]
    private GameObject unitIconRoot;
    private UnitIconController unitIcon;

    [SerializeField]
    private GameObject raritySpriteObj;
    private tk2dSprite raritySprite;

    [SerializeField]
    private GameObject lvTextObj;
    private tk2dTextMesh lvText;

    [SerializeField]
    private GameObject starCntTextObj;
    private tk2dTextMesh starCntText;

    [SerializeField]
    private GameObject starCntPlusTextObj;
    private tk2dTextMesh starCntPlusText;

    [SerializeField]
    private GameObject hpTitleTextObj;
    private TextMeshController hpTitleText;

    [SerializeField]
    private GameObject hpTextObj;
    private tk2dTextMesh hpText;

    [SerializeField]
    private GameObject hpPlusTextObj;
    private tk2dTextMesh hpPlusText;

    [SerializeField]
    private GameObject apTitleTextObj;
    private TextMeshController apTitleText;

    [SerializeField]
    private GameObject apTextObj;
    private tk2dTextMesh apText;

    [SerializeField]
    private GameObject apPlusTextObj;
    private tk2dTextMesh apPlusText;

    [SerializeField]
    private GameObject atkTitleTextObj;
    private TextMeshController atkTitleText;

    [SerializeField]
    private GameObject atkTextObj;
    private tk2dTextMesh atkText;

    [SerializeField]
    private GameObject atkPlusTextObj;
    private tk2dTextMesh atkPlusText;

    [SerializeField]
    private GameObject defTitleTextObj;
    private TextMeshController defTitleText;

    [SerializeField]
    private GameObject defTextObj;
    private tk2dTextMesh defText;

    [SerializeField]
    private GameObject defPlusTextObj;
    private tk2dTextMesh defPlusText;

    [SerializeField]
    private GameObject expGaugeObj;
    private MenuGaugeController expGauge;

    [SerializeField]
    private GameObject expGaugePreviewObj;
    private MenuGaugeController expGaugePreview;

    [SerializeField]
    private GameObject expRemainObj;
    private tk2dTextMesh expRemain;

    [SerializeField]
    private GameObject lvUpObj;
    private tk2dSprite lvUp;

    [SerializeField]
    private GameObject maskObj;

    [SerializeField]
    private GameObject maskTextObj;
    private TextMesh maskText;

    /// <summary>
    /// Model that Setup or StartAnim last drew. After StartAnim it is the prev model, and its level
    /// changes as the animation passes each level.
    /// </summary>
    public PlayerUnitModel UnitModel { get { return unitModel; } }
    private PlayerUnitModel unitModel;
    /// <summary>
    /// Target model that SetupPreview and StartAnim compare against unitModel. AnimationComplete
    /// redraws the display from it.
    /// </summary>
    private PlayerUnitModel previewUnitModel;

    /// <summary>
    /// Set by StartAnim and cleared only by AnimationComplete. The experience stream and the stat
    /// count-ups stop once it is false.
    /// </summary>
    private bool isAnimating;
    private System.Action onAnimCompleted;

    private void Awake()
    {
        // The icon is built at run time, parented under unitIconRoot at its origin, and moved
        // recursively to the Overlay sorting layer.
        this.unitIcon = UIFactory.CreateUnitIcon();
        this.unitIcon.gameObject.transform.parent = this.unitIconRoot.transform;
        this.unitIcon.gameObject.transform.localPosition = Vector3.zero;
        GameObjectHelper.SetSortingLayerRecursively(this.unitIcon.gameObject, "Overlay");

        // Components are looked up once here, and every other method relies on these fields being
        // set.
        this.raritySprite = GameObjectHelper.GetComponent<tk2dSprite>(this.raritySpriteObj);
        this.lvText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.lvTextObj);
        this.starCntText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.starCntTextObj);
        this.starCntPlusText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.starCntPlusTextObj);
        this.hpTitleText = GameObjectHelper.GetComponent<TextMeshController>(this.hpTitleTextObj);
        this.hpText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.hpTextObj);
        this.hpPlusText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.hpPlusTextObj);
        this.apTitleText = GameObjectHelper.GetComponent<TextMeshController>(this.apTitleTextObj);
        this.apText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.apTextObj);
        this.apPlusText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.apPlusTextObj);
        this.atkTitleText = GameObjectHelper.GetComponent<TextMeshController>(this.atkTitleTextObj);
        this.atkText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.atkTextObj);
        this.atkPlusText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.atkPlusTextObj);
        this.defTitleText = GameObjectHelper.GetComponent<TextMeshController>(this.defTitleTextObj);
        this.defText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.defTextObj);
        this.defPlusText = GameObjectHelper.GetComponent<tk2dTextMesh>(this.defPlusTextObj);
        this.expGauge = GameObjectHelper.GetComponent<MenuGaugeController>(this.expGaugeObj);
        this.expGaugePreview = GameObjectHelper.GetComponent<MenuGaugeController>(this.expGaugePreviewObj);
        this.expRemain = GameObjectHelper.GetComponent<tk2dTextMesh>(this.expRemainObj);
        this.lvUp = GameObjectHelper.GetComponent<tk2dSprite>(this.lvUpObj);
        GameObjectHelper.GetComponent(this.maskTextObj, out this.maskText);
    }

    /// <summary>
    /// Draws the unit's current values in the base colour and resets the preview state: the preview
    /// gauge is emptied and the level-up and star-plus objects are hidden.
    /// </summary>
    public void Setup(PlayerUnitModel model)
    {
        this.unitModel = model;
        this.unitIcon.SetUnit(this.unitModel);
        this.unitIcon.RarityVisible = false;
        this.unitIcon.LabelVisible = false;
        // The lambda captures the parameter rather than the field, so it keeps opening this
        // model's detail even if unitModel is reassigned. StartAnim clears it.
        this.unitIcon.OnHold = () => { MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(model, false, null); };

        this.raritySprite.SetSprite(ResourceHelper.GetUnitRaritySpriteNameWithIcon(this.unitModel.Master.rarity));
        tk2dHelper.SetText(this.lvText, string.Format("{0}/{1}", this.unitModel.LvInView, this.unitModel.Master.lvMax));
        tk2dHelper.SetColor(this.lvText, Constants.TextColor2);

        tk2dHelper.SetText(this.starCntText, this.unitModel.StarCntText);
        // A positive star count shows in green, and zero or less shows in the base colour.
        if (this.unitModel.StarCnt > 0)
        {
            tk2dHelper.SetColor(this.starCntText, Color.green);
        }
        else
        {
            tk2dHelper.SetColor(this.starCntText, Constants.TextColor2);
        }

        tk2dHelper.SetText(this.hpText, this.unitModel.HpMax.ToString());
        tk2dHelper.SetColor(this.hpText, Constants.TextColor2);
        tk2dHelper.SetText(this.apText, this.unitModel.UnitWithLv.Ap.ToString());
        tk2dHelper.SetColor(this.apText, Constants.TextColor2);
        tk2dHelper.SetText(this.atkText, this.unitModel.Atk.ToString());
        tk2dHelper.SetColor(this.atkText, Constants.TextColor2);
        tk2dHelper.SetText(this.defText, this.unitModel.Dfs.ToString());
        tk2dHelper.SetColor(this.defText, Constants.TextColor2);

        // The gauge is floored at 0.01, so a progress of 0 still draws a sliver.
        this.expGauge.SetValue(Mathf.Max(UnitLevelHelper.GetExpProgressOfLevel(unitModel), 0.01f));
        this.expGaugePreview.SetValue(0.0f);
        tk2dHelper.SetText(this.expRemain, UnitLevelHelper.GetExpRemain(unitModel).ToString());
        lvUpObj.SetActive(false);
        starCntPlusTextObj.SetActive(false);
    }

    /// <summary>
    /// Must follow Setup, because it reads unitModel. Each value shows the preview model's number
    /// and turns green when it differs from the current one. The level maximum still comes from the
    /// current model's master.
    /// </summary>
    public void SetupPreview(PlayerUnitModel model)
    {
        this.previewUnitModel = model;
        tk2dHelper.SetText(this.lvText, string.Format("{0}/{1}", this.previewUnitModel.LvInView, this.unitModel.Master.lvMax));
        tk2dHelper.SetColor(this.lvText, unitModel.LvInView == previewUnitModel.LvInView ? Constants.TextColor2 : Color.green);

        tk2dHelper.SetText(this.starCntText, this.unitModel.StarCntText);
        if (this.unitModel.StarCnt > 0)
        {
            tk2dHelper.SetColor(this.starCntText, Color.green);
        }
        else
        {
            tk2dHelper.SetColor(this.starCntText, Constants.TextColor2);
        }
        // The plus text shows the gap: current 2 and preview 5 give "+3". Equal counts hide it,
        // and the star text itself keeps the current count.
        if (this.unitModel.StarCnt != this.previewUnitModel.StarCnt)
        {
            this.starCntPlusTextObj.SetActive(true);
            tk2dHelper.SetText(this.starCntPlusText, "+" + (this.previewUnitModel.StarCnt - this.unitModel.StarCnt));
        }
        else
        {
            this.starCntPlusTextObj.SetActive(false);
        }

        tk2dHelper.SetText(this.hpText, previewUnitModel.HpMax.ToString());
        tk2dHelper.SetColor(this.hpText, unitModel.HpMax == previewUnitModel.HpMax ? Constants.TextColor2 : Color.green);
        tk2dHelper.SetText(this.apText, previewUnitModel.UnitWithLv.Ap.ToString());
        tk2dHelper.SetColor(this.apText, unitModel.UnitWithLv.Ap == previewUnitModel.UnitWithLv.Ap ? Constants.TextColor2 : Color.green);
        tk2dHelper.SetText(this.atkText, previewUnitModel.Atk.ToString());
        tk2dHelper.SetColor(this.atkText, unitModel.Atk == previewUnitModel.Atk ? Constants.TextColor2 : Color.green);
        tk2dHelper.SetText(this.defText, previewUnitModel.Dfs.ToString());
        tk2dHelper.SetColor(this.defText, unitModel.Dfs == previewUnitModel.Dfs ? Constants.TextColor2 : Color.green);

        // At the same level, the main gauge keeps the current progress next to the preview gauge.
        // At a different level, the main gauge is emptied. For example, current level 3 at 0.4
        // with preview level 3 at 0.7 gives 0.4 and 0.7, while a preview at level 4 with 0.2 gives
        // 0 and 0.2.
        this.expGauge.SetValue(previewUnitModel.level == unitModel.level ? Mathf.Max(UnitLevelHelper.GetExpProgressOfLevel(unitModel), 0.01f) : 0.0f);
        this.expGaugePreview.SetValue(Mathf.Max(UnitLevelHelper.GetExpProgressOfLevel(previewUnitModel), 0.01f));
        tk2dHelper.SetText(this.expRemain, UnitLevelHelper.GetExpRemain(previewUnitModel).ToString());
    }

    /// <summary>
    /// Draws prev, then counts experience up to after. Once that ends, all four stats count from
    /// prev's values to after's together, and onComplete runs when the last one finishes. The
    /// icon's hold action is removed here.
    /// </summary>
    public void StartAnim(PlayerUnitModel prev, PlayerUnitModel after, System.Action onComplete)
    {
        this.unitModel = prev;
        this.previewUnitModel = after;
        this.isAnimating = true;
        this.unitIcon.SetUnit(this.unitModel);
        this.unitIcon.RarityVisible = false;
        this.unitIcon.LabelVisible = false;
        this.unitIcon.OnHold = null;

        this.raritySprite.SetSprite(ResourceHelper.GetUnitRaritySpriteNameWithIcon(this.unitModel.Master.rarity));
        tk2dHelper.SetText(this.lvText, string.Format("{0}/{1}", this.unitModel.LvInView, this.unitModel.Master.lvMax));
        tk2dHelper.SetText(this.starCntText, this.unitModel.StarCntText);
        tk2dHelper.SetText(this.hpText, this.unitModel.HpMax.ToString());
        tk2dHelper.SetText(this.apText, this.unitModel.UnitWithLv.Ap.ToString());
        tk2dHelper.SetText(this.atkText, this.unitModel.Atk.ToString());
        tk2dHelper.SetText(this.defText, this.unitModel.Dfs.ToString());
        this.expGauge.SetValue(Mathf.Max(UnitLevelHelper.GetExpProgressOfLevel(unitModel), 0.01f));
        this.expGaugePreview.SetValue(0.0f);
        tk2dHelper.SetText(this.expRemain, UnitLevelHelper.GetExpRemain(unitModel).ToString());

        this.lvUpObj.SetActive(false);

        // prev_unit is captured before any level change, so each plus text shows the total gain
        // since the start rather than the last step.
        var prev_unit = this.unitModel.UnitWithLv;
        var prev_lv = prev_unit.Lv;
        var after_unit = this.previewUnitModel.UnitWithLv;

        // Experience is expressed as level plus the fraction of that level, so one float spans
        // several levels. Level 3 at 0.4 gives 3.4 and level 5 at 0.2 gives 5.2, so at speed 1 the
        // count-up takes about 1.8 seconds.
        var start = UnitLevelHelper.GetExpProgressOfLevel(this.unitModel) + this.unitModel.level;
        var end = UnitLevelHelper.GetExpProgressOfLevel(this.previewUnitModel) + this.previewUnitModel.level;

        var obsIncreaseValue = Observable.FromCoroutine<float>(
            observer => IncreaseValueCoroutine(observer, start, end, 1.0f)
        );
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEType.RESULT_EXP_INCREASE);
        // TakeWhile passes values only while isAnimating holds, so after CancelAnim no further
        // levels are applied.
        obsIncreaseValue.TakeWhile(_ => isAnimating).Subscribe(val =>
        {
            // The integer part is the level reached. Going from 3.98 to 4.05 crosses into level 4,
            // and the branch runs once for that level.
            int lv = (int)val;
            if (prev_lv != lv)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEType.RESULT_EXP_LEVELUP);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEType.RESULT_EXP_INCREASE);

                // Writes the new level into the prev model, so UnitWithLv and LvInView return that
                // level's values for the texts below.
                unitModel.level = lv;
                var unit = unitModel.UnitWithLv;

                tk2dHelper.SetText(this.lvText, string.Format("{0}/{1}", this.unitModel.LvInView, this.unitModel.Master.lvMax));
                if (prev_unit.HpMax != unit.HpMax)
                {
                    UpdatePlusText(this.hpPlusText, prev_unit.HpMax, unit.HpMax);
                }
                if (prev_unit.Ap != unit.Ap)
                {
                    UpdatePlusText(this.apPlusText, prev_unit.Ap, unit.Ap);
                }
                if (prev_unit.Atk != unit.Atk)
                {
                    UpdatePlusText(this.atkPlusText, prev_unit.Atk, unit.Atk);
                }
                if (prev_unit.Dfs != unit.Dfs)
                {
                    UpdatePlusText(this.defPlusText, prev_unit.Dfs, unit.Dfs);
                }

                prev_lv = lv;

                this.StartCoroutine("LevelUp");
            }

            // The gauge shows the fraction within the current level, floored at 0.01. At 5.2 it
            // shows 0.2, and at exactly 5.0 it shows 0.01.
            this.expGauge.SetValue(Mathf.Max(val - lv, 0.01f));
        }, () =>
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEType.RESULT_EXP_END);
            tk2dHelper.SetText(this.expRemain, UnitLevelHelper.GetExpRemain(this.previewUnitModel).ToString());
            Observable.Merge(
                ChangeValueAnim(this.hpText, this.hpPlusText, prev_unit.HpMax, after_unit.HpMax),
                ChangeValueAnim(this.apText, this.apPlusText, prev_unit.Ap, after_unit.Ap),
                ChangeValueAnim(this.atkText, this.atkPlusText, prev_unit.Atk, after_unit.Atk),
                ChangeValueAnim(this.defText, this.defPlusText, prev_unit.Dfs, after_unit.Dfs)
            ).Subscribe(_ => { }, onComplete);
        });
    }

    /// <summary>
    /// Shows the gain as a signed difference: HP 120 before and 135 now gives "+15".
    /// </summary>
    private void UpdatePlusText(tk2dTextMesh plusText, int prev, int after)
    {
        plusText.gameObject.SetActive(true);
        tk2dHelper.SetText(plusText, "+" + (after - prev));
    }

    /// <summary>
    /// The coroutine starts only when the observable is subscribed. A stat that did not change
    /// completes at once.
    /// </summary>
    private IObservable<Unit> ChangeValueAnim(tk2dTextMesh text, tk2dTextMesh plusText, int prev, int after)
    {
        return Observable.FromCoroutine<Unit>(
            observer => ChangeValueInTimeCoroutine(observer, text, plusText, prev, after, 1.0f)
        );
    }

    /// <summary>
    /// Does nothing unless StartAnim is running. Otherwise it jumps straight to the final state.
    /// </summary>
    public void CancelAnim()
    {
        if (!this.isAnimating) return;

        AnimationComplete();
    }

    /// <summary>
    /// Clears isAnimating first, so the running stream and coroutines stop at their next step. It
    /// then redraws through Setup, which makes the target model unitModel and restores the hold
    /// action.
    /// </summary>
    private void AnimationComplete()
    {
        this.isAnimating = false;

        Setup(this.previewUnitModel);

        var unit = this.unitModel.UnitWithLv;
        var prevUnit = this.previewUnitModel.UnitWithLv;

        if (unit.HpMax != prevUnit.HpMax)
        {
            tk2dHelper.SetColor(this.hpText, Color.green);
        }
        if (unit.Ap != prevUnit.Ap)
        {
            tk2dHelper.SetColor(this.apText, Color.green);
        }
        if (unit.Atk != prevUnit.Atk)
        {
            tk2dHelper.SetColor(this.atkText, Color.green);
        }
        if (unit.Dfs != prevUnit.Dfs)
        {
            tk2dHelper.SetColor(this.defText, Color.green);
        }

        // The field is read and cleared before the invoke, so a stored callback runs at most once.
        var onComplete = this.onAnimCompleted;
        this.onAnimCompleted = null;

        Util.Invoke(onComplete);
    }

    /// <summary>
    /// Emits one value per frame, moving from start toward end at speed units per second. Min makes
    /// the last value exactly end. If start is not below end, nothing is emitted and the observer
    /// completes at once.
    /// </summary>
    private IEnumerator IncreaseValueCoroutine(IObserver<float> observer, float start, float end, float speed)
    {
        var val = start;
        while (val < end)
        {
            val = Mathf.Min(val + Time.deltaTime * speed, end);
            observer.OnNext(val);
            yield return null;
        }

        observer.OnCompleted();
    }

    private IEnumerator IncreaseValueInTimeCoroutine(IObserver<float> observer, float start, float end, float totalTime)
    {
        var time = 0.0f;
        while (time < totalTime)
        {
            time = Mathf.Min(time + Time.deltaTime, totalTime);
            var val = Mathf.Lerp(start, end, time / totalTime);

            observer.OnNext(val);
            yield return null;
        }

        observer.OnCompleted();
    }

    /// <summary>
    /// Counts text from start to end over totalTime while plusText shows what remains: 100 to 150
    /// at half time shows 125 and "+25". Whether the loop is skipped for equal values or left early
    /// because isAnimating is false, it still ends on the final value with plusText hidden.
    /// </summary>
    private IEnumerator ChangeValueInTimeCoroutine(IObserver<Unit> observer, tk2dTextMesh text, tk2dTextMesh plusText, float start, float end, float totalTime)
    {
        if (start != end)
        {
            tk2dHelper.SetColor(text, Color.green);
            var time = 0.0f;
            while (time < totalTime && this.isAnimating)
            {
                time = Mathf.Min(time + Time.deltaTime, totalTime);
                // The cast truncates, so the shown number can trail the interpolated one by less
                // than one until the final line writes end.
                var val = (int)(Mathf.Lerp(start, end, time / totalTime));
                tk2dHelper.SetText(text, val.ToString());
                tk2dHelper.SetText(plusText, "+" + (end - val));
                yield return null;
            }
        }

        tk2dHelper.SetText(text, ((int)end).ToString());
        plusText.gameObject.SetActive(false);
        observer.OnCompleted();
    }

    /// <summary>
    /// Fades the badge in over the first 0.1 seconds, holds full alpha until 0.2 and fades it out
    /// by 0.3, while it rises from 0 to 30 in local Y. Deactivating lvUpObj from elsewhere ends the
    /// loop early.
    /// </summary>
    private IEnumerator LevelUp()
    {
        var time = 0.0f;
        this.lvUpObj.SetActive(true);
        while (this.lvUpObj.activeSelf && time < 0.3f)
        {
            if (time < 0.1f)
            {
                var col = this.lvUp.color;
                col.a = Mathf.Lerp(0.0f, 1.0f, time * 10.0f);
                this.lvUp.color = col;
            }
            else if (0.2f <= time)
            {
                var col = this.lvUp.color;
                col.a = Mathf.Lerp(1.0f, 0.0f, (time - 0.2f) * 10.0f);
                this.lvUp.color = col;
            }
            else
            {
                var col = this.lvUp.color;
                col.a = 1.0f;
                this.lvUp.color = col;
            }

            this.lvUpObj.transform.SetLocalPositionY(Mathf.Lerp(0.0f, 30.0f, time / 0.3f));

            yield return null;
            // Time advances after the yield, so the first frame draws at time 0 with alpha 0.
            time += Time.deltaTime;
        }

        this.lvUpObj.SetActive(false);
    }

    /// <summary>
    /// Toggles the mask object and sets its caption. With no arguments it shows the mask with no
    /// text.
    /// </summary>
    public void ShowMask(bool f = true, string s = "") { this.maskObj.SetActive(f); this.maskText.text = s; }
}
