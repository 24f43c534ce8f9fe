/// <summary>
/// マスターデータユニット成長マスタのModel
/// </summary>
public class UnitGrowMasterModel : UnitGrowMasterBaseModel
{
	/// <summary>
	/// Adds nothing to the base model. Both constructors only forward to base.
	/// </summary>
	public UnitGrowMasterModel() : base()
	{
		// none
	}

	public UnitGrowMasterModel(UnitGrowMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}
}
