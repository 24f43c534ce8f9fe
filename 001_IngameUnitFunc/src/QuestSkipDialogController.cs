/*
 * Asks whether to skip a quest and reports the choice as a QuestSkipDialogResultModel. SetupYesNo
 * sets the title and text, shows how many of the given item the user holds, greys the item button
 * when that is too few, and adds tap handlers to three buttons. Each handler hides the dialog and
 * passes a result to onComplete.
 */
using System;
using UnityEngine;

public class QuestSkipDialogController : DialogController
{
	/*****************************************
	**                Types                 **
	*****************************************/
	#region Types

	#endregion Types

	/*****************************************
	**               Variable               **
	*****************************************/
	#region Field

	// タイトル(ストーリー名)用オブジェクト
	[SerializeField]
	private GameObject titleObj;
	private ShadowTextController titleLabel;

	// 説明用オブジェクト
	[SerializeField]
	private GameObject explainObj;
	private TextMeshController explainLabel;

	[SerializeField]
	private GameObject[] buttonObjs;

	[SerializeField]
	private PrefabInPrefab uiItemCountBoxPrefab;
	private UIItemCountBox uiItemCountBox;

	#endregion Field


	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	protected override void Awake()
	{
		base.Awake();

		// Both labels are taken from their objects here, so SetupYesNo must run after Awake.
		titleObj.GetComponent(out titleLabel);
		explainObj.GetComponent(out explainLabel);
		uiItemCountBox = uiItemCountBoxPrefab.GetComponentFromChild<UIItemCountBox>();
	}

	protected override void OnDestroy()
	{
		titleObj = null;
		titleLabel = null;
		explainObj = null;
		explainLabel = null;
		buttonObjs = null;
		uiItemCountBoxPrefab = null;
		uiItemCountBox = null;
	}

	public void SetupYesNo(
		string title,
		string explain,
		int itemId,
		int needItemCount,
		Action<QuestSkipDialogResultModel> onComplete)
	{
		titleLabel.Text = title;
		explainLabel.Text = explain;

		int count = SingletonMonoBehaviour<UserManager>.Instance.User.GetXitemCount(itemId);
		uiItemCountBox.ItemCount = count;
		uiItemCountBox.ItemSpriteName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId).SpriteName;
		// For example, needing 3 items while holding 2 greys buttonObjs[2]; holding 3 leaves it
		// normal.
		if (count < needItemCount)
		{
			GameObjectHelper.GetComponent<UIButtonGrayout>(buttonObjs[2]).Grayout(true);
		}

		// Button 0 gives (false, 0), button 1 gives (true, 0) and button 2 gives (true, itemId).
		// Handlers are added with +=, so each further SetupYesNo call adds another handler to the
		// same buttons.
		GameObjectHelper.GetComponentWithAssert<UITouchController>(buttonObjs[0]).onClick += () =>
		{
			Hide(() => onComplete(new QuestSkipDialogResultModel(false, 0)));
		};

		GameObjectHelper.GetComponentWithAssert<UITouchController>(buttonObjs[1]).onClick += () =>
		{
			Hide(() => onComplete(new QuestSkipDialogResultModel(true, 0)));
		};

		GameObjectHelper.GetComponentWithAssert<UITouchController>(buttonObjs[2]).onClick += () =>
		{
			Hide(() => onComplete(new QuestSkipDialogResultModel(true, itemId)));
		};
	}


	#endregion Function
}

// EOF
