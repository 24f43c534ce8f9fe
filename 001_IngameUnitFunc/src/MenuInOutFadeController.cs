/*
 * Runs menu enter and leave fades with the UIFadeController on the same object. Awake caches the
 * fade, so the first OnActivated normally finds it set and starts the fade-in. OnDeactivated
 * starts the fade-out and relies on the fade already being cached.
 */
using UnityEngine;

[RequireComponent(typeof(UIFadeController))]
public class MenuInOutFadeController : MenuInOutBaseController
{
	private UIFadeController fade;

    private void Awake()
    {
	    // If the fade is still null, this call only caches it and starts no fade-in.
	    if (this.fade == null)
	    {
            this.fade = GameObjectHelper.GetComponent<UIFadeController>(this.gameObject);
	    }
        else
        {
            this.fade.StartFadein(Constants.MenuInDuration, null, 0);
        }
    }

	public override void OnActivated()
	{
		if (this.fade == null)
		{
			this.fade = GameObjectHelper.GetComponent<UIFadeController>(this.gameObject);
		}
		else
        {
			this.fade.StartFadein(Constants.MenuInDuration, null, 0);
        }
	}

	public override void OnDeactivated()
	{
        this.fade.StartFadeout(Constants.MenuOutDuration, null, 0);
	}
}
