/*
 * Holds one tutorial step row, a prefab name, two message texts and the id of a story step, copied
 * field by field through ImportFromBase.
 */
using Extensions;
using Types;

public class TutorialStepMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>PrefabName</summary>
    public string       prefabName                          = default(string);
    /// <summary>メッセージ内容1</summary>
    public string       text1                               = default(string);
    /// <summary>メッセージ内容2</summary>
    public string       text2                               = default(string);
    /// <summary>ストーリーステップid</summary>
    public int          storyId                             = default(int);

    public TutorialStepMasterBaseModel()
    {
    }

    public TutorialStepMasterBaseModel(TutorialStepMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// Copies all five fields; the three strings end up shared with model, and null strings stay
    /// null.
    /// </summary>
    public virtual void ImportFromBase(TutorialStepMasterBaseModel model)
    {
        id                              = model.id;
        prefabName                      = model.prefabName;
        text1                           = model.text1;
        text2                           = model.text2;
        // storyId is copied as an id only; no story row is resolved here.
        storyId                         = model.storyId;
    }
}
