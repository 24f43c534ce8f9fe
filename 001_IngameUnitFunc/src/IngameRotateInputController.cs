/*
 * Shows arrow buttons that turn the player's own unit to a fixed direction. Setup hides the anchor
 * and wires arrow i to direction id dirIds[i]. A click is ignored unless the anchor is active;
 * otherwise it sets the unit's grid direction and records that a turn happened in IsWorked.
 */
using UnityEngine;

public class IngameRotateInputController : MonoBehaviour
{
	[SerializeField]
	private GameObject anchor;

	[SerializeField]
	private GameObject[] arrowObjs;

	private int[] dirIds;

	public bool IsActive
	{
		get
		{
			return this.anchor.activeSelf;
		}
		set
		{
			this.anchor.SetActive( value );
			// Toggling the arrows either way resets IsWorked, so it reports only clicks since the
			// last show or hide.
			this.IsWorked = false;
		}
	}

	public bool IsWorked
	{
		get;
		set;
	}

	public void Setup()
	{
		this.anchor.SetActive( false );
		this.dirIds = new int[4];
		this.dirIds[0] = 1;
		this.dirIds[1] = 3;
		this.dirIds[2] = 5;
		this.dirIds[3] = 7;
		// arrowObjs may hold at most four entries, since dirIds has four slots. The id local is
		// copied inside the loop, so each click handler keeps its own direction.
		for( int i = 0; i < this.arrowObjs.Length; i++ )
		{
			UITouchController componentWithAssert = GameObjectHelper.GetComponentWithAssert<UITouchController>( this.arrowObjs[i] );
			int id = this.dirIds[i];
			componentWithAssert.onClick += delegate
			{
				this.TriggerRotate( id );
			};
			componentWithAssert.SetInputLockSecToShort();
		}
	}

	private void TriggerRotate( int dirId )
	{
		if( !this.IsActive )
		{
			return;
		}
		IngameSceneController instance = IngameSceneController.Instance;
		IngameUnitPieceController ownUnit = instance.unitManager.ownUnit;
		Vector2I xY_By = IngameDir8.GetXY_By( dirId );
		// The grid direction is reassigned and the view synced only when the direction actually
		// changes. IsWorked is set even for a click on the current direction.
		if( ownUnit.GridDir != xY_By )
		{
			ownUnit.GridDir = xY_By;
			ownUnit.Group.View.SyncDir();
		}
		this.IsWorked = true;
	}
}
