/// <summary>
/// Text master record with one shared Empty instance. Each property returns text1 to text4 through
/// StringHelper.GetStringOr: Note falls back to "None", and the sector and home texts fall back to
/// "...". StartText and ClearText are the constants 1 and 2.
/// </summary>
public class UnitTextMasterModel : UnitTextMasterBaseModel
{
    public static readonly UnitTextMasterModel Empty;

    public UnitTextMasterModel() { }
    public UnitTextMasterModel(UnitTextMasterBaseModel baseModel)
        : base(baseModel)
    { }

    static UnitTextMasterModel()
    {
        Empty = new UnitTextMasterModel();
    }

    public const int StartText = 1;
    public const int ClearText = 2;

    public string Note
    {
        get { return StringHelper.GetStringOr(this.text1, "None"); }
    }
    public string SectorStart
    {
        get { return StringHelper.GetStringOr(this.text2, "..."); }
    }
    public string SectorClear
    {
        get { return StringHelper.GetStringOr(this.text3, "..."); }
    }
    public string Home
    {
        get { return StringHelper.GetStringOr(this.text4, "..."); }
    }
}
