/*
 * Cycles through a list: every read of Current advances one item and wraps to the first, e.g. a,
 * b, a.
 */
using System.Collections.Generic;
using System.Collections;

public class LoopTargets<T> {
	IList<T> targetList;
	IEnumerator e;

	public LoopTargets(List<T> targets) {
		this.targetList = targets;
		this.e = targetList.GetEnumerator();
	}

	public T Current {
		get {
			if (e.MoveNext()) {
				return (T)e.Current;
			}
			e.Reset();
			e.MoveNext();
			return (T)e.Current;
		}
	}
}
