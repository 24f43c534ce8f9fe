// Replacement for the UniRx library (UniRx.Triggers.ObservableTriggerExtensions): the per-GameObject streams.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
	public static class ObservableTriggerExtensions
	{
		/// <summary>Unit in every Update of the GameObject, until it is destroyed.</summary>
		public static IObservable<Unit> UpdateAsObservable(this GameObject gameObject)
		{
			if (gameObject == null) return Observable.Empty<Unit>();
			var trigger = gameObject.GetComponent<ObservableUpdateTrigger>();
			if (trigger == null) trigger = gameObject.AddComponent<ObservableUpdateTrigger>();
			return trigger.UpdateAsObservable();
		}
	}
}
