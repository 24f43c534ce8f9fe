/*
 * An overlay that adds nothing to the OverlayController base behaviour.
 */
using UnityEngine;

public class LoadingOverlayController : OverlayController
{
	
}
