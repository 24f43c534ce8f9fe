/// <summary>
/// Result type that adds a logs array, null until assigned, to WWWModel.
/// </summary>
public class ActionLogResultModel : WWWModel
{
	public string[] logs = null;
}
