/*
 * Saves local state through the SaveManager singleton, then calls Finish right away.
 */
using UnityEngine;
using static Constants;

public class SaveOperation : OperationBase
{
    public override void Execute()
    {
        SingletonMonoBehaviour<SaveManager>.Instance.Save();
        this.Finish();
    }
}
