namespace Defs
{
	/// <summary>
	/// Older name of QuestType: its constants and checks are reached through this name as well.
	/// </summary>
	public class QuestType : global::QuestType
	{
	}
}
