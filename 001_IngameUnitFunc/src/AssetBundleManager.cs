/*
 * Downloads and refreshes asset bundles through an AssetBundleIndexManager, then loads single
 * assets from them either at once or through a queue of load operations that run one at a time.
 * PreLoadAssetBundle chains index download, removal of old files and bundle download, and reports
 * progress through OnUpdateProgress while it runs. Each bundle name gets one AbWrapper, made on
 * first use and kept in abWrappers; later loads and unloads of assets in that bundle go through
 * it. Unload finds an asset's bundle through AssetToNames. Awake has to run before any other call,
 * since it creates the index manager and that map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using UnityEngine;

/// <summary>
/// AssetBundleの管理
/// 内部で2つのパターンを持っていることを想定
/// 1. おまかせしてしまうやつ
/// 一括ロード(+retain)、最後に一括解除
///
/// 2. 汎用ユーティリティに対して依存を受け取ってそのファイルのみを使用しているやつ
/// アセットは必要な時に作成して、用済みになったら即座に解放する
///
/// 1はメモリ効率は悪いが、ガバガバに管理できるので、タイトルの終わりとかに確実にやるのがいいか
/// 
/// メモリの解放は、内部的に Destroyを使用している。
/// Destroyは一瞬で解放するわけではないらしく、フレーム最後まで待つのが望ましい。
/// https://docs.unity3d.com/jp/current/ScriptReference/Object.Destroy.html#explanations
/// これはUnload時に呼んだ方がいいのだろうか
/// </summary>
public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
    /// <summary>
    /// Set once in Awake; every download and every asset-name-to-bundle lookup in this class goes
    /// through it.
    /// </summary>
    public AssetBundleIndexManager assetBundleIndexManager
    {
        get; private set;
    }

    protected override void Awake()
    {
        base.Awake();
        assetBundleIndexManager = new AssetBundleIndexManager();
        this.AssetToNames = new Dictionary<UnityEngine.Object, string>();
    }

    /// <summary>
    /// Maps a loaded asset back to its asset name. Unload reads it to find the bundle the asset
    /// came from. This class only creates it here.
    /// </summary>
    public Dictionary<UnityEngine.Object, string> AssetToNames { get; private set; }

    private const bool verbose = false;

    public string abVersion;

    // シーン上アセットバンドルプリロード時表示UI処理用
    public Action<int, int> OnUpdateProgress;

    /// <summary>
    /// Forwards to whatever callback PreLoadAssetBundle installed; with none installed the call
    /// does nothing.
    /// </summary>
    public void UpdateProgress(int cnt, int cntMax)
    {
        // 呼出しがあれば通知
        if (OnUpdateProgress != null) OnUpdateProgress(cnt, cntMax);
    }
    #region Load & Download

    public IObservable<AssetBundleIndexModel> DownloadAssetBundleIndex(string ver)
    {
        return assetBundleIndexManager.DownloadAssetBundleIndexAsync(ver);
    }

    public IObservable<Unit> DownloadAssetBundles()
    {
        return assetBundleIndexManager.DownloadAssetBundlesAsync();
    }

    public void Clear()
    {
    }
    #endregion

    public void OnBoot()
    {
        // Each time suspend or quit fires, any unsaved asset bundle state is written. AddTo ties
        // the subscription to this GameObject, so it ends when the object is destroyed. Each call
        // to OnBoot adds one more subscription.
        SingletonMonoBehaviour<GameRuleManager>.Instance.SuspendOrQuitStream
            .Subscribe(_ =>
            {
                SingletonMonoBehaviour<SaveManager>.Instance.SaveAssetBundleIfDirty();
            }).AddTo(gameObject);
    }

    /// <summary>
    /// 汎用：アセットバンドル情報をサーバ側と比較してチェック・ロード・アンロード
    /// </summary>
    public void PreLoadAssetBundle(Action onComplete, Action<int, int> onProgress)
    {
        Clear();
        this.OnUpdateProgress = onProgress;

        // Steps run strictly in order: index download, then old-file deletion, then a switch to
        // the main thread, so the bundle download and both callbacks below run there.
        SingletonMonoBehaviour<AssetBundleManager>.Instance.DownloadAssetBundleIndex(SingletonMonoBehaviour<SettingManager>.Instance.abVersion)
            .SelectMany(_ =>
            {
                return assetBundleIndexManager.DeleteOldFilesAsync();
            })
            .ObserveOnMainThread()
            .SelectMany(_ =>
            {
                return SingletonMonoBehaviour<AssetBundleManager>.Instance.DownloadAssetBundles();
            })
            .Subscribe<Unit>(__ =>
            {
                // The progress callback is cleared before onComplete, so later UpdateProgress
                // calls no longer reach this caller.
                SingletonMonoBehaviour<SaveManager>.Instance.SaveAssetBundleIfDirty();
                this.OnUpdateProgress = null;
                onComplete.Invoke();
            }, ex =>
            {
                // The error path saves state and clears the progress callback just as success
                // does. onComplete is never called on failure.
                SingletonMonoBehaviour<SaveManager>.Instance.SaveAssetBundleIfDirty();

                this.OnUpdateProgress = null;

                // A storage-size error gets its own dialog whose button reboots the game. Every
                // other error falls through to the generic reboot dialog below.
                if (ex is Exceptions.StorageSizeOverException)
                {
                    var title = TextHelper.Get(10011);
                    var message = TextHelper.Get(10012);
                    SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(title, message, () =>
                    {
                        SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();
                    });
                    return;
                }

                // 他は状況が変わっている可能性があるので、リブートしかない。
                SingletonMonoBehaviour<DialogManager>.Instance.ShowRebootDialog(null, null);
            });
    }


    #region Unload
    /// <summary>
    /// Shared bundles keyed by bundle name, each held through a reference-counted SharedResource.
    /// </summary>
    private Dictionary<string, SharedResource<AssetBundle>> sharedAssetBundleMap2 =
        new Dictionary<string, SharedResource<AssetBundle>>();

    /// <summary>
    /// Releases one reference. Once CanAcquire turns false the entry is removed, so later lookups
    /// never find a spent resource. An unknown name does nothing.
    /// </summary>
    void UnloadAssetBundle(string assetBundleName)
    {
        SharedResource<AssetBundle> assetBundle;
        if (this.sharedAssetBundleMap2.TryGetValue(assetBundleName, out assetBundle) == true)
        {
            assetBundle.Dispose();
            if (!assetBundle.CanAcquire)
            {
                this.sharedAssetBundleMap2.Remove(assetBundleName);
            }
        }
    }

    /// <summary>
    /// すべてのリソースを解放する
    /// </summary>
    /// <param name="onComplete"></param>
    [Obsolete]
    public void UnloadAllAssetBundle(Action onComplete)
    {
        this.Clear();

        // onComplete runs only after Resources.UnloadUnusedAssets has finished. The bundle maps
        // are left untouched.
        Observable.FromCoroutine(this.UnloadRoutine)
            .Subscribe(_ =>
            {
                Util.Invoke(onComplete);
            });
    }
    private IEnumerator UnloadRoutine()
    {
        yield return UnityEngine.Resources.UnloadUnusedAssets();
    }
    #endregion

    /// <summary>
    /// アセット名(フォルダidxバージョンまでついた)
    /// AssetBundleの名前に変換する
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public string AssetNameToBundleName(string assetName)
    {
        // The callers in this class treat a null or empty result as "no bundle holds this asset".
        return assetBundleIndexManager.ResourceNameToBundleName(assetName);
    }

    public bool HasResource(string assetName)
    {
        return assetBundleIndexManager.HasResource(assetName);
    }

    /// <summary>
    /// アセット名(フォルダidxバージョンまでついた)
    /// 強制同期ロード
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public T GetOrNull<T>(string assetName) where T : UnityEngine.Object
    {
        // 一位目をアセットバンドルに変換
        var bundleName = AssetNameToBundleName(assetName);
        // An asset that no bundle holds yields null without creating a wrapper.
        if (string.IsNullOrEmpty(bundleName))
        {
            return null;
        }

        var bundleName1 = AssetNameToBundleName(assetName);
        // The wrapper is made on first use and cached, so later loads and unloads from the same
        // bundle share it.
        var abWrapper = abWrappers.getOrNull(bundleName1);
        if (abWrapper == null)
        {
            abWrapper = new AbWrapper(this, bundleName1);
            abWrappers[bundleName1] = abWrapper;
        }
        return abWrapper.LoadImmediate<T>(assetName);
    }

    /// <summary>
    /// アセット名(フォルダidxバージョンまでついた)
    /// 非同期ロード
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public System.IDisposable LoadOrNull<T>(string assetName, Action<T> onCompleted) where T : UnityEngine.Object
    {
        var bundleName = AssetNameToBundleName(assetName);
        IDisposable ret = null;
        // For an unknown asset the callback runs right away with null, and the method returns null
        // rather than a disposable.
        if (string.IsNullOrEmpty(bundleName))
        {
            if (onCompleted != null)
            {
                onCompleted(null);
            }
            return ret;
        }

        var abName = AssetNameToBundleName(assetName);
        var abWrapper = abWrappers.getOrNull(abName);
        if (abWrapper == null)
        {
            abWrapper = new AbWrapper(this, abName);
            abWrappers[abName] = abWrapper;
        }

        // Only a flag read when the load finishes. Disposing it does not stop a running operation;
        // it just changes what happens to the result.
        var disposable = new BooleanDisposable();
        var loadCacheRequest = GetOrCreateLoadCacheOperation(abWrapper, assetName, typeof(T));
        loadCacheRequest.whenFinish += op =>
        {
            var cacheOperation = (AssetBundleLoadCacheOperation)op;
            var asset = cacheOperation.GetResult<T>();

            // キャンセルされていたらリソース解放を行って終し、
            // onComplateは読んでやらない
            if (disposable.IsDisposed)
            {
                // After cancellation the load still completes, and its asset is released at once
                // so no reference is left behind.
                Unload(ref asset);
            }
            else if (onCompleted != null)
            {
                onCompleted(asset);
            }

            // Only the head of the queue is ever executed, so the operation that just finished is
            // the head. Example: A, B and C are queued; A finishes, A is dequeued and B starts.
            loadCacheRequests.Dequeue();    // remove
            TryStartLoadCache();
        };

        // Starts this operation only if it is at the head and idle. Otherwise it waits until the
        // operations ahead of it finish.
        TryStartLoadCache();
        return disposable;
    }


    private Dictionary<string, AbWrapper> abWrappers = new Dictionary<string, AbWrapper>();

    // abName -> tag -> ab;
    // + tag: ドロッピングならドロッピングイベントのid
    private Dictionary<string, Dictionary<string, AssetBundle>> taggedAssetBundles =
        new Dictionary<string, Dictionary<string, AssetBundle>>();

    /// <summary>
    /// Cancels every tagged asset load first, then calls UnloadAssetBundle for each key of every
    /// inner map.
    /// </summary>
    private void UnloadAll()
    {
        // cancel all
        foreach (CompositeDisposable disposable in assetBundleLoadAssetDispoables.Values)
        {
            disposable.Dispose();
        }

        foreach (var tagToAb in taggedAssetBundles.Values)
        {
            foreach (var abName in tagToAb.Keys)
            {
                UnloadAssetBundle(abName);
            }
        }
    }
    protected override void OnDestroy()
    {
        // Loads are cancelled and bundles released before the base singleton teardown runs.
        UnloadAll();
        base.OnDestroy();
    }

    /// <summary>
    /// Releases the component's whole GameObject, not only the component, and then clears the
    /// caller's reference.
    /// </summary>
    public void UnloadComponent<T>(ref T component) where T : UnityEngine.Component
    {
        if (component == null)
        {
            return;
        }

        var gameObject = component.gameObject;
        Unload(ref gameObject);
        component = null;
    }

    /// <summary>
    /// 指定されたアセットのリソースを解放する参照カウンタを減算し、0になったらAssetBundleからロードしたリソースを解放する(Resources.UnloadUnusedAssets)
    /// UnloadAssetBundleでロードしたAssetBundleの参照カウンタを減算し、0になったリソースの解放(_AB.Unload)を行う
    /// </summary>
    /// <param name="asset">リソースを解放したいアセット</param>
    public void Unload<T>(ref T asset) where T : UnityEngine.Object
    {
        if (asset == null)
        {
            return;
        }

        var assetName = AssetToNames.GetOrNullWithAssert(asset, "assetName");
        if (!string.IsNullOrEmpty(assetName))
        {
            var bundleName = AssetNameToBundleName(assetName);

            if (!string.IsNullOrEmpty(bundleName))
            {
                var abWrapper = abWrappers.getOrNull(bundleName);
                if (abWrapper != null)
                {
                    abWrapper.Unload(asset);
                }
            }
        }

        asset = null;
    }

    public float GetTotalMemoryForDebug()
    {
        // Release builds always return 0, so the memory figures are meaningful only in debug
        // builds.
        if (BuildFlags.DEBUG)
        {
            return System.GC.GetTotalMemory(false);
        }
        return 0.0f;
    }

    public void GC()
    {
        float m1 = GetTotalMemoryForDebug();
        // Forces a full managed collection. TryStartLoadCache calls it whenever the load queue
        // runs empty.
        System.GC.Collect();
        float m2 = GetTotalMemoryForDebug();
    }


    #region Load Logic

    private void TryStartLoadCache()
    {
        if(CollectionHelper.IsEmpty(loadCacheRequests))
        {
            GC();
            return;
        }

        // The IsRunning check stops a new LoadOrNull call from starting the head operation a
        // second time while it is still running.
        AssetBundleLoadCacheOperation open = loadCacheRequests.Peek();
        if(!open.IsRunning)
        {
            open.Execute();
        }
    }

    /// <summary>
    /// FIFO queue of pending asset loads. Its head is the only operation that may run.
    /// </summary>
    Queue<AssetBundleLoadCacheOperation> loadCacheRequests = new Queue<AssetBundleLoadCacheOperation>();
    private AssetBundleLoadCacheOperation GetOrCreateLoadCacheOperation(
        AbWrapper _abWrapper, string _assetName, Type _assetType)
    {
        // A fresh operation is always fetched and queued, so two requests for the same asset
        // produce two separate loads.
        var op = SingletonMonoBehaviour<OperationManager>.Instance.GetOperation<AssetBundleLoadCacheOperation>();
        op.Setup(_abWrapper, _assetName, _assetType);
        loadCacheRequests.Enqueue(op);
        return op;
    }

    private Dictionary<string, CompositeDisposable> assetBundleLoadAssetDispoables =
        new Dictionary<string, CompositeDisposable>();
    private CompositeDisposable GetOrCreateLoadAssetDispoable(string tag)
    {
        return assetBundleLoadAssetDispoables.GetOrNewSet(tag);
    }

    /// <summary>
    /// 個別リソースのロードを開始する
    /// CPU分散だが、GPU分散にはなってない
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="assetBundle"></param>
    /// <param name="assetName"></param>
    /// <param name="onCompleted"></param>
    /// <returns></returns>
    private IDisposable StartLoadAsset<T>(
        string tag, AssetBundle assetBundle, string assetName, Action<T> onCompleted)
        where T : UnityEngine.Object
    {
        CompositeDisposable composite_disposable = GetOrCreateLoadAssetDispoable(tag);
        IDisposable dispoable = null;
        // The subscription is added to the tag's composite, so CancelLoadAsset or UnloadAll can
        // cancel it.
        dispoable = Observable.FromCoroutine<T>(
            (observer, cancellationToken) =>
            {
                return AssetBundleHelper.LoadAssetRoutine(observer, cancellationToken, assetBundle, assetName);
        }).Subscribe(obj =>
        {
            // If the coroutine emits during Subscribe, dispoable is still null there, and removal
            // from the composite is skipped.
            if (dispoable != null)
            {
                composite_disposable.Remove(dispoable);
            }
            onCompleted(obj);
        }).AddTo(composite_disposable);

        return dispoable;
    }

    private void CancelLoadAsset(string tag)
    {
        CompositeDisposable composite_disposable = null;
        if (assetBundleLoadAssetDispoables.TryGetValue(tag, out composite_disposable))
        {
            // A disposed composite is removed from the map, so the next load with this tag gets a
            // fresh one instead of one that disposes additions immediately.
            composite_disposable.Dispose();
            assetBundleLoadAssetDispoables.Remove(tag);
        }
    }
    #endregion
}
