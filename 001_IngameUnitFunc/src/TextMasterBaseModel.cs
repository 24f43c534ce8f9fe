/*
 * Holds one row of the text master, an id and its string, with copying through ImportFromBase.
 */
using Extensions;
using Types;

public class TextMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>文章</summary>
    public string       text                                = default(string);

    public TextMasterBaseModel()
    {
    }

    public TextMasterBaseModel(TextMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Virtual, so the copy constructor runs a subclass override before the subclass's own
    /// constructor body.
    /// </summary>
    public virtual void ImportFromBase(TextMasterBaseModel model)
    {
        id                              = model.id;
        text                            = model.text;
    }
}
