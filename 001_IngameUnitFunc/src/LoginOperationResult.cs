/// <summary>
/// Login response carrying the player record, last request id and bundle version.
/// </summary>
public class LoginOperationResult : WWWModel
{
	public PlayerModel player;         // プレイヤー基本情報
    public int completedRequestId;     // 前回クリアしたリクエストID
    public string abVersion;           // AssetBundleバージョン
}
