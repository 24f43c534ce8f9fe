/*
 * Grave piece that fills one grid cell with walk-blocking level 0. It is shown as a sprite view
 * and placed in the ingame world.
 */
using UnityEngine;
public class IngameGravePieceController : IngamePieceController
{
	#region Setup
	public override void Setup()
	{
		base.Setup();

		PieceTypeId = 2;
		GridRect = new RectI(0,0, 1, 1);
		AntiWalkLv = 0;

		IngamePieceViewController viewController = IngamePieceViewController.CreatePieceView();
		viewController.SetSpriteByName("piece_grave");

		BodyObj = viewController.gameObject;
		BodyObj.SetLayerParams("Ingame", "Ingame", 35);
		// The 90° X rotation lays the sprite flat on the world's X/Z ground plane.
		BodyObj.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		IngameSceneController.Instance.PutToWorld(BodyObj.transform);
	}
	#endregion
}
