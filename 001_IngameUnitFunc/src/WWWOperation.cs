/*
 * Runs one HTTP request for a game operation over Unity's WWW, with idle timeout, retries, error
 * dialogs and result parsing. A subclass calls SetupGet, SetupObject or the obsolete SetupPost to
 * fix the URL and body. Execute then starts ConnectRoutine, which repeats ConnectOnceRoutine in
 * retry cycles and asks the player whether to go on after each failed cycle. ResultRoutine turns
 * the outcome into a response code: on Success it calls Finish. Otherwise a static dialog routine
 * shows a message and DoAfterAction may reboot or go home, ending in ForceEnd or FailEnd. The live
 * request is kept in curWww, and null there means the last attempt failed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using UniRx;

/// <summary>
/// Base class for one request. Subclasses implement GetResult and ParseResult, and ResultRoutine
/// reaches ParseResult through ParseResultSafe.
/// </summary>
public abstract class WWWOperation : ProgressiveOperation {
  /// <summary>
  /// Chooses which retry and error dialogs appear and whether a failure leads back to the title.
  /// Subclasses may reassign it before Execute.
  /// </summary>
  protected Types.RetryDialogType retryDialogType  = Types.RetryDialogType.YesNoOrTitle;
  /// <summary>
  /// Taken from WWWManager at construction and sent as the requestId field. When isNeedSaveRequest
  /// is set it is also recorded with SaveManager before sending.
  /// </summary>
  public int requestId { get; private set; }
  
  /// <summary>
  /// The request of the current attempt. ConnectOnceRoutine leaves it null after a timeout or an
  /// unreachable network, which ConnectRoutine treats as a failed attempt.
  /// </summary>
  private WWW curWww;
  private WWWForm form;
  private Dictionary<string, object> serializableObject;
  private Types.ResponseCode responseCode;
  /// <summary>
  /// Server time from the parsed response, if any; when present it is passed to
  /// DateTimeManager.SetSvStart.
  /// </summary>
  private DateTime? time;
  /// <summary>
  /// Set only when a response body is parsed, so for HTTP-level errors ErrorMessage keeps its
  /// earlier value, which is null on a fresh operation.
  /// </summary>
  private string errMsg;
  public string ErrorMessage {
    get {
      return errMsg;
    }
  }
  /// <summary>
  /// Starts true. ConnectRoutine clears it while attempts run and sets it again once the final
  /// response code is chosen; GetProgress reads it.
  /// </summary>
  private bool hasFinished = true;
  private string url;
  private string param;
  /// <summary>
  /// Idle timeout per attempt in seconds, and extra attempts per cycle on the next line. Both are
  /// copied from WWWManager when constructed and can be changed before Execute.
  /// </summary>
  public int connectTimeoutSec;
  public int connectRetryCnt;
  protected Func<string,string> urlGenerator;
  /// <summary>
  /// When true, ConnectRoutine refuses to send if SaveManager still holds an incomplete request;
  /// otherwise it records this requestId first.
  /// </summary>
  protected bool isNeedSaveRequest;
  /// <summary>
  /// If this returns true for a failure code, ResultRoutine calls FailEnd directly without showing
  /// the default error dialog.
  /// </summary>
  protected Predicate<Types.ResponseCode> isSkipErrorFunc;
  public abstract object GetResult();
  public abstract WWWModel ParseResult(string json);
  public WWWOperation(Func<string, string> _urlGenerator) {
    this.connectTimeoutSec = SingletonMonoBehaviour<WWWManager>.Instance.ConnectTimeoutSec;
    this.connectRetryCnt = SingletonMonoBehaviour<WWWManager>.Instance.ConnectRetryCnt;
    this.urlGenerator = _urlGenerator;
    requestId = SingletonMonoBehaviour<WWWManager>.Instance.CreateRequestId();
  }

  public WWWOperation() : this(WWWHelper.UrlGenerator) {
  }

	/// <summary> Auto Parse Methods.  </summary>
  WWWModel ParseResultSafe(string json){
    Exception exceptionJsonUtility = null;
    Exception exceptionJsonMapper = null;

    WWWModel wwwModelJsonUtility = null;
    WWWModel wwwModelJsonMapper = null;

    // Tries the subclass parser first and falls back to LitJson's JsonMapper; whichever succeeds
    // first is returned.
    try {
      wwwModelJsonUtility = ParseResult(json);
      return wwwModelJsonUtility;
    } catch (Exception e) {
      exceptionJsonUtility = e;
    }

    try {
      wwwModelJsonMapper = JsonMapper.ToObject<WWWModel>(json);
      return wwwModelJsonMapper;
    } catch (Exception e) {
      exceptionJsonMapper = e;
    }

    // If both parsers throw, a model with code 1008 and the raw JSON in debugMsg is returned
    // instead of throwing, so ResultRoutine still gets a code to report.
    WWWModel parseErrorModel = new WWWModel();
    parseErrorModel.code = 1008;
    parseErrorModel.debugMsg = "parseTarget: " + json;
    wwwModelJsonMapper = parseErrorModel;

    return wwwModelJsonMapper;
  }

  protected Dictionary<string, object> CreateSerializableObject() {
    return new Dictionary<string, object>();
  }

  /// <summary>
  /// createWWW later requests url + param by plain concatenation, so any query separator has to be
  /// part of one of them.
  /// </summary>
  protected void SetupGet(string _url, string _param) {
    this.url = _url;
    this.param = _param;
  }

  [Obsolete("SetupObject を使ってください.")]
  protected void SetupPost(string _url, WWWForm _form = null) {
    this.url = _url;
    // Adds the same common fields as SetupObject to the form. createWWW sends a form POST in
    // preference to any JSON body.
    this.form = _form == null ? new WWWForm() : _form;
    this.form.AddField("chk", WWWHelper.CalcCheckCode());
    this.form.AddField("platformId", (int)PlatformHelper.GetPlatform());
    this.form.AddField("requestId", this.requestId);
    if (BuildFlags.UNITY_EDITOR) {
      this.form.AddField("isEditor", (int)1);
    }
  }

  /// <summary>
  /// The caller's dictionary, or a fresh one, gets chk, platformId, requestId and, in editor
  /// builds, isEditor. Dictionary.Add throws if any of these keys is already present. Call this
  /// before Execute, because createWWW reads url and serializableObject when the first attempt
  /// starts.
  /// </summary>
  protected void SetupObject(string _url, Dictionary<string, object> _serializableObject = null) {
    this.url = _url;
    this.serializableObject = _serializableObject == null ? this.CreateSerializableObject() : _serializableObject;
    this.serializableObject.Add("chk", WWWHelper.CalcCheckCode());
    this.serializableObject.Add("platformId", (int)PlatformHelper.GetPlatform());
    this.serializableObject.Add("requestId", this.requestId);
    if (BuildFlags.UNITY_EDITOR) {
      this.serializableObject.Add("isEditor", 1);
    }
  }

  /// <summary>
  /// Stops the connect coroutines and disposes an in-flight request when the operation object is
  /// destroyed.
  /// </summary>
  protected override void OnDestroy() {
    this.StopAllCoroutines();
    if(this.curWww != null) {
      this.curWww.Dispose();
    }
    base.OnDestroy ();
  }

  /// <summary>
  /// Turns the body dictionary into UTF-8 JSON bytes. The method is virtual, so a subclass can
  /// change how the body is encoded.
  /// </summary>
  protected virtual byte[] Serialize(Dictionary<string, object> _serializableObject) {
    string json = JsonHelper.ToJson(_serializableObject);
    return System.Text.Encoding.UTF8.GetBytes(json);
  }

  public override void Execute() {
    // Any exception escaping ConnectRoutine shows a reboot dialog and is then swallowed. AddTo
    // ties the subscription to this GameObject, so destroying the object cancels it.
    Observable.Catch(Observable.FromCoroutine(this.ConnectRoutine), (Exception ex) => {
      SingletonMonoBehaviour<DialogManager>.Instance.ShowRebootDialog(null);
      return Observable.Empty<Unit>();
    }).Subscribe().AddTo(this.gameObject);
  }

  /// <summary> エラー処理 Error  </summary>
  void FailEnd(Types.ResponseCode code){
    // Used when no screen change was started: the code reaches Fail before OperationManager is
    // cleared.
    this.Fail(code);
    SingletonMonoBehaviour<OperationManager>.Instance.Clear();
  }

  void ForceEnd(){
    // Clears OperationManager without calling Fail. It is used after a reboot or home transition
    // has already been started.
    SingletonMonoBehaviour<OperationManager>.Instance.Clear();
  }

  WWW createWWW() {
    SingletonMonoBehaviour<DebugManager>.Instance.lastWWWDebugMsg = string.Empty;
    SingletonMonoBehaviour<DebugManager>.Instance.lastUrl = this.url;
    Dictionary<string, string> headers = WWWHelper.GetRequestHeaders();
    // The body follows the setup: a form wins, then a JSON body, otherwise a GET of url + param.
    // Extra headers are passed only when WWWHelper supplies any, except for JSON, which always
    // sends its own.
    if (this.form != null) {
      if (0 < headers.Count) {
        return new WWW(this.url, this.form.data, headers);
      }
      return new WWW(this.url, this.form);
    }
    if (this.serializableObject != null) {
      byte[] body = Serialize(this.serializableObject);
      Dictionary<string, string> serializableHeaders = new Dictionary<string, string>(headers);//空の可能性もある
      // Added to a copy, so the dictionary from GetRequestHeaders is left unchanged. Add throws if
      // that dictionary already has either header.
      serializableHeaders.Add("Content-Type", "application/json");
      serializableHeaders.Add("Content-Length", body.Length.ToString());
      return new WWW(this.url, body, serializableHeaders);
    }

    string urlGET = this.url + this.param;
    if (0 < headers.Count) {
      return new WWW(urlGET, null, headers);
    }
    return new WWW(urlGET);
  }

  IEnumerator ConnectOnceRoutine() {
    bool isTimeout = false;

    // テスト用機能. タイムアウトをエミュレーションします。            
    bool isEnableTimeoutEmulation1 = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isEnableTimeoutEmulation == 1 && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.nextTimeout == 0;
    // Emulation applies only while nextTimeout is 0, and ConnectRoutine counts it down once per
    // run. Mode 1 fails before the request is built; mode 2 fails after it completes.
    bool isEnableTimeoutEmulation2 = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isEnableTimeoutEmulation == 2 && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.nextTimeout == 0;

    // テスト用機能. 1回目の接続時にタイムアウトをエミュレーションします。
    if (isEnableTimeoutEmulation1) {
      isTimeout = true;
    }

    // ローカルネットワークに接続していない状態での接続を防ぐ.
    if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable) {
      // 再接続せず終了する
      isTimeout = true;
    }

    // A failed attempt is signalled by leaving curWww null, not by throwing.
    if (isTimeout) {
      if (curWww != null) {
        curWww.Dispose();
        curWww = null;
      }
      yield break;
    }

    curWww = this.createWWW();

    // The deadline counts from the last change in progress, not from the start. Example: with
    // connectTimeoutSec 10, a request whose progress stays still for 10 seconds times out. If
    // progress moves at second 8, the deadline moves to second 18.
    float timeoutSec = UnityEngine.Time.realtimeSinceStartup + this.connectTimeoutSec;
    float lastProgress = curWww.progress;
    while (!isTimeout && !curWww.isDone) {
      // URL毎のプログレスの監視
      SingletonMonoBehaviour<DebugManager>.Instance.urlProgress = lastProgress;
      if (lastProgress != curWww.progress) {
        lastProgress = curWww.progress;
        timeoutSec = UnityEngine.Time.realtimeSinceStartup + this.connectTimeoutSec;
      }

      if (timeoutSec <= UnityEngine.Time.realtimeSinceStartup) {
        isTimeout = true;
        break;
      } else {
        yield return null;
      }
    }

    // Only the two host-resolution error prefixes count as timeouts and cause a retry. Any other
    // WWW error keeps curWww, so ResultRoutine maps it to an HTTP status code.
    string errorStr = curWww.error;

    if (!string.IsNullOrEmpty(errorStr)) {
      if (errorStr.IndexOf("Resolving host timed out:") == 0) {
        isTimeout = true;
      }
      if (errorStr.IndexOf("Could not resolve host:") == 0) {
        isTimeout = true;
      }
    }

    // テスト用機能. 2回目以降の接続時にタイムアウトをエミュレーションします。
    if (isEnableTimeoutEmulation2) {
      isTimeout = true;
    }
    if (isTimeout) {
      curWww.Dispose();
      curWww = null;
    }
  }

  /// <summary>
  /// Asks whether to start another retry cycle and reports the answer through onComplete. None
  /// never retries, OkOrTitle always retries after the player acknowledges, and the yes/no types
  /// use the player's choice.
  /// </summary>
  static IEnumerator CheckRetry(Types.RetryDialogType typ, Action<bool> onComplete) {
    bool isRetry = false;

    switch (typ) {
    case Types.RetryDialogType.None:
      break;
    case Types.RetryDialogType.YesNoOrAny:
    case Types.RetryDialogType.YesNoOrTitleOrAny:
      // For the two Any types, once DateTimeManager's JST time reaches a fixed cutoff, a
      // one-button dialog replaces the yes/no prompt and isRetry stays false.
      DateTime closeDay = new DateTime(2016, 4, 8);//２章は一旦公開終了
      if (closeDay.CompareTo(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst) <= 0) {
        string title = "ご利用ありがとうございました";
        string body = "本アプリはサービスを終了いたしました。";
        yield return DialogManager.Instance.Routine_ShowCommonDialog(title, body);
        
      } else {
        string title = "通信エラー";
        string body = "サーバーとの通信に失敗しました。\n通信状況を確認して再接続してください。";
        yield return DialogManager.Instance.Routine_ShowYesNoDialog(title, body, yn => {
          isRetry = yn;
        });
      }
      break;
    case Types.RetryDialogType.OkOrTitle:
      {
        string title = "通信エラー";
        string body = "通信状況を確認して\n再接続してください。";
        yield return DialogManager.Instance.Routine_ShowCommonDialog(title, body);
        isRetry = true;
      }
      break;
    case Types.RetryDialogType.YesNoOrTitle:
      {
        string title = "通信エラー";
        string body = "サーバーからのデータ取得に失敗しました。\n再度通信を試みてデータを再取得しますか？\n\n" + "いいえを選択した場合\nタイトル画面に戻ります。";
        yield return DialogManager.Instance.Routine_ShowYesNoDialog(title, body, yn => {
          isRetry = yn;
        });
      }
      break;
    }

    onComplete(isRetry);
  }

  /// <summary>
  /// After a maintenance-group response, the three title-capable types go back to the title and the
  /// rest stay on the current screen.
  /// </summary>
  static Defs.ExceptionAfterAction GetInmaintenanceAfterAction(Types.RetryDialogType typ) {
    switch (typ) {
    case Types.RetryDialogType.OkOrTitle:
    case Types.RetryDialogType.YesNoOrTitle:
    case Types.RetryDialogType.YesNoOrTitleOrAny:
      return Defs.ExceptionAfterAction.Title;

    case Types.RetryDialogType.None:
    default:
      return Defs.ExceptionAfterAction.None;
    }
  }

  /// <summary>
  /// Same mapping as for maintenance. It is applied when retries are used up or the server reports
  /// a duplicate or incomplete request.
  /// </summary>
  static Defs.ExceptionAfterAction GetRetryLimitOverAfterAction(Types.RetryDialogType typ) {
    switch (typ) {
    case Types.RetryDialogType.OkOrTitle:
    case Types.RetryDialogType.YesNoOrTitle:
    case Types.RetryDialogType.YesNoOrTitleOrAny:
      return Defs.ExceptionAfterAction.Title;
      
    case Types.RetryDialogType.None:
    default:
      return Defs.ExceptionAfterAction.None;
    }
  }

  /// <summary>
  /// Unlike the other two mappings, YesNoOrTitleOrAny does not go back to the title here.
  /// </summary>
  static Defs.ExceptionAfterAction GetCanceleAfterAction(Types.RetryDialogType typ) {
    switch (typ) {
    case Types.RetryDialogType.OkOrTitle:
    case Types.RetryDialogType.YesNoOrTitle:
      return Defs.ExceptionAfterAction.Title;
      
    case Types.RetryDialogType.None:
    case Types.RetryDialogType.YesNoOrTitleOrAny:
    default:
      return Defs.ExceptionAfterAction.None;
    }
  }

  /// <summary>
  /// Runs when the retry confirmations are used up. YesNoOrAny gets a message but no screen change,
  /// and None gets neither; DoAfterAction then settles ForceEnd or FailEnd through onComplete.
  /// </summary>
  static IEnumerator CheckDefaultRetryLimitOverActionRoutine(Types.RetryDialogType typ, Action<bool> onComplete) {
    string title = string.Empty;
    string body = string.Empty;

    switch (typ) {
    case Types.RetryDialogType.OkOrTitle:
    case Types.RetryDialogType.YesNoOrTitle:
    case Types.RetryDialogType.YesNoOrTitleOrAny:
      title = "通信エラー";
      body = "サーバーからのデータ取得に失敗したため、\nタイトル画面に戻ります";
      break;
    case Types.RetryDialogType.YesNoOrAny:
      title = "通信エラー";
      body = "サーバーとの通信に失敗しました。\n通信状況を確認して再接続してください。\n";
      break;
    case Types.RetryDialogType.None:
      break;
    }

    if (!string.IsNullOrEmpty(body)) {
      yield return DialogManager.Instance.Routine_ShowCommonDialog(title, body);
    }

    Defs.ExceptionAfterAction afterAction = GetRetryLimitOverAfterAction(typ);
    DoAfterAction(afterAction, onComplete);
  }

  /// <summary>
  /// Runs after a plain timeout, that is, when a failed cycle was not retried. Only OkOrTitle and
  /// YesNoOrTitle show a message and go back to the title.
  /// </summary>
  static IEnumerator CheckDefaultCanceledActionRoutine(Types.RetryDialogType typ, Action<bool> onComplete) {
    string title = string.Empty;
    string body = string.Empty;

    switch (typ) {
    case Types.RetryDialogType.OkOrTitle:
    case Types.RetryDialogType.YesNoOrTitle:
      title = "通信エラー";
      body = "サーバーからのデータ取得に失敗したため、\nタイトル画面に戻ります";
      break;
    case Types.RetryDialogType.None:
      break;
    case Types.RetryDialogType.YesNoOrTitleOrAny:
      break;
    }

    if (!string.IsNullOrEmpty(body)) {
      yield return DialogManager.Instance.Routine_ShowCommonDialog(title, body);
    }

    Defs.ExceptionAfterAction afterAction = GetCanceleAfterAction(typ);
    DoAfterAction(afterAction, onComplete);
  }

  /// <summary>
  /// Maintenance-group codes use the maintenance mapping and get fixed texts for four known codes.
  /// Duplicate and incomplete requests use the retry-limit mapping, and every other code uses the
  /// cancel mapping.
  /// </summary>
  static IEnumerator CheckDefaultErrorActionRoutine(Types.RetryDialogType typ, Types.ResponseCode responseCode, string errorMessage, Action<bool> onComplete) {
    Defs.ExceptionAfterAction afterAction = Defs.ExceptionAfterAction.None;
    string title = "通信エラー";
    string body = string.Empty;

    if (ResponseCodeHelper.IsMaintenanceGroup(responseCode)) {
      afterAction = GetInmaintenanceAfterAction(typ);

      switch (responseCode) {
      case Types.ResponseCode.SystemMaintenance:
        title = "メンテナンス";
        errorMessage = "サーバーメンテナンス中です。\nサーバーの詳しい状況につきましては\nお知らせをご確認ください。\n";
        break;
      case Types.ResponseCode.VersionClient:
        title = "クライアントバージョン";
        errorMessage = "アプリのバージョンアップが必要です。\n";
        break;
      case Types.ResponseCode.PlayerStateBan:
        title = "エラー";
        errorMessage = "アプリのプレイが制限されています。";
        break;
      case Types.ResponseCode.VersionUpdated:
        title = "データ更新";
        errorMessage = "データの更新が必要なため、\nタイトル画面に戻ります。";
        break;
      }
    } else {
      switch (responseCode) {
      case Types.ResponseCode.DuplicatedRequest:
      case Types.ResponseCode.IncompletedRequestExists:
        afterAction = GetRetryLimitOverAfterAction(typ);
        break;
      default:
        afterAction = GetCanceleAfterAction(typ);
        break;
      }
    }

    // A non-empty server or fixed message wins. Otherwise the body shows the numeric response
    // code, plus a line naming the title or home screen when one follows.
    if (!string.IsNullOrEmpty(errorMessage)) {
      body = errorMessage;
    } else {
      switch (afterAction) {
      case Defs.ExceptionAfterAction.Home:
        body = string.Format("通信エラーが発生しました。\nエラー番号：{0}\n\n", (int)responseCode) + "ホーム画面に戻ります。";
        break;
      case Defs.ExceptionAfterAction.Title:
        body = string.Format("通信エラーが発生しました。\nエラー番号：{0}\n\n", (int)responseCode) + "タイトル画面に戻ります。";
        break;
      case Defs.ExceptionAfterAction.None:
      default:
        DateTime closeDay = new DateTime(2016, 4, 8);
        // For errors with no screen change, after the same fixed cutoff as CheckRetry, an HTTP 403
        // or a WWW error shows a service-ended text instead of the code.
        if (closeDay.CompareTo(SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst) <= 0) {
          if (responseCode == Types.ResponseCode.Http403 || responseCode == Types.ResponseCode.WWWError) {
            title = "ご利用ありがとうございました";
            body = string.Format("本アプリはサービスを終了いたしました。", (int)responseCode);
          } else {
            body = string.Format("通信エラーが発生しました。\nエラー番号：{0}\n\n", (int)responseCode);
          }
        } else {
          body = string.Format("通信エラーが発生しました。\nエラー番号：{0}\n\n", (int)responseCode);
        }
        break;
      }
    }

    yield return DialogManager.Instance.Routine_ShowCommonDialog(title, body);
    DoAfterAction(afterAction, onComplete);
  }

  /// <summary>
  /// Every branch hides the loading overlay. onComplete(true) means a home or title transition was
  /// started, so callers use ForceEnd; false leads them to FailEnd.
  /// </summary>
  static void DoAfterAction(Defs.ExceptionAfterAction afterAction, Action<bool> onComplete) {
    switch (afterAction) {
      /// <summary> ホーム画面へ  </summary>
    case Defs.ExceptionAfterAction.Home:
      SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();//Overlayを手動で開いている場合があるので閉じる処理を入れておく
      SingletonMonoBehaviour<GameRuleManager>.Instance.GotoHomeWithReloadPlayer();
      onComplete(true);
      break;

      /// <summary> 起動画面へ  </summary>
    case Defs.ExceptionAfterAction.Title:
      SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();//Overlayを手動で開いている場合があるので閉じる処理を入れておく
      SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();
      onComplete(true);
      break;

    case Defs.ExceptionAfterAction.None:
    default:
      SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();//Overlayを手動で開いている場合があるので閉じる処理を入れておく
      onComplete(false);
      break;
    }
  }

  /// <summary>
  /// Drives the attempts and sets responseCode to WWWRetryLimitOver, Timeout or ConnectDone before
  /// handing over to ResultRoutine.
  /// </summary>
  IEnumerator ConnectRoutine() {    
    hasFinished = false;

    // Save 前に HasIncompletedRequestを行う。
    if (isNeedSaveRequest) {
      // An earlier unfinished saving request leads to a dialog and a reboot. The operation then
      // ends through ForceEnd without Fail and never sends.
      if (SingletonMonoBehaviour<SaveManager>.Instance.HasIncompletedRequest()) {
        responseCode = Types.ResponseCode.IncompletedRequestExists;
        string title = "通信エラー";
        string body = "データ不整合の可能性があるため\nタイトルに戻ります。";
        yield return SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowCommonDialog(string.Empty, body);
        SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();//Overlayを手動で開いている場合があるので閉じる処理を入れておく
        SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();
        ForceEnd();
        yield break;
      }
      SingletonMonoBehaviour<SaveManager>.Instance.SaveRequest(this.requestId);
    }

    // テスト用処理。
    bool isRetryLimitOver = false;
    ConfigModel configModel = SubInstanceOf<GameRuleManager, ConfigModel>.Instance;
    // Counts the test timeout emulation down by one per operation, never below 0.
    configModel.nextTimeout = Mathf.Max(0, configModel.nextTimeout - 1);

    // １サイクル(connectRetryCnt + TryCount(必ず1回)) * リトライ確認回数(ConnectRetryConfirmeCnt)
    // 例(connectRetryCnt 2 ConnectRetryConfirmeCnt 2) =1st->2nd[confirm1]->3rd[confirm2]=終
    int oneCycle = 1 + this.connectRetryCnt;
    // Trace with connectRetryCnt 2 and ConnectRetryConfirmeCnt 1: restTryCount starts at 3, and
    // attempts 1 and 2 fail, bringing it to 1. Attempt 3 fails and the player agrees, so
    // retryConfirmedCount 1 sets isRetryLimitOver and restTryCount goes 4, then 3. Three more
    // attempts run with no prompt; if all fail, the result is WWWRetryLimitOver. Declining at the
    // prompt gives Timeout.
    int restTryCount = oneCycle;
    int retryConfirmedCount = 0;
    while (0 < restTryCount) {
      yield return this.ConnectOnceRoutine();

      // Waits one second after each failed attempt. The prompt appears only on a cycle's last
      // attempt and stops once the limit is reached.
      if (curWww == null) {
        yield return new WaitForSeconds(1F);

        // 最後の試行のエラーダイアログ処理
        if (restTryCount == 1 && !isRetryLimitOver) {
          bool isRetry = false;
          yield return CheckRetry(retryDialogType, b => {
            isRetry = b;
          });

          if (isRetry) {
            retryConfirmedCount++;
            isRetryLimitOver = (SingletonMonoBehaviour<WWWManager>.Instance.ConnectRetryConfirmeCnt <= retryConfirmedCount);
            restTryCount += oneCycle;
          }
        }
      } else {
        // ループ離脱
        restTryCount = 0;
      }

      // On success restTryCount was set to 0, so this makes it -1 and ends the loop.
      restTryCount--;
    }

    if (curWww == null) {
      if (isRetryLimitOver) {
        responseCode = Types.ResponseCode.WWWRetryLimitOver;//セーブブロックのために新規エラーコードを用意
      } else {
        responseCode = Types.ResponseCode.Timeout;
      }
    } else {
      responseCode = Types.ResponseCode.ConnectDone;
    }
    // Set before ResultRoutine, so GetProgress reports 1 during the result dialogs while a request
    // object remains.
    hasFinished = true;
    yield return this.ResultRoutine();

  }

  /// <summary>
  /// Finish on Success; any other code ends in a dialog and then ForceEnd or FailEnd.
  /// </summary>
  IEnumerator ResultRoutine() {
    switch (responseCode) {
    case Types.ResponseCode.Timeout:
    case Types.ResponseCode.WWWRetryLimitOver:
      {
        bool useCheckRetryLimit = false;
        if (responseCode == Types.ResponseCode.WWWRetryLimitOver) {
          useCheckRetryLimit = true;
        }

        if (useCheckRetryLimit) {
          yield return CheckDefaultRetryLimitOverActionRoutine(retryDialogType, b => {useCheckRetryLimit = b;});
        } else {
          yield return CheckDefaultCanceledActionRoutine(retryDialogType, b => {useCheckRetryLimit = b;});
        }

        if (useCheckRetryLimit) {
          ForceEnd();
        } else {
          FailEnd(responseCode);
        }
      }
      break;
    default:
      if (responseCode == Types.ResponseCode.ConnectDone) {
        // curWww is non-null here, because ConnectDone is set only when the last attempt kept its
        // request.
        if (!string.IsNullOrEmpty(curWww.error)) {//WWWエラー
          responseCode = (Types.ResponseCode)WWWHelper.GetHttpStatusCodeFromWWWError(curWww.error);

        } else {
          WWWHelper.ParseHeaders(curWww.responseHeaders);
          WWWModel wwwModel = this.ParseResultSafe(curWww.text);

          responseCode = wwwModel.ResponseCode;
          time = wwwModel.time;
          errMsg = wwwModel.ErrorMessage;

          SingletonMonoBehaviour<DebugManager>.Instance.lastWWWDebugMsg = wwwModel.debugMsg;
          // The server time is forwarded before the code is checked, so it is synced for error
          // responses too.
          if(time != null) {
            SingletonMonoBehaviour<DateTimeManager>.Instance.SetSvStart(time.Value);
          }

          // parse の成否はここで判定する
          if (responseCode == Types.ResponseCode.Success) {
            Finish();//接続正常はここで終了
            yield break;
          }
        }
      }

      // Reached for HTTP errors and for parsed non-Success codes, including 1008 from a body that
      // could not be parsed.
      if (isSkipErrorFunc != null && isSkipErrorFunc(responseCode)) {
        FailEnd(responseCode);

      } else {
        bool useForceEnd = false;
        yield return CheckDefaultErrorActionRoutine(retryDialogType, responseCode, ErrorMessage, b => {useForceEnd = b;});

        if (useForceEnd) {
          ForceEnd();
        } else {
          FailEnd(responseCode);
        }
      }
      break;
    }
  }

  /// <summary>
  /// Returns 0 while no request object exists, which includes after a failed final attempt. It
  /// returns 1 once finished with a request, and the live WWW progress otherwise.
  /// </summary>
  public override float GetProgress() {
    if (curWww == null) {
      return 0F;
    }

    if (hasFinished) {
      return 1F;
    }

    return curWww.progress;
  }
}
