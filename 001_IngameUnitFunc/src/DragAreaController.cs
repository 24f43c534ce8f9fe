/*
 * Turns a press on a tk2d UI item into a dragged 2D position clamped to a margin rect. On press it
 * subscribes to the UI manager's per-input update and records the offset between the current
 * position and the touch's world point, so the position does not jump to the finger. Each update
 * recomputes, clamps and reports the position through OnUpdate. Release or disable unsubscribes
 * again.
 */
using System;
using UnityEngine;

public class DragAreaController : tk2dUIBaseItemControl
{
	private Rect	margine;

	private Vector2 position = Vector2.zero;

	public Vector2 Position
	{
		get { return position; }
		// Setting Position clamps it to the current margin, the same as drag updates.
		set	{ position = GetClampedPosition(value); }
	}

	private Vector2 offset = Vector2.zero;

	void Awake()
	{
		
	}
	
	public void SetMargine(Rect _margine)
	{
		margine	=	_margine;
	}

	void OnEnable()
	{
		if (uiItem)
		{
			uiItem.OnDown += new System.Action(ButtonDown);
			uiItem.OnRelease += new System.Action(ButtonRelease);
		}
	}

	void OnDisable()
	{
		if (uiItem)
		{
			// A freshly created delegate unsubscribes the earlier one because delegates compare
			// equal by target and method.
			uiItem.OnDown -= new System.Action(ButtonDown);
			uiItem.OnRelease -= new System.Action(ButtonRelease);
		}
		
		if( isBtnActive )
		{
			if (tk2dUIManager.Instance__NoCreate != null)
			{
				tk2dUIManager.Instance.OnInputUpdate -= new System.Action(UpdateBtnPosition);
			}
			isBtnActive = false;
		}
	}
	
	Vector2	GetClampedPosition( Vector2 pos )
	{
		return new Vector2(Mathf.Clamp(pos.x, margine.xMin, margine.xMax),
							Mathf.Clamp(pos.y, margine.yMin, margine.yMax));
	}
	
	private bool isBtnActive = false;

	System.Action<Vector2>	chd;
	public event Action<Vector2>	OnUpdate { add { chd += value; } remove { chd -= value; } }

	private void UpdateBtnPosition()
	{
		Vector2	vec = CalculateNewPos();
		position = GetClampedPosition(vec);

		if( chd != null ) chd(position);
	}

	// めんどくさいので２Ｄで作っちゃって
	// https://answers.unity.com/questions/364263/mouse-position-in-2d-space.html
	private Vector2 CalculateNewPos()
	{
		Vector2	touchPos	=	this.uiItem.Touch.position;
		Camera	menuCamera	=	tk2dUIManager.Instance.GetUICameraForControl(this.gameObject);
		// The z distance from the camera puts the converted point on this object's plane.
		Vector3	mousePos	=	menuCamera.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, this.transform.position.z - menuCamera.transform.position.z));		
		Vector2	vec			=	new Vector2(mousePos.x + offset.x, mousePos.y + offset.y);
		return vec;
	}
		
	public void ButtonDown() 
	{
		// isBtnActive stops a second press from subscribing the update twice.
		if( isBtnActive == false )
		{
			tk2dUIManager.Instance.OnInputUpdate += new System.Action(UpdateBtnPosition);
		}
		isBtnActive = true;
		// Offset is cleared first so CalculateNewPos returns the raw touch point; position (5,0)
		// with touch (7,1) gives offset (-2,-1), and a later touch at (8,1) yields (6,0).
		offset = Vector2.zero;
		Vector2 newpos = CalculateNewPos();
		offset = position - newpos;
	}

	public void ButtonRelease() 
	{
		if( isBtnActive )
			tk2dUIManager.Instance.OnInputUpdate -= new System.Action(UpdateBtnPosition);
		isBtnActive = false;
	}
}
