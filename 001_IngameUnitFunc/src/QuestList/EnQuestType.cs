namespace QuestList
{
	/// <summary>
	/// Quest types, with the numbers of QuestType.
	/// </summary>
	public enum EnQuestType
	{
		Story = global::QuestType.STORY,
		Map = global::QuestType.RAID,
		Tech = global::QuestType.TECH
	}
}
