/// <summary>
/// Quest area master row that only forwards construction to its base.
/// </summary>
public class QuestAreaMasterModel :
    QuestAreaMasterBaseModel
{
    public QuestAreaMasterModel()
    {
    }
    
    public QuestAreaMasterModel(QuestAreaMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
