/*
 * Lets the user search for a player by numeric display ID. OnCreate shows the user's own ID and
 * wires a number-pad input, whose text is mirrored to a label with non-digits removed. Update
 * lifts the input box while the field has focus. TriggerSearch rejects the user's own ID; on
 * success it stores the result in friendManager and pushes the result view, which reads it on
 * creation.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using UniRx;

public class FriendSearchViewController : MenuViewController
{
	[SerializeField]
	private GameObject myIdObj;

	[SerializeField]
	private GameObject inputObj;

	private TextMeshController myIdLabel;
	private tk2dUITextInput inputScript;
	
	[SerializeField]
	private TextMeshController title;
	
	[SerializeField]
	private TextMeshController explain1;

	[SerializeField]
	private TextMeshController explain2;

	[SerializeField]
	private GameObject inputIdObj;
	private TextMeshController inputIdText;

	private bool isLiftUp = false;
	
	[SerializeField]
	private GameObject inputBoxObj;

	void Update()
	{
		// Checked every frame; the isLiftUp flag makes each lift or drop happen only once per
		// focus change.
		if (inputScript.IsFocus)
		{
			InputObjectLiftUp();
		}
		else
		{
			InputObjectLiftDown();
		}
	}
	
	public override void OnCreate()
	{
		myIdLabel = GameObjectHelper.GetComponent<TextMeshController>(myIdObj);
		inputScript = GameObjectHelper.GetComponent<tk2dUITextInput>(inputObj);
		inputScript.KeyboardType = TouchScreenKeyboardType.NumberPad;
		inputScript.OnTextChange = OnTextChange;

		// 全鯖で一意なもののため10億を足して整数の画面表示では末尾9桁にして表示する
		myIdLabel.Text = string.Format("{0:#,0}", 1000000000 + int.Parse(UserManager.Instance.DisplayId)).Remove(0,2);

	    title.Text = TextHelper.Get(20023);
		explain1.Text = TextHelper.Get(20024);
		explain2.Text = TextHelper.Get(20025);

		inputIdText = GameObjectHelper.GetComponent<TextMeshController>(inputIdObj);
	}

	private void OnTextChange(tk2dUITextInput t)
	{
		// Only the mirrored label is filtered, so "12a3" shows as "123"; inputScript.Text keeps
		// the raw input that TriggerSearch uses.
		var newCode = new Regex("[^0-9]");

		if (string.IsNullOrEmpty(t.Text))
		{
			inputIdText.Text = string.Empty;
		}
		else
		{
			inputIdText.Text = newCode.Replace(t.Text, string.Empty);
		}
	}

	void TriggerSearch()
	{
		//自分のディスプレイIDと入力されたIDが同じ場合はエラー
		if(inputScript.Text == UserManager.Instance.DisplayId)
		{
			DialogManager.Instance.ShowFriendDialog(6, TextHelper.Get(20016), null, null);
			return;
		}

		// Text that is not an integer is sent as 0.
		var tParams = StringHelper.GetIntOr(inputScript.Text, 0);
		WWWHelper.RequestFriendSearch(tParams)
			.Subscribe(res => {
				switch(res.result)
				{
				case 1:
					if(GameRuleManager.Instance.friendManager == null) GameRuleManager.Instance.friendManager = new FriendSceneManager();// 検索のみ行いにInstanceで激突した時用

					// Stored before PushView because the result view reads both values in its
					// OnCreate.
					GameRuleManager.Instance.friendManager.serarchResult = res.target;
					GameRuleManager.Instance.friendManager.canRequest = res.canRequest;

					Navigation.PushView(MenuFactory.CreateFriendSearchResultView);
					break;
				case 2:
					// Code 2 shows the same message as searching for one's own ID.
					DialogManager.Instance.ShowFriendDialog(6, TextHelper.Get(20016), null, null);
					break;
				}
			}, ex => {
			});
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menuHeader = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menuHeader.Setup("frd_search_icon_01", TriggerBack);
	}
	
	private void InputObjectLiftUp()
	{
		if (!isLiftUp)
		{
			// Moves the box up by 100 from wherever it currently is.
			inputBoxObj.transform.localPosition += Vector3.up * 100f;
			isLiftUp = true;
		}
	}

	private void InputObjectLiftDown()
	{
		if (isLiftUp)
		{
			// Sets an absolute position of (0, -50, 0) rather than undoing the lift, so this is
			// the box's resting spot after the first focus.
			inputBoxObj.transform.localPosition = Vector3.zero + Vector3.down * 50f;
			isLiftUp = false;
		}
	}
}
