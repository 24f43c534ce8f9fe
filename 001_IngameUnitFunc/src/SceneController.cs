/*
 * Base for scene controllers. It holds the scene parameter and has an empty OnShow. Its OnHide
 * invokes the completion callback immediately.
 */
using UnityEngine;

// シーンコントローラーの基底クラス
public class SceneController : MonoBehaviour
{
    // シーンパラメーター
    protected SceneParameterModel parameter;

    public SceneParameterModel Parameter
    {
        get { return parameter; }
        set { parameter = value; }
    }

    public virtual void OnShow()
    {
    }

    public virtual void OnHide(System.Action onHideComplete)
    {
        Util.Invoke(onHideComplete);
    }
}
