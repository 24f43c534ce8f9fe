/*
 * A Yes/No confirmation that also shows how many of an item the user holds. The count is the
 * user's gem total for itemId 1 and the stored item count for any other id, and the sprite comes
 * from the item master. No goes into slot 0 and Yes into slot 1, the third button is hidden, and
 * isShortage greys out the button at index 1.
 */
using UnityEngine;
using System;

public class CommonItemDialogController : DialogController
{
    [SerializeField]
    private GameObject titleObj;
    private ShadowTextController titleLabel;

    [SerializeField]
    private GameObject explainObj;
    private TextMeshController explainLabel;

    [SerializeField]
    private GameObject[] buttonObjs;
    private Action[] whenButton;

    [SerializeField]
    private PrefabInPrefab uiItemCountBoxPrefab;
    private UIItemCountBox uiItemCountBox;

    protected override void Awake() {
        base.Awake();

        titleObj.GetComponent<ShadowTextController>(out titleLabel);
		explainObj.GetComponent<TextMeshController>(out explainLabel);

        uiItemCountBox = uiItemCountBoxPrefab.GetComponentFromChild<UIItemCountBox>();

        whenButton = new Action[buttonObjs.Length];
    }

    public void SetupYesNo(string title, string explain, int itemId, bool isShortage, Action whenYes, Action whenNo)
    {
        titleLabel.Text = title;
        explainLabel.Text = explain;
        // Example: itemId 1 shows User.gem, while itemId 5 shows GetItemCount(5).
        switch(itemId) {
        case 1:
            {
                uiItemCountBox.ItemCount = UserManager.Instance.User.gem;
            }
            break;
        default:
            {
                uiItemCountBox.ItemCount = UserManager.Instance.User.GetItemCount(itemId);
            }
            break;
        }
        uiItemCountBox.ItemSpriteName = MasterManager.Instance.GetItemMaster(itemId).SpriteName;
        whenButton[0] = whenNo;
        whenButton[1] = whenYes;
        buttonObjs[2].SetActive(false);

        // Grayout is only ever set to true here. A reused instance therefore keeps the grey state
        // from an earlier shortage call.
        if(isShortage) {
            GameObjectHelper.GetComponent<UIButtonGrayout>(buttonObjs[1]).Grayout(true);
        }
    }

    void TriggerButton1() {
		DialogManager.Instance.Hide(whenButton[0]);
    }
    
    void TriggerButton2() {
		DialogManager.Instance.Hide(whenButton[1]);
    }
}
