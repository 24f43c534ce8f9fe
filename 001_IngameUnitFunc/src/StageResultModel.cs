/*
 * Carries what the result screen needs: the requests built for the run, the API results, and the
 * skip and clear flags. When techResult is set, score and after-run items come from it; otherwise
 * they come from apiResult. GetResultText picks one of four texts from the two flags.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// リザルト画面処理に必要な情報
/// </summary>
public class StageResultModel
{
	public int deckId;
	public PlayerQuestStateModel playerQuestState;
	public QuestResult.ResultOperationRequest survival;
	public QuestResult.SectorResultOperationRequest sector;
	public TechQuestOperation.TechQuestRequestModel techRequest;
	public PlayerMapModel beforePlayerMap;
	public bool isSkiped;
	public bool isCleared;

	public QuestResult.ResultOperationResult apiResult;
	public TechQuestOperation.TechQuestResult techResult;   //DQのみリザルト送信を行う仕様が決まったオマケ

	/// <summary>
	/// Whether techResult is null is the only switch between the two result sources. The source
	/// chosen must be set, or the properties below throw NullReferenceException.
	/// </summary>
	public bool isTechResult { get { return techResult != null; } }

	public ScoreOperation.QuestScoreResult scoreResult
	{
		get
		{
			return isTechResult ? techResult.commonResult.scoreResult : apiResult.scoreResult;
		}
	}

	public IList<UserItemModel> AfterPlayerItems
	{
		get
		{
			return isTechResult ? techResult.commonResult.afterPlayerItems : apiResult.commonResult.afterPlayerItems;
		}
	}

	public string GetResultText()
	{
		var skip = isSkiped;
		var clear = isCleared;

		// Clear and skip give 23004, clear alone 23003, skip without clear 23002, and neither
		// 23001.
		if (clear)
		{
			if (skip)
			{
				return TextHelper.Get(23004); //突破成功
			}
			else
			{
				return TextHelper.Get(23003); //踏破成功
			}
		}
		else
		{
			if (skip)
			{
				return TextHelper.Get(23002); //突破失敗
			}
			else
			{
				return TextHelper.Get(23001); //踏破失敗
			}
		}
	}
}
