/*
 * Calls the evolve endpoint with the base uid under key uid and the recipe id under rid, and
 * parses the reply into UnitEvolveResultModel. Like fusion and the gacha draw, it turns
 * isNeedSaveRequest on.
 */
using LitJson;
using UnityEngine;

public class EvolveOperation : WWWOperation
{
	private long baseUid;
	private int recipeId;
	private UnitEvolveResultModel result;
	
	#region implement WWWOperation
	public void Setup(long _baseUid, int _recipeId)
	{
		isNeedSaveRequest = true;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		baseUid = _baseUid;
		recipeId = _recipeId;

		var param = CreateSerializableObject();
		param["uid"] = baseUid;
		param["rid"] = recipeId;
		SetupObject(urlGenerator("evolve"), param);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<UnitEvolveResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
