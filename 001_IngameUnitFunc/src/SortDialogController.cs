/*
 * Lets the player pick one sort type from up to ten buttons and reports the button index through a
 * callback. Setup labels the current sort and each button from text ids built as startTextId plus
 * a sort id, and hides unused buttons. Trigger01 to Trigger10 send indices 0 to 9 to OnSelected,
 * which hides the dialog and passes the index on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ソートを行うダイアログ
public class SortDialogController : DialogController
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

	// ソートタイプを表示する用のオブジェクト
	[SerializeField]
	private GameObject sortTypeLabelObj;
	private TextMeshController sortTypeLabel;

	[SerializeField]
	private GameObject[] buttonObjs;

	List<Types.SortType> sortTypes;
	List<int>			 sortIds;

	private Action<int> whenChanged;

	#endregion Field


	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	private void Awake()
	{
		this.sortTypeLabel = GameObjectHelper.GetComponent<TextMeshController>(sortTypeLabelObj);
	}

	public void Setup(IList<Types.SortType> _sortTypes, int index, Action<int> _whenChanged)
	{
		this.sortIds = new List<int>();
		foreach (var sortType in _sortTypes)
		{
			this.sortIds.Add( (int)sortType );
		}

		// The enum overload uses 18003 as the text base, so sort id 2 reads text 18005.
		Setup( this.sortIds, index, _whenChanged, 18003 );
	}

	public void Setup(List<int> _sortIds, int index, Action<int> _whenChanged, int startTextId)
	{
		// A list that is already set is kept; the list passed in is used only while none is set.
		if (sortIds == null)
		{
			this.sortIds = _sortIds;
		}

		this.sortTypeLabel.Text = TextHelper.Get(startTextId + sortIds[index]);
		this.whenChanged = _whenChanged;

		// ボタン名用のラベルの名前を更新する
		for (int i = 0; i < this.buttonObjs.Length; i++)
		{
			// With 4 sort ids and 10 buttons, buttons 0 to 3 get labels and buttons 4 to 9 are
			// hidden.
			if(i < this.sortIds.Count)
			{
				TextMeshController label = GameObjectHelper.GetComponentInChildren<TextMeshController>(this.buttonObjs[i]);
				label.Text = TextHelper.Get(startTextId + sortIds[i]);
			}
			else
			{
				this.buttonObjs[i].SetActive(false);
			}
		}
	}

	private void OnSelected(int index)
	{
		Hide(() =>
		{
			// The value passed on is the button index, not the sort id.
			Util.Invoke(this.whenChanged, index);
		});
	}

	private void Trigger01()
	{
		OnSelected(0);
	}

	private void Trigger02()
	{
		OnSelected(1);
	}

	private void Trigger03()
	{
		OnSelected(2);
	}

	private void Trigger04()
	{
		OnSelected(3);
	}

	private void Trigger05()
	{
		OnSelected(4);
	}

	private void Trigger06()
	{
		OnSelected(5);
	}

	private void Trigger07()
	{
		OnSelected(6);
	}

	private void Trigger08()
	{
		OnSelected(7);
	}

	private void Trigger09()
	{
		OnSelected(8);
	}

	private void Trigger10()
	{
		OnSelected(9);
	}

	private void TriggerClose()
	{
		// Hides with an empty callback, so whenChanged is not invoked.
		Hide(() =>
		{

		});
	}


	#endregion Function
}

// EOF
