/*
 * Drives the quest result screens. ResultViewNavigation keeps a stack of ResultViewController
 * views under viewRoot and moves between them through their OnDeactivated and OnActivated
 * callbacks. ResultScoreViewController is one such view: it counts up the clear score and, when
 * that beats the stored high score, plays a high-score effect. It reads its data from
 * GameRuleManager's StagePrepare and StageResult on activation, then runs a coroutine chain of
 * slide-in wait, score count and an optional high-score animation. Its Next button either skips
 * the running effect, or fades out and asks the navigation to swap in the next view, which first
 * destroys every stacked view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using static Constants;

namespace QuestResult {

  public class ResultScoreViewController : ResultViewController {

    /// <summary>
    /// QuestType is read from GameRuleManager on every access, and the two flags below compare it
    /// with 3 and 4.
    /// </summary>
    private int QuestType { get { return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType; } }
    private bool isMapResult { get { return QuestType == 3; } }
    private bool isTechQuestResult { get { return QuestType == 4; } }

    #region dynamic component
    [SerializeField]
    private GameObject myScoreValueObj;

    [SerializeField]
    private GameObject highScoreValueObj;

    private AnyTextMeshController myScoreText;
    private AnyTextMeshController highScoreText;
    #endregion

    [SerializeField]
    private GameObject highScoreAreaObj;

    [SerializeField]
    private GameObject highScoreAnchorObj;

    [SerializeField]
    private tk2dSprite highScoreTitleSprite;

    [SerializeField]
    private tk2dSlicedSprite highScoreTitleBackSprite;

    [SerializeField]
    private UIBrightnessController highScoreBright;

    private Animation highScoreAnimation;

    private int myScore;
    private int highScore;

    [SerializeField]
    private GameObject mapNameObj;

    [SerializeField]
    private GameObject playerNameObj;

    private AnyTextMeshController mapNameText;
    private AnyTextMeshController playerNameText;

    private string mapName;
    private string playerName;

    #region fixed component
    [SerializeField]
    private GameObject nextBtnObj;

    [SerializeField]
    private GameObject contentObj;

    [SerializeField]
    private GameObject screenBtnObj;
    #endregion

    /// <summary>
    /// This flag is set only by TriggerSkipEffect and never cleared, so once raised it ends the
    /// count loop for the rest of this view's life.
    /// </summary>
    private bool isSkipCountEffect = false;
    /// <summary>
    /// This flag is true only while the high-score stage of Routine_AfterActivated runs. While it
    /// is true, Next acts as a skip instead of leaving the view.
    /// </summary>
    private bool isPlayEffect = false;

    private void Awake() {
      this.myScoreText = AnyTextMeshController.GetOrAddComponent(this.myScoreValueObj);
      this.highScoreText = AnyTextMeshController.GetOrAddComponent(this.highScoreValueObj);

      this.mapNameText = AnyTextMeshController.GetOrAddComponent(this.mapNameObj);
      this.playerNameText = AnyTextMeshController.GetOrAddComponent(this.playerNameObj);

      this.highScoreAnimation = GameObjectHelper.GetComponentWithAssert<Animation>(this.highScoreAnchorObj);

      var nextTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.nextBtnObj);
      var screenTouch = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.screenBtnObj);
      // Next navigates, or skips during the high-score effect; a tap on the screen button only
      // skips.
      nextTouch.onClick += this.TriggerNext;
      screenTouch.onClick += this.TriggerSkipEffect;
      screenTouch.SetInputLockSecToShort();
    }

    public override void OnActivated(Action whenFinished) {
      SingletonMonoBehaviour<FadeManager>.Instance.Fadein(null);
      // The base implementation invokes the callback at once, so the coroutine starts before the
      // scores below are assigned. It reads them only after its first wait, by which time these
      // lines have run.
      base.OnActivated(() => {
        Util.Invoke(whenFinished);
        this.StartCoroutine(this.Routine_AfterActivated());
      });

      // パラメータの受け渡し
      this.myScore = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.scoreResult.clearScore;
      this.highScore = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.scoreResult.highScore;

      if (this.isMapResult) {
        this.mapName = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.blockName;
        this.playerName = SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult.scoreResult.highScorePlayerName;
      }

      this.SetHighScoreDisplay();
      // A negative stored high score displays as 0.
      this.highScoreText.Text = StringHelper.Commalize(Mathf.Max(0, highScore));
      this.mapNameText.Text = this.isMapResult ? string.Format(TextHelper.Get(23006), this.mapName) : string.Empty;
      this.playerNameText.Text = this.isMapResult ? string.Format(TextHelper.Get(23007), this.playerName) : string.Empty;
    }

    private System.Collections.IEnumerator Routine_AfterActivated() {
      {
        // Counting waits for the slide-in duration plus its extra wait.
        var slideAnim = GameObjectHelper.GetComponentWithAssert<UISlideInObject>(this.contentObj);
        slideAnim.PlayEffect();
        float waitTime = slideAnim.timeSec + slideAnim.waitSec;
        yield return new WaitForSeconds(waitTime);
      }

      {
        // Nested routines are stepped by hand, yielding null per step, so each advances one frame
        // at a time inside this coroutine.
        var routine = this.Routine_ScorePlus();
        while (routine.MoveNext()) {
          yield return null;
        }
      }

      // The comparison is strictly greater, so a score that only equals the high score plays no
      // effect.
      if (this.myScore > this.highScore) {
        this.isPlayEffect = true;
        yield return new WaitForSeconds(1f);

        var routine = this.Routine_HighScoreUpdate();
        while (routine.MoveNext()) {
          yield return null;
        }
      }
      this.isPlayEffect = false;
    }

    /// <summary>
    /// QuestType 3 uses its own icon, a 200-wide title back and a lower text position. Every other
    /// type uses the 180-wide layout and also resets the area's position to zero.
    /// </summary>
    private void SetHighScoreDisplay() {
      switch (this.QuestType) {
      case 3:
        this.highScoreTitleSprite.SetSprite("result_icon_30");
        this.highScoreTitleBackSprite.dimensions = new Vector2(200f, 40f);
        this.highScoreText.gameObject.transform.localPosition = new Vector3(0f, -295f, -2f);
        break;
      default:
        this.highScoreTitleSprite.SetSprite("result_icon_28");
        this.highScoreTitleBackSprite.dimensions = new Vector2(180f, 40f);
        this.highScoreText.gameObject.transform.localPosition = new Vector3(0f, -255f, -2f);
        this.highScoreAreaObj.transform.localPosition = Vector3.zero;
        break;
      }

      this.mapNameObj.SetActive(this.isMapResult);
      this.playerNameObj.SetActive(this.isMapResult);
    }

    /// <summary>
    /// Counts the displayed score linearly from 0 up to myScore over endTime seconds; for example,
    /// myScore 1000 after 0.5 s gives t 0.25 and shows 250. A tick sound plays on each frame the
    /// shown value rises, and isSkipCountEffect stops the loop at the next check.
    /// </summary>
    private System.Collections.IEnumerator Routine_ScorePlus() {
      float time = 0f;
      float endTime = 2f;
      int score = 0;
      int lastScore = 0;
      int beforeHighScore = this.highScore;
      bool isEnableCount = time < endTime && this.isSkipCountEffect == false;
      while (isEnableCount) {
        time += Time.deltaTime;
        var t = Mathf.Min(1f, time / endTime);
        var value = (int)((myScore - score) * t + score);
        this.myScoreText.Text = StringHelper.Commalize(value);

        if (score > beforeHighScore) {
          this.highScoreText.Text = StringHelper.Commalize(score);
        }

        if (value > lastScore) {
          lastScore = value;
          SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3091);
        }
        isEnableCount = time < endTime && this.isSkipCountEffect == false;
        yield return null;
      }
      // This point is reached whether the count ran out or was skipped, so the final texts are the
      // exact score and the larger of the old high score and the new score.
      this.myScoreText.Text = StringHelper.Commalize(this.myScore);
      this.highScoreText.Text = StringHelper.Commalize(Mathf.Max(beforeHighScore, this.myScore));

      yield break;
    }

    private System.Collections.IEnumerator Routine_HighScoreUpdate() {
      this.highScoreBright.SetBrightness(0.5f);
      SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3124);
      this.highScoreAnimation.Play();
      // In map results, the player name switches to the current user's name.
      this.playerNameText.Text = this.isMapResult
                                     ? string.Format(TextHelper.Get(23007),
                                                     SingletonMonoBehaviour<UserManager>.Instance.UserName)
                                     : string.Empty;

      // The caller waits here until the animation has stopped.
      while (this.highScoreAnimation.isPlaying) {
        yield return null;
      }
    }

    private void TriggerNext() {
      if (this.isPlayEffect) {
        this.TriggerSkipEffect();
        return;
      }

      // The quest type is read here from progress.preStartInfo, not from the QuestType property. A
      // value of 4 leads to the floor reward view, and anything else leads to the level view.
      if (SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.questType
          == 4) {
        // The swap happens only after the fade-out stream emits, and it passes an empty activation
        // callback.
        SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream()
                                           .Subscribe(_ => {
                                                        this.navigation.SwapView(
                                                            ResultFactory.CreateFloorRewardView,
                                                            res => { });
                                                      });
      } else {
        SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream()
                                           .Subscribe(_ => {
                                                        this.navigation.SwapView(
                                                            ResultFactory.CreateLevelView,
                                                            res => { });
                                                      });
      }
    }

    private void TriggerSkipEffect() {
      this.isSkipCountEffect = true;
    }
  }

  /// <summary>
  /// Each lifecycle hook in this base class calls its callback immediately. An override that never
  /// calls back leaves ResultViewNavigation stuck with its navigating flag set.
  /// </summary>
  public class ResultViewController : MonoBehaviour {
    public ResultViewNavigation Navigation { get { return this.navigation; } set { this.navigation = value; } }

    // navigationはコードで十分な為、Inspectorでは設定しないので注意
    protected ResultViewNavigation navigation;

    public ResultViewController() {
    }

    public virtual void OnActivated(Action whenFinished) {
      if (whenFinished != null) {
        whenFinished();
      }
    }

    public virtual void OnDeactivated(Action whenFinished) {
      if (whenFinished != null) {
        whenFinished();
      }
    }

    public virtual bool OnBack() {
      return true;
    }
  }

  public class ResultViewNavigation : MonoBehaviour {
    private bool Navigating { get { return this.navigating; } set { this.navigating = value; } }
    public bool IsNavigationg { get { return this.Navigating; } }

    [SerializeField]
    GameObject viewRoot;

    /// <summary>
    /// The top of the stack is the active view. A view is pushed only after its OnActivated
    /// callback fires.
    /// </summary>
    Stack<ResultViewController> viewStack = new Stack<ResultViewController>();

    /// <summary>
    /// These fields hold the pending request between the old view's deactivation and
    /// PushRequestedView. The creator is cleared once used, while the activation callback stays
    /// stored.
    /// </summary>
    Func<ResultViewController> requestViewCreator;
    Action<ResultViewController> whenViewActivated;

    bool navigating = false;

    /// <summary>
    /// PushView is ignored while a transition runs. With an empty stack the new view is created at
    /// once; otherwise the top view is deactivated first and the new view is created in its
    /// callback, so the old view stays on the stack beneath it.
    /// </summary>
    public void PushView(Func<ResultViewController> _viewCreator, Action<ResultViewController> _whenViewActivated) {
      if (this.Navigating) {
        return;
      }

      this.requestViewCreator = _viewCreator;
      this.whenViewActivated = _whenViewActivated;

      if (this.viewStack.Count == 0) {
        this.PushRequestedView();
        return;
      }

      this.Navigating = true;

      var currentView = this.viewStack.Peek();

      currentView.OnDeactivated(() => {
        this.PushRequestedView();
      });
    }

    void PushRequestedView() {
      // This relies on PushView or SwapView having stored a creator. A null view ends the
      // transition without changing the stack.
      var view = this.requestViewCreator();
      this.requestViewCreator = null;

      if (view == null) {
        this.Navigating = false;
        return;
      }

      this.Navigating = true;

      // The view is parented under viewRoot at the origin and given this navigation before
      // activation, so it can use the navigation afterwards.
      view.transform.parent = this.viewRoot.transform;
      view.transform.localPosition = Vector3.zero;
      view.Navigation = this;

      view.OnActivated(() => {
        this.Navigating = false;
        // The view joins the stack only here, so until its activation finishes, Peek still returns
        // the previous view.
        this.viewStack.Push(view);
        if (this.whenViewActivated != null) {
          this.whenViewActivated(view);
        }
      });
    }

    /// <summary>
    /// Unlike PushView and SwapView, PopView has no Navigating guard. It deactivates and destroys
    /// the top view, then reactivates the one below; if no view remains, the transition simply
    /// ends.
    /// </summary>
    public void PopView() {
      if (this.viewStack.Count == 0) {
        Navigating = false;
        return;
      }

      this.Navigating = true;

      var currentView = this.viewStack.Peek();

      currentView.OnDeactivated(() => {
        var viewToDestroy = this.viewStack.Pop();
        UnityEngine.Object.Destroy(viewToDestroy.gameObject);

        if (this.viewStack.Count == 0) {
          this.Navigating = false;
          return;
        }

        var nextView = this.viewStack.Peek();

        nextView.OnActivated(() => {
          this.Navigating = false;
        });
      });
    }

    public void SwapView(Func<ResultViewController> _viewCreator, Action<ResultViewController> _whenViewActivated) {
      if (this.Navigating) {
        return;
      }

      this.requestViewCreator = _viewCreator;
      this.whenViewActivated = _whenViewActivated;

      if (this.viewStack.Count == 0) {
        this.PushRequestedView();
        return;
      }

      this.Navigating = true;

      var currentView = this.viewStack.Peek();

      currentView.OnDeactivated(() => {
        // Every stacked view is destroyed, not only the top one. Clear runs after the loop because
        // changing a Stack while enumerating it throws.
        foreach (var v in this.viewStack) {
          Destroy(v.gameObject);
        }

        this.viewStack.Clear();
        this.PushRequestedView();
      });
    }

  }
}
