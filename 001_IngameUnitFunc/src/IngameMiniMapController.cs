/*
 * Draws a 127 by 127 minimap centred on the player and reveals the stage room by room. SetupFloor
 * clears the tiles and the reveal table, so it must run after Setup and before
 * SetPlayerGridPosition. That method opens the current room plus a one-cell border and the
 * player's cell, then copies open stage tiles into the window. It draws visible pieces relative to
 * the player and marks the centre. Update toggles the player and rescue tiles every half second so
 * they blink.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class IngameMiniMapController : MonoBehaviour
{
	private const int MiniMapTileIdTransparant = -1;
	private const int MiniMapTileIdFloor = 0;
	private const int MiniMapTileIdRiver = 1;
	private const int MiniMapTileIdPlayer = 2;
	private const int MiniMapTileIdTreasure = 3;
	private const int MiniMapTileIdTrap = 4;
	private const int MiniMapTileIdEnemy = 5;
	private const int MiniMapTileIdStairs = 6;
	private const int MiniMapTileIdRescue = 7;
	private const int MiniMapTileIdObstacle = 8;

	/// <summary>
	/// Window size; the centre cell is 63 (127 &gt;&gt; 1).
	/// </summary>
	private const int Width = 127;
	private const int Height = 127;

	[SerializeField]
	tk2dTileMap tileMap;

	private IngameSceneController scene;
	private Vector2 gridPosPrev;
	/// <summary>
	/// Indexed [y, x] and sized to the stage's height and width.
	/// </summary>
	private bool[,] isOpenTable;	// ミニマップ表示で開示されているグリッド位置を保持するテーブル
	/// <summary>
	/// Ensures each room is opened only once per floor.
	/// </summary>
	private List<int> markedRoomIds = new List<int>(); // 配置済みの部屋ID
	private List<IngamePieceController> rescuePieces = new List<IngamePieceController>();

	//	内部処理

	private void SetMiniMapTile(int x, int y, int tileId)
	{
		// Translates ids into tile map indices: 1, 4 and 5 become 0, 2 becomes 6, 3 becomes 1, and
		// anything else, including -1, becomes the empty tile -1.
		if (tileId == 1)
		{
			tileMap.SetTile(x, y, 0, 0);
		}
		else if (tileId == 2)
		{
			tileMap.SetTile(x, y, 0, 6);
		}
		else if (tileId == 3)
		{
			tileMap.SetTile(x, y, 0, 1);
		}
		else if (tileId == 4)
		{
			tileMap.SetTile(x, y, 0, 0);
		}
		else if (tileId == 5)
		{
			tileMap.SetTile(x, y, 0, 0);
		}
		else
		{
			tileMap.SetTile(x, y, 0, -1);
		}
	}

	//	外部公開

	//	初期化

	public void Setup(IngameSceneController _scene)
	{
		scene = _scene;
		IsRender = true;
	}

	/// <summary>
	/// 自分のマップのセットアップを行います
	/// </summary>
	public void SetupFloor()
	{
		var tileImage = scene.stage.tileMap.baseTileMapData;

		int width = tileImage.width;
		int height = tileImage.height;

		for(int i = 0; i < height; i++)
		{
			for(int j = 0; j < width; j++)
			{
				SetMiniMapTile(j, i, MiniMapTileIdTransparant);
			}
		}

		tileMap.Build();

		gridPosPrev = new Vector2(-1, -1);
		markedRoomIds.Clear();
		// A new table discards every cell revealed on the previous floor.
		isOpenTable = new bool[tileImage.height, tileImage.width];
	}

	/// <summary>
	/// 自分のマップを描画します
	/// </summary>
	public bool IsRender
	{
		set
		{
			tileMap.gameObject.SetActive(value);
		}
		get
		{
			return tileMap.gameObject.activeSelf;
		}
	}

	public void SetPlayerGridPosition(Vector2I gridPos)
	{
		var tileImage = scene.stage.tileMap.baseTileMapData;

		int width = tileImage.width;
		int height = tileImage.height;

		int sideX = gridPos.x;
		int sideY = gridPos.y;

		// 部屋単位で開放処理を行う

		var roomSheet = scene.stage.roomSheet;
		var room = roomSheet.GetOr(ref gridPos, null);
		int roomId = IngameUnitHelper.GetRoomId(gridPos);

		// Opens the room's inside rect extended by one cell on each side, clipped to the table.
		// For example, x = 5 and xMax = 9 open columns 4 through 9.
		if(room != null && (markedRoomIds.Contains(room.roomId) == false))
		{
			markedRoomIds.Add(room.roomId);

			// 部屋自体が移動経路の先にいある場合は部屋を開放する

			for(int i = room.insideGridRect.y - 1, l = room.insideGridRect.yMax + 1; i < l; i++)
			{
				for(int j = room.insideGridRect.x - 1, k = room.insideGridRect.xMax + 1; j < k; j++)
				{
					if (i < 0 || isOpenTable.GetLength(0) <= i || j < 0 || isOpenTable.GetLength(1) <= j)
					{
						continue;
					}

					isOpenTable[i, j] = true;
				}
			}
		}

		// 自身の位置を開放状態に書き加える
		if(gridPos.y.IsInRange0ToUnderN(isOpenTable.GetLength(0)) && gridPos.x.IsInRange0ToUnderN(isOpenTable.GetLength(1)))
		{
			isOpenTable[sideY, sideX] = true;
		}

		////////////// ミニマップを更新する

		for (int ny = 0; ny < Height; ny++)
		{
			// Window row ny shows stage row sideY + ny - 63. For example, with the player at y =
			// 10, ny = 0 maps to -53 and is drawn empty.
			int sy = (sideY + ny) - (Height >> 1);

			for (int nx = 0; nx < Width; nx++)
			{
				if (sy < 0 || height <= sy)
				{
					tileMap.SetTile(nx, ny, 0, -1);
					continue;
				}

				int sx = (sideX + nx) - (Width >> 1);

				if (sx < 0 || width <= sx)
				{
					tileMap.SetTile(nx, ny, 0, -1);
					continue;
				}

				// Unrevealed cells stay empty; revealed cells show the translated stage tile.
				if (isOpenTable[sy, sx] == false)
				{
					tileMap.SetTile(nx, ny, 0, -1);
				}
				else
				{
					SetMiniMapTile(nx, ny, tileImage.GetTileIdFast(sx, sy));
				}
			}
		}

		Vector2I scale = new Vector2I(width, height);

		// Pieces are drawn after the terrain and the player mark after the pieces, so later tiles
		// overwrite earlier ones at the same cell.
		DrawPieces();

		// 注視点位置にプレイヤーマークをつける。

		tileMap.SetTile(Width >> 1, Height >> 1, 0, 2);

		tileMap.Build();
	}

	private void DrawPieces()
	{
		rescuePieces.Clear();

		foreach(var piece in scene.unitManager.pieces.Values)
		{
			if(CanDrawPiece(piece) == false)
			{
				continue;
			}

			int tileId = GetPieceTileId(piece);

			if(tileId == MiniMapTileIdRescue)
			{
				rescuePieces.Add(piece);
			}

			Vector2I computedPosition = piece.GridRect.position - scene.unitManager.ownUnit.GridRect.position;

			// Piece ids are written directly as tile indices, offset from the window centre by the
			// piece's position relative to the player.
			tileMap.SetTile((Width >> 1) + computedPosition.x, (Height >> 1) + computedPosition.y, 0, tileId);
		}
	}

	private bool CanDrawPiece(IngamePieceController piece)
	{
		// Dead pieces are never drawn.
		if(scene.rule.deadPieceIds.Contains(piece.StagePieceId))
		{
			return false;
		}

		if(piece is IngameUnitPieceController)
		{
			var enemy = piece.AsUnit;

			if(enemy.IsPlayerSide)
			{
				return false;
			}

			// Player-side units are hidden, and unspawned enemies are hidden unless the config
			// allows them.
			if(enemy.IsSpawned == false && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isEnemyEggVisibleInMinimap == false)
			{
				return false;
			}
		}

		bool canStealth = false;

		if(piece is IngameTrapPieceController)
		{
			var trap = piece.AsTrap;

			if(trap.IsRender == false)
			{
				return false;
			}

			// Stealth traps stay hidden until they have fired at least once.
			if(trap.stealthType != StealthType.None && trap.FiredCount <= 0)
			{
				return false;
			}
		}

		// Treasures and graves are drawn even in unrevealed cells; canStealth stays false, so
		// every other piece needs a revealed cell.
		bool graveFlag = ((piece is IngameTreasurePieceController) || (piece is IngameGravePieceController)) ? true : canStealth;

		if(InOpenRoom(piece) == false && graveFlag == false)
		{
			return false;
		}

		return true;
	}

	private bool InOpenRoom(IngamePieceController piece)
	{
		var tileImage = scene.stage.tileMap.baseTileMapData;

		if(piece.GridRect.position.y < tileImage.height && piece.GridRect.position.x < tileImage.width)
		{
			if(isOpenTable[piece.GridRect.position.y, piece.GridRect.position.x] == true)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Units and mimic-revealed treasures show as enemies, graves as rescue and unmatched types as
	/// floor.
	/// </summary>
	private int GetPieceTileId(IngamePieceController piece)
	{
		if(piece is IngameUnitPieceController)
		{
			return MiniMapTileIdEnemy;
		}
		else if(piece is IngameTrapPieceController)
		{
			return MiniMapTileIdTrap;
		}
		else if(piece is IngameObstaclePieceController)
		{
			return MiniMapTileIdObstacle;
		}
		else if(piece is IngameTreasurePieceController)
		{
			var treasure = piece as IngameTreasurePieceController;

			if(treasure.IsShowMimic)
			{
				return MiniMapTileIdEnemy;
			}

			return MiniMapTileIdTreasure;
		}
		else if(piece is IngameGravePieceController)
		{
			return MiniMapTileIdRescue;
		}

		return MiniMapTileIdFloor;
	}

	private float time;
	void Update()
	{
		time += Time.deltaTime;

		// Every half second the player tile alternates with floor, and each rescue tile alternates
		// with floor or, outside revealed cells, with the transparent id.
		if (time >= 0.5f)
		{
			var ownUnit = scene.unitManager.ownUnit;
			FlashingPiece(ownUnit, MiniMapTileIdFloor, MiniMapTileIdPlayer);

			foreach (var rescue in rescuePieces)
			{
				int fromId = -1; // 透明

				if(InOpenRoom(rescue))
				{
					fromId = MiniMapTileIdFloor;
				}

				FlashingPiece(rescue, fromId, MiniMapTileIdRescue);
			}

			tileMap.Build();
			time = 0.0f;
		}

	}

	/// <summary>
	/// If the cell holds beforeId it switches to afterId, otherwise to beforeId, so any other
	/// content is first reset and then alternates.
	/// </summary>
	private void FlashingPiece(IngamePieceController piece, int beforeId, int afterId)
	{
		var computedPosition = piece.GridRect.position - scene.unitManager.ownUnit.GridRect.position;
		var pos = new Vector2I((Width >> 1) + computedPosition.x, (Height >> 1) + computedPosition.y);
		int currentId = tileMap.GetTile(pos.x, pos.y, MiniMapTileIdFloor);

		if(currentId == beforeId)
		{
			tileMap.SetTile(pos.x, pos.y, 0, afterId);
		}
		else
		{
			tileMap.SetTile(pos.x, pos.y, 0, beforeId);
		}
	}
}
