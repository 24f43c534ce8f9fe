/*
 * Shows queued text messages in one popup window. AddMessage enqueues a message and, if nothing is
 * showing, dequeues it and starts the ShowMessageAction coroutine by name. The coroutine scales
 * the window in over 0.2 seconds, then swaps in the next queued message every 2 seconds. Once the
 * queue is empty, it calls Clear to hide the window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngamePopupController : MonoBehaviour
{
	[SerializeField]
	private GameObject windowObj;

	[SerializeField]
	private GameObject textObj;

	private tk2dTextMesh text;

	private bool showing;

	private float counter;

	private Queue<string> messages = new Queue<string>();

	private void Awake()
	{
		this.text = GameObjectHelper.GetComponent<tk2dTextMesh>( this.textObj );
		this.windowObj.SetActive( false );
	}

	public void Clear()
	{
		this.messages.Clear();
		tk2dHelper.SetText( this.text, string.Empty );
		this.showing = false;
		this.windowObj.SetActive( false );
		// The coroutine was started by its string name, and only a name-based StopCoroutine can
		// stop it.
		base.StopCoroutine( "ShowMessageAction" );
	}

	public void AddMessage( string msg )
	{
		if( string.IsNullOrEmpty( msg ) )
		{
			return;
		}
		this.messages.Enqueue( msg );
		// Messages that arrive while one is showing only wait in the queue. The running coroutine
		// picks them up at its next 2-second tick.
		if( !this.showing )
		{
			this.ShowMessage();
		}
	}

	private void ShowMessage()
	{
		base.StopCoroutine( "ShowMessageAction" );
		this.windowObj.SetActive( true );
		string text = this.messages.Dequeue();
		tk2dHelper.SetText( this.text, text );
		this.windowObj.transform.localScale = Vector3.zero;
		this.counter = 0f;
		base.StartCoroutine( "ShowMessageAction" );
	}

	private IEnumerator ShowMessageAction()
	{
		// StartCoroutine runs this up to the first yield synchronously, so showing is already true
		// when ShowMessage returns.
		this.showing = true;
		float show_time = 0.2f;
		while( this.counter < show_time )
		{
			this.windowObj.transform.localScale = VectorHelper.Lerp( Vector3.zero, Vector3.one, this.counter / show_time, EasingFuncs.EaseOutSine );
			yield return null;
			this.counter += Time.deltaTime;
		}
		this.windowObj.transform.localScale = Vector3.one;
		for( ;; )
		{
			yield return new WaitForSeconds( 2f );
			if( this.messages.Count == 0 )
			{
				break;
			}
			string msg = this.messages.Dequeue();
			tk2dHelper.SetText( this.text, msg );
		}
		this.Clear();
		yield break;
	}
}
