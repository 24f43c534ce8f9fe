/// <summary>
/// How the event screens read an event detail (EventDetailMasterBaseModel).
/// </summary>
public static class EventRewardUIModel
{
	/// <summary>
	/// Bits of EventDetailMasterBaseModel.eventType; one event may set several.
	/// </summary>
	public static class EventType
	{
		/// <summary>The event opens event quests (the quest select event view shows its detail button).</summary>
		public const int EventQuestOpen = 1 << 0;
	}
}
