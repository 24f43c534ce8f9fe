/*
 * Fills a dialog from a player's actmission. The actmission's name and note become the title and
 * message, and its reward item is shown as an icon with a name-and-count label. A close button
 * hides the dialog and then reports Code.No to onComplete. When the player's state is 4 or more, a
 * completion effect is loaded, placed under the screen effect anchor and played; state 4 and
 * higher states each play a different animation clip.
 */
using UnityEngine;
using System;

public class ActmissionDialogController : DialogController {
    [SerializeField]
    private GameObject titleObj;
    [SerializeField]
    private GameObject messageObj;
    [SerializeField]
    private GameObject[] buttonObjs;
    [SerializeField]
    private GameObject screenEffectAnchorObj;

    // 報酬アイコン 
    [SerializeField]
    private PrefabInPrefab rewardIconPrefab;
    [SerializeField]
    private GameObject rewardNameTmObj;

    protected override void Awake() {
        base.Awake();
    }

    protected override void OnDestroy() {
        titleObj = null;
        messageObj = null;
        buttonObjs = null;
    }

    public void Setup(ActmissionWihtPlayerModel playerActmission, bool isNeedCompleteEffect, Action<CommonDialogResultModel> onComplete) {
        var actmission = playerActmission.actmission;
        AnyTextMeshController.GetOrAddComponent(titleObj).Text = actmission.name;
        AnyTextMeshController.GetOrAddComponent(messageObj).Text = actmission.note;

        // The icon sits inside a nested prefab, so it is found among the children. Its sorting
        // layer and layer are then set to match this dialog so that it renders with the dialog.
        var uiIcon = rewardIconPrefab.GetComponentFromChild<CommonIconController>();
        uiIcon.Setup(actmission.itemId, actmission.itemCnt);
        uiIcon.gameObject.SetSortingLayerRecursively("Default");
        uiIcon.gameObject.SetLayerRecursively(gameObject.layer);
		
		AnyTextMeshController.GetOrAddComponent(rewardNameTmObj).Text = actmission.itemId.GetNameWithCount(actmission.itemCnt);

        // ボタンイベントをセットアップ 
        buttonObjs[0].GetComponentWithAssert<UITouchController>().onClick += () => {
            Hide(() => {
                onComplete(new CommonDialogResultModel(CommonDialogResultModel.Code.No));
            });
        };

		// コンプリートエフェクト
		if (4 <= playerActmission.playerActmission.state)
		{
			var prefab = GameObjectHelper.GetPrefab("Effects/effect_actmission_complete");
			var effectObj = prefab.Instantiate() as GameObject;
			// The new effect copies the dialog's layer and uses the "Dialog" sorting layer so it
			// draws with the dialog. It is then parented to the anchor and placed at the anchor's
			// origin.
			effectObj.SetLayerRecursively(gameObject.layer);
			effectObj.SetSortingLayerRecursively("Dialog");
			effectObj.transform.parent = screenEffectAnchorObj.transform;
			effectObj.transform.localPosition = Vector3.zero;
			effectObj.gameObject.SetActive(true);

			// 状態に応じて演出を切り替える
			if (playerActmission.playerActmission.state == 4)
			{
				effectObj.GetComponent<Animation>().Play("effect_actmission_complete_01");
			}
			else
			{
				effectObj.GetComponent<Animation>().Play("effect_actmission_complete_02");
			}
		}
    }
}
