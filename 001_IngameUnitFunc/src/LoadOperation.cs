/// <summary>
/// セーブデータ読み込みオペレーション
/// </summary>
public class LoadOperation : OperationBase
{
    #region implement OperationBase
    /// <summary>
    /// Runs the SaveManager load synchronously, then calls Finish to notify whenFinish listeners;
    /// Fail is never reached.
    /// </summary>
    public override void Execute()
    {
        SingletonMonoBehaviour<SaveManager>.Instance.Load();
        this.Finish();
    }
    #endregion // implement OperationBase
}
