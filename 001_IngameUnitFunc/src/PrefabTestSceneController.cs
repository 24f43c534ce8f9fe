/*
 * Test scene. When it is shown, it requests home data from GameRuleManager. Once the request
 * emits, it instantiates the assigned prefab under this controller's transform.
 */
using UniRx;
using UnityEngine;

// プレハブテスト用
public class PrefabTestSceneController : SceneController
{
    // 表示するプレハブ
    [SerializeField] private GameObject prefabObj;

    public override void OnShow()
    {
        base.OnShow();
        
        // ホーム用データのロードを要求
        var request = SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome();
        // OnLogin runs for each value the request emits.
        request.Subscribe(_ => OnLogin());
    }
    
    /// <summary>
    /// ロード処理終了時
    /// </summary>
    private void OnLogin()
    {
        // With no prefab assigned, the data still loads but nothing is spawned.
        if (prefabObj != null)
        {
            var obj = GameObjectHelper.Instantiate(prefabObj);
            obj.transform.parent = transform;
        }
    }

    public override void OnHide(System.Action onHideComplete)
    {
        base.OnHide(onHideComplete);
    }
}
