/*
 * Fades a dark overlay in and out at the player's position. FadeOutGray raises the overlay from
 * clear to maxGrayAlpha and sets IsGray. FadeInGray drops it from maxGrayAlpha back to clear, then
 * clears IsGray and deactivates the object. Both share Setup and a single Routine_Fade, whose
 * target depends on which flag is set.
 */
using System.Collections;
using UnityEngine;
using System;

//前面のアイテムはグレーになるなど
public class IngameGrayScreenController : MonoBehaviour {
    [SerializeField] tk2dBaseSprite grayScreenSprite;

    float maxGrayAlpha = 0.5f;

    bool isFadeinGray;
    bool isFadeoutGray;

    Action whenComplete;

    public bool IsGray { get; private set; }

    public void FadeOutGray(float time, Transform player, float _maxGray = 0.5f, Action _whenComplete = null) {
        // Repeated calls in the same direction are ignored until the opposite method resets this
        // flag.
        if (!isFadeoutGray) {
            isFadeoutGray = true;
            isFadeinGray = false;
            maxGrayAlpha = _maxGray;
            whenComplete = _whenComplete;
            grayScreenSprite.color = new Color(0f, 0f, 0f, 0f);
            IsGray = true;
            Setup(time, player);
        }
    }

    public void FadeInGray(float time, Transform player, Action _whenComplete = null) {
        if (!isFadeinGray) {
            isFadeinGray = true;
            isFadeoutGray = false;
            whenComplete = _whenComplete;
            // Starts from the alpha given to the last FadeOutGray (0.5 if there was none), even if
            // the overlay was mid-fade.
            grayScreenSprite.color = new Color(0f, 0f, 0f, maxGrayAlpha);

            Setup(time, player);
        }
    }

    void Setup(float time, Transform player) {
        this.transform.position = player.position;
        if (!this.gameObject.activeSelf) {
            this.gameObject.SetActive(true);
        }
        // Cancels any fade still running, so two fades never write the color at once.
        StopAllCoroutines();
        StartCoroutine(Routine_Fade(time));
    }

    public int SortingOrder {
        get { return grayScreenSprite.SortingOrder; }
        set { grayScreenSprite.SortingOrder = value; }
    }

    IEnumerator Routine_Fade(float time) {
        int frame = IngameHelper.SecToFxFrame(time);
        Color startColor = grayScreenSprite.color;
        Color endColor = new Color(0f, 0f, 0f, maxGrayAlpha);
        if (isFadeinGray) {
            endColor = new Color(0, 0, 0, 0);
        }
        // The strict < frame bound stops short of the end color, so the color is set explicitly
        // after the loop.
        for (int i = 0; i < frame; i++) {
            grayScreenSprite.color = Color.Lerp(startColor, endColor, (float)i / frame);
            yield return null;
        }
        grayScreenSprite.color = endColor;
        if (whenComplete != null) {
            whenComplete();
        }
        if (isFadeinGray) {
            IsGray = false;
            this.gameObject.SetActive(false);
        }
    }
}
