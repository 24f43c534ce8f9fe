/*
 * Runs several coroutines side by side, each wrapped in its own SingleCoroutineUpdater.
 * UpdateCoroutine steps each one once and collects finished ones in removeList, removing them only
 * after the loop so the list is not changed while it is iterated. IsEnd holds once none remain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiCoroutineUpdater : ICoroutineUpdater
{
	List<SingleCoroutineUpdater> routines;
	List<SingleCoroutineUpdater> removeList;

	public MultiCoroutineUpdater()
	{
		routines = new List<SingleCoroutineUpdater>();
		removeList = new List<SingleCoroutineUpdater> ();
	}

	public void StartCoroutine(IEnumerator routine)
	{
		var instance = new SingleCoroutineUpdater ();
		instance.StartCoroutine (routine);
		routines.Add (instance);
	}

	public void UpdateCoroutine()
	{
		for (int i = 0; i < routines.Count; i++) {
			var c = routines [i];
			c.UpdateCoroutine ();
			if (c.IsEnd) {
				removeList.Add (c);
			}
		}
		if (0 < removeList.Count) {
			for (int i = 0; i < removeList.Count; i++) {
				routines.Remove (removeList [i]);
			}
			removeList.Clear ();
		}
	}

	public bool IsEnd
	{
		get { return routines.Count <= 0; }
	}
}
