/*
 * Holds one AI's judge chips in order and walks them as an indented decision tree. The result is
 * the actFlowId of the first passing chip that names one, or 0 if none does. A passing chip with
 * actFlowId 0 opens the deeper chips right after it, while a failing chip keeps them skipped.
 * Create fills judges from the UnitManager masters.
 */
using System;
using System.Linq;

public class UnitAiJudgeFlowMasterModel
{
	public UnitAiJudgeFlowChipMasterModel[] judges;
	public UnitAiJudgeFlowMasterModel() : base()
	{
	}
	public int AiId
	{
		get
		{
			return this.First.aiId;
		}
	}

	public UnitAiJudgeFlowChipMasterModel First
	{
		get
		{
			return this.judges[0];
		}
	}

	public int GetActFlowId( Predicate<UnitAiJudgeFlowChipMasterModel> judgeFunc )
	{
		var lastIndent = this.First.indent;
		
		for( int iJudge = 0; iJudge < this.judges.Length; iJudge++ )
		{
			var judge = this.judges[iJudge];
			
			// Chips deeper than lastIndent belong to a branch that was not opened. Example with
			// A(indent 0, flow 0), B(indent 1, flow 5), C(indent 0, flow 7): if A passes,
			// lastIndent becomes 1 and B is tested, returning 5 if it passes, otherwise C is
			// tested. If A fails, B is skipped and C is tested.
			if( lastIndent < judge.indent )
			{
				continue;
			}
			
			lastIndent = judge.indent;
			
			if( judgeFunc( judge ) == true )
			{
				if( judge.actFlowId == 0 )
				{
					var nextJudge = this.judges.getOr( iJudge + 1, null );
					if( nextJudge != null )
					{
						lastIndent = nextJudge.indent;
					}
				}
				else
				{
					return judge.actFlowId;
				}
			}
		}
		return 0;
	}
	// 対象gridに最大戦力ノードがない場合に全grid判定して、上位indentに上がるのを防ぎ、下位indentに出すためのもの
	// 最大戦力ノードがあった場合に影響を受けない
	public int GetActFlowIdByOneJudge( Predicate<UnitAiJudgeFlowChipMasterModel> judgeFunc, int selectCondType )
	{
		int selectStart = 0; // n番目のindentの直前の戦力判定までshiftする
		for( int shiftNum = 0; shiftNum < this.judges.Length; shiftNum++ )
		{
			UnitAiJudgeFlowChipMasterModel judge = this.judges[shiftNum];
			// The walk starts at the first chip whose condType matches; if none matches, it starts
			// at index 0, as in GetActFlowId.
			if( judge.condType == selectCondType )
			{
				selectStart = shiftNum;
				break;
			}
		}
		// shiftNumがAiに登録されていないケースはないはず。Judge確定上最初のindentからプログラムが始まる
		var lastIndent = this.judges[selectStart].indent;
		for( int iJudge = selectStart; iJudge < this.judges.Length; iJudge++ ) // 対象conditionまで飛ばす
		{
			var judge = this.judges[iJudge];
			
			if( lastIndent < judge.indent )
			{
				continue;
			}
			
			lastIndent = judge.indent;
			
			if( judgeFunc( judge ) == true )
			{
				if( judge.actFlowId == 0 )
				{
					var nextJudge = this.judges.getOr( iJudge + 1, null );
					//次のJudgeがあるならcontinueになる
					if( nextJudge != null )
					{
						// 同一のindentでなければ次のjudgeに進む
						if( lastIndent != nextJudge.indent )
						{
							lastIndent = nextJudge.indent;
						}
						// 同一indentで事後条件、がなくなったら
						// 次のindentに進まずActIFを抜ける
						else break;
					}
				}
				else
				{
					return judge.actFlowId;
				}
			}
		}
		return 0;
	}

	public static UnitAiJudgeFlowMasterModel Create( int judgeFlowId )
	{
		var judgeModels = SingletonMonoBehaviour<UnitManager>.Instance.UnitAiJudgeFlowChipMasters.GetOrNullWithAssert( judgeFlowId );
		
		var model = new UnitAiJudgeFlowMasterModel();
		// When no chips are found, a single placeholder carrying aiId is used, so First and AiId
		// still have an element.
		if( judgeModels.IsNullOrEmpty() == true )
		{
			//行動だけのパターンは空のデータを作る
			model.judges = new UnitAiJudgeFlowChipMasterModel[]
			{
				new UnitAiJudgeFlowChipMasterModel(){ aiId = judgeFlowId, },
			};
		}
		else
		{
			model.judges = judgeModels.ToArray();
		}
		return model;
	}
}
