using System;

/// <summary>
/// Small shared helpers: calling callbacks that may be null, disposing, and the delegates and pair
/// type the code names through Util.
/// </summary>
public static class Util
{
	public delegate void Action<T1, T2, T3, T4, T5>(T1 a1, T2 a2, T3 a3, T4 a4, T5 a5);
	public delegate void Action<T1, T2, T3, T4, T5, T6, T7>(T1 a1, T2 a2, T3 a3, T4 a4, T5 a5, T6 a6, T7 a7);

	/// <summary>A mutable pair of two values of one type.</summary>
	public class Pair<T>
	{
		public T x;
		public T y;

		public Pair(T x, T y)
		{
			this.x = x;
			this.y = y;
		}

		public void Set(T x, T y)
		{
			this.x = x;
			this.y = y;
		}
	}

	/// <summary>Calls the callback unless it is null.</summary>
	public static void Invoke(System.Action action)
	{
		if (action != null)
		{
			action();
		}
	}

	public static void Invoke<T>(System.Action<T> action, T arg)
	{
		if (action != null)
		{
			action(arg);
		}
	}

	public static void Invoke<T1, T2>(System.Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
		{
			action(arg1, arg2);
		}
	}

	public static void DoNothing<T>(T _)
	{
	}

	/// <summary>Disposes unless null.</summary>
	public static void Dispose(IDisposable disposable)
	{
		if (disposable != null)
		{
			disposable.Dispose();
		}
	}

	/// <summary>A null of the type, for a variable that starts empty.</summary>
	public static T NullOf<T>() where T : class
	{
		return null;
	}
}
