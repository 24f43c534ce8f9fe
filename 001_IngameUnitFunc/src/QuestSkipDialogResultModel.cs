/// <summary>
/// Immutable answer from the quest skip dialog: the yes flag and an item id that defaults to 0.
/// </summary>
public class QuestSkipDialogResultModel
{
    public readonly bool isYes;

    public readonly int itemId;

    public QuestSkipDialogResultModel(bool _isYes, int _itemId = 0)
    {
        this.isYes = _isYes;
        this.itemId = _itemId;
    }
}
