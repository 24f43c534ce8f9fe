/// <summary>
/// Record of six int fields, each defaulting to 0, with a copy constructor routed through
/// ImportFromBase.
/// </summary>
public class LoginBonusMasterBaseModel
{
    public int id = 0;
    public int loginType = 0;
    public int count = 0;
    public int itemId = 0;
    public int itemCount = 0;
    public int unitLevel = 0;

    public LoginBonusMasterBaseModel() { }
    public LoginBonusMasterBaseModel(LoginBonusMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Derived types can override this to change what the copy constructor copies.
    /// </summary>
    public virtual void ImportFromBase(LoginBonusMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
