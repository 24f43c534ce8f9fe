/// <summary>
/// Obstacle master row with AntiWalkLv fixed at 1, hp counting only above zero, and targeting
/// allowed only when isTarget equals 1.
/// </summary>
public class ObstacleMasterModel :
    ObstacleMasterBaseModel
{
    public ObstacleMasterModel()
    {
    }
    
    public ObstacleMasterModel(ObstacleMasterBaseModel baseModel) : base(baseModel)
    {
    }
    
    public int AntiWalkLv { get { return 1; } }
    
    public bool IsObstacle { get { return true; } }
    
    public bool HasHp { get { return 0 < this.hp; } }
    
    public bool IsTargetable { get { return this.isTarget == 1; } }
    
}
