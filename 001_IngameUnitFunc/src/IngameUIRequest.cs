/// <summary>
/// A request the HUD queues for the input state (IngameSceneState.WaitInputSubState), which takes
/// one per frame. The kind is the nested class; stagePieceId names the unit it is about, 0 for the
/// current leader.
/// </summary>
public class IngameUIRequest
{
	public int stagePieceId;

	public IngameUIRequest()
	{
	}

	public IngameUIRequest(int _stagePieceId)
	{
		stagePieceId = _stagePieceId;
	}

	/// <summary>
	/// Make the unit the leader; with 0 (or a unit not in the party) the next living member.
	/// </summary>
	public class UnitChange : IngameUIRequest
	{
		public UnitChange(int _stagePieceId) : base(_stagePieceId) { }
	}

	/// <summary>
	/// Open the action menu of the player unit.
	/// </summary>
	public class ShowUnitMenu : IngameUIRequest
	{
		public ShowUnitMenu(int _stagePieceId) : base(_stagePieceId) { }
	}

	/// <summary>
	/// Use the unit's skill.
	/// </summary>
	public class DoSAct : IngameUIRequest
	{
		public DoSAct(int _stagePieceId) : base(_stagePieceId) { }
	}

	/// <summary>
	/// Show the normal attack's range of the unit.
	/// </summary>
	public class ShowNActRange : IngameUIRequest
	{
	}

	/// <summary>
	/// Attack with the leader's normal attack.
	/// </summary>
	public class DoNAct : IngameUIRequest
	{
	}

	public class ShowMenu : IngameUIRequest
	{
	}

	public class ShowSubMenu : IngameUIRequest
	{
	}
}
