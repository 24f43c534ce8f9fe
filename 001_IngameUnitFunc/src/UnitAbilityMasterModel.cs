/// <summary>
/// Ability master record whose Act is built on first read from name, note and func1Id to func10Id,
/// then cached in act for later reads.
/// </summary>
public class UnitAbilityMasterModel : UnitAbilityMasterBaseModel
{
	UnitActMasterModel act = null;
	public UnitAbilityMasterModel() : base()
	{
	}

	public UnitAbilityMasterModel( UnitAbilityMasterBaseModel baseModel ) : base( baseModel )
	{
	}
	
	public UnitActMasterModel Act
	{
		get
		{
			if( this.act == null )
			{
				this.act = UnitActMasterModel.Create( this.name, this.note, this.func1Id, this.func2Id, this.func3Id, this.func4Id, this.func5Id, this.func6Id, this.func7Id, this.func8Id, this.func9Id, this.func10Id );
			}
			return this.act;
		}
	}
}
