/*
 * Base class for a menu screen driven by MenuViewNavigation, which calls TriggerCreate,
 * TriggerActivated, AfterActivated and TriggerDeactivated in that order over the view's life.
 * TriggerCreate caches every MenuInOutBaseController below the view, including inactive ones; the
 * Trigger and Fake methods forward activation and deactivation events to them. Deactivation
 * publishes the view on DeactivateStream and waits MenuOutDuration. It then calls the completion
 * callback, runs garbage collection and unloads unused assets. Routine_ListMotion is a shared
 * animation that gathers list items under the first item, moves them together, then spreads them
 * into rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System.Linq;
using System;

public class MenuViewController : MonoBehaviour
{
    protected MenuViewNavigation navigation;
    public MenuViewNavigation Navigation
    {
        get
        {
            return navigation;
        }
        set
        {
            navigation = value;
        }
    }

    /// <summary>
    /// Filled by TriggerCreate. AfterActivated, TriggerDeactivated and the Fake methods loop over
    /// it, so TriggerCreate must run before any of them.
    /// </summary>
    private MenuInOutBaseController[] inOuts;

    /// <summary>
    /// Delay between the start of deactivation and its completion callback; subclasses can override
    /// it.
    /// </summary>
    protected virtual float MenuOutDuration
    {
        get
        {
            return Constants.MenuOutDuration;
        }
    }

    private Subject<MenuViewController> deactivateStream = new Subject<MenuViewController>();
    public Subject<MenuViewController> DeactivateStream
    {
        get
        {
            return deactivateStream;
        }
    }

    public virtual void OnCreate()
    {
    }

    public virtual void OnActivated(Action whenFinished)
    {
        if (whenFinished != null)
        {
            whenFinished();
        }
    }

    public virtual void OnDeactivated(Action _onDeactivatedComplete)
    {
        // The subscription is bound to the GameObject, so destroying the view disposes any pending
        // callback and unload. The callback runs before the unloading starts.
        Observable.Timer(TimeSpan.FromSeconds(MenuOutDuration)).Do(_ =>
        {
            Util.Invoke(_onDeactivatedComplete);
        }).SelectMany(_ => UnloadResourceAsync()).Subscribe().AddTo(gameObject);
    }

    private IObservable<Unit> UnloadResourceAsync()
    {
        // Collects once on a background thread, returns to the main thread, then collects again
        // and waits for Resources.UnloadUnusedAssets in a coroutine.
        return Observable.Start(() => { System.GC.Collect(); }).ObserveOnMainThread().
            SelectMany(Observable.FromCoroutine(UnloadResouceRoutine));
    }

    private IEnumerator UnloadResouceRoutine()
    {
        System.GC.Collect();
        yield return Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Returning false makes MenuViewNavigation.TriggerBack skip the pop.
    /// </summary>
    public virtual bool OnBack()
    {
        return true;
    }

    protected void TriggerBack()
    {
        Navigation.TriggerBack();
    }

    /// <summary>
    /// 製作時に呼びたい
    /// </summary>
    public void TriggerCreate()
    {
        inOuts = gameObject.GetComponentsInChildren<MenuInOutBaseController>(true);
        OnCreate();
    }

    /// <summary>
    /// スタック後に入るタイミングで呼びたい
    /// </summary>
    public void TriggerActivated(Action onComplete)
    {
        OnActivated(onComplete);
    }

    /// <summary>
    /// スタック後すぐにイベントだけ発生させたい時用
    /// </summary>
    public void AfterActivated()
    {
        foreach (var inOut in inOuts)
        {
            inOut.OnActivated();
        }
    }

    /// <summary>
    /// 削除前に呼びたい
    /// </summary>
    public void TriggerDeactivated(Action onComplete)
    {
        // Subscribers are notified before the in/out controllers and before the timed deactivation
        // begins.
        DeactivateStream.OnNext(this);

        foreach (var inOut in inOuts)
        {
            inOut.OnDeactivated();
        }

        OnDeactivated(onComplete);
    }

    /// <summary>
    /// 仮の非表示イベント。消えない。
    /// </summary>
    public void FakeDeactivated()
    {
        foreach (var inOut in inOuts)
        {
            inOut.OnDeactivated();
        }
    }

    /// <summary>
    /// 再表示イベント
    /// </summary>
    public void FakeActivated()
    {
        foreach (var inOut in inOuts)
        {
            inOut.OnActivated();
        }
    }

    public IEnumerator Routine_ListMotion(List<MenuListItemController> menuItemList, Transform anchor, Vector3 basePos)
    {
        // An empty list leaves nothing to move.
        if (menuItemList.Count <= 0)
        {
            yield break;
        }

        var topItem = menuItemList[0].gameObject;

        // Every item after the first is reparented under the first, so one MoveTo of 0.3 s carries
        // them all. After the wait they are moved back under anchor.
        for (int i = 1; i < menuItemList.Count; ++i)
        {
            menuItemList[i].gameObject.transform.parent = topItem.transform;
        }

        float time = 0.3f;

        var targetPos = basePos;

        iTween.MoveTo(topItem, iTween.Hash("islocal", true, "position", targetPos, "time", time, "easeType", "easeOutCubic"));

        yield return new WaitForSeconds(time);

        for (int i = 1; i < menuItemList.Count; ++i)
        {
            var item = menuItemList[i];
            item.gameObject.transform.parent = anchor;
        }

        var routine = Routine_MenuItemSpread(menuItemList, basePos);
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }

        yield break;
    }

    private IEnumerator Routine_MenuItemSpread(List<MenuListItemController> menuItemList, Vector3 topItemPos)
    {
        var basePos = topItemPos.y;
        float moveTime = 0.3f;
        // 移動
        for (int i = 0; i < menuItemList.Count; ++i)
        {
            // An item with Index n goes to y = basePos - 120n; with basePos -90, index 2 lands at
            // -330. x becomes 0 and z keeps its current value.
            var index = menuItemList[i].Index;
            var itemObj = menuItemList[i].gameObject;

            var itemPos = itemObj.transform.localPosition;
            var targetPos = new Vector3(0, -120 * index + basePos, itemPos.z);
            
            iTween.MoveTo(itemObj, iTween.Hash("islocal", true, "position", targetPos, "time", moveTime, "easeType", "easeInSine"));
        }

        yield return new WaitForSeconds(moveTime);

        // After the move, each item's z is set to 0, because the tween kept the starting z.
        for (int i = 0; i < menuItemList.Count; ++i)
        {
            var itemObj = menuItemList[i].gameObject;
            var originPos = itemObj.transform.localPosition;
            itemObj.transform.localPosition = new Vector3(originPos.x, originPos.y, 0f);
        }
    }
}
