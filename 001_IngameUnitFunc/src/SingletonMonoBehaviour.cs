using UnityEngine;

/// <summary>
/// Base of the game's managers: one component of type T, reached through Instance. Instance finds
/// the object already in the scene, or makes one on a new GameObject named after T. Like the
/// scene objects, they go with a level load; Reboot relies on that.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T)FindObjectOfType(typeof(T));
				if (instance == null)
				{
					// AddComponent runs Awake at once, which registers the new component.
					var obj = new GameObject(typeof(T).Name);
					instance = obj.AddComponent<T>();
				}
			}
			return instance;
		}
	}

	protected virtual void Awake()
	{
		if (instance == null)
		{
			instance = (T)this;
		}
		else if (instance != this)
		{
			// A second copy, e.g. from a reloaded init scene, gives way to the first.
			Destroy(this);
		}
	}

	protected virtual void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
}
