/*
 * Resets the game. After half a second it collects garbage before and after unloading unused
 * assets, then loads the scene named init.
 */
using UnityEngine;

using System.Collections;

using UniRx;

// リセット用のシーンコントローラー
public class RebootSceneController : MonoBehaviour {
    // 開始
    private void Start() {
        Observable.FromCoroutine(StartRoutine)
            .Subscribe();
    }

    // リセット処理
    IEnumerator StartRoutine() {
        yield return new WaitForSeconds(0.5f);

        System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();

        Application.LoadLevel("init");
    }
}
