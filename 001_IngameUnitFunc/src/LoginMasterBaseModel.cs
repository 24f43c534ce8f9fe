using System;

/// <summary>
/// Record of two ints, a message string and a nullable start and end time.
/// </summary>
public class LoginMasterBaseModel
{
    public int loginType = 0;
    public int isLoop = 0;
    public string message = null;
    public DateTime? startAt = null;
    public DateTime? endAt = null;

    public LoginMasterBaseModel() { }
    public LoginMasterBaseModel(LoginMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(LoginMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
