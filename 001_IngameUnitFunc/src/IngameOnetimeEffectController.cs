/*
 * Each physics step, once the serialized Animation stops, hides this GameObject and invokes OnEnd.
 */
using System;
using UnityEngine;

public class IngameOnetimeEffectController : MonoBehaviour
{
	public Action OnEnd;

	[SerializeField]
	private Animation anim;

	private void FixedUpdate()
	{
		if( !this.anim.isPlaying )
		{
			base.gameObject.SetActive( false );
			if( this.OnEnd != null )
			{
				this.OnEnd();
			}
		}
	}
}
