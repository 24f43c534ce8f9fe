/*
 * Keeps a spotlight on a unit's group view position: SetUp places and shows it, and Update follows
 * the group each frame while a unit is set.
 */
using UnityEngine;

public class IngameSpotlightController : MonoBehaviour 
{
	public GameObject spotlightObj;
	private IngameUnitPieceController player;
	
	public void SetUp(IngameUnitPieceController _player)
	{
		player = _player;
		spotlightObj.transform.position = player.Group.View.transform.position;
		IsActive = true;
	}
	
	void Update () 
	{
		if (player != null)
			spotlightObj.transform.position = player.Group.View.transform.position;
	}
	
	public bool IsActive
	{
		get { return spotlightObj.activeSelf; }
		set { spotlightObj.SetActive(value);  } 
	}
}
