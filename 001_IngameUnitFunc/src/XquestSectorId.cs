/// <summary>
/// QuestにもXquestにも使うセクターID
/// マップIDをブロックIDとして保持する
/// </summary>
public struct XquestSectorId
{
    /// <summary>
    /// Immutable. blockId holds a map id or a techquest id, depending on which getter is used.
    /// </summary>
    public readonly int questType;
    /// <summary>
    /// MapId
    /// </summary>
    public readonly long blockId;
    public readonly int sectorId;

    public XquestSectorId(int _questType, long _blockId, int _sectorId)
    {
        questType = _questType;
        blockId = _blockId;
        sectorId = _sectorId;
    }

    /// <summary>
    /// ブロックIDをマップIDとして返す
    /// </summary>
    public long GetMapId()
    {
        return blockId;
    }

    /// <summary>
    /// ブロックIDをテッククエストIDとして返す
    /// </summary>
    public int GetTechquestId()
    {
        // Narrowed to int, so it holds only for ids within int range.
        return (int)blockId;
    }
}
