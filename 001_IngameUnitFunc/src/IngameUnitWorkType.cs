/// <summary>
/// Unit work kinds; None is first, so it is the enum's default value.
/// </summary>
public enum IngameUnitWorkType
{
    None,
    OwnPlayer,
    GuestPlayer,
    FriendPlayer,
    Enemy,
    Boss,
}
