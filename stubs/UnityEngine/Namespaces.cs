// Stand-in for Unity's engine: the smaller namespaces the game imports (UnityEngine.Assertions,
// UnityEngine.UI, UnityEngine.EventSystems, UnityEngine.SocialPlatforms). The game imports Assertions, UI
// and SocialPlatforms but uses none of their types: one empty type each keeps those imports valid.
using System;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception { }
}

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
	/// <summary>The uGUI event system; holds the current instance and selection only.</summary>
	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }
		protected virtual void OnEnable() { if (current == null) current = this; }
		protected virtual void OnDisable() { if (current == this) current = null; }
	}
}

namespace UnityEngine.SocialPlatforms
{
	public enum UserScope { Global = 0, FriendsOnly = 1 }
}
