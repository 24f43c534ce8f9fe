/// <summary>
/// シアタースクリプトマスターのモデルクラス
/// </summary>
public class TheaterScriptMasterModel : TheaterScriptMasterBaseModel
{
    /// <summary>
    /// Both constructors only forward to the base model; the class adds nothing of its own.
    /// </summary>
    public TheaterScriptMasterModel() : base()
    {
    }

    public TheaterScriptMasterModel(TheaterScriptMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
