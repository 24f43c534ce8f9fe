/*
 * Wraps Google Play in-app billing for gem purchases behind UniRx streams. Calls into GoogleIAB
 * start platform requests, and the GoogleIABManager events hooked in OnEnable route each answer to
 * the when* callback field that the latest request stored; each *Stream method wraps one such
 * request-and-callback pair in an observable with a loading overlay. RequestInitInventory loads
 * the gem list from the server, queries the store inventory, attaches store SKU data to products
 * and fills the pending-purchase list. PurchaseStream and ResumeIncompletePurchases then validate
 * each purchase on the server and consume it, which removes it from that list. In the Unity
 * editor, timers raise the same events with locally built data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UniRx;

//! @~english
//! Android API(Singleton)
//! @~japanese
//! Android API(Singleton)

public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>
{
    static class DebugConfig
    {
        public const bool IsEnableInitFailed = false;
    }

    // デモ用のダミー待ち時間
    const float DummyConnectSec = 0.5f;

    // デモ用の起動時のダミー未処理トランザクション数
    const int DummyPendingTransactionCount = 0;

    /// <summary>
    /// AndroidはGoogleの発行した公開鍵による認証作業が必要とのこと。キーに関しては公開部分のみ
    /// </summary>
    /// <value>The public key.</value>
    const string AndroidPublicKey_lanvivia = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_PRODUCTION";
    const string AndroidPublicKey_wz = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_DEVELOPMENT";

    /// <summary>
    /// In debug builds the key follows the host type: "prd", "req", "stg" and "reference1" use the
    /// lanvivia key, and any other host uses the cylarix key. Release builds always use the
    /// lanvivia key. InitAndroid reads this when it calls GoogleIAB.init.
    /// </summary>
    public string PUBLIC_KEY {
        get {
            if (BuildFlags.DEBUG) {
                switch (WWWManager.Instance.Host.hostType) {
                case "prd":
                case "req":
                case "stg":
                case "reference1":
                    return AndroidPublicKey_lanvivia;
                default:
                    return AndroidPublicKey_wz;
                }
            } else {
                return AndroidPublicKey_lanvivia;
            }
        }
    }

    /// <summary>
    /// Set true by billingSupportedEvent and back to false by InitAndroid and
    /// billingNotSupportedEvent; while it is true, the purchase and inventory streams skip
    /// GoogleIAB.init.
    /// </summary>
    bool billingSupported = false;

    /// <summary>
    /// Each callback slot holds only the handler of the most recent request of its kind, so a
    /// second request made before the first answers replaces the first caller's handler; the event
    /// methods below invoke whichever handler is stored when the event arrives.
    /// </summary>
    System.Action whenBillingSupported;
    System.Action<string> whenBillingNotSupported;
    System.Action<List<GooglePurchase>, List<GoogleSkuInfo>> whenInventorySucceeded;
    System.Action<string> whenInventoryFailed;
    System.Action<GooglePurchase> whenPurchaseSucceeded;
    System.Action<string> whenPurchaseFailed;
    System.Action<GooglePurchase> whenConsumePurchaseSucceeded;
    System.Action<string> whenConsumePurchaseFailed;

    /// <summary>
    /// Set by InitializeStream and cleared by CheckIncompletePurchase; nothing in this class reads
    /// it, so callers use it to decide whether to run the resume check.
    /// </summary>
    public bool isNeedCheckIncompletePurchase = false;

    /// <summary>
    /// Both are rebuilt together by RequestInitInventory from the server gem list; productList is
    /// keyed and sorted by gem id, while productIdList keeps server order and is what the inventory
    /// query sends. Both stay null until the gem list arrives.
    /// </summary>
    SortedDictionary<string, GemModel> productList;
    List<string> productIdList;

    /// <summary>
    /// Returns a new list of the products in key order, passed through Filter on IsValid; before
    /// the gem list is loaded it returns the shared empty list instead.
    /// </summary>
    public IList<GemModel> GetProducts()
    {
        if (productList == null) {
            return EmptyCollections<GemModel>.List;
        }
        var products = productList.Values.ToList();
        products.Filter((product) => product.IsValid);
        return products;
    }

    /// <summary>
    /// Looks a product up by gem id; returns null both before inventory initialization and for an
    /// id the server list did not contain.
    /// </summary>
    public GemModel GetProduct(string productId)
    {
        if (productList == null) {
            return null;
        }
        if (!productList.ContainsKey(productId)) {
            return null;
        }
        GemModel result = productList[productId];
        return result;
    }

    /// <summary>
    /// False before initialization and for unknown ids, otherwise the product's own IsValid flag.
    /// </summary>
    public bool IsProductValid(string productId)
    {
        if (productList == null) {
            return false;
        }
        if (!productList.ContainsKey(productId)) {
            return false;
        }
        GemModel result = productList[productId];
        return result.IsValid;
    }

    /// <summary>
    /// Nothing runs until subscription; each subscriber then sets isNeedCheckIncompletePurchase,
    /// turns on GoogleIAB logging and automatic signature checks, and receives one Unit.
    /// </summary>
    public IObservable<Unit> InitializeStream()
    {
        IObservable<Unit> _stream = Observable.Return(Unit.Default);
        _stream = _stream.Do((_)=> isNeedCheckIncompletePurchase = true);

        // GEM購入
        _stream = _stream.Do((_) => {
            GoogleIAB.enableLogging(true);
            GoogleIAB.setAutoVerifySignatures(true);
        });

        return _stream;

    }

    /// <summary>
    /// Hooks all nine GoogleIABManager events to the handlers below; OnDisable removes the same
    /// nine, so a disabled manager is not called and re-enabling does not add a second
    /// subscription.
    /// </summary>
    void OnEnable(){
        // Android IAB Start
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
    }

    void OnDisable() {
        GoogleIABManager.billingSupportedEvent  -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
    }

    /// <summary>
    /// Marks billing ready before calling the stored callback, so a stream started from inside that
    /// callback already skips initialization.
    /// </summary>
    public void billingSupportedEvent()
    {
        billingSupported = true;
        Util.Invoke(whenBillingSupported);
    }

    /// <summary>
    /// Clearing billingSupported makes the next purchase or inventory stream retry GoogleIAB.init.
    /// </summary>
    public void billingNotSupportedEvent( string error )
    {
        billingSupported = false;
        if ( whenBillingNotSupported != null ) {
            whenBillingNotSupported( error );
        }
    }

    public void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        if ( whenInventorySucceeded != null ) {
            whenInventorySucceeded( purchases, skus );
        }
    }
    public void queryInventoryFailedEvent( string error )
    {
        if ( whenInventoryFailed != null ) {
            whenInventoryFailed( error );
        }
    }

#region Purchase

    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
    }

    void purchaseSucceededEvent( GooglePurchase purchase )
    {
        if ( whenPurchaseSucceeded != null ) {
            whenPurchaseSucceeded( purchase );
        }
    }

    /// <summary>
    /// The response code is dropped; only the error text reaches the callback, which the purchase
    /// stream turns into ClPurchaseSystemFailed.
    /// </summary>
    void purchaseFailedEvent( string error, int response )
    {
        if ( whenPurchaseFailed != null ) {
            whenPurchaseFailed( error );
        }
    }

    /// <summary>
    /// Removes the consumed purchase from the pending list, matched by orderId, before calling
    /// back, so ResumeIncompletePurchases finds the next pending item when its wait ends.
    /// </summary>
    void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        RemovePendingTransactionAndroid(purchase);

        if ( whenConsumePurchaseSucceeded != null ) {
            whenConsumePurchaseSucceeded( purchase );
        }
    }

    public void consumePurchaseFailedEvent( string error )
    {
        if ( whenConsumePurchaseFailed != null ) {
            whenConsumePurchaseFailed( error );
        }
    }
#endregion
    
    /// <summary>
    /// Purchases the store reports as owned but not yet consumed, unique by orderId.
    /// RequestQueryInventory clears it, its success handler refills it, and each successful consume
    /// removes an entry.
    /// </summary>
    readonly List<GooglePurchase> pendingTransactionsAndroid = new List<GooglePurchase>();

    /// <summary>
    /// Resets billingSupported and stores both callbacks before GoogleIAB.init, because the init
    /// result arrives later through billingSupportedEvent or billingNotSupportedEvent.
    /// </summary>
    void InitAndroid(System.Action _whenBillingSupported, Action<string> _whenBillingNotSupported) {
        billingSupported = false;
        whenBillingSupported = _whenBillingSupported;
        whenBillingNotSupported = _whenBillingNotSupported;
        GoogleIAB.init(PUBLIC_KEY);
        if (BuildFlags.UNITY_EDITOR) {
            // unity editorでのアプリ内課金初期化がエラーになるので回避
            Observable.Timer(TimeSpan.FromSeconds(1)).Subscribe((_) => {
                billingSupportedEvent();
            });
        }
    }

    /// <summary>
    /// Shows the loading overlay on subscription and hides it on either result; a not-supported
    /// answer becomes an AppException with ClPurchaseSystemDisabledByAndroid. Disposing the
    /// subscription does not cancel the platform request.
    /// </summary>
    IObservable<Unit> InitAndroidStream()
    {
        return Observable.Create<Unit>((obs) => {
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
            InitAndroid(() => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnNext(Unit.Default);
                obs.OnCompleted();
            }, (errorString) => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnError(new Exceptions.AppException(Types.ResponseCode.ClPurchaseSystemDisabledByAndroid, errorString));
            });
            return Disposable.Empty;
        });
    }

    /// <summary>
    /// After a supported answer it returns a single Unit at once, so billing is initialized only
    /// once; otherwise it runs the full init stream.
    /// </summary>
    IObservable<Unit> InitAndroidStreamIfBillingNotSupportedStream()
    {
        if (this.billingSupported) {
            return UniRxHelper.ReturnUnitDefault();
        } else {
            return InitAndroidStream();
        }
    }

    /// <summary>
    /// Clearing the pending list first means it ends up holding exactly what this query reports.
    /// The query asks for every id in productIdList, so RequestInitInventory must have filled it;
    /// while it is null, ToArray throws NullReferenceException.
    /// </summary>
    void RequestQueryInventory(Action<List<GooglePurchase>, List<GoogleSkuInfo>> _whenSuccess, Action<string> _whenFailed) {
        StopConsumePurchase();
        whenInventorySucceeded = _whenSuccess;
        whenInventoryFailed = _whenFailed;
        GoogleIAB.queryInventory(productIdList.ToArray());

        if (BuildFlags.UNITY_EDITOR) {
            // In the editor, after DummyConnectSec seconds, a SKU with a fixed price text is built
            // for every master product id, plus DummyPendingTransactionCount pending purchases
            // (none while it is 0), and all are passed to the success handler.
            Observable.Timer(TimeSpan.FromSeconds(DummyConnectSec)).Do((_) => {

                // マスターの無いテストプロダクトが存在するかどうかを確認するためのダミー購入済トランザクション
                var purchases = new List<GooglePurchase>();

                // マスターのあるテストプロダクトのみが存在しているかどうかを確認するためのダミー購入済トランザクション
                var skus = new List<GoogleSkuInfo>();

                // マスターにあるアプリ内商品リストの格納
                foreach (string productId in productIdList) {
                    skus.Add(new GoogleSkuInfo(DictionaryHelper.createByKeyValues(new object[] {
                        "title", productId,
                        "price", "￥123",
                        "productId", productId
                    })));
                }

                // 未処理のトランザクション復元
                for (var i = 0; i < DummyPendingTransactionCount; ++i)
                {
                    var dummyTransaction = CreateDummyTransaction("darkrogue_gem_android_00120", i + 1);
                    purchases.Add(dummyTransaction);
                }

                queryInventorySucceededEvent(purchases, skus);
            }).Subscribe().AddTo(this.gameObject);
        }
    }

    /// <summary>
    /// Builds a GooglePurchase from fixed fields numbered by i; for i = 3 it gives purchaseToken
    /// and originalJson "dummyReceipt3" and orderId "3". Pending entries are matched by orderId, so
    /// calls need distinct i to stay separate entries.
    /// </summary>
    GooglePurchase CreateDummyTransaction(string productId, int i)
    {
        var p = new GooglePurchase(DictionaryHelper.createByKeyValues(new object[] {
            "purchaseToken", "dummyReceipt" + i,
            "orderId", string.Empty + i,
            "productId", productId,
            "signature", "dummySignature",
            "originalJson", "dummyReceipt" + i,
        }));
        return p;
    }

    /// <summary>
    /// アプリ内課金開始
    /// </summary>
    /// <param name="productId"></param>
    /// <param name="_whenPurchaseSucceeded"></param>
    /// <param name="_whenPurchaseFailed"></param>
    public void BeginPurchaseTransactionAndroid(string productId, Action<GooglePurchase> _whenPurchaseSucceeded, Action<string> _whenPurchaseFailed)
    {
        whenPurchaseSucceeded = _whenPurchaseSucceeded;
        whenPurchaseFailed = _whenPurchaseFailed;
        // The second argument carries GameRuleManager's Uid as text alongside the purchase
        // request.
        GoogleIAB.purchaseProduct(productId, SingletonMonoBehaviour<GameRuleManager>.Instance.Uid.ToString());

        if (BuildFlags.UNITY_EDITOR) {
            // Time.frameCount numbers the editor purchase, so purchases begun on different frames
            // get different orderIds; the success event is raised one second later.
            var transaction = CreateDummyTransaction(productId, Time.frameCount);
            Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe((_) => {
                purchaseSucceededEvent(transaction);
            });
        }
    }

    /// <summary>
    /// Initializes billing if needed, then starts the purchase when that stream emits; a failure
    /// becomes AppException ClPurchaseSystemFailed, and the overlay is hidden on either outcome.
    /// </summary>
    public IObservable<GooglePurchase> BeginPurchaseTransactionStreamAndroid(string productId)
    {
        var stream = InitAndroidStreamIfBillingNotSupportedStream();
        return stream.SelectMany(Observable.Create<GooglePurchase>((obs) => {
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
            BeginPurchaseTransactionAndroid(productId, (trans) => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnNext(trans);
                obs.OnCompleted();
            }, errorString => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnError(new Exceptions.AppException(Types.ResponseCode.ClPurchaseSystemFailed, errorString));
            });
            return Disposable.Empty;
        }));
    }

    /// <summary>
    /// Replaces an entry with the same orderId in place, keeping its position, otherwise appends;
    /// e.g. adding orders 1 and 2, then a new object for 1, leaves two entries with the new 1
    /// first.
    /// </summary>
    void AddPendingTransactionAndroid(GooglePurchase trans) {
        int existsIndex = -1;
        for (int index = 0; index < pendingTransactionsAndroid.Count; index++)
        {
            GooglePurchase pendingTrans = pendingTransactionsAndroid[index];
            if (pendingTrans.orderId == trans.orderId)
            {
                existsIndex = index;
                break;
            }
        }

        if (existsIndex != -1)
        {
            // 上書き
            pendingTransactionsAndroid[existsIndex] = trans;
        }
        else
        {
            pendingTransactionsAndroid.Add(trans);
        }
    }

    /// <summary>
    /// Removes only the first entry with a matching orderId; a purchase that is not pending leaves
    /// the list unchanged.
    /// </summary>
    void RemovePendingTransactionAndroid(GooglePurchase trans) {
        for (int index = 0; index < pendingTransactionsAndroid.Count; index++)
        {
            GooglePurchase pendingTrans = pendingTransactionsAndroid[index];
            if (pendingTrans.orderId == trans.orderId)
            {
                pendingTransactionsAndroid.RemoveAt(index);
                return;
            }
        }

        return;
    }

    /// <summary>
    /// Besides clearing pending purchases, it stops every coroutine started on this MonoBehaviour.
    /// </summary>
    void StopConsumePurchase()
    {
        pendingTransactionsAndroid.Clear();
        this.StopAllCoroutines();
    }

    /// <summary>
    /// Consumes by product id, not by token; the stored success callback is later invoked by
    /// consumePurchaseSucceededEvent after the pending entry is removed. In the editor, success is
    /// raised after one second with the same purchase.
    /// </summary>
    void consumeProduct(GooglePurchase trans, Action<GooglePurchase> onSuccessed, Action<string> onFailed)
    {
        whenConsumePurchaseSucceeded = onSuccessed;
        whenConsumePurchaseFailed = onFailed;
        GoogleIAB.consumeProduct(trans.productId);
        if (BuildFlags.UNITY_EDITOR) {
            Observable.Timer(TimeSpan.FromSeconds(1.0f)).Subscribe((_) => {
                consumePurchaseSucceededEvent(trans);
            });
        }
    }
    /// <summary>
    /// Wraps consumeProduct in the same overlay pattern; it emits Unit and drops the purchase
    /// passed to the callback.
    /// </summary>
    IObservable<Unit> ConsumeProductStream(GooglePurchase trans)
    {
        return Observable.Create<Unit>((obs) => {
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
            consumeProduct(trans, (trans2) => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnNext(Unit.Default);
                obs.OnCompleted();
            }, errorString => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnError(new Exceptions.AppException(Types.ResponseCode.ClPurchaseSystemFailed, errorString));
            });
            return Disposable.Empty;
        });
    }
    /// <summary>
    /// After initialization, each returned SKU whose id is in productList is stored as that
    /// product's platformObj, SKUs without a product are ignored, and each returned purchase goes
    /// into the pending list. The stream completes only after both loops, so subscribers see the
    /// updated products and list.
    /// </summary>
    IObservable<Unit> RefleshPendingTransactionsAndProductsStream()
    {
        var initializationStream = InitAndroidStreamIfBillingNotSupportedStream();
        var taskStream = Observable.Create<Unit>((obs) => {
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
            RequestQueryInventory((purchases, skus) => {
                foreach ( var sku in skus ) {
                    var product = GetProduct(sku.productId);
                    if (product != null) {
                        product.platformObj = sku;
                    }
                }

                foreach ( var p in purchases ) {
                    AddPendingTransactionAndroid(p);
                }
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnNext(Unit.Default);
                obs.OnCompleted();
            }, errorString => {
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                obs.OnError(new Exceptions.AppException(Types.ResponseCode.ClPurchaseSystemFailed, errorString));
            });
            return Disposable.Empty;
        });

        return initializationStream.SelectMany(taskStream);
    }

    /// <summary>
    /// Server validation comes first, and the purchase is consumed only after it succeeds; the
    /// validation result is emitted once the consume completes. If validation or consume fails, the
    /// error ends the stream and the purchase stays unconsumed.
    /// </summary>
    public IObservable<ValidatePurchaseResultModel> RequestValidatePurchaseAndroid(GooglePurchase trans)
    {
        return WWWHelper.RequestValidatePurchaseAndroid(trans.productId, trans.signature, trans.originalJson).SelectMany((ValidatePurchaseResultModel res) => {
            return ConsumeProductStream(trans).Select(_ => res);
        });
    }

    /// <summary>
    /// Androidの未処理購入の再開
    /// </summary>
    /// <returns>The incomplete purchase android.</returns>
    public IObservable<Unit> CheckIncompletePurchaseAndroid()
    {
        // Runs ResumeIncompletePurchases as a coroutine; the observable completes when its loop
        // finds no pending purchase left.
        return Observable.FromCoroutine(ResumeIncompletePurchases);
    }

    /// <summary>
    /// Handles pending purchases one at a time, always taking the first entry. Each is validated
    /// and consumed, which removes it from the list, and a dialog built from text ids 21002 and
    /// 21007 shows the gems added. The loop yields every frame until Finally clears isNeedWait.
    /// </summary>
    IEnumerator ResumeIncompletePurchases()
    {
        bool isNeedWait;
        Exception ex;
        while (HasIncompletePurchase) {
            GooglePurchase trans = pendingTransactionsAndroid[0];
            isNeedWait = true;
            ex = null;
            RequestValidatePurchaseAndroid(trans)
                .SelectMany(incompletePurchaseRes => {
                    var title = TextHelper.Get(21002);
                    var message = string.Format(TextHelper.Get(21007), incompletePurchaseRes.increaseGem);
                    return SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title, message);
                })
                .Catch((Exceptions.AppException ex2) => {
                    switch (ex2.code) {
                    case Types.ResponseCode.PurchaseAlreadyDone:
                    case Types.ResponseCode.PurchaseInvalidReceipt:
                    case Types.ResponseCode.InvalidProductId:
                        return Observable.Empty<Unit>();
                    default:
                        throw ex2;
                    }
                })
                .Catch((Exception ex2) => { ex = ex2; return Observable.Empty<Unit>(); })
                .Finally(() => isNeedWait = false)
                .Subscribe((_) => {}, (ex2) => {}).AddTo(this.gameObject);
            while (isNeedWait) {yield return null;}
            if (ex != null) {throw ex;}
        }
    }

    /// <summary>
    /// True while any pending purchase remains; HasIncompletePurchase forwards to it.
    /// </summary>
    public bool HasIncompletePurchaseAndroid {
        get {
            return 0 < pendingTransactionsAndroid.Count;
        }
    }
    /// <summary>
    /// Always true; no platform or billing state is checked.
    /// </summary>
    public bool CanMakePayments()
    {
        return true;
    }

    /// <summary>
    /// Fetches the gem master list from the server, rebuilds productIdList and productList, then
    /// refreshes SKUs and pending purchases. A repeated gem id is stored once in productIdList, but
    /// SortedDictionary.Add throws ArgumentException for it.
    /// </summary>
    public IObservable<Unit> RequestInitInventory()
    {
        IObservable<Unit> stream = WWWHelper.RequestGemList()
            .Select((GemMasterModel[] gems) => {
                productIdList = new List<string>();
                productList = new SortedDictionary<string, GemModel>();
                foreach (GemMasterModel _gem in gems) {
                    AddProductId(_gem.id);
                    productList.Add(_gem.id, new GemModel(_gem));
                }
                return Unit.Default;
            });
        stream = stream.SelectMany((_) => RefleshPendingTransactionsAndProductsStream());
        return stream;
    }

    /// <summary>
    /// Only Android builds query anything; iPhone and all other builds return a single Unit at
    /// once.
    /// </summary>
    public IObservable<Unit> RefleshPendingTransactions()
    {
        if (BuildFlags.UNITY_ANDROID) {
            return RequestInitInventory();
        } else if (BuildFlags.UNITY_IPHONE) {
            return UniRxHelper.ReturnUnitDefault();
        } else {
            // エディタ等では実行できない
            return UniRxHelper.ReturnUnitDefault();
        }
    }

    /// <summary>
    /// True as soon as the gem list has arrived, even if the store query that follows has not
    /// finished or has failed.
    /// </summary>
    public bool HasInventoryInitialized()
    {
        return productIdList != null;
    }

    public bool HasIncompletePurchase {
        get {
            return HasIncompletePurchaseAndroid;
        }
    }

    /// <summary>
    /// Appends an id only if it is absent and reports whether it was added.
    /// </summary>
    private bool AddProductId(string productId)
    {
        if (!productIdList.Contains(productId)) {
            productIdList.Add(productId);
            return true;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Returns null before initialization or when index is past the end; a negative index is not
    /// checked and throws from the list indexer.
    /// </summary>
    public string GetProductId(int index) {
        if (productIdList == null) {
            return null;
        }
        if (productIdList.Count <= index) {
            return null;
        }
        return productIdList[index];
    }

#region PurchaseStream
    /// <summary>
    /// Clears the flag set by InitializeStream before starting the resume coroutine.
    /// </summary>
    public IObservable<Unit> CheckIncompletePurchase()
    {
        isNeedCheckIncompletePurchase = false;
        return CheckIncompletePurchaseAndroid();
    }

    /// <summary>
    /// Marks the user as having paid before the store flow starts, then runs init-if-needed,
    /// purchase, server validation and consume in that order, emitting the validation result.
    /// </summary>
    public IObservable<ValidatePurchaseResultModel> PurchaseStream(string productId)
    {
        var stream1 = UniRxHelper.ReturnUnitDefault()
            .Do((_) => SingletonMonoBehaviour<UserManager>.Instance.SetHasPayment()); // トラッキングシグナル「アプリ内課金開始」
        IObservable<ValidatePurchaseResultModel> stream2 = null;
        stream2 = BeginPurchaseTransactionStreamAndroid(productId)
            .SelectMany(trans => RequestValidatePurchaseAndroid(trans));
        if (stream2 == null) {
            throw new System.NotSupportedException();
        }
        return stream1.SelectMany(stream2);
    }
#endregion

    // エディタでアプリ内課金を有効にするために呼び出してください
    public System.Action DrawDebugMenu()
    {
        // Returns an IMGUI draw callback that keeps isBusy in its closure; while a
        // RequestInitInventory run is in progress the button is not drawn, and the first emitted
        // Unit shows it again.
        bool isBusy = false;
        return () => {
            if (!isBusy && GUILayout.Button("RequestInitInventory")) {
                isBusy = true;
                RequestInitInventory().Subscribe((_) => { isBusy = false; });
            }
        };
    }
}
