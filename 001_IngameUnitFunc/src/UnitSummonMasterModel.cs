/// <summary>
/// The static constructor sets WaitGetter to a delegate that gives each record's summonsRate as its
/// weight for weighted random picks from a list.
/// </summary>
public class UnitSummonMasterModel : UnitSummonMasterBaseModel
{
    public static RandomWrapper.GetWeightFromListItem<UnitSummonMasterModel> WaitGetter;

    public UnitSummonMasterModel() { }
    public UnitSummonMasterModel(UnitSummonMasterBaseModel baseModel)
        : base(baseModel)
    { }

    static UnitSummonMasterModel()
    {
        WaitGetter = (record, index) => record.summonsRate;
    }
}
