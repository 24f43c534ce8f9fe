namespace Defs
{
    /// <summary>
    /// What a touch drives in game: walking the party, or rotating it on the spot.
    /// </summary>
    public enum ViewMode
    {
        Walk,
        Rotate,
    }
}
