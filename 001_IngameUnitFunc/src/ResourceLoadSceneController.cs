/*
 * Resource loading scene. On show it fades in, and once the fade-in completes it passes the
 * parameter's next scene to the view's Setup. On hide it fades out before completing.
 */
using UnityEngine;

// リソースロード用のシーンコントローラー
public class ResourceLoadSceneController : SceneController
{
    // ビューオブジェクト
    [SerializeField]
    private GameObject viewObj;
    
    public override void OnShow()
    {
        base.OnShow();
        
        // リソースロードのビュー
        var view = GameObjectHelper.GetComponent<ResourceLoadViewController>(viewObj);
        
        // フェードを明けて、明け切ったらロードを開始
        OverlayManager.Instance.ShowFader();
        OverlayManager.Instance.Fadein(() =>
        {
            // Parameter must hold a ResourceLoadSceneParameterModel. Any other type throws
            // InvalidCastException.
            var parameter = (ResourceLoadSceneParameterModel)Parameter;
            view.Setup(parameter.nextScene);
        });
    }

    public override void OnHide(System.Action onHideComplete)
    {
        // フェードアウトが終わったらコールバックする。
        OverlayManager.Instance.Fadeout(onHideComplete);
    }
}
