/// <summary>
/// The scene after a continue from the fail dialog: play goes on with a new turn, as after
/// RecoverByContinue.
/// </summary>
public class IngameContinueState : IngameSceneState
{
	public override int GetState()
	{
		return IngameSceneController.EnState.TurnStart;
	}
}
