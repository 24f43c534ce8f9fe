// Replacement for the UniRx library (UniRx.Triggers.ObservableDestroyTrigger): added to a GameObject by AddTo;
// disposes what was added when the GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableDestroyTrigger : MonoBehaviour
	{
		readonly List<IDisposable> disposeOnDestroy = new List<IDisposable>();
		bool destroyCalled;

		/// <summary>Disposes the disposable when this GameObject is destroyed (at once if it already was).</summary>
		public void AddDisposableOnDestroy(IDisposable disposable)
		{
			if (destroyCalled)
			{
				disposable.Dispose();
				return;
			}
			disposeOnDestroy.Add(disposable);
		}

		void OnDestroy()
		{
			if (destroyCalled) return;
			destroyCalled = true;
			var current = disposeOnDestroy.ToArray();
			disposeOnDestroy.Clear();
			foreach (var d in current) d.Dispose();
		}
	}
}
