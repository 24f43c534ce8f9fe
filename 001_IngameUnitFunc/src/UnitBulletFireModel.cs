using System.Collections.Generic;

/// <summary>
/// One shot: its start cell, direction, reach and the cells it covers.
/// </summary>
public class UnitBulletFireModel
{
    public UnitBulletFireModel()
    {
        // Poses starts as an empty list so callers can add cells without a null check.
        Poses = new List<Vector2I>();
    }

    /// <summary>
    /// 実際に弾が飛ぶ起点
    /// </summary>
    public Vector2I StartPos { get; set; }
    /// <summary>
    /// 発射する方向
    /// </summary>
    public Vector2I Dir { get; set; }
    /// <summary>
    /// 何マスに対して攻撃するか
    /// </summary>
    public int MoveCellCount { get; set; }
    /// <summary>
    /// Startからの距離別に、発射起点ではないマスの座標全て
    /// Normal->Start + (Dir * 1), ...5
    /// Rush->Start + (Dir * 1), ...10
    /// AirPrincess->Start + (Dir * (10 / 20)), -20も可
    /// </summary>
    public List<Vector2I> Poses { get; set; }
    /// <summary>
    /// Poses is left out of the text.
    /// </summary>
    public override string ToString()
    {
        return string.Format("[UnitBulletFireModel: StartPos={0}, Dir={1}, MoveCellCount={2}]"
            , StartPos, Dir, MoveCellCount);
    }
}
