/// <summary>
/// Save-data record that stores one request id and nothing else.
/// </summary>
public class RequestSaveDataModel
{
	public int requestId;
}
