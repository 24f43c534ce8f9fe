/*
 * Holds the profile texts of one unit, keyed by unitId, as ten numbered string fields.
 * ImportFromBase copies unitId and all ten strings; the strings are shared with the source, and
 * .NET strings are immutable.
 */
using Extensions;
using Types;

public class UnitTextMasterBaseModel
{
    /// <summary>ユニットID</summary>
    public int          unitId                              = default(int);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text1                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text2                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text3                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text4                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text5                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text6                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text7                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text8                               = default(string);
    /// <summary>ユニットプロフィールテキスト</summary>
    public string       text9                               = default(string);
    /// <summary>
    /// text10 has no summary but is one more profile text like the nine before it.
    /// </summary>
    public string       text10                              = default(string);

    public UnitTextMasterBaseModel()
    {
    }

    public UnitTextMasterBaseModel(UnitTextMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws on its first read; null text fields are copied as null.
    /// </summary>
    public virtual void ImportFromBase(UnitTextMasterBaseModel model)
    {
        unitId                          = model.unitId;
        // There is no count field, and unset texts default to null, so readers check each text to
        // know how many are used.
        text1                           = model.text1;
        text2                           = model.text2;
        text3                           = model.text3;
        text4                           = model.text4;
        text5                           = model.text5;
        text6                           = model.text6;
        text7                           = model.text7;
        text8                           = model.text8;
        text9                           = model.text9;
        // An eleventh text would need both a field and a line here.
        text10                          = model.text10;
    }
}
