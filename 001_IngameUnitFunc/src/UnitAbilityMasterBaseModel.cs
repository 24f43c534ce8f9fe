/*
 * Holds one unit ability row: a name, a description and ten numbered slots of function ids. The
 * slots are separate fields, so code that walks them must name each one in turn, and
 * ImportFromBase copies them one by one in order.
 */
using Extensions;
using Types;

public class UnitAbilityMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>名前</summary>
    public string       name                                = default(string);
    /// <summary>説明</summary>
    public string       note                                = default(string);
    /// <summary>機能ID1</summary>
    public int          func1Id                             = default(int);
    /// <summary>機能ID2</summary>
    public int          func2Id                             = default(int);
    /// <summary>機能ID3</summary>
    public int          func3Id                             = default(int);
    /// <summary>機能ID4</summary>
    public int          func4Id                             = default(int);
    /// <summary>機能ID5</summary>
    public int          func5Id                             = default(int);
    /// <summary>機能ID6</summary>
    public int          func6Id                             = default(int);
    /// <summary>機能ID7</summary>
    public int          func7Id                             = default(int);
    /// <summary>機能ID8</summary>
    public int          func8Id                             = default(int);
    /// <summary>機能ID9</summary>
    public int          func9Id                             = default(int);
    /// <summary>機能ID10</summary>
    public int          func10Id                            = default(int);

    public UnitAbilityMasterBaseModel()
    {
    }

    public UnitAbilityMasterBaseModel(UnitAbilityMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A subclass override of this virtual method also runs when the subclass uses the copy
    /// constructor, before that subclass's constructor body.
    /// </summary>
    public virtual void ImportFromBase(UnitAbilityMasterBaseModel model)
    {
        id                              = model.id;
        name                            = model.name;
        note                            = model.note;
        // Unused slots keep whatever the source holds, 0 by default, since every field is
        // initialized with default(int).
        func1Id                         = model.func1Id;
        func2Id                         = model.func2Id;
        func3Id                         = model.func3Id;
        func4Id                         = model.func4Id;
        func5Id                         = model.func5Id;
        func6Id                         = model.func6Id;
        func7Id                         = model.func7Id;
        func8Id                         = model.func8Id;
        func9Id                         = model.func9Id;
        // func10Id is the last slot; an eleventh would need a new field, a new line here and
        // matching reads wherever the slots are used.
        func10Id                        = model.func10Id;
    }
}
