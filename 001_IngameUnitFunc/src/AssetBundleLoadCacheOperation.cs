/*
 * Loads one asset from an AbWrapper on a component that destroys its own GameObject when done.
 * Setup only stores the wrapper, asset name and type, and renames the GameObject after the asset.
 * Execute runs once, guarded by isStarted, and wraps ConnectAction in a UniRx observable. Its
 * subscription is held in connectAction and tied to this component with AddTo. ConnectAction steps
 * through abWrapper.AssetLoad, whose callback stores the loaded object. When the sequence ends,
 * Finally calls Finish and destroys the GameObject. OnDestroy then clears assetObj, so
 * GetResult<T> returns null after destruction.
 */
#define ASSETBUNDLE_DEBUG_LOG

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UniRx;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class AssetBundleLoadCacheOperation : ProgressiveOperation
{
    private AbWrapper abWrapper = null;
    private AssetBundle assetBundle = null;
    private IDisposable connectAction;

    // get property
    private string bundleName = null;
    private string assetName = null;
    private Type assetType = null;
    private Object assetObj = null;

    // セットアップしたものがコンポーネント付加したてが、シーンの遷移なりで Execute されないケースがある
    private bool isStarted = false;

    #region MonoBehaviour

    protected override void OnDestroy()
    {
        base.OnDestroy();
        this.abWrapper = null;
        this.assetBundle = null;
        this.bundleName = null;
        this.assetName = null;
        this.assetObj = null;
        this.connectAction = null;
    }

    /// <summary>
    /// This operation is running or not.
    /// </summary>
    public bool IsRunning
    {
        get
        {
            // Becomes true in Execute and stays true until OnDestroy clears connectAction,
            // including after loading has finished.
            return this.connectAction != null;
        }
    }

    /// <summary>
    /// プロパティ
    /// </summary>
    public string BundleName
    {
        get { return bundleName; }
    }

    private void OnDisable()
    {
        if (connectAction != null)
        {
        }
    }

    #endregion

    /// <summary>
    /// パラメータだけ設定できる
    /// </summary>
    public void Setup(AbWrapper _abWrapper, string _assetName, Type _assetType)
    {
        this.abWrapper = _abWrapper;
        // abWrapper must not be null, since its abName is read here.
        bundleName = abWrapper.abName;
        assetName = _assetName;
        assetType = _assetType;
        gameObject.name = _assetName;
    }

    public override void Execute()
    {
        // ステートを毎回用意してるワケではないので本来意味は無いが...意味を持たせる方向で
        if (isStarted) return;
        isStarted = true;

        // SwitchToMainThread が他のスレッドで動くとエラーになると書かれているけど...
        // FromCoroutine に entry point で動いてもらって、それ以下で別のスレッドに切り替えるとかも可能かな
        // https://github.com/neuecc/UniRx/wiki/IScheduler#sample-switch-thread-and-wait-web-api
        this.connectAction = Observable.FromCoroutine(ConnectAction)
            .Finally(() =>
            {
                Finish();
                Destroy(gameObject);// 役目は終わった
            })
            .Subscribe()
            .AddTo(this);
    }

    private IEnumerator ConnectAction()
    {
        var routine = abWrapper.AssetLoad(assetName, assetType, (result) =>
        {
            assetObj = (UnityEngine.Object)result;
        });
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    public T GetResult<T>() where T : UnityEngine.Object
    {
        // The as cast gives null when T does not match, or when no asset has been stored yet.
        return this.assetObj as T;
    }

    /// <summary>
    /// AssetBundle 全体を受け取りたいケースがあり...
    /// </summary>
    public UnityEngine.AssetBundle GetResult()
    {
        return this.abWrapper.ab;
    }

    public override float GetProgress()
    {
        return 0;
    }
}
