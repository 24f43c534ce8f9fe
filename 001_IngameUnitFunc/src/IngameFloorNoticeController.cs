/*
 * Drives the intro banner that shows the area name and a B-number floor label, optionally
 * cross-fading from the previous floor's label to the new one. Setup fills the texts and plays the
 * default animation. Routine_NoticeFloorIn fades the name and first label to opaque white and then
 * starts Routine_FloorChange. EffectEnd plays the end clip, fades out whichever label is showing,
 * calls the callback and destroys the banner. Each fade advances by fixedDeltaTime per
 * WaitForFixedUpdate.
 */
using System.Collections;
using UnityEngine;
using System;

//開始時に出るフロア評価（B1Fとか）と名前（シビト船底とか）のエフェクトを担当するスクリプト
public class IngameFloorNoticeController : MonoBehaviour {
    [SerializeField] TextMeshController areaText;

    [SerializeField] TextMeshController defaultFloorText;
    [SerializeField] TextMeshController changeFloorText;

    Animation animation;

    int beforeFloorValue;
    int nextFloorValue;
    bool isFloorChangeEffect;

    void Awake() {
        animation = this.gameObject.GetComponent<Animation>();
    }

    //フロア名の初期化
    public void Setup(string areaName, int _nextFloorValue, int _beforeFloorValue) {
        beforeFloorValue = _beforeFloorValue;
        nextFloorValue = _nextFloorValue;
        areaText.Text = areaName;
        // A change effect runs only when the floors differ: before 3 and next 4 give labels B3F
        // then B4F. Equal floors show only the next floor and hide the second label.
        isFloorChangeEffect = (nextFloorValue == beforeFloorValue) ? false : true;
        if (isFloorChangeEffect) {
            defaultFloorText.Text = string.Format("B{0}F", beforeFloorValue);
            changeFloorText.Text = string.Format("B{0}F", nextFloorValue);
        }
        else {
            defaultFloorText.Text = string.Format("B{0}F", nextFloorValue);
            changeFloorText.gameObject.SetActive(false);
        }
        animation.Play();
    }

    public void EffectEnd(Action onComplete) {
        animation.Play("floor_notice_end");
        StartCoroutine(Routine_EffectEnd(onComplete));
    }

    //フロア名のアニメーション
    IEnumerator Routine_NoticeFloorIn() {
        float endTime = 0.6f;
        float time = 0f;
        Color startColor = areaText.Color;
        Color endColor = new Color(1f, 1f, 1f, 1f);
        // Time advances by fixedDeltaTime, so the last lerp usually stops short of 1; the end
        // colors are written after the loop.
        while (time <= endTime) {
            Color color = Color.Lerp(startColor, endColor, time / endTime);
            areaText.Color = color;
            defaultFloorText.Color = color;
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        areaText.Color = endColor;
        defaultFloorText.Color = endColor;
        //ここからはフロア評価のアニメーション変化
        StartCoroutine(Routine_FloorChange());
    }

    IEnumerator Routine_FloorChange() {
        // Equal floors skip the cross-fade, and the default label stays opaque.
        if (!isFloorChangeEffect) {
            yield break;
        }
        float endTime = 0.5f;
        float time = 0f;
        Color32 startColor = new Color32(255, 255, 255, 0);
        Color32 endColor = new Color32(255, 255, 255, 255);
        while (time <= endTime) {
            // The new label fades in while the old one fades out over 0.5 s; the Color32 endpoints
            // convert to Color for the lerp.
            Color nextFloorColor = Color.Lerp(startColor, endColor, time / endTime);
            Color oldFloorColor = Color.Lerp(endColor, startColor, time / endTime);

            changeFloorText.Color = nextFloorColor;
            defaultFloorText.Color = oldFloorColor;
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        defaultFloorText.Color = startColor;
        changeFloorText.Color = endColor;
    }

    IEnumerator Routine_EffectEnd(Action onComplete) {
        float endTime = 0.5f;
        float time = 0f;
        Color startColor = areaText.Color;
        Color endColor = new Color(1f, 1f, 1f, 0f);

        // Fades the label that is visible at this point: the second one after a floor change, the
        // default one otherwise.
        TextMeshController nowFloorText = defaultFloorText;
        if (isFloorChangeEffect) {
            nowFloorText = changeFloorText;
        }

        while (time <= endTime) {
            Color color = Color.Lerp(startColor, endColor, time / endTime);
            areaText.Color = color;
            nowFloorText.Color = color;
            time += Time.fixedDeltaTime;
            yield return new WaitForFixedUpdate();
        }
        areaText.Color = endColor;
        nowFloorText.Color = endColor;
        if (onComplete != null) {
            onComplete();
        }
        // Runs after onComplete, so the callback still finds the banner in place.
        GameObject.Destroy(this.gameObject);
    }
}
