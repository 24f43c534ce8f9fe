/*
 * Dialog with cache, inherit, delete and close actions. Setup stores the cache, inherit and close
 * callbacks in slots 0, 1 and 3 of a four-slot array created in Awake. Each Trigger method hides
 * the dialog through DialogManager, passing the action in its slot.
 */
using System;

public class TitleDataDialogController : DialogController
{
    private Action[] whenButton;

    private void Awake()
    {
        whenButton = new Action[4];
    }

    public void Setup(Action whenCache, Action whenInherit, Action whenClose)
    {
        whenButton[0] = whenCache;
        whenButton[1] = whenInherit;
        whenButton[3] = whenClose;
    }

    private void TriggerCache()
    {
        DialogManager.Instance.Hide(whenButton[0]);
    }

    private void TriggerInherit()
    {
        DialogManager.Instance.Hide(whenButton[1]);
    }

    private void TriggerDelete()
    {
        DialogManager.Instance.Hide(whenButton[2]);
    }

    private void TriggerClose()
    {
        DialogManager.Instance.Hide(whenButton[3]);
    }
}
