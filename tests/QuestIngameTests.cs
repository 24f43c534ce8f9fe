using Xunit;

/// <summary>The in-game rule as the fail flow leaves it: a continue or rescue clears the game over, so the floor goes on.</summary>
public class QuestIngameTests
{
	[Fact]
	public void AContinueClearsTheDeathThatEndedTheFloor()
	{
		var rule = new IngameSceneController.IngameRule();
		rule.endFlags |= IngameSceneController.EnEndFlags.PlayerDead;
		Assert.True(rule.IsFloorEnd);

		// As RecoverByContinue and RecoverByRescue do before the next turn.
		rule.endFlags &= ~IngameSceneController.EnEndFlags.IsGameOvering;

		Assert.False(rule.IsFloorEnd);
	}
}
