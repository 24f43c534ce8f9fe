/*
 * Holds one command row of a theater story script: the story it belongs to, a command id and three
 * parameters, two ints and one string. The copy constructor and ImportFromBase copy all six
 * fields; the string reference is shared, and .NET strings are immutable.
 */
using System;
using Extensions;
using Types;

public class TheaterScriptMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>ストーリーID</summary>
    public int          storyId                             = default(int);
    /// <summary>ストーリーコマンドID</summary>
    public int          cmdId                               = default(int);
    /// <summary>パラメータ1(Int)</summary>
    public int          cmdInt1                             = default(int);
    /// <summary>パラメータ2(Int)</summary>
    public int          cmdInt2                             = default(int);
    /// <summary>パラメータ3(String)</summary>
    public string       cmdStr1                             = default(string);

    public TheaterScriptMasterBaseModel()
    {
    }

    public TheaterScriptMasterBaseModel(TheaterScriptMasterBaseModel model)
    {
        // ImportFromBase is virtual, so a subclass override runs here before the subclass
        // constructor body.
        ImportFromBase(model);
    }

    public virtual void ImportFromBase(TheaterScriptMasterBaseModel model)
    {
        id                              = model.id;
        storyId                         = model.storyId;
        cmdId                           = model.cmdId;
        cmdInt1                         = model.cmdInt1;
        cmdInt2                         = model.cmdInt2;
        cmdStr1                         = model.cmdStr1;
    }
}
