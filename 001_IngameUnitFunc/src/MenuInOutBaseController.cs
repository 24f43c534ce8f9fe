/*
 * Empty enter and leave hooks that the fade, scale and slide controllers override.
 */
using UnityEngine;

public class MenuInOutBaseController : MonoBehaviour
{
	public virtual void OnActivated()
    {
	}

	public virtual void OnDeactivated()
    {
	}
}
