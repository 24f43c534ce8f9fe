/*
 * Fills one mission row with its text, result and notice strings, plus a completed or
 * not-completed marker. Awake caches the three text meshes, Set writes them, and Clear resets the
 * row to placeholders.
 */
using System;
using UnityEngine;

public class QuestMissionController : MonoBehaviour
{
	/*****************************************
	**              Variable                **
	*****************************************/

	[SerializeField]
	private GameObject TextObj;

	[SerializeField]
	private GameObject ResultObj;

	[SerializeField]
	private GameObject StateTrue;

	[SerializeField]
	private GameObject StateFalse;

	[SerializeField]
	private GameObject NoticeObj;

	private TextMesh textText;
	private TextMesh resultText;
	private TextMesh noticeText;

	/*****************************************
	**                Function               **
	*****************************************/
	#region Function
	
	private void Awake( )
	{
		textText = GameObjectHelper.GetComponent<TextMesh>(TextObj);
		resultText = GameObjectHelper.GetComponentWithAssert<TextMesh>(ResultObj);
		noticeText = GameObjectHelper.GetComponentWithAssert<TextMesh>(NoticeObj);
	}

	public void Set (String text, String result, String notice, PlayerMissionModel.EnState state)
	{
		textText.text = text;
		resultText.text = result;
		noticeText.text = notice;

		// Set turns on only one marker and never turns the other off, so a reused row needs Clear
		// before Set to avoid showing both.
		if (state == PlayerMissionModel.EnState.Completed)
		{
			StateTrue.SetActive(true);
		}
		else
		{
			StateFalse.SetActive(true);
		}

	}

	public void Clear()
	{
		// Dashes stand in for the text and result, and the notice is left empty.
		this.textText.text = "----";
		this.resultText.text = "----";
		this.noticeText.text = string.Empty;

		StateTrue.SetActive(false);
		StateFalse.SetActive(false);
	}
    
	#endregion Function
}
