/// <summary>
/// Plain data for a story trigger: a story id and a standby flag.
/// </summary>
public class IngameStoryTrigger
{
	public int storyId;

	public bool isStandby;
}
