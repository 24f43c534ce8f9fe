/// <summary>
/// JSON text of an object, as the save data and the server requests write it (LitJson).
/// </summary>
public static class JsonHelper
{
	static JsonHelper()
	{
		// LitJson writes static properties too, and Vector2I.zero is a Vector2I: only x and y are
		// written (they read back as its fields).
		LitJson.JsonMapper.RegisterExporter<Vector2I>((v, writer) => {
			writer.WriteObjectStart();
			writer.WritePropertyName("x");
			writer.Write(v.x);
			writer.WritePropertyName("y");
			writer.Write(v.y);
			writer.WriteObjectEnd();
		});
	}

	public static string ToJson(object obj)
	{
		return LitJson.JsonMapper.ToJson(obj);
	}
}
