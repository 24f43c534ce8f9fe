using UnityEngine;

public class EmblemListOperationResultModel : WWWModel
{
    /// <summary>
    /// Same element type that UserModel.LoadEmblems takes.
    /// </summary>
    public PlayerEmblemBaseModel[] playerEmblems;

    // empty(0) or emblem used in the latest mission.
    public int emblemId;

    public EmblemListOperationResultModel()
    {
    }
}
