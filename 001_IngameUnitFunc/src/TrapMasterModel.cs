/// <summary>
/// A trap at one level, with the flags of the master row read as the in-game code needs them.
/// </summary>
public class TrapMasterModel : TrapMasterBaseModel
{
	public TrapMasterModel()
	{
	}

	public TrapMasterModel(TrapMasterBaseModel baseModel) : base(baseModel)
	{
	}

	/// <summary>Walk level the trap blocks: isObstacle, 0 when it can be walked over.</summary>
	public int AntiWalkLv { get { return isObstacle; } }

	/// <summary>Only a positive hp counts.</summary>
	public bool HasHp { get { return 0 < hp; } }

	/// <summary>A trap with hp can be attacked.</summary>
	public bool IsTargetable { get { return HasHp; } }

	public bool IsOneShot { get { return isOneShot != 0; } }

	/// <summary>True when the trap has an action for whoever is on it.</summary>
	public bool HasRideAct { get { return rideFuncId != 0; } }

	/// <summary>The unit function of the ride action, or null.</summary>
	public UnitFuncMasterModel UnitAction
	{
		get
		{
			if (!HasRideAct) { return null; }
			return SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(rideFuncId);
		}
	}
}
