using UnityEngine;

/// <summary>
/// One map level (enemy, treasure or trap) with its pending growth: the level shows as it is and
/// each AddUpdateParam adds to a "+n" beside it until MargeParam folds it into the level.
/// </summary>
public class UIActionParamController : MonoBehaviour
{
	[SerializeField]
	private GameObject nowTextObj;
	[SerializeField]
	private GameObject addTextObj;

	private int nowParam;
	private int updateParam;

	public void SetNowParam(int param)
	{
		nowParam = param;
		updateParam = 0;
		Refresh();
	}

	public void AddUpdateParam(int add)
	{
		updateParam += add;
		Refresh();
	}

	public void MargeParam()
	{
		nowParam += updateParam;
		updateParam = 0;
		Refresh();
	}

	private void Refresh()
	{
		if (nowTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(nowTextObj).Text = nowParam.ToString();
		}
		if (addTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(addTextObj).Text = 0 < updateParam ? "+" + updateParam : string.Empty;
		}
	}
}
