/*
 * Shows one floating number for a damage, heal or Ap event. A StartEffect variant sets the text,
 * scale and colour and resets the motion state. FixedUpdate then advances that state for 0.75
 * seconds, and Update copies the current position to the transform every frame. Damage numbers hop
 * and bounce on y = 0 while sliding toward the target with a sine ease. Other types glide with a
 * cubic ease and fade.
 */
using System;
using UnityEngine;

/// <summary>
/// ダメージエフェクトの再生コントローラ.
/// </summary>
public class IngameDamageEffectController : MonoBehaviour
{

    #region serialize-fields
    [SerializeField]
    public Transform node;

    [SerializeField]
    public tk2dTextMesh textMesh;
    #endregion serialize-fields

    private const int BaseFontHeight = 60; // 通常のフォントサイズ


    /// <summary>
    /// Receives this controller from the first fixed step whose elapsed time reaches 0.75 seconds.
    /// Nothing here stops later steps, so it is called again on each following fixed step while the
    /// component stays enabled.
    /// </summary>
    public Action<IngameDamageEffectController> onEffectEnd;//ダメージ表示が終わったら呼ばれる

    /// <summary>各タイプに対応した色</summary>
    private static Color32[] TypeToColors = new Color32[]
    {
        new Color32(255, 255, 255, 255), // Damage
        new Color32(128, 255, 128, 255), // Heal
        new Color32( 51, 204, 255, 255)  // Ap
    };

    #region member-fields
    private Vector3     curPos;       //現在位置
    private Vector3     startPos;       //初期位置
    private Vector3     targetPos;      //目的地
    private float       moveY;          //数字の動き方 
    private float       aliveSec;       //表示する時間
    private float       elapsedSec;     //表示してからの時間
    private float       speed;          //表示のスピード
    private Color       startColor;//表示の色
    private Color       endColor;//表示の色

    /// <summary>
    /// The values double as indexes into TypeToColors, so the order Damage, Heal, Ap keeps the
    /// white, green and blue entries matched.
    /// </summary>
    public enum EnType
    {
        Damage,
        Heal,
        Ap,
    }

    private EnType enType;//数字のスタイル

    #endregion member-fields

    /// <summary>
    /// ダメージ表記のデフォルトのサイズ.
    /// </summary>
    public static int DefaultSize
    {
        get
        {
            return SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DamageNumberDefaultSize;
        }
    }

    /// <summary>
    /// 初期化.
    /// </summary>
    public void Setup()
    {
    }

    /// <summary>
    /// エフェクト開始.
    /// </summary>
    /// <param name="_startPos">開始位置.</param>
    /// <param name="_targetPos">目標位置.</param>
    /// <param name="damage">ダメージ量.</param>
    /// <param name="typ">ダメージ種別.</param>
    public void StartEffect(Vector3 _startPos, Vector3 _targetPos, int damage, EnType typ)
    {
        StartEffectBySize(_startPos, _targetPos, damage, typ, DefaultSize);//デフォルトのサイズでエフェクトを開始
    }

    /// <summary>
    /// エフェクト開始.ダメージ量に応じてサイズを変更.
    /// </summary>
    /// <param name="_startPos">開始位置.</param>
    /// <param name="_targetPos">目標位置.</param>
    /// <param name="damage">ダメージ量.</param>
    /// <param name="typ">ダメージ種別.</param>
    /// <param name="damageLv">ダメージ表示倍率のレベル.</param>
    public void StartEffectByLv(Vector3 _startPos, Vector3 _targetPos, int damage, EnType typ, int damageLv)
    {
        var lvSizes = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DamageNumberLvSize;
        // damageLv is 1-based, so level 1 reads element 0. DefaultSize is passed as the fallback
        // value.
        var size = ListHelper.GetOrWithAssert(lvSizes, damageLv - 1, DefaultSize, "m_settings.ingame_DamageNumberLvSize");
        StartEffectBySize(_startPos, _targetPos, damage, typ, size);
    }

