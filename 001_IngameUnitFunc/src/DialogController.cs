/*
 * Base class for dialogs. Subclasses override the empty virtual hooks, and Hide forwards onHide to
 * DialogManager.Instance.Hide.
 */
using System;
using UnityEngine;

public class DialogController : MonoBehaviour
{
	protected virtual void Awake() { }
	// 表示前に呼ばれるコールバック 
	virtual public void OnPreAppear() { }
	virtual public void OnAppear() { }
	virtual public void OnDisappear() { }

	public void Hide(Action onHide)
	{
		DialogManager.Instance.Hide(onHide);
	}

	protected virtual void OnDestroy() { }
}
