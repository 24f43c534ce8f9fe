/// <summary>
/// JSON text of an object, as the save data and the server requests write it (LitJson).
/// </summary>
public static class JsonHelper
{
	public static string ToJson(object obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}
}
