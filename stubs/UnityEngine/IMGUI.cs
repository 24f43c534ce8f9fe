// Stand-in for Unity's engine: immediate-mode GUI (GUI, GUILayout, GUIStyle, GUISkin, GUIUtility).
// Controls draw nothing; they record what each frame drew in GUIRecorder, and a button returns true in
// the frame after the host or a test pressed it by its label (GUIRecorder.Press).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>What OnGUI drew in the last completed frame, and button presses for the next frame.</summary>
	public static class GUIRecorder
	{
		static List<string> current = new List<string>();
		static List<string> last = new List<string>();
		static readonly List<string> pending = new List<string>();
		static readonly List<string> active = new List<string>();
		static bool inFrame;

		/// <summary>The next frame, the GUI.Button/GUILayout.Button with this label returns true, once.
		/// Labels are compared without leading and trailing white space (a button drawn as "\nGAME START\n" is "GAME START").</summary>
		public static void Press(string label) { lock (pending) pending.Add((label ?? "").Trim()); }

		/// <summary>Entries like "Button:GAME START", "Label:...", "TextField:...", "TextArea:..." drawn in the last completed frame.</summary>
		public static IReadOnlyList<string> LastFrame { get { return last.AsReadOnly(); } }

		internal static void BeginFrame()
		{
			current = new List<string>();
			active.Clear();
			lock (pending) { active.AddRange(pending); pending.Clear(); }
			inFrame = true;
			GUI.matrix = Matrix4x4.identity;
			GUILayout.ResetLayout();
		}
		internal static void EndFrame()
		{
			inFrame = false;
			active.Clear();
			last = current;
		}
		internal static void Reset()
		{
			current = new List<string>();
			last = new List<string>();
			lock (pending) pending.Clear();
			active.Clear();
		}

		internal static void Record(string kind, string text)
		{
			current.Add(kind + ":" + (text ?? "").Trim());
		}
		internal static bool Button(string label)
		{
			Record("Button", label);
			if (!inFrame || !GUI.enabled) return false;
			int i = active.IndexOf((label ?? "").Trim());
			if (i < 0) return false;
			active.RemoveAt(i);
			GUI.changed = true;
			return true;
		}
	}

	public enum FontStyle { Normal = 0, Bold = 1 }
	public enum TextAnchor { UpperLeft = 0 }

	public class GUIStyle
	{
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public static GUIStyle none { get { return new GUIStyle { name = "none" }; } }
		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
		public override string ToString() { return "GUIStyle '" + name + "'"; }
	}

	public sealed class GUISkin : ScriptableObject, IEnumerable
	{
		readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
		static readonly string[] builtIn = { "box", "button", "toggle", "label", "textField", "textArea", "window", "horizontalSlider", "verticalSlider", "scrollView" };

		public GUISkin()
		{
			foreach (var n in builtIn) styles[n.ToLowerInvariant()] = new GUIStyle { name = n };
		}
		public GUIStyle GetStyle(string styleName)
		{
			var key = (styleName ?? "").ToLowerInvariant();
			if (key.Length == 0) return GUIStyle.none;
			if (!styles.TryGetValue(key, out var s)) styles[key] = s = new GUIStyle { name = styleName };
			return s;
		}
		public IEnumerator GetEnumerator() { return new List<GUIStyle>(styles.Values).GetEnumerator(); }
	}

	/// <summary>Layout hints (width, height...); the recorder does not lay out, so none are made here.</summary>
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint)
		{
			var p = new Vector3(pivotPoint.x, pivotPoint.y, 0f);
			GUI.matrix = Matrix4x4.TRS(p, Quaternion.identity, new Vector3(scale.x, scale.y, 1f)) * Matrix4x4.TRS(-p, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static class GUI
	{
		static GUISkin skinValue;
		public static GUISkin skin
		{
			get { return skinValue ?? (skinValue = new GUISkin()); }
			set { skinValue = value; }
		}
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }

		public static void Label(Rect position, string text, GUIStyle style) { GUIRecorder.Record("Label", text); }
		public static bool Button(Rect position, string text) { return GUIRecorder.Button(text); }
	}

	public static class GUILayout
	{
		static int areaDepth;
		internal static void ResetLayout() { areaDepth = 0; }

		public static void Label(string text, params GUILayoutOption[] options) { GUIRecorder.Record("Label", text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUIRecorder.Record("Label", text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUIRecorder.Button(text); }
		public static string TextField(string text, params GUILayoutOption[] options) { GUIRecorder.Record("TextField", text); return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { GUIRecorder.Record("TextArea", text); return text; }

		public static void BeginArea(Rect screenRect) { areaDepth++; }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { areaDepth++; if (!string.IsNullOrEmpty(text)) GUIRecorder.Record("Area", text); }
		public static void EndArea()
		{
			if (areaDepth <= 0) { Debug.LogError("GUILayout.EndArea without BeginArea: GUI groups are not balanced."); return; }
			areaDepth--;
		}
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style) { return scrollPosition; }
		public static void EndScrollView() { }
	}
}
