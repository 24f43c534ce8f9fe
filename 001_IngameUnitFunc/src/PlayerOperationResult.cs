/// <summary>
/// Response carrying the loaded user data under player.
/// </summary>
public class PlayerOperationResult : WWWModel
{
    public UserLoadModel player;
}
