/*
 * Switches the game from one scene to the next. StartScene stores the parameter, then hides and
 * destroys the current scene and frees unused assets and asset bundles. Only then does it create
 * the new scene under sceneRoot and start it. The parameter waits in a field between these steps
 * and goes to the new controller just before OnShow.
 */
using System;
using UnityEngine;
using UniRx;

public class SceneManager : SingletonMonoBehaviour<SceneManager>
{

  public GameObject systemViewObj;
  public GameObject sceneRoot;
  public GameObject uiRoot;
  SceneController currentScene;
  SceneParameterModel parameter;

  public Constants.Scene CurrentScene { get; set; }

  public void StartScene(Constants.Scene scene, SceneParameterModel param)
  {
    // Stored in the field because ShowScene runs later, from the hide callback.
    this.parameter = param;

    HideCurrentScene(() =>
    {
      ShowScene(scene);
    });
  }

  public void StartScene(Constants.Scene scene)
  {
    StartScene(scene, null);
  }

  void ShowScene(Constants.Scene scene, Action whenEnd = null)
  {

    GameRuleManager.Instance.TryAction(() =>
    {
      //シーンの遷移開始

      //タッチ情報リセット
      InputManager.Instance.UnlockInputBySceneChange();

      //シーンを表示
      var newScene = SceneFactory.Instance.CreateScene(scene);
      if (newScene != null) //Loadに失敗するとnullがあり得る
      {
        newScene.transform.parent = sceneRoot.transform;

        //シーンの初期処理
        currentScene = GameObjectHelper.GetComponent<SceneController>(newScene);
        // CurrentScene only changes when the created object has a SceneController.
        if (currentScene != null)
        {
          //シーンの管理情報を更新
          CurrentScene = scene;

          //シーンコントローラへデータを渡してからシーン開始
          currentScene.Parameter = parameter;
          currentScene.OnShow();
        }

        // Cleared so only one scene receives the parameter. If creation returned null, the
        // parameter is kept.
        parameter = null;
      }
      //シーンの遷移終了
      if (whenEnd != null)
      {
        // Called whether or not a scene was created.
        whenEnd();
      }
    });
  }

  void HideCurrentScene(Action whenEnd)
  {

    //現在のシーンを隠して、アンロードしてから、
    if (currentScene != null)
    {

      SceneController tmp = currentScene;    //新しい参照の変数に古い方のcurrentSceneを退避させて、
      currentScene = null;		//currentSceneは空の状態にしてから、

      // After OnHide finishes, one Update frame is skipped. Then textures under this object are
      // unloaded and the old scene destroyed, Resources.UnloadUnusedAssets runs, and the asset
      // bundle manager collects. Only then does whenEnd start the next scene. The scene is
      // destroyed first so its assets are no longer referenced when unused assets are unloaded.
      tmp.OnHide(delegate ()
      {

        //直後の1フレームはスキップ
        Observable.DelayFrame(Observable.Do(UniRxHelper.ReturnUnitDefault(), _ =>
        {
          tk2dHelper.UnloadTextures(transform);
          SceneFactory.Instance.DestroyScene(tmp.gameObject);
        }), 1, FrameCountType.Update).SelectMany(_ =>
        {

          //アセットのメモリ削減処理（削除したいアセット全てにnullを設定してからの実行が必要
          return Resources.UnloadUnusedAssets().AsAsyncOperationObservable();
        }).Do(_ =>
        {

          //privateのロードAssetBundleを削除
          AssetBundleManager.Instance.GC();
          Util.Invoke(whenEnd);
        }).Subscribe();
      });
    }
    else
    {

      //普通に、コールバックを呼んでおしまい
      if (whenEnd != null)
      {
        whenEnd();
      }
    }
  }

  /// <summary>
  /// Returns null while no scene is current, including during a switch after HideCurrentScene
  /// cleared the field.
  /// </summary>
  public T GetCurrentScene<T>() where T : SceneController
  {
    return (T)((object)currentScene);
  }
}
