/*
 * Runs the title screen. Awake wires up the labels, the button cutins, the touch handlers and the
 * debug page, and Start fills the info labels, plays music and slides the buttons in. Login starts
 * LoginRoutine as an observable coroutine, which works in order: it loads title data, asks for
 * agreement when the host's terms version is newer, loads home data, runs first-launch naming and
 * tutorial setup, then plays the close animation and hands off to the resource-loading scene. The
 * other buttons open dialogs for data transfer, cache clearing, data deletion, the information
 * page and support mail. Most waits are local flags that callbacks clear while the coroutine
 * yields each frame, and isBusy plus the disabled button colliders keep a second login from
 * starting while one is in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UniRx;
using UnityEngine;

/// <summary>
/// Expects an Animation component on the same object: TriggerSkip fast-forwards its default clip,
/// and LoginRoutine plays and waits on the TitleSceneClose clip. Most actions go through
/// SingletonMonoBehaviour instances, so those managers must exist before Awake runs.
/// </summary>
public class TitleViewController : MonoBehaviour
{
    [SerializeField]
    private GameObject systemInfoLabelObj;
    
    /// <summary>
    /// Built in Awake from systemInfoLabelObj. Start fills it with the debug build text, which is
    /// empty in non-debug builds.
    /// </summary>
    private AnyTextMeshController systemInfoLabel;
    
    [SerializeField]
    private GameObject userInfoLabelObj;

    /// <summary>
    /// Built in Awake from userInfoLabelObj. Start fills it with the version line and, when the
    /// save data has a display id, the formatted user ID.
    /// </summary>
    private AnyTextMeshController userInfoLabel;
    
    [SerializeField]
    private GameObject[] buttonObjs;

    /// <summary>
    /// Parallel to buttonObjs, with the same length and order. The index sets the stagger delay in
    /// Start and Hide.
    /// </summary>
    private CutinController[] buttonCutins;

    [SerializeField]
    private GameObject debugObjRoot;

    [SerializeField]
    private GameObject dataBtnObj;

    [SerializeField]
    private GameObject dataDeleteBtnObj;

    [SerializeField]
    private GameObject infoBtnObj;

    [SerializeField]
    private GameObject contactBtnObj;

    private UITouchController dataBtn;

    private UITouchController dataDeleteBtn;
    
    private UITouchController infoBtn;

    private UITouchController contactBtn;

    [SerializeField]
    private GameObject skipBtnObj;

    /// <summary>
    /// Guards Login against re-entry. It is set when Login begins and cleared by the close-flag
    /// early return, by the Finally on the login observable, and at the end of a successful
    /// LoginRoutine.
    /// </summary>
    private bool isBusy;

    private void Awake()
    {
        // EEAF CPI
        if (!(SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.isEeafInited))
        {
            // The flag is set before the CPI call and saved right after it, so the call happens
            // only on the first Awake for a given system save. Later launches skip this block.
            SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.isEeafInited = true;
            EeafSdkHelper.CPI();
            SingletonMonoBehaviour<SaveManager>.Instance.SaveSystem();
        }

        // フクロウ初期化
        FoxSdkHelper.Init();

        this.systemInfoLabel = AnyTextMeshController.GetOrAddComponent(this.systemInfoLabelObj);

        this.userInfoLabel = AnyTextMeshController.GetOrAddComponent(this.userInfoLabelObj);

        // Sized to match buttonObjs so the two arrays can be indexed together. If an object has no
        // CutinController, its slot holds whatever GameObjectHelper.GetComponent returns, and
        // Start and Hide call methods on each slot.
        this.buttonCutins = new CutinController[this.buttonObjs.Length];

        for (int i = 0; i < this.buttonObjs.Length; ++i)
        {
            this.buttonCutins[i] = GameObjectHelper.GetComponent<CutinController>(this.buttonObjs[i ]);
        }

        // The skip button is kept only as a local. Its handler, TriggerSkip, reads the Animation
        // on this object directly.
        var skipBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.skipBtnObj);
        skipBtn.onClick += this.TriggerSkip;
        skipBtn.SetInputLockSecToShort();

        this.dataBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.dataBtnObj);
        this.infoBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.infoBtnObj);
        this.contactBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.contactBtnObj);
        this.dataDeleteBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.dataDeleteBtnObj);
        this.dataBtn.onClick += this.TriggerData;
        this.infoBtn.onClick += this.TriggerInfo;
        this.contactBtn.onClick += this.TriggerContact;
        this.dataDeleteBtn.onClick += this.TriggerDataDelete;

        // The delete button stays visible up to level 10 and is hidden from level 11 on. Awake
        // only sets the object inactive; the click handler is still subscribed.
        if (SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userLv > 10)
        {
            this.dataDeleteBtnObj.SetActive(false);
        }
        
        SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(this.gameObject, this.DrawDebugMenu);
        // The rectangle is given as fractions of the screen: a 10% inset from the left and top,
        // 80% of the width and 30% of the height.
        SingletonMonoBehaviour<DebugManager>.Instance.SetDebugMenuRectByRate(new Rect(0.1f, 0.1f, 0.8f, 0.3f));

        // GUIを表示する
        if (BuildFlags.UNITY_EDITOR)
        {
            // In the editor the debug GUI is always drawn. Other builds leave IsRender as
            // DebugManager already has it.
            SingletonMonoBehaviour<DebugManager>.Instance.IsRender = true;
        }
    }

    /// <summary>
    /// Callback for the page registered in Awake with AddPageWithSelect. GUILayout.Button returns
    /// true on the frame the button is pressed, and on that frame the debug start scene starts.
    /// </summary>
    private void DrawDebugMenu()
    {
        if (GUILayout.Button("Debug Start"))
        {
            SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.DebugStart);
        }
    }

    /// <summary>
    /// Returns three lines in debug builds: build time, host key, and the first 8 characters of the
    /// UUID. In other builds it returns an empty string. Substring(0, 8) throws if the UUID is
    /// shorter than 8 characters.
    /// </summary>
    private string CreateTitleInfo()
    {
        if (BuildFlags.DEBUG)
        {
            StringBuilder builder = new StringBuilder();
            BuildInfoModel buildInfo = SingletonMonoBehaviour<MasterManager>.Instance.BuildInfo;
            builder.AppendLine("BUILD TIME: " + buildInfo.GetBuildTime());
            builder.AppendLine("HOST: " + SingletonMonoBehaviour<DebugManager>.Instance.HostKey);
            builder.AppendLine("UUID: " + SingletonMonoBehaviour<SaveManager>.Instance.GetUuid()
                                                                              .Substring(0,
                                                                                         8));
            return builder.ToString();
        }

        return string.Empty;
    }
    
    /// <summary>
    /// Always returns the client version line. A user ID line is added only when userDisplayId is
    /// non-empty.
    /// </summary>
    private string CreateUserInfo()
    {
        StringBuilder builder = new StringBuilder();
        BuildInfoModel buildInfo = SingletonMonoBehaviour<MasterManager>.Instance.BuildInfo;
        builder.AppendLine("VER: " + AppSetting.ClientVersion);
        if (!String.IsNullOrEmpty(SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userDisplayId))
        {
            // Adding 1,000,000,000 pads the id to 10 digits, and Remove(0, 2) drops the leading
            // "1" and its group separator. For example, "12345" becomes 1000012345, formats as
            // "1,000,012,345" with a comma separator, and ends up as "000,012,345". Int32.Parse
            // throws if userDisplayId is not a decimal integer.
            builder.AppendLine(
                "USER ID: " + $"{1000000000 + Int32.Parse(SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userDisplayId):#,0}"
                                .Remove(0, 2));
        }

        return builder.ToString();
    }

    private void Start()
    {   
        AudioClip music = Resources.Load<AudioClip>("Sound/bgm/jgl1");
        
        // The clip is loaded from Resources by path and handed to SoundManager each time Start
        // runs.
        SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(music);

        this.systemInfoLabel.Text = this.CreateTitleInfo();

        this.userInfoLabel.Text = this.CreateUserInfo();

        if (!BuildFlags.DEBUG)
        {
            // Only the label object is hidden. Its text was already set on the line above, and in
            // non-debug builds that text is empty.
            this.systemInfoLabelObj.SetActive(false);
        }

        // カットイン開始
        for (int i = 0; i < this.buttonCutins.Length; ++i)
        {
            // Each button slides in from a 700-unit X offset over 0.2 seconds, with a delay of 0.1
            // times its index. Three buttons therefore start at 0, 0.1 and 0.2 seconds.
            this.buttonCutins[i].StartCutin(new Vector3(700.0f, 0.0f, 0.0f),
                                            0.2f,
                                            null,
                                            0.1f * (i));
        }

        if (!SingletonMonoBehaviour<DebugManager>.Instance.IsDebug)
        {
            // The debug-only objects under debugObjRoot stay active only when DebugManager reports
            // debug mode.
            this.debugObjRoot.SetActive(false);
        }

        CaptureSdkHelper.Init();
    }

    /// <summary>
    /// Skips the intro by moving the default clip's state time to the clip's length, so the
    /// animation jumps to its last frame. If no animation is playing, the tap is ignored.
    /// </summary>
    private void TriggerSkip()
    {
        var animation = this.GetComponent<Animation>();
        if (!animation.isPlaying) { return; }

        var state = animation[animation.clip.name];
        state.time = animation.clip.length;
    }

    /// <summary>
    /// The five colliders are disabled before Login, so they take no taps while the login flow
    /// runs. Login re-enables them on its early return and in its Finally.
    /// </summary>
    private void TriggerStart()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();

        this.buttonObjs[0].GetComponent<Collider>().enabled = false;
        this.dataBtnObj.GetComponent<Collider>().enabled = false;
        this.infoBtnObj.GetComponent<Collider>().enabled = false;
        this.contactBtnObj.GetComponent<Collider>().enabled = false;
        this.dataDeleteBtnObj.GetComponent<Collider>().enabled = false;
        
        // BlinkButton is started by name, so renaming the method breaks this call silently.
        this.StartCoroutine("BlinkButton");

        this.Login();
    }

    /// <summary>
    /// Loads the title data first if needed, then asks for confirmation. Only the yes callback
    /// clears the asset bundle cache; the no callback does nothing.
    /// </summary>
    private void TriggerCacheClear()
    {
        SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed().Subscribe(_ =>
        {
            var title = TextHelper.Get(10013);
            var message = TextHelper.Get(10014);
            SingletonMonoBehaviour<DialogManager>.Instance
                                                 .ShowYesNoDialog(title,
                                                                  message,
                                                                  () =>
                                                                  {
                                                                      
                                                                      // キャッシュクリア
                                                                      AssetBundleHelper.ClearAssetsCache();

                                                                  },
                                                                  () => { },
                                                                  true);
        });
    }

    /// <summary>
    /// Requires two yes answers in a row before anything is deleted. Answering no to either dialog
    /// does nothing.
    /// </summary>
    private void TriggerDataDelete()
    {
        SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed().Subscribe(_ =>
        {
            var title = TextHelper.Get(10015);
            var message = TextHelper.Get(10016);
            SingletonMonoBehaviour<DialogManager>.Instance
                                                 .ShowYesNoDialog(title,
                                                                  message,
                                                                  () =>
                                                                  {
                                                                      
                                                                      // 再確認
                                                                      var title2 = TextHelper.Get(10017);
                                                                      var message2 = TextHelper.Get(10018);
                                                                      SingletonMonoBehaviour<DialogManager>.Instance
                                                                          .ShowYesNoDialog(title2,
                                                                                           message2,
                                                                                           () =>
                                                                                           {
                                                                                               
                                                                                               // 初期化処理通信
                                                                                               StartCoroutine(WWWHelper.RequestPlayerDataDelete((res) =>
                                                                                               {
                                                                                            
                                                                                                   // ローカルを削除
                                                                                                   SingletonMonoBehaviour<GameRuleManager>.Instance.ClearSaveData();
                                                                                            
                                                                                                   // 削除完了メッセージを表示
                                                                                                   SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(10019),
                                                                                                                                                                   TextHelper.Get(10020),
                                                                                                                                                                   null);
                                                                                            
                                                                                                   // 操作を戻さないように
                                                                                                   SingletonMonoBehaviour<InputManager>.Instance.LockInput();
                                                                                            
                                                                                                   // 再起動
                                                                                                   SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();
                                                                                                   
                                                                                               }));
                                                                                               
                                                                                           }, () => { }, true);
                                                                      
                                                                  },
                                                                  () => { },
                                                                  true);
        });
    }

    /// <summary>
    /// Loads the title data if needed, then shows the data dialog. That dialog routes to
    /// TriggerCacheClear and TriggerInherit; its third callback does nothing.
    /// </summary>
    private void TriggerData()
    {
        SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed().Subscribe(_ =>
        {
            SingletonMonoBehaviour<DialogManager>.Instance
                                                 .ShowTitleDataDialog(TriggerCacheClear,
                                                                      TriggerInherit, () => { });
        });
    }
    
    /// <summary>
    /// Runs the inherit request coroutine by hand, passing each yielded value up so Unity still
    /// honours any wait objects it yields. whenFinish runs from the response callback without
    /// looking at the response. Int32.Parse throws if iid is not a decimal integer.
    /// </summary>
    private IEnumerator Routine_PlayerInherit(string iid, string icode, Action whenFinish)
    {
        var routine = WWWHelper.RequestPlayerInherit(Int32.Parse(iid), 
                                                     icode, (res) =>
                                                     {
                                                         
                                                     whenFinish();
                                                     
                                                     });
        while (routine.MoveNext())
        {
            
            yield return routine.Current;
            
        }
        
    }

    /// <summary>
    /// The confirm dialog takes three callbacks. Proceed leads to the id and code input, a final
    /// confirmation, the inherit request, and then a done dialog. Help opens the inherit help page
    /// and passes TriggerInherit as its callback. The third callback does nothing.
    /// </summary>
    private void TriggerInherit()
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowInheritConfirmDialog(() =>
        {
            
            // 入力ダイアログを表示
            SingletonMonoBehaviour<DialogManager>.Instance.ShowInheritInputDialog((iid, icode) =>
            {
               
                // 確認ダイアログを表示
                SingletonMonoBehaviour<DialogManager>.Instance.ShowSimpleDialog(TextHelper.Get(11022), () =>
                {

                    // After the inherit request finishes, the local save is cleared before the
                    // reboot. Input is locked in between so no tap can reach the old state.
                    StartCoroutine(Routine_PlayerInherit(iid, icode, () =>
                                                                     {
                                                                         
                                                                         
                                                                         SingletonMonoBehaviour<DialogManager>.Instance.ShowSimpleDialog(TextHelper.Get(11023), () =>
                                                                         {
                                                                                                        
                                                                             // ローカルを削除
                                                                             SingletonMonoBehaviour<GameRuleManager>.Instance
                                                                                                                    .ClearSaveData();
                                                                                                        
                                                                             // 操作をロック
                                                                             SingletonMonoBehaviour<InputManager>.Instance
                                                                                                                 .LockInput();

                                                                             // 再起動
                                                                             SingletonMonoBehaviour<GameRuleManager>.Instance
                                                                                                                    .Reboot();
                                                                         });
                                                                         
                                                                     }));
                    
                }, () => { }, false);
                
            }, () => { });
            
        }, () =>
           {
               
               // 移行ヘルプ表示
               SingletonMonoBehaviour<DialogManager>.Instance.ShowWebOpenDialog(WWWHelper.MakeInfoUrl(SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_Inherit_Help), TriggerInherit);
               
           }, () => { });

    }

    /// <summary>
    /// Opens the information top page, built by WWWHelper.MakeInfoUrl, with no callback.
    /// </summary>
    private void TriggerInfo()
    {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowWebOpenDialog(WWWHelper.MakeInfoUrl("information_top/index_0.html"), null);
    }

    private void TriggerContact()
    {
        // All three values come from SettingManager.
        var mailAddress    = SingletonMonoBehaviour<SettingManager>.Instance.supportMailAddress;
        var mailSubject    = SingletonMonoBehaviour<SettingManager>.Instance.supportMailSubject;
        var mailBody       = SingletonMonoBehaviour<SettingManager>.Instance.supportMailBody;

        // Subject and body are percent-encoded so spaces, ampersands and question marks cannot
        // break the mailto query. For example, "A & B" becomes "A%20%26%20B". The address is
        // inserted as it is.
        mailSubject = Uri.EscapeDataString(mailSubject);
        mailBody = Uri.EscapeDataString(mailBody);

        // Hands a mailto URI to the platform, which opens the default mail client when one is
        // available.
        Application.OpenURL("mailto:" + mailAddress + "?subject=" + mailSubject + "&body=" + mailBody);
    }

    /// <summary>
    /// If the service is closed, Login shows the close message and re-enables the buttons without
    /// starting LoginRoutine. Otherwise it runs LoginRoutine until it completes or throws.
    /// </summary>
    private void Login()
    {
        if (this.isBusy) { return; }
        this.isBusy = true;

        if (SingletonMonoBehaviour<SettingManager>.Instance.closeFlag)
        {
            SingletonMonoBehaviour<DialogManager>.Instance
                                                 .ShowCommonDialog(SingletonMonoBehaviour<SettingManager>.Instance
                                                                                                         .closeTitle,
                                                                   SingletonMonoBehaviour<SettingManager>.Instance
                                                                                                        .closeBody, null);
            // This branch returns before the observable below is created, so it resets the busy
            // flag and the colliders itself.
            this.isBusy = false;
            this.buttonObjs[0].GetComponent<Collider>().enabled = true;
            this.dataBtnObj.GetComponent<Collider>().enabled = true;
            this.infoBtnObj.GetComponent<Collider>().enabled = true;
            this.contactBtnObj.GetComponent<Collider>().enabled = true;
            this.dataDeleteBtnObj.GetComponent<Collider>().enabled = true;
            return;
        }
        
        // Exceptions thrown inside LoginRoutine end the observable with an error. Finally runs on
        // both completion and error, so the buttons come back after a failure, a declined
        // agreement, or a load that produced no value.
        Observable.FromCoroutine(this.LoginRoutine)
                  .Finally(() =>
                           {

                               this.isBusy = false;
                               
                               this.buttonObjs[0].GetComponent<Collider>().enabled = true;
                               this.dataBtnObj.GetComponent<Collider>().enabled = true;
                               this.infoBtnObj.GetComponent<Collider>().enabled = true;
                               this.contactBtnObj.GetComponent<Collider>().enabled = true;
                               this.dataDeleteBtnObj.GetComponent<Collider>().enabled = true;
                               
                           })
                  .Subscribe()
                  .AddTo(this.gameObject);
    }
    
    private IEnumerator LoginRoutine()
    {
        // A fixed 0.75-second pause before any loading starts. BlinkButton toggles the start
        // button 6 times at 0.1-second steps, which ends after 0.6 seconds.
        yield return new WaitForSeconds(0.75f);

        // 各種サービスの初期化完了を待つ
        bool isLogin = true;
        Exception hostEx = null;
        // The subscription is bridged to the coroutine through flags. Finally clears isLogin
        // whether the load succeeds or fails, and the error handler stores the exception so the
        // routine can rethrow it after the wait.
        SingletonMonoBehaviour<GameRuleManager>
            .Instance.LoadDataForTitleIfNeed()
            .Finally(() =>
                     {
                         isLogin = false;
                     })
            .Subscribe(_ =>
                           {},
                       (ex2) =>
                       {
                           hostEx = ex2;
                       });

        while (isLogin)
        {
            yield return null;
        }
        
        if (hostEx != null)
        {
            // Rethrowing inside the iterator ends the coroutine and makes the Login observable
            // fail.
            throw hostEx;
        }

        // 利用規約確認
        if (SingletonMonoBehaviour<SaveManager>.Instance.SaveData.agreementVer <
            SingletonMonoBehaviour<WWWManager>.Instance.Host.agreementVer)
        {
            // isNo keeps the routine waiting until the agreement dialog is answered; isDeclined
            // records which answer was given.
            bool isNo = true;
            bool isDeclined = false;

            // Declared as null first so the lambda assigned below can refer to itself. The text
            // viewer's close callback reopens the agreement dialog through it.
            Action onTextView = null;
            SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
            onTextView = () =>
            {
                DialogHelper.ShowAgreement(() =>
                                           {
                                               DialogHelper.Hide(() =>
                                               {
                                                   
                                                   // On accept, the local agreement version is raised
                                                   // to the host's version and saved. The check above
                                                   // then passes on later logins until the host raises
                                                   // its version again.
                                                   SingletonMonoBehaviour<SaveManager>.Instance.SaveData.agreementVer = SingletonMonoBehaviour<WWWManager>.Instance.Host.agreementVer;
                                                   
                                                   SingletonMonoBehaviour<SaveManager>.Instance.Save();
                                                   
                                                   isNo = false;
                                                   
                                               });
                                           },
                                           () =>
                                           {
                                               DialogHelper.Hide(() =>
                                               {
                                                   
                                                   // On decline, nothing is saved, and the routine ends
                                                   // at the yield break below.
                                                   isNo = false;
                                                   isDeclined = true;
                                                   
                                               });
                                           },
                                           () =>
                                           {
                                               // The third button opens the full text in a viewer.
                                               // Closing the viewer calls onTextView again, so the
                                               // agreement dialog comes back and the wait loop
                                               // keeps going.
                                               SingletonMonoBehaviour<DialogManager>
                                                   .Instance
                                                   .ShowTextViewerDialog(
                                                                         TextHelper.Get(22021),
                                                                         TextHelper.Get(22022),
                                                                         onTextView,
                                                                         22,
                                                                         false);
                                           });
            };
            
            onTextView.Invoke();

            while (isNo)
            {
                
                yield return new WaitForEndOfFrame();
                
            }

            if (isDeclined)
            {
                
                // Ending here completes the observable without error, so Login's Finally
                // re-enables the buttons and the title screen stays open.
                yield break;

            }

        }

        // HomeデータをNWロード
        bool isHomeLoading = true;
        // The load can finish without error and without a value. isLoaded tells that case apart,
        // and in that case the routine ends without changing scene.
        bool isLoaded = false;
        Exception userEx = null;
        SingletonMonoBehaviour<GameRuleManager>.Instance
                                               .LoadDataForHome()
                                               .Finally(() =>
                                                        {
                                                            isHomeLoading = false;
                                                        })
                                               .Subscribe(_ =>
                                                          {
                                                              isLoaded = true;
                                                          }, (ex2) =>
                                                                    {
                                                                      
                                                                    userEx = ex2;
                                                                    });
        while (isHomeLoading)
        {
            yield return null;
        }

        // Rethrows the home-load error, if any, the same way as the title-load error above.
        ExceptionHelper.ThrowIfNotNull(userEx);

        if (isLoaded)
        {
            UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;

            // 擬似的に初回起動の場合
            if (user.tutorialId <= 1)
            {
    
                // Apple審査ユーザは抜けられないので回避
                bool isAutoSkip = SingletonMonoBehaviour<WWWManager>.Instance.Host.apple == 0;
            
                // Loading is hidden before any name or code dialog appears, so the dialogs are not
                // covered by it.
                OverlayHelper.HideLoading();

                // When Host.apple is 0, the full name and invite-code flow runs. Otherwise only
                // the name dialog is shown before the tutorial request.
                if (isAutoSkip)
                {

                    bool isLoading = true;
                    Exception tutorialEx = null;
                    // NameAndCodeCheck calls this callback only after the name, and any invite
                    // code, have been accepted. The callback sends tutorial step 2. On completion
                    // the local user is moved to step 2; on error the exception is kept. Either
                    // way isLoading is cleared.
                    IEnumerator checkRoutine = TitleViewController.NameAndCodeCheck(() =>
                                                          {

                                                              const Int32 tutorialId = 2;

                                                              WWWHelper.RequestTutorial(tutorialId)
                                                                       .Subscribe(_ =>
                                                                                  {

                                                                                  }, (ex2) =>
                                                                                     {

                                                                                         tutorialEx = ex2;
                                                                                         isLoading  = false;

                                                                                     }, () =>
                                                                                        {

                                                                                            user.tutorialId = tutorialId;
                                                                                            isLoading       = false;

                                                                                        });
                                                          });
                    // The inner routine is pumped by hand and each value it yields is passed up.
                    // The wait below then covers the tutorial request that was started from its
                    // callback.
                    while (checkRoutine.MoveNext())
                    {

                        yield return checkRoutine.Current;
                    }

                    while (isLoading)
                    {

                        yield return null;
                    }

                    if (tutorialEx != null)
                    {

                        throw tutorialEx;
                    }

                }
                else
                {

                    bool isLoading = true;
                    Exception tutorialEx = null;
                    // The name entered here is not passed on. The Hide callback sends tutorial
                    // step 2 the same way as the branch above, and the loop below waits for it.
                    DialogHelper.ShowNameSet(string.Empty, name => { DialogHelper.Hide(() =>
                                                                                       {
                                                       
                                                                                           const Int32 tutorialId = 2;

                                                                                           WWWHelper.RequestTutorial(tutorialId)
                                                                                               .Subscribe(_ =>
                                                                                                          {},
                                                                                                          ex2 =>
                                                                                                          {
                                                                                                              tutorialEx =
                                                                                                                  ex2;
                                                                                                              isLoading = false;
                                                                                                          },
                                                                                                          () =>
                                                                                                          {
                                                                                                              user.tutorialId =
                                                                                                                  tutorialId;
                                                                                                              isLoading = false;
                                                                                                          });
                                                                                       }); }, null);
                    while (isLoading)
                    {
                        
                        yield return null;

                    }

                    if (tutorialEx != null)
                    {
                        
                        throw tutorialEx;

                    }
                    
                }

            }
            
            // 通常ユーザロード
            Constants.Scene scene = Constants.Scene.Menu;

            // The scene defaults to Menu. It becomes Prolog only when the user is in the tutorial
            // and tutorialId is below 2000. For example, a user just moved to step 2 while
            // IsInTutorial is true goes to Prolog, and one at step 2000 or higher goes to Menu.
            if (user.IsInTutorial)
            {
                if (2000 <= user.tutorialId)
                {
                    // チュートリアル終えていればメニューへ
                    scene = Constants.Scene.Menu;
                }
                else
                {
                    // チュートリアル途中ならProlog
                    scene = Constants.Scene.Prolog;
                }
            }


            // フェードアウト開始
            this.GetComponent<Animation>().Play("TitleSceneClose");
            // Waits every frame until the close animation stops, so the scene change happens after
            // it has finished.
            while (this.GetComponent<Animation>().isPlaying)
            {
                yield return null;
            }


            // ゲーム開始処理
            IEnumerator nextRoutine = this.GotoNextScene(scene);
            // GotoNextScene only yields null, so yielding null for each of its steps waits the
            // same number of frames.
            while (nextRoutine.MoveNext())
            {
                yield return null;
            }

            // Login's Finally also clears this flag when the observable completes.
            this.isBusy = false;
        }

    }

    /// <summary>
    /// Slides every button out to a -700 X offset over 0.2 seconds, with the same 0.1-second
    /// stagger used on entry. finish is called from the last button's callback. Since that button
    /// has the longest delay and the same duration, it ends last, after every other cutout has
    /// finished.
    /// </summary>
    private void Hide(Action finish)
    {
        for (int i = 0; i < this.buttonCutins.Length; ++i)
        {
            // Copies the loop variable so each callback compares its own index.
            int index = i;
            this.buttonCutins[i].StartCutout(new Vector3(-700.0f, 0.0f, 0.0f),
                                             0.2f,
                                             () =>
                                             {

                                                 if (index == this.buttonCutins.Length - 1)
                                                 {
                                                     Util.Invoke(finish);
                                                 }
                                             },
                                             0.1f * (i));
        }
    }

    /// <summary>
    /// Runs three steps in order: hide the buttons, fade out, then start the resource-loading scene
    /// with the chosen target scene. Each wait is a flag that the matching callback clears.
    /// </summary>
    private IEnumerator GotoNextScene(Constants.Scene scene)
    {
        
        // オブジェクトを閉じます
        {
            bool isNeedWait = true;
            this.Hide(() =>
                      {
                          isNeedWait = false;
                      });

            while (isNeedWait)
            {
                yield return null;
            }
        }

        // フェードアウトを実行する
        {
            bool isNeedWait = true;
            SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(() =>
                                                                    {
                                                                        isNeedWait = false;
                                                                    });
            while (isNeedWait)
            {
                yield return null;
            }
        }

        // リロード
        SingletonMonoBehaviour<GameRuleManager>.Instance
                                               .IsNeedPlayerDataReload = true;
        

        var param = new ResourceLoadSceneParameterModel()
                    {
                        nextScene = scene,
                    };
        
        SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.ResourceLoad, param);
    }

    /// <summary>
    /// Loops until the name is accepted by the server and either no invite code was entered or the
    /// code was accepted, then calls onComplete. A rejected name is cleared and the user is asked
    /// again with the code kept. A rejected code is cleared and the user is asked again with the
    /// name kept, and the next pass sends the name request again.
    /// </summary>
    private static IEnumerator NameAndCodeCheck(Action onComplete)
    {
        string defName = string.Empty;
        string defCode = string.Empty;
        while (true)
        {
            // The input routine writes its result back into defName and defCode, so each pass
            // starts from the last values entered or cleared.
            IEnumerator inputRoutine = TitleViewController.NameAndCodeInput(defName, defCode, (name, code) =>
                                                                                 {
                                                                                     defName = name;
                                                                                     defCode = code;
                                                                                 });
            while (inputRoutine.MoveNext())
            {
                yield return inputRoutine.Current;
            }
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
        
            bool isLoading = true;
            Exceptions.AppException nameEx = null;
            // Only AppException is caught. It is stored, and the stream is replaced with an empty
            // one, so the error reaches neither the success handler nor the outer coroutine. On
            // success the server's returned name is stored as UserName.
            WWWHelper.CommonRequestWithRetryAndCancelStream<PlayerNameSetOperation,
                        PlayerNameResultModel>(ope =>
                                               {

                                                   ope.Setup(defName);

                                               })
                      .Catch<PlayerNameResultModel, Exceptions.AppException>(ex2 =>
                                                                             {
                                              
                                                                                 nameEx = ex2;
                                                                                 isLoading   = false;
                                                                                 return Observable.Empty<PlayerNameResultModel>();
                                              
                                                                             })
                      .Subscribe(res =>
                                 {
                                     SingletonMonoBehaviour<UserManager>.Instance
                                                                        .UserName = res.name;
                                     isLoading = false;
                                 });
            while (isLoading)
            {
            
                yield return null;
            }

            if (nameEx != null)
            {
                isLoading = true;
                SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                // The rejected name is shown in the message and is cleared only when the dialog is
                // closed. The loop continues right away, before that dialog is answered.
                var message = String.Format(TextHelper.Get(10002), defName);
                SingletonMonoBehaviour<DialogManager>.Instance
                                                     .ShowCommonDialog(TextHelper.Get(10001),
                                                                       message,
                                                                       () =>
                                                                       {
                                                                           defName = string.Empty;
                                                                       });
                continue;
            }
            
            while (isLoading)
            {
            
                yield return null;
            }

            // An empty or null code skips the invite request, and the loop ends after the name
            // step.
            bool hasInvite = !String.IsNullOrEmpty(defCode);
            if (hasInvite)
            {
                isLoading = true;
                Exceptions.AppException inviteEx = null;

                // On success, a common dialog is shown and awaited through SelectMany, and only
                // after it closes is loading hidden and the wait released. A caught AppException
                // releases the wait at once, with no dialog.
                WWWHelper.CommonRequestWithRetryAndCancelStream<InviteCodeOperation, WWWModel>(ope =>
                                                                                                         {

                                                                                                             ope.Setup(defCode, Types.RetryDialogType.YesNoOrAny);

                                                                                                         })
                          .Catch<WWWModel, Exceptions.AppException>(ex2 =>
                                                                    {
                                                                    
                                                                        inviteEx = ex2;
                                                                        isLoading = false;
                                                                        return Observable.Empty<WWWModel>();
                                                                    
                                                                    })
                          .SelectMany(res =>
                                      {

                                          return SingletonMonoBehaviour<DialogManager>.Instance
                                                                                      .ShowCommonDialogAsync(TextHelper.Get(
                                                                                                                 11011),
                                                                                                             TextHelper
                                                                                                                 .Get(11012));
                                      })
                          .Subscribe(res =>
                                     {
                                         SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                                         isLoading = false;
                                     });

                while (isLoading)
                {
                
                    yield return null;
                
                }
            
                if (inviteEx != null)
                {
                    defCode = string.Empty;
                    // やり直す
                    continue;
                }
            }
            
            
            break;
        }
        
        onComplete();
    }
    
    /// <summary>
    /// Shows the input dialog pre-filled with the current values, then a check dialog. The check
    /// dialog's first callback loops back to input with the entered values kept; its second
    /// callback leaves the loop. onComplete receives the values the user confirmed.
    /// </summary>
    private static IEnumerator NameAndCodeInput(string defName, string defCode, Action<string, string> onComplete)
    {
        string nextName = defName;
        string nextCode = defCode;
        
        while (true)
        {

            bool isInput = true;

            SingletonMonoBehaviour<DialogManager>.Instance.ShowNameAndCodeInputDialog(nextName, nextCode, (name, code) =>
                                                                                                           {

                                                                                                               nextName = name;
                                                                                                               nextCode = code;
                                                                                                               isInput  = false;

                                                                                                           });

            // Waits each frame until the input dialog reports its values.
            while (isInput)
            {

                yield return null;

            }


            bool isNo    = true;
            bool isRetry = true;
            SingletonMonoBehaviour<DialogManager>.Instance.ShowNameAndCodeCheckDialog(nextName, nextCode, () =>
                                                                                                          {

                                                                                                              isNo = false;

                                                                                                          }, () =>
                                                                                                             {

                                                                                                                 isNo    = false;
                                                                                                                 isRetry = false;

                                                                                                             });

            while (isNo)
            {

                yield return null;

            }

            // isRetry stays true unless the second check-dialog callback ran, so the first
            // callback sends the user back to the input dialog.
            if (isRetry)
            {

                continue;

            }


            break;

        }
        
        onComplete(nextName, nextCode);
    }

    /// <summary>
    /// Toggles the start button's active state 6 times, 0.1 seconds apart. Because 6 is even, the
    /// button ends in the state it started in.
    /// </summary>
    private IEnumerator BlinkButton()
    {
        float time = 0.0f;

        for (int i = 0; i < 6; ++i)
        {
            yield return new WaitForSeconds(0.1f);
            this.buttonObjs[0].SetActive(!this.buttonObjs[0].activeSelf);

        }
    }
}
