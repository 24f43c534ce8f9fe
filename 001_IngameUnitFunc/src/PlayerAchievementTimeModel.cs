/// <summary>
/// Player achievement time row; the two constants name the rescue and map-creation achievement
/// kinds.
/// </summary>
public class PlayerAchievementTimeModel :
    PlayerAchievementTimeBaseModel
{
    public const int AchievementRescue = 3;
    public const int AchievementMapCreate = 4;

    public PlayerAchievementTimeModel()
    {
    }
    
    public PlayerAchievementTimeModel(PlayerAchievementTimeBaseModel baseModel) : base(baseModel)
    {
    }
}
