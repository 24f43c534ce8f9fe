using UnityEngine;

/// <summary>
/// Base of an object that one owner holds (GameRuleManager holds ConfigModel, EffectManager, ...):
/// Instance asks the owner in the scene for it, null while no owner is alive.
/// </summary>
public class SubInstanceOf<TOwner, T>
	where TOwner : Object, OwnerInstanceOf<T>
	where T : class
{
	static TOwner owner;

	public static T Instance
	{
		get
		{
			if (owner == null)
			{
				owner = Object.FindObjectOfType<TOwner>();
				if (owner == null)
				{
					return null;
				}
			}
			T t;
			owner.GetInstance(out t);
			return t;
		}
	}
}
