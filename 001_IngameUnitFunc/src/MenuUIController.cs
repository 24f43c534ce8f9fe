/*
 * Base class for menu UI panels identified by Id. Hide asks the menu UI manager to hide the panel
 * by its Id when a manager instance exists; otherwise it destroys the object and calls whenEnd
 * itself.
 */
using UnityEngine;
using System;

public class MenuUIController : MonoBehaviour
{
    protected int id;
    public int Id
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public virtual void OnAppear()
    {
    }

    public virtual void OnDisappear()
    {
    }
    
    /// <summary>
    /// ui非表示にリクエスト
    /// </summary>
    public void Hide(Action whenEnd = null)
    {
        if (MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance != null)
        {
            MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.HideMenuUI(Id, whenEnd);
        }
        else
        {
            Destroy(gameObject); // ゴミ掃除
            Util.Invoke(whenEnd);
        }
    }

    public void SetInputLockSecToShort()
    {
        // Inactive children are included, so touch controllers on hidden parts are shortened as
        // well.
        gameObject.GetComponentsInChildren<UITouchController>(true).Foreach(model =>
        {
            model.SetInputLockSecToShort();
        });
    }
}
