using UnityEngine;

/// <summary>
/// A component that one owner holds (MenuSceneController holds MenuUIManager): Instance asks the owner
/// in the scene for it, null while no owner is alive.
/// </summary>
public class MonoBehaviourSubInstanceOf<TOwner, T> : MonoBehaviour
	where TOwner : Object, OwnerInstanceOf<T>
	where T : class
{
	public static T Instance
	{
		get { return SubInstanceOf<TOwner, T>.Instance; }
	}
}
