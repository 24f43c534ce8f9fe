/*
 * Loads scene prefabs by enum: CreateScene maps a Constants.Scene to a prefab name through
 * SceneHelper, instantiates it and returns the object, which DestroyScene later removes.
 */
using UnityEngine;

/// <summary>
/// シーンを読み込み、生成を行います。
/// </summary>
public class SceneFactory : SingletonMonoBehaviour<SceneFactory> {

    /// <summary>
    /// シーンを読み込む
    /// </summary>
    private GameObject LoadScene(string name)
    {
        return GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(ResourceHelper.GetScenePrefabPath(name)));
    }
    
    /// <summary>
    /// 初期シーン読み込み
    /// </summary>
    public GameObject CreateScene(Constants.Scene scene)
    {
        GameObject sceneObj = LoadScene(SceneHelper.GetPrefabName(scene));

        return sceneObj;
    }

    /// <summary>
    /// シーンの破棄
    /// </summary>
    public void DestroyScene(GameObject sceneObj)
    {
        // Unity's Destroy removes the object at the end of the current frame, not immediately.
        Destroy(sceneObj);
    }
}
