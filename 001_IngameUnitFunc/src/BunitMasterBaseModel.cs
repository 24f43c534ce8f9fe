/// <summary>
/// Record of min and max int pairs for several values, plus two string fields. Values are stored
/// and copied with no range checks between each min and its max.
/// </summary>
public class BunitMasterBaseModel
{
    public int id = 0;
    public string name = null;
    public int elemId = 0;
    public int utype = 0;
    public int growType = 0;
    public int lvMax = 0;
    public int hpMin = 0;
    public int hpMax = 0;
    public int atkMin = 0;
    public int atkMax = 0;
    public int dfsMin = 0;
    public int dfsMax = 0;
    public int avoidProb = 0;
    public int dressCap = 0;
    public int hpLimitOverCap = 0;
    public string atkElemLv = null;
    public string dfsElemLv = null;
    public int aiId = 0;
    public int aiRadarSize = 0;
    public int spawnTriggerType = 0;
    public int gridSize = 0;

    public BunitMasterBaseModel() { }
    public BunitMasterBaseModel(BunitMasterBaseModel model) { ImportFromBase(model); }

    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body. Replacing it without calling the base version skips the field copy.
    /// </summary>
    public virtual void ImportFromBase(BunitMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
