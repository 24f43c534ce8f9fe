/// <summary>
/// Sector master record whose constructors only defer to QuestSectorMasterBaseModel.
/// </summary>
public class QuestSectorMasterModel : QuestSectorMasterBaseModel
{
    public QuestSectorMasterModel()
    {
    }

    public QuestSectorMasterModel(QuestSectorMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
