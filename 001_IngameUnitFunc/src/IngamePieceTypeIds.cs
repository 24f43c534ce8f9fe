/// <summary>
/// 別クラスで使用されるクラスのタイプ定数
/// </summary>
public static class IngamePieceTypeIds
{
    /// <summary>
    /// ユニット
    /// </summary>
    public const int Unit = 1;

    /// <summary>
    /// 墓
    /// </summary>
    public const int Grave = 2;

    /// <summary>
    /// 宝箱
    /// </summary>
    public const int Tresure = 3;

    /// <summary>
    /// 障害物
    /// </summary>
    public const int Obstacle = 4;

    /// <summary>
    /// トラップ
    /// </summary>
    public const int Trap = 5;

    /// <summary>
    /// 交換キャラ
    /// </summary>
    public const int Trader = 6;

    /// <summary>
    /// 小動物の障害物 (ノックバックで押し込めない)
    /// </summary>
    public const int CritterObstacle = 7;
}
