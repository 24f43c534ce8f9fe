using System;

/// <summary>
/// A resource shared by reference count: Acquire loads it on first use and counts a user, Dispose
/// drops one, and the last Dispose releases it.
/// </summary>
public class SharedResource<T> : IDisposable where T : class
{
	readonly Func<T> load;
	readonly Action<T> release;

	/// <summary>The loaded resource, null while not loaded (callers that load it themselves set it).</summary>
	public T resource;

	/// <summary>A name for logs.</summary>
	public string name;

	public int ReferenceCount { get; set; }

	public T Resource { get { return resource; } }

	/// <summary>True while someone holds the resource.</summary>
	public bool CanAcquire { get { return ReferenceCount > 0; } }

	public SharedResource(Func<T> load, Action<T> release)
	{
		this.load = load;
		this.release = release;
	}

	/// <summary>Loads the resource if it is not loaded and counts one more user.</summary>
	public T Acquire()
	{
		if (resource == null && load != null)
		{
			resource = load();
		}
		ReferenceCount += 1;
		return resource;
	}

	/// <summary>Drops one user; the last one releases the resource.</summary>
	public void Dispose()
	{
		if (ReferenceCount <= 0)
		{
			return;
		}
		ReferenceCount -= 1;
		if (ReferenceCount == 0)
		{
			var r = resource;
			resource = null;
			if (r != null && release != null)
			{
				release(r);
			}
		}
	}

	public override string ToString()
	{
		return "SharedResource(" + name + ", refs: " + ReferenceCount + ")";
	}
}
