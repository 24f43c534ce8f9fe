// Stand-in for Unity's engine: AndroidJavaObject / AndroidJavaClass. There is no Java VM here: objects
// keep their class name, each call is logged and returns the default value (a static Java object field
// gives such an object).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string className;

		public AndroidJavaObject(string className, params object[] args)
		{
			this.className = className;
			Debug.Log("AndroidJavaObject: new " + className + "(" + string.Join(", ", args ?? new object[0]) + ") [no Android runtime]");
		}

		void LogCall(string kind, string name, object[] args)
		{
			Debug.Log("AndroidJavaObject: " + kind + " " + className + "." + name + "(" + string.Join(", ", args ?? new object[0]) + ") [no Android runtime]");
		}
		public void Call(string methodName, params object[] args) { LogCall("call", methodName, args); }
		public T Call<T>(string methodName, params object[] args) { LogCall("call", methodName, args); return default(T); }
		public T GetStatic<T>(string fieldName)
		{
			LogCall("static get", fieldName, null);
			// A Java object field (e.g. UnityPlayer.currentActivity) gives an object whose calls are logged too.
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + fieldName) : default(T);
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
