/*
 * Adds Transform extension methods that move localPosition between two points over a set time,
 * each exposed as a UniRx observable. Both public methods wrap the same private coroutine and
 * differ only in the curve they pass: a custom overshoot curve or EaseOutSine. Once subscribed,
 * the coroutine sets the position each frame. It signals completion only if it reaches the end
 * without being cancelled.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

namespace IxvoBexUI
{
	public static class UIExtension
	{
		#region 独自トランスフォーム移動ロジック

		private static float JumpIn(float start, float end, float val)
		{
			// After this line, end holds the distance from start. Below 0.8 the curve runs at
			// 1.375 times speed and reaches 1.1 of the distance at 0.8. After that it falls back
			// to exactly 1.0 at 1. With start 0 and end 10, 0.8 gives 11 and 1.0 gives 10.
			end -= start;
			if (val < 0.8f) return start + (end * val * 1.375f);

			val -= 0.8f;
			return start + end * (1.1f - val * 0.5f);
		}

		#endregion
		#region コルーチン系

		/// <summary>
		/// オブジェクトのジャンプイン開始(0.8で到達点オーバー、その後戻ってくる)
		/// </summary>
		/// <returns></returns>
		public static IObservable<Unit> StartJumpIn(this Transform self, Vector3 startPos, Vector3 endPos, float totalTime)
		{
			return Observable.FromCoroutine<Unit>((observer, cancellationToken) =>
				MoveCoroutine(observer, cancellationToken, self, startPos, endPos, totalTime, JumpIn));
		}
		/// <summary>
		/// 位置操作開始（終了付近で減速する）
		/// </summary>
		/// <returns></returns>
		public static IObservable<Unit> StartMoveOutSine(this Transform self, Vector3 startPos, Vector3 endPos, float totalTime)
		{
			return Observable.FromCoroutine<Unit>((observer, cancellationToken) =>
				MoveCoroutine(observer, cancellationToken, self, startPos, endPos, totalTime, EasingFuncs.EaseOutSine));
		}
		/// <summary>
		/// 位置操作開始
		/// </summary>
		/// <param name="observer"></param>
		/// <param name="cancellationToken"></param>
		/// <param name="transform"></param>
		/// <param name="startPos"></param>
		/// <param name="endPos"></param>
		/// <param name="totalTime"></param>
		/// <param name="easingFunc"></param>
		/// <returns></returns>
		private static IEnumerator MoveCoroutine(IObserver<Unit> observer, CancellationToken cancellationToken,
		                                         Transform transform, Vector3 startPos, Vector3 endPos,
		                                         float totalTime,
		                                         EasingFuncs.EasingFunc easingFunc = null)
		{
			var time = 0f;

			if (easingFunc == null) easingFunc = EasingFuncs.Linear;

			// If totalTime is zero or less, the loop never runs and the object goes straight to
			// the end position.
			while (time < totalTime && !cancellationToken.IsCancellationRequested)
			{
				// The ratio is taken before time advances, so inside the loop it never reaches 1;
				// the step after the loop covers the final frame.
				var val = time / totalTime;
				transform.localPosition = VectorHelper.Lerp(startPos, endPos, val, easingFunc);

				yield return null;

				// Clamping stops time at totalTime, so the ratio cannot pass 1 and the loop ends
				// exactly on time.
				time = Mathf.Min(time + Time.deltaTime, totalTime);
			}

			// A cancelled run leaves without setting the end position or calling OnCompleted, so
			// subscribers never see completion.
			if (cancellationToken.IsCancellationRequested)
				yield break;

			// 終了位置で終わる
			transform.localPosition = VectorHelper.Lerp(startPos, endPos, 1, easingFunc);

			// 完了通知
			observer.OnCompleted();
		}
		#endregion
	}
}
