/*
 * Keeps a stack of menu views under viewRoot and runs one transition at a time. PushView
 * deactivates and hides the top view before creating the new one. PopView destroys the top view
 * and reactivates the one below it. SwapView destroys the whole stack before creating the new
 * view. The navigating flag makes Push, Swap and TriggerBack return early while a transition runs,
 * and a new view joins the stack only when its activation callback fires. ClearStack is a swap
 * whose creator returns null.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MenuViewNavigation : MonoBehaviour
{
    [SerializeField]
    private GameObject viewRoot;
    /// <summary>
    /// Creator and callback for the pending push or swap, held from the request until
    /// PushRequestedView; the creator is cleared as soon as it has been called.
    /// </summary>
    private Func<MenuViewController> requestViewCreator;
    private Action<MenuViewController> whenViewActivated;

    private Stack<MenuViewController> viewStack = new Stack<MenuViewController>();

    private bool navigating;
    private bool Navigating
    {
        get
        {
            return navigating;
        }
        set
        {
            navigating = value;
        }
    }

    public bool IsNavigationg
    {
        get
        {
            return Navigating;
        }
    }

    public bool IsNoStack
    {
        get
        {
            // True with zero or one view, that is, when there is no view below the current one to
            // go back to.
            return viewStack.Count <= 1;
        }
    }

    public void ClearStack(Action onComplete)
    {
        SwapView(() =>
        {
            return null;
        }, _ =>
        {
            Util.Invoke(onComplete);
        });
    }

    public void PushView(Func<MenuViewController> _viewCreator, Action<MenuViewController> _whenViewActivated = null)
    {
        if (Navigating)
        {
            return;
        }
        requestViewCreator = _viewCreator;
        whenViewActivated = _whenViewActivated;

        if (viewStack.Count == 0)
        {
            PushRequestedView();
        }
        else
        {
            Navigating = true;

            var current_view = viewStack.Peek();
            current_view.TriggerDeactivated(() =>
            {
                current_view.gameObject.SetActive(false);
                PushRequestedView();
            });
        }
    }

    private void PushRequestedView()
    {
        SingletonMonoBehaviour<InputManager>.Instance.UnlockInputBySceneChange();

        var view = requestViewCreator();
        requestViewCreator = null;
        // A null view ends the transition without touching the stack, and the callback still runs
        // and receives null; ClearStack relies on this.
        if (view == null)
        {
            if (whenViewActivated != null)
            {
                whenViewActivated(view);
            }
            Navigating = false;
            return;
        }
        

        Navigating = true;

        view.transform.parent = viewRoot.transform;
        view.transform.localPosition = Vector3.zero;

        // Assigned before TriggerCreate, so the view's TriggerBack can reach this navigation from
        // creation on.
        view.Navigation = this;

        view.TriggerCreate();

        view.TriggerActivated(() =>
        {
            view.AfterActivated();

            Navigating = false;

            // The view is pushed only after its activation completes, so Peek still returns the
            // previous top while activation runs.
            viewStack.Push(view);

            if (whenViewActivated != null)
            {
                whenViewActivated(view);
            }
        });
    }

    public void PopView()
    {
        // PopView does not check the navigating flag itself; TriggerBack does that check before
        // calling it.
        if (viewStack.Count == 0)
        {
            Navigating = false;
            return;
        }


        Navigating = true;

        var current_view = viewStack.Peek();

        current_view.TriggerDeactivated(() =>
        {
            var to_pop_view = viewStack.Pop();
            Destroy(to_pop_view.gameObject);

            // When the last view is removed, the global tab's home trigger takes over instead of
            // reactivating a view.
            if (viewStack.Count == 0)
            {
                // なにもなくなったらメニューに戻る
                Navigating = false;

                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.HomeTriggerNoSe();
                return;
            }
            SingletonMonoBehaviour<InputManager>.Instance.UnlockInputBySceneChange();
            var peeked_view = viewStack.Peek();
            peeked_view.gameObject.SetActive(true);

            peeked_view.TriggerActivated(() =>
            {
                peeked_view.AfterActivated();

                Navigating = false;
            });
        });
    }

    public void SwapView(Func<MenuViewController> _viewCreator, Action<MenuViewController> _whenViewActivated = null)
    {
        if (Navigating)
        {
            return;
        }

        requestViewCreator = _viewCreator;
        whenViewActivated = _whenViewActivated;

        if (viewStack.Count == 0)
        {
            PushRequestedView();
        }
        else
        {
            Navigating = true;

            var current_view = viewStack.Peek();
            current_view.TriggerDeactivated(() =>
            {
                // Every stacked view is destroyed, including the ones hidden by earlier pushes.
                foreach (var view in viewStack)
                {
                    Destroy(view.gameObject);
                }
                viewStack.Clear();

                PushRequestedView();
            });
        }
    }

    public void TriggerBack()
    {
        // Ignored when the stack is empty or a transition is running; otherwise the top view's
        // OnBack decides whether to pop.
        if (viewStack.Count == 0)
        {
            return;
        }
        
        if (Navigating)
        {
            return;
        }

        var current_view = viewStack.Peek();
        if (current_view.OnBack())
        {
            PopView();
        }
    }
}
