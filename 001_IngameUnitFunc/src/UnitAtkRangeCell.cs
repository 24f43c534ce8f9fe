/// <summary>
/// Value type pairing a grid cell with the firing start and direction it was reached from. ToString
/// prints Pos and Dir but not StartPos.
/// </summary>
public struct UnitAtkRangeCell
{
    public UnitAtkRangeCell(Vector2I _startPos, Vector2I _dir, Vector2I _pos)
    {
        StartPos = _startPos;
        Pos = _pos;
        Dir = _dir;
    }

    public Vector2I StartPos { get; set; }
    public Vector2I Pos { get; set; }
    public Vector2I Dir { get; set; }

    public override string ToString()
    {
        return string.Format("[UnitAtkRangeCell: Pos={0}, Dir={1}]", Pos, Dir);
    }
}
