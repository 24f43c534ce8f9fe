/*
 * A gacha confirmation showing the single-draw price and the ten-draw price. The callbacks go into
 * slot 0 for a single draw, slot 1 for ten draws and slot 2 for cancel. Each trigger hides the
 * dialog only when its callback is not null. Whether the user's gems cover ten draws decides which
 * of two price objects is activated.
 */
using UnityEngine;
using System;

public class GachaGemDialogController : DialogController {
    [SerializeField]
    private TextMesh text;
    [SerializeField]
    private GameObject[] setObj;
    [SerializeField]
    private TextMesh singlePrice;
    [SerializeField]
    private TextMesh plurPrice;
    [SerializeField]
    private TextMesh plurPriceGray;
    [SerializeField]
    private ShadowTextController title;

    private Action[] whenButton;

    private void Awake() {
        whenButton = new Action[3];
    }

    public void Setup(string gachaTitle, string gachaText, int gachaPrice, Action whenDraw, Action whenPlurDraw, Action whenCancel)
    {
        title.Text = gachaTitle;
        // Each literal "¥n" sequence in the text becomes a newline.
        text.text = gachaText.Replace("¥n", "\n");
        whenButton[0] = whenDraw;
        whenButton[1] = whenPlurDraw;
        whenButton[2] = whenCancel;
        singlePrice.text = string.Format(TextHelper.Get(19000), gachaPrice);
        // num is the gem count divided by the price through DivSafe, capped at 10. Example: 950
        // gems at price 100 gives 9, which shows the grey set priced 1000; 1000 gems gives 10,
        // which shows the normal set.
        int num = Mathf.Min(10, MathHelper.DivSafe(UserManager.Instance.User.gem, gachaPrice));

        // 10回引けるかで見た目を変える
        if (num < 10)
        {
            setObj[0].SetActive(true);
            plurPriceGray.text = string.Format(TextHelper.Get(19001), 10 * gachaPrice);
        }
        else
        {
            setObj[1].SetActive(true);
            plurPrice.text = string.Format(TextHelper.Get(19001), 10 * gachaPrice);
        }

    }

    void TriggerDraw() {
        if (whenButton[0] != null) // Closeボタンがあるにもかかわらずコールバック前提なのは不自然なため 
        {
            DialogManager.Instance.Hide(whenButton[0]);
        }
    }

    void TriggerPlurDraw() {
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
