namespace TechQuestOperation
{
	/// <summary>
	/// テクニカルクエストのスタート API
	/// </summary>
	public class TechQuestStartResult : WWWModel
	{
		/// <summary>
		/// One entry per sector, reusing the map start result shape.
		/// </summary>
		public MapOperation.MapStartResult[] sectors;
		public string textViewMessage;
	}
}
