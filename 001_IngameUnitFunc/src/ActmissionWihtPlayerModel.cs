/// <summary>
/// 中間バージョンを噛ませているので、前に作ったplayerActmissionModelとは異なり、
/// 受け取ったjsonからデータを展開し、そのままこの型にデータを入れて使用する
/// </summary>
public class ActmissionWihtPlayerModel
{
    /// <summary>
    /// Filled straight from the response JSON, so field names must match the response keys.
    /// </summary>
    public PlayerActmissionModel playerActmission; // サーバのデータ
    public ActmissionMasterModel actmission;       // ゲームマスタ
    public int progressValue; // 進捗値
    public int progressMax;   // 進捗値Max
}
