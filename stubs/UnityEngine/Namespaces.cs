// Stand-in for Unity's engine: the smaller namespaces the game imports (UnityEngine.Assertions,
// UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.SocialPlatforms).
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	/// <summary>Failed assertions throw AssertionException (raiseExceptions) or log an error.</summary>
	public static class Assert
	{
		public static bool raiseExceptions = true;

		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogError(userMessage == null ? message : message + "\n" + userMessage);
		}
		public static void IsTrue(bool condition) { IsTrue(condition, null); }
		public static void IsTrue(bool condition, string message) { if (!condition) Fail("Value was False", message); }
		public static void IsFalse(bool condition) { IsFalse(condition, null); }
		public static void IsFalse(bool condition, string message) { if (condition) Fail("Value was True", message); }
		public static void IsNull<T>(T value) where T : class { IsNull(value, null); }
		public static void IsNull<T>(T value, string message) where T : class
		{
			if (value is Object o ? o != null : value != null) Fail("Value was not Null", message);
		}
		public static void IsNotNull<T>(T value) where T : class { IsNotNull(value, null); }
		public static void IsNotNull<T>(T value, string message) where T : class
		{
			if (value is Object o ? o == null : value == null) Fail("Value was Null", message);
		}
		public static void AreEqual<T>(T expected, T actual) { AreEqual(expected, actual, null); }
		public static void AreEqual<T>(T expected, T actual, string message)
		{
			if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message);
		}
		public static void AreNotEqual<T>(T expected, T actual) { AreNotEqual(expected, actual, null); }
		public static void AreNotEqual<T>(T expected, T actual, string message)
		{
			if (EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message);
		}
	}
}

namespace UnityEngine.UI
{
	/// <summary>Base of uGUI drawables; holds its colour only.</summary>
	public abstract class Graphic : MonoBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
	}
}

namespace UnityEngine.EventSystems
{
	/// <summary>The uGUI event system; holds the current instance and selection only.</summary>
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		protected virtual void OnEnable() { if (current == null) current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global = 0, FriendsOnly = 1 }
}
