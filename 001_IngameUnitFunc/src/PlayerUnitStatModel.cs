/// <summary>
/// Per-player ownership stat for one unit; the copy constructor and ImportFromBase copy fields
/// through ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerUnitStatModel
{
    public int playerId;
    public int unitId;
    public int owned;
    
    public PlayerUnitStatModel()
    {
    }

    public PlayerUnitStatModel(PlayerUnitStatModel model)
    {
        ImportFromBase(model);
    }
    
    public virtual void ImportFromBase(PlayerUnitStatModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
