/*
 * Sends qid, fid, did, rid and rdid as a keyed object to quest/start and parses the reply into
 * QuestIngameConcepts.StartOperationResult.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of quest start request.
/// </summary>
public class QuestStartOperation : WWWOperation
{
	private QuestIngameConcepts.StartOperationResult result;

	#region implement WWWOperation
	public void Setup(int qid, int fid, int did, int rid, int rdid, int debug)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		var param = CreateSerializableObject();
		param.Add("qid", qid);
		param.Add("fid", fid);
		param.Add("did", did);
		param.Add("rid", rid);
		param.Add("rdid", rdid);
		// debug is added only when it equals 1, as in the map start and skip requests; 0 leaves
		// the key out entirely.
		if (debug == 1)
			param.Add("debug", debug);

		SetupObject(urlGenerator("quest/start"), param);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<QuestIngameConcepts.StartOperationResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
