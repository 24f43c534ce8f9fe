/*
 * Keeps a stack of back-button callbacks and runs only the top one on click, doing nothing when
 * the stack is empty. Each screen pushes its callback on entry and pops it on leaving; pushing
 * with blink set makes Update pulse the sprite.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BackButtonOverlayController : OverlayController
{
	public GameObject buttonObj;
	private tk2dSprite buttonSprite;
	private UITouchController button;

	private bool isBlink = false;
	private float counter = 0;

	private Stack<Action> whenBackStack = new Stack<Action>();
	
	private void Awake()
	{
		buttonSprite = GameObjectHelper.GetComponent<tk2dSprite>(buttonObj);
		button = GameObjectHelper.GetComponent<UITouchController>(buttonObj);
		button.onClick += OnClick;
	}
	
	private void Update()
	{
		if (isBlink) {
			counter += Time.deltaTime;
			// Brightness goes from 1.0 down to 0.8 and back once per second, starting bright
			// because each push resets counter to 0.
			float col = 0.9f + Mathf.Cos(counter * Mathf.PI * 2) * 0.1f;
			buttonSprite.color = new Color(col, col, col);
		} else {
			buttonSprite.color = Color.white;
		}
	}
	
	public void PushBackEvent(Action whenBack, bool blink = false)
	{
		isBlink = blink;
		counter = 0;
		
		whenBackStack.Push(whenBack);
	}
	
	public void PopBackEvent()
	{
		isBlink = false;
		
		whenBackStack.Pop();
	}
	
	private void OnClick()
	{
		if (whenBackStack.Count == 0) return;
		
		var whenBack = whenBackStack.Peek();
		if (whenBack != null) whenBack();
	}
}
