// Stand-in for Unity's engine: Time (simulated, deterministic: 1/60 s a frame), Debug (to the console),
// attributes and the engine exception type.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public const float FrameDuration = 1f / 60f;
		static float timeScaleValue = 1f;
		static double t, unscaled, sinceLevel, fixedT;
		internal static bool inFixedStep;

		public static float time { get { return inFixedStep ? (float)fixedT : (float)t; } }
		public static float unscaledTime { get { return (float)unscaled; } }
		public static float realtimeSinceStartup { get { return (float)unscaled; } }
		public static float timeSinceLevelLoad { get { return (float)sinceLevel; } }
		public static int frameCount { get; private set; }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : FrameDuration * timeScaleValue; } }
		public static float unscaledDeltaTime { get { return FrameDuration; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return (float)fixedT; } }
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int captureFramerate { get; set; }
		public static float timeScale
		{
			get { return timeScaleValue; }
			set { timeScaleValue = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			frameCount++;
			double d = (double)FrameDuration * timeScaleValue;
			t += d;
			sinceLevel += d;
			unscaled += FrameDuration;
		}
		// Fixed steps due in this frame: true while another fixed step (of fixedDeltaTime) fits before time.
		internal static bool NextFixedStep()
		{
			if (fixedDeltaTime <= 0f || fixedT + fixedDeltaTime > t + 1e-9) return false;
			fixedT += fixedDeltaTime;
			return true;
		}
		internal static void LevelLoaded() { sinceLevel = 0; }
		internal static void Reset()
		{
			t = unscaled = sinceLevel = fixedT = 0;
			frameCount = 0;
			timeScaleValue = 1f;
			fixedDeltaTime = 0.02f;
			inFixedStep = false;
		}
	}

	public static class Debug
	{
		static readonly object gate = new object();
		public static bool isDebugBuild { get { return true; } }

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
		public static void Log(object message, Object context) { Write(null, message); }
		public static void LogFormat(string format, params object[] args) { Write(null, string.Format(format, args)); }
		public static void LogFormat(Object context, string format, params object[] args) { Write(null, string.Format(format, args)); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogWarningFormat(string format, params object[] args) { Write("Warning", string.Format(format, args)); }
		public static void LogWarningFormat(Object context, string format, params object[] args) { Write("Warning", string.Format(format, args)); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogError(object message, Object context) { Write("Error", message); }
		public static void LogErrorFormat(string format, params object[] args) { Write("Error", string.Format(format, args)); }
		public static void LogErrorFormat(Object context, string format, params object[] args) { Write("Error", string.Format(format, args)); }
		public static void LogException(Exception exception) { Write("Exception", exception); }
		public static void LogException(Exception exception, Object context) { Write("Exception", exception); }
		public static void Assert(bool condition) { if (!condition) Write("Assertion failed", ""); }
		public static void Assert(bool condition, object message) { if (!condition) Write("Assertion failed", message); }
		public static void Assert(bool condition, string message) { if (!condition) Write("Assertion failed", message); }
		public static void AssertFormat(bool condition, string format, params object[] args) { if (!condition) Write("Assertion failed", string.Format(format, args)); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void Break() { }
	}

	public class UnityException : Exception
	{
		public UnityException() : base("A Unity Runtime error occurred!") { }
		public UnityException(string message) : base(message) { }
		public UnityException(string message, Exception innerException) : base(message, innerException) { }
	}

	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }
}
