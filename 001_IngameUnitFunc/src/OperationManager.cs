using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes operations and runs the queued ones one at a time. A failed operation is kept aside, so
/// ResumeOperation can run it again (the player's retry); Clear drops the queue.
/// </summary>
public class OperationManager : SingletonMonoBehaviour<OperationManager>
{
	class Entry
	{
		public OperationBase operation;
		public Action<OperationBase> whenSuccess;
	}

	readonly Queue<Entry> queue = new Queue<Entry>();
	Entry running;
	Entry failed;
	Action onComplete;
	Action<Types.ResponseCode, OperationBase> onFailed;

	/// <summary>
	/// A new operation on its own GameObject under this manager. It is not queued.
	/// </summary>
	public T GetOperation<T>() where T : OperationBase
	{
		var obj = new GameObject(typeof(T).Name);
		obj.transform.parent = transform;
		return obj.AddComponent<T>();
	}

	/// <summary>
	/// Queues the operation; whenSuccess gets it when it finishes.
	/// </summary>
	public void AddOperation<T>(T operation, Action<T> whenSuccess) where T : OperationBase
	{
		// A new request gives up the retry of the one that failed before.
		DropFailed();
		operation.whenFinish += OnFinish;
		operation.whenFailed += OnFailed;
		queue.Enqueue(new Entry
		{
			operation = operation,
			whenSuccess = op =>
			{
				if (whenSuccess != null)
				{
					whenSuccess((T)op);
				}
			},
		});
	}

	/// <summary>
	/// Runs the queue; onComplete follows the last success, onFailed the first failure.
	/// </summary>
	public void StartOperation(Action onComplete, Action<Types.ResponseCode, OperationBase> onFailed)
	{
		this.onComplete = onComplete;
		this.onFailed = onFailed;
		Next();
	}

	/// <summary>
	/// Runs the failed operation again, then the rest of the queue, with the callbacks of the last
	/// StartOperation.
	/// </summary>
	public void ResumeOperation()
	{
		if (failed != null)
		{
			var rest = queue.ToArray();
			queue.Clear();
			queue.Enqueue(failed);
			foreach (var e in rest)
			{
				queue.Enqueue(e);
			}
			failed = null;
		}
		Next();
	}

	/// <summary>
	/// Drops every queued operation. A failed one stays for ResumeOperation until the next
	/// AddOperation.
	/// </summary>
	public void Clear()
	{
		foreach (var e in queue)
		{
			Destroy(e.operation.gameObject);
		}
		queue.Clear();
		if (running != null && running != failed)
		{
			Destroy(running.operation.gameObject);
		}
		running = null;
	}

	void Next()
	{
		if (running != null)
		{
			return;
		}
		if (queue.Count == 0)
		{
			var complete = onComplete;
			onComplete = null;
			onFailed = null;
			Util.Invoke(complete);
			return;
		}
		running = queue.Peek();
		running.operation.OnSetup();
		running.operation.Execute();
	}

	void OnFinish(OperationBase operation)
	{
		if (running == null || running.operation != operation)
		{
			return;
		}
		var entry = queue.Dequeue();
		running = null;
		entry.whenSuccess(operation);
		Destroy(operation.gameObject);
		Next();
	}

	void OnFailed(OperationBase operation, Types.ResponseCode code)
	{
		if (running == null || running.operation != operation)
		{
			return;
		}
		DropFailed();
		failed = queue.Dequeue();
		running = null;
		var handler = onFailed;
		if (handler != null)
		{
			handler(code, operation);
		}
	}

	void DropFailed()
	{
		if (failed != null)
		{
			Destroy(failed.operation.gameObject);
			failed = null;
		}
	}
}
