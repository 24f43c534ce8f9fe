/*
 * Instantiates the assigned prefab, or one loaded from prefabPath, and parents the copy under this
 * component's object. It sets zero local position, identity rotation and unit scale, and
 * optionally sends targetObj a message carrying the copy. Creation happens in Awake when
 * instantiateOnAwake is set, otherwise only when InstantiatePrefab is called.
 */
using UnityEngine;

public class PrefabLoader : MonoBehaviour
{
    [SerializeField] GameObject prefab;

    [SerializeField] string prefabPath;

    /// <summary>
    /// Prefabをロードし、親オブジェクトとして設定するオブジェクト
    /// </summary>
    [SerializeField] GameObject targetObj;

    [SerializeField] string message;

    GameObject generatedObject;

    [SerializeField] bool instantiateOnAwake = true;

    void Awake()
    {
        if (!this.instantiateOnAwake)
        {
            return;
        }
        if (prefab == null && string.IsNullOrEmpty(this.prefabPath))
        {
            return;
        }
        this.InstantiatePrefab2();
    }

    //指定されたオブジェクトにPrefabを生成
    public void InstantiatePrefab()
    {
        // Returns when Awake handles creation, so the same component cannot create through both
        // paths.
        if (this.instantiateOnAwake)
        {
            return;
        }
        this.InstantiatePrefab2();
    }

    void InstantiatePrefab2()
    {
        // The prefab field wins over prefabPath when both are set.
        if (prefab != null)
        {
            generatedObject = Instantiate(prefab) as GameObject;
        }
        else
        {
            generatedObject = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab(prefabPath));
        }
        generatedObject.transform.parent      = transform;
        generatedObject.transform.localPosition = Vector3.zero;
        generatedObject.transform.rotation      = Quaternion.identity;
        generatedObject.transform.localScale    = Vector3.one;

        if (targetObj != null && string.IsNullOrEmpty(message) == false)
        {
            targetObj.SendMessage(message, generatedObject);
        }
    }
}
