// Stand-in for Unity's engine: Time (simulated, deterministic: 1/60 s a frame), Debug (to the console),
// attributes and the engine exception type.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameDuration = 1f / 60f;
		static double t, unscaled, fixedT;
		internal static bool inFixedStep;

		public static float time { get { return inFixedStep ? (float)fixedT : (float)t; } }
		/// <summary>
		/// Counts simulated frames at 1/60 s each, not wall-clock seconds as in Unity, so it stands
		/// still however long a frame really takes.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static int frameCount { get; private set; }
		/// <summary>
		/// Outside a fixed step this is always 1/60, unlike Unity, which measures each frame and
		/// applies timeScale.
		/// </summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : FrameDuration; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Advance()
		{
			frameCount++;
			t += FrameDuration;
			unscaled += FrameDuration;
		}
		// Fixed steps due in this frame: true while another fixed step (of fixedDeltaTime) fits before time.
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || fixedT + fixedDeltaTime > t + 1e-9) return false;
			fixedT += fixedDeltaTime;
			return true;
		}
		internal static void Reset()
		{
			t = unscaled = fixedT = 0;
			frameCount = 0;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();

		static void Write(string kind, object message)
		{
			lock (gate)
			{
				var text = message == null ? "Null" : message.ToString();
				if (kind == null) Console.WriteLine(text);
				else Console.Error.WriteLine(kind + ": " + text);
			}
		}
		public static void Log(object message) { Write(null, message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
	}

	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }
		public UnityException(string message) : base(message) { }
	}

	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
