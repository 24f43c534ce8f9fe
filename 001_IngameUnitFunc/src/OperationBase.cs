using System;
using UnityEngine;

/// <summary>
/// 全ての操作の基底クラス
/// </summary>
public abstract class OperationBase : MonoBehaviour
{
	/// <summary>
	/// セットアップイベントのリスナ
	/// </summary>
	private Action<OperationBase> whenSetupListeners;
	/// <summary>
	/// セットアップイベント
	/// </summary>
	public event Action<OperationBase> whenSetup
	{
		// Listeners are kept in private fields, so only this base raises them, through Finish,
		// Fail and OnSetup.
		add { whenSetupListeners += value; }
		remove { whenSetupListeners -= value; }
	}
	/// <summary>
	/// 完了イベントのリスナ
	/// </summary>
	private Action<OperationBase> whenFinishListeners;
	/// <summary>
	/// 完了イベント
	/// </summary>
	public event Action<OperationBase> whenFinish
	{
		add { whenFinishListeners += value; }
		remove { whenFinishListeners -= value; }
	}
	/// <summary>
	/// 失敗イベントのリスナ
	/// </summary>
	private Action<OperationBase, Types.ResponseCode> whenFailedListeners;
	/// <summary>
	/// 失敗イベント
	/// </summary>
	public event Action<OperationBase, Types.ResponseCode> whenFailed
	{
		add { whenFailedListeners += value; }
		remove { whenFailedListeners -= value; }
	}

	/// <summary>
	/// 実行
	/// </summary>
	public abstract void Execute();

	/// <summary>
	/// 破棄処理
	/// </summary>
	protected virtual void OnDestroy()
	{
	}

	protected void Finish()
	{
		// With no subscribers the delegate is null, so raising it without this check would throw.
		if (whenFinishListeners != null)
			whenFinishListeners(this);
	}
	protected void Fail(Types.ResponseCode code)
	{
		if (whenFailedListeners != null)
			whenFailedListeners(this, code);
	}
	
	/// <summary>
	/// Public, unlike Finish and Fail, so setup listeners can be fired from outside the operation.
	/// </summary>
	public void OnSetup()
	{
		if (whenSetupListeners != null)
			whenSetupListeners(this);
	}
}
