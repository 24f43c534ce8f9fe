/// <summary>
/// Basic player record: id, state, name, invite code and display id.
/// </summary>
public class PlayerModel
{
    public int id;
    public int stateId;
    public string name; // 名前
    public string inviteCode; // 招待コード
    /// #以降ユーザに見せるためのID
    public string displayId;
}
