/// <summary>
/// States of the game that the scenes read.
/// </summary>
public static class GameState
{
	/// <summary>
	/// The in-game scene was left with its quest running: the quest's floor was written into its
	/// progress and saved (IngameSceneController.GameSuspended), and no new floor has started since
	/// (a new quest or the next floor starts with none). The in-game scene that loads such a quest
	/// resumes its floor.
	/// </summary>
	public static class StateIngameExit
	{
		public static bool IsDone
		{
			get
			{
				var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
				return progress != null && progress.floor != null;
			}
		}
	}
}
