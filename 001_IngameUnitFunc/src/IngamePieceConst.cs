// プレイ中のレイヤー
public static class IngamePieceLayer
{
    /// <summary>
    /// 背景
    /// </summary>
    public const int Bg = 1;

    /// <summary>
    /// トラップ
    /// </summary>
    public const int Trap = 2;

    /// <summary>
    /// 宝箱
    /// </summary>
    public const int Treasure = 2;

    /// <summary>
    /// 墓
    /// </summary>
    public const int Grave = 2;

    /// <summary>
    /// ユニット
    /// </summary>
    public const int Unit = 3;

    /// <summary>
    /// 障害物
    /// </summary>
    public const int Obstacle = 4;
}

/// <summary>
/// A negative z-order, so dropped items are placed on the opposite side of zero from the default
/// order.
/// </summary>
public static class IngameUIZOrder
{
    /// <summary>
    /// ドロップしたもの
    /// </summary>
    public const int DropedItem = -20;
}

/// <summary>
/// Members are 0 to 2 in declaration order. Per the docs, a unit waits for its trigger, then for
/// its timing, then appears.
/// </summary>
public enum IngameUnitSpawnState
{
    /// <summary>
    /// 待機中（登場トリガーを待つ状態）
    /// </summary>
    Sleep,

    /// <summary>
    /// 出現するタイミングを待っている状態
    /// </summary>
    Standby,

    /// <summary>
    /// 出現済み
    /// </summary>
    Spawned,
}
