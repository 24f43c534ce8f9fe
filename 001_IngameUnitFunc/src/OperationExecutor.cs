/*
 * Runs queued operations one after another. AddOperation creates each operation on its own child
 * object and wires its setup and success callbacks. StartOperation then runs the queue head; when
 * that operation finishes, it is removed and destroyed and the next one starts, until the queue is
 * empty and onComplete runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// オペレーションの実行器.
/// </summary>
public class OperationExecutor : MonoBehaviour {
			Queue<OperationBase> opeQueue = new Queue<OperationBase>();

			public void Clear() {
						foreach (var ope in opeQueue) {
									Destroy(ope.gameObject);
						}
						opeQueue.Clear();
			}

			public Ope AddOperation<Ope>(System.Action<Ope> onSetup = null,
			                             System.Action<Ope> onSuccess = null) where Ope : OperationBase {
						var obj = new GameObject(typeof(Ope).Name);
						var ope = obj.AddComponent<Ope>();
						obj.transform.parent = this.transform;

						ope.whenSetup += delegate(OperationBase op) {
									Util.Invoke(onSetup, ope);
						};
						// This handler is added before StartOperation's handler, so onSuccess runs
						// before the queue advances.
						ope.whenFinish += delegate(OperationBase op) {
									Util.Invoke(onSuccess, ope);
						};

						opeQueue.Enqueue(ope);
						return ope;
			}

			public void StartOperation(Action onComplete = null, Action<OperationBase, Types.ResponseCode> onFailed = null) {
						if (opeQueue.Count == 0) {
									Util.Invoke(onComplete);
									Clear();
									return;
						}

						OperationBase ope = opeQueue.Peek();
						ope.whenFinish += delegate(OperationBase op) {
									OperationBase dequeued_ope = opeQueue.Dequeue();
									Destroy(dequeued_ope.gameObject);
									StartOperation(onComplete, onFailed);
						};
						ope.whenFailed += delegate(OperationBase op, Types.ResponseCode errorCode) {
									// A failure reports the failed operation, then destroys it and
									// every operation still queued.
									Util.Invoke(onFailed, ope, errorCode);
									Clear();
						};

						ope.OnSetup();
						ope.Execute();
			}
}
