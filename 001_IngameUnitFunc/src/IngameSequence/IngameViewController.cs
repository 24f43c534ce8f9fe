/*
 * Clip is one node in a tree of staged presentation steps. Each Step call first spends any
 * delayCounter. The first call after that marks the clip started, hands every log item to the
 * caller's callback and starts the clip event's coroutine. Later calls advance that coroutine.
 * ValueDiffI and ValueAddDiffI hold before and after integers, and their diff is after minus
 * before.
 */
using System.Collections.Generic;
using UnityEngine;
using tk2dRuntime.TileMap;
using System;
using IngameSequence;

namespace IngameSequence
{
	/// <summary>
	/// コルーチン/演出
	/// </summary>
	public class Clip
	{
		/// <summary>ID.</summary>
		public int id;

		/// <summary>親要素.</summary>
		public Clip parent;

		/// <summary>子要素 リスト.</summary>
		public List<Clip> childs = new List<Clip>();

		/// <summary>ログ リスト.</summary>
		public List<LogItem> logs = new List<LogItem>();

		/// <summary>コルーチン 更新役. .</summary>
		public SingleCoroutineUpdater coroutineUpdater = new SingleCoroutineUpdater();

		/// <summary>イベント.</summary>
		public BaseClipEvent clipEvent = null;

		/// <summary>次のClipを再生するまでの遅延時間.</summary>
		public float childDelaySec = 0;

		/// <summary>処理するまでの待ち時間.</summary>
		public int delayCounter = 0;

		/// <summary>再生済みかどうか.</summary>
		bool isStarted;

		/// <summary>
		/// 更新.
		/// </summary>
		public void Step( Action<LogItem> onPopLogItem )
		{
			//待機中は降りないよ.
			if( 0 < this.delayCounter )
			{
				// Each call while delayCounter is positive only decrements it, so a value of 2
				// uses up two calls before the clip starts.
				this.delayCounter--;
				return;
			}

			//未再生ならイベント開始.
			if( !this.isStarted )
			{
				// The flag is set before the logs are popped, so a later Step never replays the
				// logs or restarts the event.
				this.isStarted = true;

				//ログの表示.
				for( int j = 0; j < this.logs.Count; j++ )
				{
					var clip = this.logs[ j ];
					// pop_log.
					onPopLogItem( clip );
				}

				//イベント実行.
				if( this.clipEvent != null )
				{
					this.coroutineUpdater.StartCoroutine( this.clipEvent.getRoutine() );
				}
				// Returning here means the new coroutine first advances on the next Step call, not
				// on the one that started it.
				return;
			}

			//コルーチンの実行.
			this.coroutineUpdater.UpdateCoroutine();
		}

		/// <summary>再生中かどうか.</summary>
		public bool IsPlaying
		{
			get
			{
				// A clip that has not started counts as playing, so a clip still in its delay is
				// never treated as finished.
				return !this.isStarted || !this.coroutineUpdater.IsEnd;
			}
		}

	}

	/// <summary>
	/// 値変化構造体.
	/// </summary>
	public struct ValueDiffI
	{
		public int before;

		public int after;

		public ValueDiffI( int _before, int _after )
		{
			this.before = _before;
			this.after = _after;
		}

		/// <summary>
		/// before 10 and after 7 give a diff of -3.
		/// </summary>
		public int diff { get { return this.after - this.before; } }

		/// <summary>文字列化/デバッグ用.</summary>
		public override string ToString()
		{
			return string.Format( "diff: {0} -> {1}", this.before, this.after );
		}
	}

	/// <summary>
	/// 値変化構造体.
	/// </summary>
	public struct ValueAddDiffI
	{
		public int add;

		public int before;

		public int after;

		public ValueAddDiffI( int _add, int _before, int _after )
		{
			this.add = _add;
			this.before = _before;
			this.after = _after;
		}

		/// <summary>
		/// add is stored separately and does not enter diff, so add 5, before 10, after 12 still
		/// gives a diff of 2.
		/// </summary>
		public int diff { get { return this.after - this.before; } }

		/// <summary>文字列化/デバッグ用.</summary>
		public override string ToString()
		{
			return string.Format( "add: {0}, diff: {1} -> {2}", this.add, this.before, this.after );
		}
	}
}
