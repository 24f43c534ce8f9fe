/*
 * Title scene. On show it stops the music and fades in with no completion callback. Hiding
 * completes at once through the base class.
 */
using UnityEngine;

// タイトル用のシーンコントローラー
public class TitleSceneController : SceneController
{
    public override void OnShow()
    {
        base.OnShow();

        SoundManager.Instance.StopMusic();
        
        // フェードを明ける
        FadeManager.Instance.ShowFader();
        FadeManager.Instance.Fadein(null);

    }

    public override void OnHide(System.Action onHideComplete)
    {
        base.OnHide(onHideComplete);
    }
}
