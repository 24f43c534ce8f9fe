/*
 * Shows a player's emblem details. The title and message are fixed text ids; the emblem's name,
 * note and condition note follow, and the acquisition date is shown as Y/M/D with a text suffix.
 * Button 0 hides the dialog and then reports Code.No to onComplete; button 1 does the same with
 * Code.Yes.
 */
using UnityEngine;
using System;

public class EmblemEquipDialogController : DialogController {
	[SerializeField]
	private GameObject titleObj;
	[SerializeField]
	private GameObject messageObj;
	[SerializeField]
	private GameObject emblemNameObj;
	[SerializeField]
	private GameObject emblemNoteObj;
	[SerializeField]
	private GameObject getTitleObj;
	[SerializeField]
	private GameObject getNoteObj;
	[SerializeField]
	private GameObject getTimeObj;
	[SerializeField]
	private GameObject[] buttonObjs;

	protected override void Awake() {
		base.Awake();
	}

	protected override void OnDestroy() {
		titleObj = null;
		messageObj = null;
		buttonObjs = null;
	}

	public void Setup(PlayerEmblemModel playerEmblem, Action<CommonDialogResultModel> onComplete) {
		// タイトル、メッセージ書き換え
		AnyTextMeshController.GetOrAddComponent(titleObj).Text = TextHelper.Get(24003);
		AnyTextMeshController.GetOrAddComponent(messageObj).Text = TextHelper.Get(24004);

		// エンブレムの情報を取得して書き込み
		var emblem = playerEmblem.GetEmblem();
		AnyTextMeshController.GetOrAddComponent(emblemNameObj).Text = emblem.name;
		AnyTextMeshController.GetOrAddComponent(emblemNoteObj).Text = emblem.note;

		// 獲得時　と　獲得時間を書き込み
		AnyTextMeshController.GetOrAddComponent(getTitleObj).Text = TextHelper.Get(24006);
		AnyTextMeshController.GetOrAddComponent(getNoteObj).Text = emblem.conditionNote;
		// Example: createdAt goes through ToYMD, then a space, then the text for id 24007.
		var getTimeStr = playerEmblem.createdAt.ToYMD() + " " + TextHelper.Get(24007);
		AnyTextMeshController.GetOrAddComponent(getTimeObj).Text = getTimeStr;

		// ボタンイベントをセットアップ
		buttonObjs[0].GetComponentWithAssert<UITouchController>().onClick += () => {
			Hide(() => {
				onComplete(new CommonDialogResultModel(CommonDialogResultModel.Code.No));
			});
		};
		buttonObjs[1].GetComponentWithAssert<UITouchController>().onClick += () => {
			Hide(() => {
				onComplete(new CommonDialogResultModel(CommonDialogResultModel.Code.Yes));
			});
		};
	}
}
