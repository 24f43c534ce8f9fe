/*
 * A dialog shown when gems fall short for a gacha. It shows the single price and several texts by
 * id, and stores the buy callback in slot 0 and the cancel callback in slot 1. Each trigger hides
 * the dialog only when its callback is not null; a tap with a null callback leaves the dialog
 * open.
 */
using UnityEngine;
using System;

public class GachaGemShortageDialogController : DialogController {
    [SerializeField]
    private TextMesh singlePrice;
    [SerializeField]
    private TextMeshController title;
    [SerializeField]
    private TextMeshController explain1;
    [SerializeField]
    private TextMeshController explain2;

	private Action[] whenButton;

    private void Awake() {
        whenButton = new Action[2];
    }

    public void Setup(int gachaPrice, Action whenBuy, Action whenCancel)
    {
        whenButton[0] = whenBuy;
        whenButton[1] = whenCancel;

        // The price is inserted into the format string fetched as text 19006.
        singlePrice.text = string.Format( TextHelper.Get(19006) , gachaPrice);
        title.Text = TextHelper.Get(19003);
        explain1.Text = TextHelper.Get(19004);
        explain2.Text = TextHelper.Get(19005);

    }

    void TriggerBuy() {
        if (whenButton[0] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[0]);
        }

    }

    void TriggerCancel() {
        if (whenButton[1] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[1]);
        }
    }
}
