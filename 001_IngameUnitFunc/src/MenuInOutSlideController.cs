/*
 * Slides the UISlideController's object in on activation and out on deactivation, offset along x
 * by stride. The slide is cached in Awake or on the first OnActivated, so OnDeactivated expects
 * one of them to have run.
 */
using UnityEngine;

[RequireComponent(typeof(UISlideController))]
public class MenuInOutSlideController : MenuInOutBaseController
{
        private UISlideController slide;

        [SerializeField]
        private float stride = -700.0f;
        
    private void Awake()
    {
	    if (this.slide == null)
	    {
            this.slide = GameObjectHelper.GetComponent<UISlideController>(this.gameObject);
	    }
    }
  
	public override void OnActivated()
	{
	    if (this.slide == null)
	    {
            this.slide = GameObjectHelper.GetComponent<UISlideController>(this.gameObject);
	    }
        this.slide.StartCutin(new Vector3(stride, 0, 0), Constants.MenuInDuration, null, 0);
	}

	public override void OnDeactivated()
	{
        this.slide.StartCutout(new Vector3(stride, 0, 0), Constants.MenuOutDuration, null, 0);
	}
}
