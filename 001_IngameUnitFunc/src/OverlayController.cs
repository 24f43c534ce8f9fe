/*
 * Base for overlays: keeps the id it was given and hides itself by passing that id to the overlay
 * manager.
 */
using UnityEngine;

//すべてのOverlayControllerが継承するベースクラス
public class OverlayController : MonoBehaviour
{
	
	protected int id;
	// IDプロパティ
	public int Id {
		get { return id; }
		set { id = value; }
	}
	
	public virtual void OnAppear()
	{
	}
	
	public virtual void OnDisappear()
	{
	}
	
	public void Hide(System.Action whenEnd = null)
	{
		SingletonMonoBehaviour<OverlayManager>.Instance.HideOverlay(Id, whenEnd);
	}
}
