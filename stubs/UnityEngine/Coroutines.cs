// Stand-in for Unity's engine: Coroutine and the yield instructions (WaitForSeconds, WaitForEndOfFrame,
// WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation) honoured by EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	/// <summary>
	/// Yielding a WaitForFixedUpdate here resumes the routine in the next frame, like yielding
	/// null, because Advance has no case for it, unlike Unity, which resumes it after the next
	/// FixedUpdate.
	/// </summary>
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		bool done;
		public bool isDone { get { return done; } }
		/// <summary>
		/// Progress is only ever 0 or 1 in this stub, unlike Unity, which reports in-between values
		/// while the operation runs.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }

		internal void Complete()
		{
			done = true;
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Coroutine, Async }

		internal readonly MonoBehaviour owner;
		internal readonly string methodName;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool finished;
		internal Wait wait;
		internal int yieldFrame;
		internal float resumeTime;
		internal object waitingOn;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			this.owner = owner;
			this.methodName = methodName;
			stack.Push(routine);
		}

		internal void Stop()
		{
			finished = true;
			owner?.coroutines.Remove(this);
		}

		internal bool Ready()
		{
			switch (wait)
			{
				case Wait.NextFrame: return yieldFrame < Time.frameCount;
				case Wait.Seconds: return Time.time >= resumeTime && yieldFrame < Time.frameCount;
				case Wait.Coroutine: return ((Coroutine)waitingOn).finished;
				case Wait.Async: return ((AsyncOperation)waitingOn).isDone && yieldFrame < Time.frameCount;
				default: return false;
			}
		}

		// Runs the routine until it yields something to wait for, or ends.
		internal void Advance()
		{
			wait = Wait.None;
			waitingOn = null;
			while (!finished)
			{
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (finished) return;
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) { Stop(); return; }
					continue;
				}
				var cur = top.Current;
				yieldFrame = Time.frameCount;
				if (cur is WaitForSeconds ws) { wait = Wait.Seconds; resumeTime = Time.time + ws.seconds; return; }
				if (cur is WaitForEndOfFrame) { wait = Wait.EndOfFrame; return; }
				if (cur is Coroutine co)
				{
					if (co.finished) { wait = Wait.NextFrame; return; }
					wait = Wait.Coroutine; waitingOn = co; return;
				}
				if (cur is AsyncOperation op) { wait = Wait.Async; waitingOn = op; return; }
				if (cur is IEnumerator nested) { stack.Push(nested); continue; }
				wait = Wait.NextFrame;
				return;
			}
		}
	}
}
