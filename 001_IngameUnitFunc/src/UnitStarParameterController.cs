/*
 * Shows a star upgrade's bonuses on five text objects: hp, ap, atk and dfs as "+n" and skillCnt as
 * "-n". Only entries with a positive value are shown. Awake colours the texts and makes sure each
 * one has a renderer controller and an alpha controller. Setup places the shown bonuses at once.
 * StartAnimObservable builds a sequence in which they appear one after another, and StartAnim
 * subscribes to it and calls back when it ends or fails.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class UnitStarParameterController : MonoBehaviour
{
    [SerializeField]
    private GameObject hpTextObj;
    private tk2dTextMesh hpText;
    private UIRendererController hpRenderer;
    private AlphaAnimationController hpAlpha;

    [SerializeField]
    private GameObject apTextObj;
    private tk2dTextMesh apText;
    private UIRendererController apRenderer;
    private AlphaAnimationController apAlpha;

    [SerializeField]
    private GameObject atkTextObj;
    private tk2dTextMesh atkText;
    private UIRendererController atkRenderer;
    private AlphaAnimationController atkAlpha;

    [SerializeField]
    private GameObject defTextObj;
    private tk2dTextMesh defText;
    private UIRendererController defRenderer;
    private AlphaAnimationController defAlpha;

    [SerializeField]
    private GameObject skillCntTextObj;
    private tk2dTextMesh skillCntText;
    private UIRendererController skillCntRenderer;
    private AlphaAnimationController skillCntAlpha;

    public PlayerUnitModel UnitModel { get { return unitModel; } }
    private PlayerUnitModel unitModel;

    private bool isAnimating;
    private System.Action onAnimCompleted;

    private void Awake()
    {
        this.hpText = GameObjectHelper.GetComponent<tk2dTextMesh>(hpTextObj);
        this.apText = GameObjectHelper.GetComponent<tk2dTextMesh>(apTextObj);
        this.atkText = GameObjectHelper.GetComponent<tk2dTextMesh>(atkTextObj);
        this.defText = GameObjectHelper.GetComponent<tk2dTextMesh>(defTextObj);
        this.skillCntText = GameObjectHelper.GetComponent<tk2dTextMesh>(skillCntTextObj);
        this.hpText.color = Constants.Colors.FusionEnhancementColor;
        this.apText.color = Constants.Colors.FusionEnhancementColor;
        this.atkText.color = Constants.Colors.FusionEnhancementColor;
        this.defText.color = Constants.Colors.FusionEnhancementColor;
        this.skillCntText.color = Constants.Colors.FusionEnhancementColor;

        // GetOrAddComponent adds the controllers when a text object lacks them, so these fields
        // are set either way.
        this.hpRenderer = GameObjectHelper.GetOrAddComponent<UIRendererController>(this.hpTextObj);
        this.apRenderer = GameObjectHelper.GetOrAddComponent<UIRendererController>(this.apTextObj);
        this.atkRenderer = GameObjectHelper.GetOrAddComponent<UIRendererController>(this.atkTextObj);
        this.defRenderer = GameObjectHelper.GetOrAddComponent<UIRendererController>(this.defTextObj);
        this.skillCntRenderer = GameObjectHelper.GetOrAddComponent<UIRendererController>(this.skillCntTextObj);

        this.hpAlpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(this.hpTextObj);
        this.apAlpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(this.apTextObj);
        this.atkAlpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(this.atkTextObj);
        this.defAlpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(this.defTextObj);
        this.skillCntAlpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(this.skillCntTextObj);
    }

    /// <summary>
    /// Shows each positive bonus at its resting place and hides the rest. Resetting localPosition
    /// to zero undoes any offset left by an earlier jump-in. For example, hp 0 with atk 12 hides hp
    /// and shows "+12" for atk.
    /// </summary>
    public void Setup(UnitStarParamMasterModel starParamMaster)
    {
        if (0 < starParamMaster.hp)
        {
            this.hpRenderer.SetVisible(true);
            tk2dHelper.SetText(this.hpText, "+" + starParamMaster.hp);
            this.hpTextObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.hpRenderer.SetVisible(false);
        }

        if (0 < starParamMaster.ap)
        {
            this.apRenderer.SetVisible(true);
            tk2dHelper.SetText(this.apText, "+" + starParamMaster.ap);
            this.apTextObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.apRenderer.SetVisible(false);
        }

        if (0 < starParamMaster.atk)
        {
            this.atkRenderer.SetVisible(true);
            tk2dHelper.SetText(this.atkText, "+" + starParamMaster.atk);
            this.atkTextObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.atkRenderer.SetVisible(false);
        }

        if (0 < starParamMaster.dfs)
        {
            this.defRenderer.SetVisible(true);
            tk2dHelper.SetText(this.defText, "+" + starParamMaster.dfs);
            this.defTextObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.defRenderer.SetVisible(false);
        }

        // skillCnt is drawn with a minus sign, so 2 shows "-2".
        if (0 < starParamMaster.skillCnt)
        {
            this.skillCntRenderer.SetVisible(true);
            tk2dHelper.SetText(this.skillCntText, "-" + starParamMaster.skillCnt);
            this.skillCntTextObj.transform.localPosition = Vector3.zero;
        }
        else
        {
            this.skillCntRenderer.SetVisible(false);
        }
    }

    /// <summary>
    /// Hides all five entries. StartAnimObservable only touches entries with a positive bonus, so
    /// this sets the others' state beforehand.
    /// </summary>
    public void SetInvisible()
    {
        this.hpRenderer.SetVisible(false);
        this.apRenderer.SetVisible(false);
        this.atkRenderer.SetVisible(false);
        this.defRenderer.SetVisible(false);
        this.skillCntRenderer.SetVisible(false);
    }

    /// <summary>
    /// The error path and the completion path both call onCompleted, so the caller is notified
    /// either way. Emitted values are ignored.
    /// </summary>
    public void StartAnim(UnitStarParamMasterModel starParamMaster, System.Action onCompleted)
    {
        this.StartAnimObservable(starParamMaster).Subscribe(Util.DoNothing<Unit>, _ =>
        {
            Util.Invoke(onCompleted);
        }, () =>
        {
            Util.Invoke(onCompleted);
        });
    }

    /// <summary>
    /// The sound plays and the texts are set when this method is called, not when the result is
    /// subscribed. Each positive bonus adds two steps: becoming visible, then a jump-in and an
    /// alpha change merged so they run together.
    /// </summary>
    public IObservable<Unit> StartAnimObservable(UnitStarParamMasterModel starParamMaster)
    {
        // Each jump-in uses this 40-unit downward offset and the origin, with time 0.3.
        var diffPos = new Vector3(0.0f, -40.0f, 0.0f);
        var time = 0.3f;
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEType.RESULT_STAR_NUM_INCREASE);

        var obsList = new List<IObservable<Unit>>();
        if (0 < starParamMaster.hp)
        {
            obsList.Add(this.hpRenderer.SetVisibleObservable(true));
            tk2dHelper.SetText(this.hpText, "+" + starParamMaster.hp);
            var hpCord = this.hpTextObj.GetOrAddComponent<UICoordinateController>();
            obsList.Add(Observable.Merge(hpCord.StartJumpIn(diffPos, Vector3.zero, time), hpAlpha.ChangeAlphaObservable(EasingFuncs.Linear, 0.1f)));
        }
        if (0 < starParamMaster.ap)
        {
            obsList.Add(this.apRenderer.SetVisibleObservable(true));
            tk2dHelper.SetText(this.apText, "+" + starParamMaster.ap);
            var apCord = this.apTextObj.GetOrAddComponent<UICoordinateController>();
            obsList.Add(Observable.Merge(apCord.StartJumpIn(diffPos, Vector3.zero, time), apAlpha.ChangeAlphaObservable(EasingFuncs.Linear, 0.1f)));
        }
        if (0 < starParamMaster.atk)
        {
            obsList.Add(this.atkRenderer.SetVisibleObservable(true));
            tk2dHelper.SetText(this.atkText, "+" + starParamMaster.atk);
            var atkCord = this.atkTextObj.GetOrAddComponent<UICoordinateController>();
            obsList.Add(Observable.Merge(atkCord.StartJumpIn(diffPos, Vector3.zero, time), atkAlpha.ChangeAlphaObservable(EasingFuncs.Linear, 0.1f)));
        }
        if (0 < starParamMaster.dfs)
        {
            obsList.Add(this.defRenderer.SetVisibleObservable(true));
            tk2dHelper.SetText(this.defText, "+" + starParamMaster.dfs);
            var dfsCord = this.defTextObj.GetOrAddComponent<UICoordinateController>();
            obsList.Add(Observable.Merge(dfsCord.StartJumpIn(diffPos, Vector3.zero, time), defAlpha.ChangeAlphaObservable(EasingFuncs.Linear, 0.1f)));
        }
        if (0 < starParamMaster.skillCnt)
        {
            obsList.Add(this.skillCntRenderer.SetVisibleObservable(true));
            tk2dHelper.SetText(this.skillCntText, "-" + starParamMaster.skillCnt);
            var skillCntCord = this.skillCntTextObj.GetOrAddComponent<UICoordinateController>();
            obsList.Add(Observable.Merge(skillCntCord.StartJumpIn(diffPos, Vector3.zero, time), skillCntAlpha.ChangeAlphaObservable(EasingFuncs.Linear, 0.1f)));
        }

        // Concat subscribes to each step only after the previous one completes, so entries appear
        // in hp, ap, atk, dfs, skillCnt order. With no positive bonus the list is empty and the
        // sequence completes at once.
        return Observable.Concat(obsList);
    }
}
