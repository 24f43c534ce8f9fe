/*
 * A gacha choice dialog showing a title and a plain-number cost. It stores the single, multi and
 * cancel callbacks in slots 0, 1 and 2. Each trigger hides the dialog through DialogManager with
 * its callback, and does nothing when that callback is null.
 */
using UnityEngine;
using System;

public class GachaSupportDialogController : DialogController {
    [SerializeField]
    private TextMesh cost;

    private Action[] whenButton;

    [SerializeField] private UIButtonGrayout Multi;
    [SerializeField]
    private ShadowTextController title;

    private void Awake() {
        whenButton = new Action[3];
    }

    public void Setup(string gachaTitle, int gachaCost, Action whenSingle, Action whenMulti, Action whenCancel)
    {
        title.Text = gachaTitle;
        // The cost is shown with ToString and no formatting or separators.
        cost.text = gachaCost.ToString();
        whenButton[0] = whenSingle;
        whenButton[1] = whenMulti;
        whenButton[2] = whenCancel;
    }

    void TriggerSingle() {
        if (whenButton[0] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[0]);
        }
    }

    void TriggerMulti() {
        if (whenButton[1] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[1]);
        }
    }

    void TriggerCancel() {
        if (whenButton[2] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[2]);
        }
    }
}
