public enum IngamePieceRenderFlags
{
    None = 0,

    /// <summary>
    /// グレースケール処理をする
    /// （自分自身に対する演出）
    /// </summary>
    Self = 1 << 0,

    Darkness = 1 << 1,

    TrapStealth = 1 << 2,

    /// <summary>
    /// マップが見えているフラグ
    /// </summary>
    Open = 1 << 3,

    Alive = 1 << 4,

    /// <summary>
    /// 出現したか
    /// </summary>
    Spawned = 1 << 5,

    /// <summary>
    /// Render combines all six flags: 1+2+4+8+16+32 = 63.
    /// </summary>
    Render = Spawned | Alive | Open | TrapStealth | Darkness | Self,
}