    /// <summary>
    /// エフェクト開始.サイズ指定.
    /// </summary>
    /// <param name="_startPos">開始位置.</param>
    /// <param name="_targetPos">目標位置.</param>
    /// <param name="damage">ダメージ量.</param>
    /// <param name="typ">ダメージ種別.</param>
    /// <param name="size">ダメージ表記のサイズ.</param>
    public void StartEffectBySize(Vector3 _startPos, Vector3 _targetPos, int damage, EnType typ, int size) {
        this.textMesh.text = damage.ToString("F0");//テクストメッシュに数字を代入
        this.startPos = _startPos;
        this.targetPos = _targetPos;
        this.curPos = startPos;
        aliveSec = 0.75f;//表示時間
        elapsedSec = 0.0f;//表示したからの時間
        // Sizes are relative to a 60-unit base font, so a size of 90 gives a scale of 1.5 and a
        // size of 30 gives 0.5.
        var _fontSize = size / (float)BaseFontHeight;//ダメージポップアップ予定サイズ計算
        speed = 1.0f;//上がるスピード
        moveY = 4.0f;//上がる高さ
        this.textMesh.scale = Vector3.one * _fontSize;//ダメージポップアップサイズ代入
        this.textMesh.color = TypeToColors[(int)typ];//色代入
        this.enType = typ;//表示タイプ代入

        //回復とマナの時のみ色の変更あり
        if (enType != EnType.Damage)
        {
            // Only non-Damage types fade. The end colour keeps the type's RGB with alpha 0.
            startColor = textMesh.color;
            endColor = new Color(startColor.r, startColor.g, startColor.b, 0.0f);
        }
    }

    /// <summary>
    /// 固定更新.
    /// </summary>
    private void FixedUpdate()
    {
        //ダメージの時は上下する
        if (enType == EnType.Damage)
        {
            //補完された値を代入
            var _result = VectorHelper.Lerp(startPos, targetPos, elapsedSec * speed / aliveSec, EasingFuncs.EaseOutSine);
            // Damage numbers take x and z from the interpolation but keep their own y, which moveY
            // drives.
            _result.y = curPos.y;
            curPos = _result;
            curPos.y += moveY;
            if (curPos.y < 0.0f)
            {
                //0未満なら跳ね返る
                curPos.y = 0.0f;
                // Hitting the floor reverses and halves the velocity, so a fall speed of -2
                // becomes an upward 1 and each hop is smaller.
                moveY = -moveY * 0.5f / speed;
            }
            else {
                // Acts as gravity: the rise per step goes 4, 3.5, 3, and so on, until it turns
                // negative and the number falls.
                moveY -= 0.5f * speed;
            }
        } 
        else
        {
            //補完された値を代入
            var _result = VectorHelper.Lerp(startPos, targetPos, elapsedSec * speed / aliveSec, EasingFuncs.EaseOutCubic);

            //色の違い
            textMesh.color = Color.Lerp(startColor, endColor, elapsedSec * ( speed * 0.6f ) / aliveSec);

            // The fade factor above reaches only 0.6 at 0.75 seconds, so the alpha is near 0.4
            // rather than 0 when the end callback fires.
            curPos = _result;
        }

        // Time advances after the state is computed, so the first fixed step uses progress 0 and
        // the start position.
        elapsedSec += Time.fixedDeltaTime;

        //表示時間を過ぎたら
        if (aliveSec <= elapsedSec)
        {
            OnEffectEnd();
        }
    }

    /// <summary>
    /// 更新.
    /// </summary>
    private void Update()
    {
        // Runs every rendered frame, turning the position computed in the fixed-step loop into a
        // local draw position.
        transform.localPosition = IngameHelper.GetDrawPositionFromWorldPosition(ref curPos);
    }

    /// <summary>
    /// エフェクト終了.
    /// </summary>
    private void OnEffectEnd()
    {
        //onEffectEndがnullでなければ
        if (onEffectEnd != null)
        {
            //コールバック
            onEffectEnd(this);
        }
    }
}
