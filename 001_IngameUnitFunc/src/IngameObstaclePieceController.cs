/*
 * Obstacle piece (side 2, piece type 4) whose stats and sprite come from obstacle master data
 * chosen by ObstacleId and ObstacleLevel. Setup builds a flat sprite view and sets the TrapStealth
 * render flag. Write and Read only pass the TrapPiece to the base class.
 */
using System;
using UnityEngine;

public class IngameObstaclePieceController : IngamePieceController
{
	#region Property
	public override bool IsTagetable
	{
		get { return Obstacle.IsTargetable; }
	}
	
	public int ObstacleId { get; set; }
	public int ObstacleLevel { get; set; }
	
	public override string Name
	{
		get { return Obstacle.name; }
	}
	
	public override string RichName
	{
		//リッチテキスト用
		get
		{
			return String.Format(TextHelper.Get(15035),Name);
		}
	}
	
	/// <summary>
	/// Looked up again from MasterManager on every access, so it follows any later change to
	/// ObstacleId or ObstacleLevel.
	/// </summary>
	public ObstacleMasterModel Obstacle
	{
		get { return SingletonMonoBehaviour<MasterManager>.Instance.GetObstacle(ObstacleId, ObstacleLevel); }
	}
	#endregion
	#region Setup
	public void Setup(int _obstacleId, int _obstacleLevel)
	{
		base.Setup();
		SideId = 2;
		PieceTypeId = 4;

		// Both values must be set first, because every Obstacle lookup below depends on them.
		ObstacleId = _obstacleId;
		ObstacleLevel = _obstacleLevel;

		GridRect = new RectI(0,0, 1, 1);
		AntiWalkLv = Obstacle.AntiWalkLv;

		// An obstacle without HP leaves HpMax, Hp and Dfs as base.Setup left them.
		if (Obstacle.HasHp)
		{
			HpMax = Obstacle.hp;
			Hp = HpMax;
			Dfs = Obstacle.dfs;
		}
		
		IngamePieceViewController viewController = IngamePieceViewController.CreatePieceView();
		viewController.SetSpriteByName(Obstacle.obstacleImage);

		BodyObj = viewController.gameObject;
		BodyObj.SetLayerParams("Ingame", "Ingame", 35);
		BodyObj.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		IngameSceneController.Instance.PutToWorld(BodyObj.transform);
		SetRenderFlag(IngamePieceRenderFlags.TrapStealth, true);
	}
	#endregion
	#region Write / Read
	public void Write(IngameProgress.TrapPiece baseModel)
	{
		base.Write(baseModel);
	}

	public void Read(IngameProgress.TrapPiece baseModel)
	{
		base.Read(baseModel);
	}
	#endregion
}
