// Replacement for the UniRx library (UniRx.Triggers.ObservableUpdateTrigger): sends Unit in every Update of
// its GameObject and completes when the GameObject is destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public class ObservableUpdateTrigger : MonoBehaviour
	{
		Subject<Unit> update;

		void Update()
		{
			if (update != null) update.OnNext(Unit.Default);
		}

		void OnDestroy()
		{
			if (update != null) update.OnCompleted();
		}

		public IObservable<Unit> UpdateAsObservable()
		{
			return update ?? (update = new Subject<Unit>());
		}
	}
}
