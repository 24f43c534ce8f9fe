/*
 * Prologue scene. Showing it finds the PrologViewController on viewObj and calls Setup. Hiding
 * fades out and reports completion only after the fade, without the base OnHide.
 */
using UnityEngine;

// プロローグ
public class PrologSceneController : SceneController
{
    // ビューオブジェクト
    [SerializeField]
    private GameObject viewObj;
    
    public override void OnShow()
    {
        base.OnShow();
        
        // ビュー
        var view = GameObjectHelper.GetComponent<PrologViewController>(viewObj);
        
        view.Setup();
    }

    public override void OnHide(System.Action onHideComplete)
    {
        // フェードアウトが終わったらコールバックする。
        OverlayManager.Instance.Fadeout(onHideComplete);
    }
}
