/*
 * Shows a floating HP bar that eases from the before-hit ratio to the after-hit ratio over 0.25 s
 * in FixedUpdate. It stays until 5 s have passed if HP remains, or 0.5 s otherwise, then reports
 * through onEffectEnd. Update follows the target object held by a weak reference and flashes the
 * background while the bar is below 25%.
 */
using UnityEngine;

public class IngameUnitHpGaugeController : MonoBehaviour
{
    private static readonly Color32 HpGaugeColor1 = new Color32(0, 204, 0, 255);	// 安全 value > 50%
    private static readonly Color32 HpGaugeColor2 = new Color32(255, 153, 51, 255);	// 注意 20% < value <= 50%
    private static readonly Color32 HpGaugeColor3 = new Color32(255, 0, 0, 255);	// 警告 value <= 20%
    private static readonly Color32 EnemySideColor = new Color32(64, 192, 255, 255);
    private static readonly Color32 BgColor = new Color32(0, 0, 0, 255);
    private static readonly Color32 BgDyingColor = new Color32(255, 0, 0, 255);

    public int HpGaugeId { get; set; }

    [SerializeField]
    private tk2dUIProgressBar progressBar;

    [SerializeField]
    private tk2dBaseSprite progressBarSprite;

    [SerializeField]
    private tk2dBaseSprite bgSprite;

    public System.Action<IngameUnitHpGaugeController> onEffectEnd;

    // ---

    private const float bgColorChangeCycleSec = 0.05f;

    private Vector3 curPos;
    private float moveSec;
    private float aliveSec;

    private float elapsedSec;
    private float startValue;
    private float endValue;

    private bool isPlaying;

    // ---

    private System.WeakReference targetRef;

    /// <summary>
    /// The weak reference exists from Awake, so TargetObj can be read before any target is set and
    /// then yields null.
    /// </summary>
    private void Awake()
    {
        this.targetRef = new System.WeakReference(null);
    }

    // --- MonoBehaviour ---

    public void Setup()
    {

    }

    public GameObject TargetObj
    {
        get { return this.targetRef.Target as GameObject; }
        set { this.targetRef.Target = value; }
    }

    // ---

    public void StartEffect(bool isPlayerSide, Vector3 _startPos, int beforeHp, int afterHp, int maxHp)
    {
        this.gameObject.SetActive(true);

        SetHpGaugeColor((float)beforeHp / maxHp);
        this.bgSprite.color = BgColor;

        this.curPos = _startPos;
        this.moveSec = 0.25f;

        var afterAlive = 0 < afterHp ? true : false;
        this.aliveSec = afterAlive ? 5f : 0.5f;

        this.elapsedSec = 0;
        // A restart during playback starts from the bar's current value, so the bar does not jump
        // back to beforeHp; e.g. 80 to 30 of 100 animates 0.8 to 0.3.
        if (!this.isPlaying)
        {
            this.startValue = (float)beforeHp / maxHp;
        }
        else
        {
            this.startValue = this.progressBar.Value;
        }
        this.endValue = (float)afterHp / maxHp;

        this.progressBar.Value = this.startValue;

        this.isPlaying = true;
    }

    void FixedUpdate()
    {
        // Progress is elapsed time over moveSec clamped to 0..1, so 0.125 s gives 0.5 before
        // easing. The bar holds at endValue until aliveSec ends.
        var value = MathHelper.Lerp(this.startValue, this.endValue, Mathf.Clamp01((float)this.elapsedSec / this.moveSec), EasingFuncs.EaseOutCubic);
        this.progressBar.Value = value;

        SetHpGaugeColor(value);

        // 表示の経過時間が過ぎたら終了
        if (this.aliveSec <= this.elapsedSec)
        {
            this.OnEffectEnd();
        }

        this.elapsedSec += Time.fixedDeltaTime;
    }

    void Update()
    {
        UpdateColorAnim();

        var targetObj = this.TargetObj;
        if (targetObj == null) { return; }

        // The gauge is drawn at the target's world position plus the offset from StartEffect;
        // without a target it keeps its last position.
        this.transform.position = IngameHelper.GetDrawPositionFromWorldPosition(targetObj.transform.position + this.curPos);
    }

    private void UpdateColorAnim()
    {
        var hpIsDanger = progressBar.Value < 0.25f;
        if (hpIsDanger)
        {
            // PingPong over 0.05 s divided by 0.05 gives a 0..1 triangle wave, so the background
            // swings between black and red once every 0.1 s.
            var color = Color32.Lerp(BgColor, BgDyingColor, Mathf.PingPong(Time.time, bgColorChangeCycleSec) / bgColorChangeCycleSec);
            this.bgSprite.color = color;
        }
        else
        {
            bgSprite.color = BgColor;
        }
    }

    private void OnEffectEnd()
    {
        // Clearing isPlaying makes the next StartEffect start from beforeHp.
        this.isPlaying = false;

        if (this.onEffectEnd != null)
        {
            this.onEffectEnd(this);
        }
    }

    /// <summary>
    /// バーの色の変更
    /// </summary>
    /// <param name="hpValue"></param>
    private void SetHpGaugeColor(float hpValue)
    {
        var masterColor = new Color32(0, 0, 0, 0);

        // Above 0.5 is green, above 0.2 is orange, otherwise red; a value of 0 or below keeps the
        // previous colour.
        if (hpValue > 0)
        {
            if (hpValue > 0.5f)
            {
                masterColor = HpGaugeColor1;
            }
            else if (hpValue > 0.2f)
            {
                masterColor = HpGaugeColor2;
            }
            else
            {
                masterColor = HpGaugeColor3;
            }
            progressBarSprite.color = masterColor;
        }
    }
}
