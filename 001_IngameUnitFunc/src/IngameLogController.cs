/*
 * Shows the latest battle log lines in a window and keeps the 200 most recent entries. LogSetup
 * appends to that history, opens the window if it is closed, restarts the hide timer and draws.
 * Update hides the window once 5 seconds pass without a new log. The visible text comes from four
 * slots, the last acting as overflow: lines shift up when it fills or when the joined text has
 * more than three line breaks.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameLogController : MonoBehaviour
{
	// constant
	private const float logHideTime = 5f;
	private const int logLineCountMax = 3;
	private const int allLogLineCountMax = 200;
	private const int logColCountMax = 24;

	//////////////////////////
	// プロパティ
	[SerializeField]
	private GameObject logWindow;
	[SerializeField]
	private TextMesh logTextLabel;
	
	// 表示時間コース
	private float courseTime;

	// 歴史ログデータ
	[HideInInspector]
	public List<string> battleAllLog = new List<string>();
	/// <summary>
	/// Slots 0..3; only three lines are meant to be visible, and filling slot 3 triggers a shift.
	/// </summary>
	private string[] logContainer = new string[logLineCountMax + 1];

	// プロパティ
	//////////////////////////

	public bool IsLogActive
	{
		get
		{
			return logWindow.activeSelf;
		}
		set
		{
			// Any assignment restarts the hide timer, and showing the window also empties the
			// slots and the label.
			courseTime = 0.0f;
			logWindow.SetActive(value);

			if(value)
			{ 
				LogClear();
			}
		}
	}
	
	////////////////////
	// public メソッド

	public void LogSetup(string log)
	{
		if(string.IsNullOrEmpty(log))
		{
			return;
		}

		if(logWindow.activeSelf == false)
		{
			LogClear();
			logWindow.SetActive(true);
		}

		courseTime = 0.0f;

		battleAllLog.Add(log);

		// For example, at 201 entries the single oldest entry is removed.
		var overLineCount = battleAllLog.Count - allLogLineCountMax;

		if (overLineCount > 0)
		{
			battleAllLog.RemoveRange(0, overLineCount);
		}

		LogDraw(log);
	}

	// public メソッド
	////////////////////


	///// Privateメソッド //////

	private void LogDraw(string log)
	{
		int i;

		// ログ表示処理

		for(i = 0; i <= logLineCountMax; i++)
		{
			if(string.IsNullOrEmpty(logContainer[i]))
			{
				// Long entries are wrapped at 24 counted columns, so one slot can hold several
				// lines; those lines are counted below by line breaks.
				if(log.CountLengthForRichText() > logColCountMax)
				{
					log = log.InsertReternForRichText(logColCountMax);
				}

				logContainer[i] = log;
				break;
			}
		}

		// 最後の行に文字が入力されたら、行ずらしを実行する
		if(string.IsNullOrEmpty(logContainer[logLineCountMax]) == false)
		{
			ContainerSwap();
		}

		// テキスト行数カウント処理

		string text = GetTextInContainer();
		// Each non-empty slot adds a trailing newline, so more than three breaks means more than
		// three lines. For example, two two-line entries give four breaks and force one shift.
		// Every shift drops the oldest slot, so the loop always ends.
		bool isSwap = (CountStringInString(text, "\n") > logLineCountMax);

		while (isSwap)
		{
			ContainerSwap();

			text = GetTextInContainer();
			isSwap = (CountStringInString(text, "\n") > logLineCountMax);

			if (isSwap == false)
			{
				break;
			}
		}

		// ラベルに表示

		logTextLabel.text = GetTextInContainer();
	}

	/// <summary>
	/// Moves each slot up by one, discarding slot 0 and emptying the last slot.
	/// </summary>
	private void ContainerSwap()
	{
		for(int i = 0; i <= logLineCountMax; i++)
		{
			if(i > 0)
			{
				logContainer[i - 1] = logContainer[i];
			}

			if(i == logLineCountMax)
			{
				logContainer[i] = string.Empty;
			}
		}
	}

	private string GetTextInContainer()
	{
		string result = string.Empty;

		for(int i = 0; i <= logLineCountMax; i++)
		{
			if(string.IsNullOrEmpty(logContainer[i]) == false)
			{
				result += logContainer[i];
				result += "\n";
			}
		}
		return result;
	}

	public void CloseLogWindow()
	{
		if(IsLogActive)
		{
			IsLogActive = false;
		}
	}

	//////// コース管理 ///////////
	
	void Update()
	{
		// Hiding goes through the IsLogActive setter, which resets courseTime to 0.
		courseTime += Time.deltaTime;

		if(courseTime >= logHideTime)
		{
			IsLogActive = false;
		}
	}


	//////// 汎用処理 ///////////
	
	private int CountStringInString(string text, string countTarget)
	{
		// Counts matches by the drop in length after removal; this equals the count only for a
		// one-character target such as "\n".
		return text.Length - text.Replace(countTarget, string.Empty).Length;
	}

	private void LogClear()
	{
		for(int i = 0; i <= logLineCountMax; i++)
		{
			logContainer[i] = string.Empty;
		}

		logTextLabel.text = string.Empty;
	}

}
