/*
 * Sets up a blocking piece: after the base Setup it uses type id 4, a single cell and AntiWalkLv
 * 2. It then creates a piece view with a fixed sprite, puts it on the Ingame layer, lays it flat
 * with a 90° X rotation and places it in the scene world.
 */
using UnityEngine;
using UniRx;
using Extensions;

/// <summary>
/// ルームクローザーPiece
/// </summary>
public class IngameRoomCloserPieceController : IngamePieceController
{
    public override void Setup()
    {
        // 親
        base.Setup();
        // 親モデル差異
        PieceTypeId = 4;
        GridRect = new RectI(0, 0, 1, 1);
        AntiWalkLv = 2;
        {
            //仮のアウトプット
            var w = IngamePieceViewController.CreatePieceView();
            w.SetSpriteByName("piece_invincible_rock");
            BodyObj = w.gameObject;
            IngameHelper.SetLayerParams(BodyObj, "Ingame", "Ingame", 35); ;
            BodyObj.transform.rotation = Quaternion.Euler(90, 0, 0);
            IngameSceneController.Instance.PutToWorld(BodyObj.transform);
        }
    }
}
