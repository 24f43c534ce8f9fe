/// <summary>
/// Game-side event detail master record. RankingIds parses the rankings field again on each access
/// and yields an empty array when parsing fails.
/// </summary>
public class EventDetailMasterModel : EventDetailMasterBaseModel
{
    public int[] RankingIds { get {return rankings.GetIntArrayOr(new int[0]);} }
    public EventDetailMasterModel() {}

    public EventDetailMasterModel(EventDetailMasterBaseModel baseModel)
        : base(baseModel)
    {
    }
}
