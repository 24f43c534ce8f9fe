/*
 * A menu view that builds a vertical list of entries from subclass-supplied string and Action
 * pairs, then animates the list in and out. Awake finds the item anchor, instantiates the header
 * prefab, creates the items and caches the slide controller found on the item anchor. On each
 * activation the base callback runs first. A coroutine then resets the item effects. On the first
 * activation it plays the spread motion with input locked; on later activations it only slides the
 * list in. Deactivation starts the slide-out alongside the base class's timed completion.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class MenuListBaseController : MenuViewController
{
    /// <summary>
    /// Parent of the created list items; it also carries the UISlideController used for the cut-in
    /// and cut-out.
    /// </summary>
    private GameObject listAnchor;
    private UISlideController slide;

    /// <summary>
    /// Set once the first activation's list motion has finished, so later activations slide the
    /// list instead of replaying that motion.
    /// </summary>
    private bool isListSetupFinish;

    protected List<MenuListItemController> menuListItems = new List<MenuListItemController>();

    #region life cycle
    private void Awake()
    {
        var anchor = transform.Find("Anchor").Find("Top");
        listAnchor = anchor.Find("Items").gameObject;

        var headerPrefab = anchor.Find("HeaderTitle").gameObject;
       
        var prefabLoader = GameObjectHelper.GetComponent<PrefabLoader>(headerPrefab);
        prefabLoader.InstantiatePrefab();

        CreateList();

        if (slide == null)
        {
            slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);
        }
        
    }

    private void CreateList()
    {
        var startPos = 800;
        // Index counts up from 0 in GetListItems order, so the nth entry gets index n, which
        // Routine_MenuItemSpread later turns into its row position.
        var index = 0;

        var listItems = GetListItems();
        listItems.ForEach(listItem =>
        {
            // Each tuple's string and Action go to the factory together with the item's index and
            // the start value.
            menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, index++, startPos, listItem.Item1, listItem.Item2));
        });
    }

    /// <summary>
    /// Subclasses override this to supply the list entries in display order.
    /// </summary>
    protected virtual List<UniRx.Tuple<string, Action>> GetListItems()
    {
        return null;
    }

    public override void OnActivated(Action whenFinished)
    {
        // whenFinished is called before the coroutine starts, so the caller sees the view as
        // active while the list motion may still be running.
        base.OnActivated(() =>
        {
            Util.Invoke(whenFinished);

            Observable.FromCoroutine(Routine_AfterActivated).Subscribe();
        });
    }

    private System.Collections.IEnumerator Routine_AfterActivated()
    {
        foreach (var item in menuListItems)
        {
            item.ResetEffect();
        }

        if (isListSetupFinish)
        {
            slide.StartCutin(new Vector3(700f, 0f, 0f), Constants.MenuInDuration);
        }

        if (!isListSetupFinish)
        {
            // Input stays locked for the whole first-time motion and is unlocked only after
            // isListSetupFinish is set.
            SingletonMonoBehaviour<InputManager>.Instance.LockInput();

            var routine = Routine_MenuStart();
            while (routine.MoveNext())
            {
                yield return routine.Current;
            }

            isListSetupFinish = true;

            SingletonMonoBehaviour<InputManager>.Instance.UnlockInput();
        }
    }

    public override void OnDeactivated(Action whenFinished)
    {
        // The slide-out starts at the same moment as the base timer of MenuOutDuration, after
        // which the completion callback fires.
        slide.StartCutout(new Vector3(700f, 0f, 0f), Constants.MenuOutDuration, null);

        base.OnDeactivated(whenFinished);
    }

    private void Update()
    {
        // While a dialog is hiding, every item's effect is reset on each frame.
        if (SingletonMonoBehaviour<DialogManager>.Instance.IsHiding)
        {
            foreach (var item in menuListItems)
            {
                item.ResetEffect();
            }
        }
    }

    #endregion
    protected virtual string GetMenuTitle()
    {
        return string.Empty;
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        var mhCon = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        // Sets the header to GetMenuTitle's text and wires its back action to TriggerBack, which
        // asks the navigation to go back.
        mhCon.Setup(GetMenuTitle(), TriggerBack, -10f);
    }

    private System.Collections.IEnumerator Routine_MenuStart()
    {
        // Items are gathered and moved to local (0, -90, 0) under listAnchor, then spread into
        // rows from there.
        var routine = Routine_ListMotion(menuListItems, listAnchor.transform, new Vector3(0f, -90f, 0f));
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }
}
