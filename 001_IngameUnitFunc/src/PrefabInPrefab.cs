using UnityEngine;

/// <summary>
/// Places an instance of another prefab under this object, so that a prefab can hold a prefab.
/// The instance is made in Awake, or on the first GetComponentFromChild if that comes first.
/// </summary>
public class PrefabInPrefab : MonoBehaviour
{
	[SerializeField]
	private GameObject prefab;

	private GameObject child;

	public GameObject Child
	{
		get
		{
			if (child == null && prefab != null)
			{
				child = (GameObject)Instantiate(prefab);
				child.name = prefab.name;
				child.transform.parent = transform;
				child.transform.localPosition = Vector3.zero;
				child.transform.localRotation = Quaternion.identity;
				child.transform.localScale = Vector3.one;
				child.layer = gameObject.layer;
			}
			return child;
		}
	}

	void Awake()
	{
		var _ = Child;
	}

	/// <summary>
	/// The component on the placed instance or below it; null when there is none.
	/// </summary>
	public T GetComponentFromChild<T>() where T : Component
	{
		var obj = Child;
		if (obj == null)
		{
			return gameObject.GetComponentInChildren<T>(true);
		}
		var component = obj.GetComponent<T>();
		return component != null ? component : obj.GetComponentInChildren<T>(true);
	}

	public void GetComponentFromChild<T>(out T component) where T : Component
	{
		component = GetComponentFromChild<T>();
	}
}
