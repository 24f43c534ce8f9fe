/// <summary>
/// AI master record; constructors only pass through to the base.
/// </summary>
public class UnitAiMasterModel : UnitAiMasterBaseModel
{
	public UnitAiMasterModel() : base()
	{
	}
	
	public UnitAiMasterModel( UnitAiMasterBaseModel baseModel ) : base( baseModel )
	{
	}
}
