/// <summary>
/// プログレッシブ付き処理
/// </summary>
public abstract class ProgressiveOperation : OperationBase
{
	/// <summary>
	/// プログレス取得
	/// </summary>
	/// <returns>The progress.</returns>
	public abstract float GetProgress();
}
