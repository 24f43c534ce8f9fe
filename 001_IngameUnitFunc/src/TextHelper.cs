/// <summary>
/// The game's texts by id, from the text master.
/// </summary>
public static class TextHelper
{
	public static string Get(int textId)
	{
		return SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(textId);
	}
}
