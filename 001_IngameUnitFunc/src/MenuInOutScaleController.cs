/*
 * Runs menu enter and leave scaling through the ScaleController on the same object, scaling from
 * zero on entry and to zero on exit.
 */
using UnityEngine;

[RequireComponent(typeof(ScaleController))]
public class MenuInOutScaleController : MenuInOutBaseController
{
	private ScaleController cachedScale;
	private ScaleController scale {
		get {
			// ReferenceEquals skips Unity's overloaded null check, so a cached component that was
			// later destroyed is not looked up again.
			if (object.ReferenceEquals(this.cachedScale, null)) {
				this.cachedScale = GameObjectHelper.GetComponentWithAssert<ScaleController>(this.gameObject);
			}
			return this.cachedScale;
		}
	}

	public override void OnActivated()
	{
        this.scale.StartScaleIn(Vector3.zero, Constants.MenuInDuration,null, 0);
	}

	public override void OnDeactivated()
	{
        this.scale.StartScaleOut(Vector3.zero, Constants.MenuOutDuration,null, 0);
	}
}
