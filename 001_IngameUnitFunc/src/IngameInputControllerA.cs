/*
 * While the touch screen is pressed, turns an arrow anchor toward the drag direction, which is
 * snapped to eight directions and smoothed. The anchor shows only after the touch has lasted at
 * least the flick end time from settings.
 */
using UnityEngine;

public class IngameInputControllerA : MonoBehaviour
{
    [SerializeField]
    public GameObject anchor;
    [SerializeField]
    IngameTouchScreenWrapper ingameTouch;
    bool isPressed;
    Vector2 curDir;
    float flickTime;

    void Awake()
    {
        this.isPressed = false;
        this.curDir = UnityEngine.Vector2.up;
        this.flickTime = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_FlickEndTime;
        this.anchor.SetActive(false);
    }
    void FixedUpdate()
    {
        if (this.isPressed != this.ingameTouch.touchScreen.isPressed)
        {
            this.isPressed = this.ingameTouch.touchScreen.isPressed;
            this.anchor.SetActive(this.isPressed);
        }
        if (this.isPressed)
        {
            var dir = IngameDir8.Normalize8Dir(this.ingameTouch.touchScreen.DeltaPos).normalized;
            if (dir == Vector3.zero)
            {
                dir = UnityEngine.Vector2.up;
            }
            // This overrides the activation made when the press began, so a short flick never
            // shows the arrow.
            if (this.ingameTouch.touchScreen.touchStartElapsedTime >= this.flickTime)
            {
                this.anchor.SetActive(true);
            }
            else
            {
                this.anchor.SetActive(false);
            }
            // Moves a quarter of the way to the target on each fixed step, so turns are eased over
            // several steps.
            this.curDir = Vector2.Lerp(this.curDir, dir, 1f / 4f);
            var vec = new Vector3(this.curDir.x, this.curDir.y, 0);
            // The direction is laid on the XZ plane and negated, its yaw is taken and
            // sign-flipped, and the result is used as a Z rotation; direction up (0, 1) gives yaw
            // 180 and a Z angle of -180.
            var q = Quaternion.Euler(0, 0, Quaternion.LookRotation(-new Vector3(vec.x, 0, vec.y)).eulerAngles.y * -1);
            this.anchor.transform.localRotation = q;
        }

    }
}
