// Stand-in for Unity's engine: AndroidJavaObject / AndroidJavaClass. There is no Java VM here: objects
// keep their class name, each call is logged and returns the default value.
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
		public void CallStatic(string methodName, params object[] args) { LogCall("static call", methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { LogCall("static call", methodName, args); return default(T); }
		public T Get<T>(string fieldName) { LogCall("get", fieldName, null); return default(T); }
		public void Set<T>(string fieldName, T val) { LogCall("set", fieldName, new object[] { val }); }
		public T GetStatic<T>(string fieldName) { LogCall("static get", fieldName, null); return default(T); }
		public void SetStatic<T>(string fieldName, T val) { LogCall("static set", fieldName, new object[] { val }); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
