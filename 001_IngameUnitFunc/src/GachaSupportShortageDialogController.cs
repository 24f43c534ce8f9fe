/*
 * A one-button dialog. Setup stores the cancel callback, and TriggerCancel hides the dialog with
 * it, doing nothing when the callback is null.
 */
using UnityEngine;
using System;

public class GachaSupportShortageDialogController : DialogController {
    private Action[] whenButton;

    private void Awake() {
        whenButton = new Action[1];
    }

    public void Setup(Action whenCancel)
    {
        whenButton[0] = whenCancel;
    }

    void TriggerCancel() {
        if (whenButton[0] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[0]);
        }
    }
}
