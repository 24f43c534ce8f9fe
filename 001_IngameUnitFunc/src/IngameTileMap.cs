/*
 * Converts a grid of simple cell kinds into two animated tk2d tile maps, one for floors and walls
 * and one for rivers and bridges, and scrolls a fixed-size window of them under a view point.
 * Setup must run first to create the rich-to-native ID table and the movement matchers.
 * LoadTileMap then instantiates both maps, loads their per-frame sprite collections and fills that
 * table. SetBaseTileImage converts the simple grid into rich IDs (shaped walls, stair or goal,
 * alternate tiles) and then into native sprite IDs. SetViewPoint decides whether the window moved
 * far enough to need a redraw, and Step advances the frame animation and rebuilds any dirty map,
 * copying the window first when needed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// アニメーションするタイルマップ
public partial class IngameTileMap : MonoBehaviour
{
	/// <summary>
	/// Layer index handed to tk2d SetTile; DrawClipImage writes both the floor map and the overlay
	/// map at this same layer.
	/// </summary>
	public const int Layer0 = 0;
	public const int Layer1 = 1;

	/// <summary>
	/// Fallback sprite set names: when no frame collections exist for the tileset's own name,
	/// LoadTileMap0 and LoadTileMap1 retry once with these, and return without loading anything if
	/// these are missing too.
	/// </summary>
	const string DefaultTileMap0_Name = "tile_001";
	const string DefaultTileMap1_Name = "river_tile_001";

	// 毎フレームの生成負担を抑えるため、Unity上でPrefab生成
	[SerializeField]
	tk2dTileMap tileMap0Prefab;
	[SerializeField]
	tk2dTileMap tileMap1Prefab;
	/// <summary>
	/// Floor and wall map, drawing rich IDs 0 to 15; animTileMap1 carries the river and bridge IDs
	/// 100 to 108 and is placed 0.1 units above it by SetViewPoint.
	/// </summary>
	public AnimTileMap animTileMap0 = new AnimTileMap();
	public AnimTileMap animTileMap1 = new AnimTileMap();

	/// <summary>リッチな情報をもつデータをネイティブなタイルIDに逆引きするために利用</summary>
	Dictionary<int, int> richToNativeTileIdMap;

	/// <summary>
	/// 装飾されていない基本的なタイルマップデータ
	/// 将来的にはダンジョンの状態が更新された時にもアップデートされる
	/// </summary>
	public IngameTileImage baseTileMapData;

	/// <summary>Map Collection では装飾用のアルトタイルが独立したタイルマップに割り振られてるので
	/// baseTileMapData を変換して使用する</summary>
	public IngameTileImage tileMapData;

	/// <summary>
	/// tileMapDataと同様に、baseTileMapDataから変換することで得られるタイルマップ
	/// タイルマップは正方形のタイルチップを中心点で連結する構造をしているため、Tilesetデータの検索が出来ない
	/// float値で段差気味のWall上に表示したいチップはタイルが未定義状態になってしまうので、OverlaytileMapDataに分ける
	/// OverlaytileMapDataは、IngameTileMapのLayer1描画時に利用される
	/// </summary>
	public IngameTileImage OverlaytileMapData;
	/// <summary>
	/// Converts between world positions and grid cells; Setup sets it to IngameGridModel.Default,
	/// and SetViewPoint uses its cell size to snap the window.
	/// </summary>
	public IngameGridModel grid;

	/// <summary>
	/// ConvertBaseTileImage reads its AltTiles, so a tileset must be loaded before a base image is
	/// set.
	/// </summary>
	public TilesetMasterModel tileset;

	/// <summary>
	/// Set by SetViewPoint when the window moved to another 8-cell block and by Reflesh;
	/// RefleshIfDirty clears it after copying the window.
	/// </summary>
	bool isNeedDrawClip;
	/// <summary>
	/// Grid cell under the floor map's position at the last redraw, used as the source offset by
	/// DrawClipImage; SetBaseTileImage resets it to (-1000, -1000) so the next SetViewPoint sees a
	/// large move and redraws.
	/// </summary>
	Vector2 prevImgPos;

	// ユーザが編集できるダンジョン情報は基本的に矩形。
	// タイルマップは少し大きいサイズで作成しておきクリップスクロールで挙動を実現する
	int tileNumX { get { return animTileMap0.tileMap.width; } }

	/// <summary>
	/// Both bounds come from the floor map, so IsInside, SetTile and SetOverlayTile treat the
	/// overlay map as having the same size.
	/// </summary>
	int tileNumY { get { return animTileMap0.tileMap.height; } }

	public bool IsInside(int x, int y)
	{
		return 0 <= x && x < tileNumX && 0 <= y && y < tileNumY;
	}

	void OnDestroy()
	{
		// Unload runs while the map references are still set, so the collections are released and
		// detached from the maps before the fields are cleared.
		UnloadTileMap();
		tileset = null;
		animTileMap0 = null;
		animTileMap1 = null;
		tileMap0Prefab = null;
		tileMap1Prefab = null;
		baseTileMapData = null;
		tileMapData = null;
		OverlaytileMapData = null;
	}

	/// <summary>
	/// Releases the previous sprite collections, creates each tile map from its prefab only the
	/// first time, then reloads both sprite sets and the ID table. Setup must have run, because
	/// LoadTileMap0 and LoadTileMap1 write into richToNativeTileIdMap.
	/// </summary>
	public void LoadTileMap(TilesetMasterModel _tileset)
	{
		UnloadTileMap();
		tileset = _tileset;

		if (animTileMap0.tileMap == null)
		{
			animTileMap0.tileMap = GameObjectHelper.Instantiate(tileMap0Prefab);
			animTileMap0.tileMap.transform.parent = this.transform;
			animTileMap0.tileMap.transform.ResetLocal();
			// Rotating 90 degrees about X lays the map on the XZ plane, which is the plane
			// SetViewPoint moves it along.
			animTileMap0.tileMap.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
		}

		if (animTileMap1.tileMap == null)
		{
			animTileMap1.tileMap = GameObjectHelper.Instantiate(tileMap1Prefab);
			animTileMap1.tileMap.transform.parent = this.transform;
			animTileMap1.tileMap.transform.ResetLocal();
			animTileMap1.tileMap.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
		}

		LoadTileMap0(tileset.TilesetName);
		LoadTileMap1(tileset.RiverTilesetName);

		// Native sprite IDs depend on the tileset, so a base image that is already set is
		// converted again against the new table.
		if (baseTileMapData != null)
		{
			SetBaseTileImage(baseTileMapData);
		}
	}

	public void UnloadTileMap()
	{
		animTileMap0.Unload();
		animTileMap1.Unload();
	}

	/// <summary>
	/// Loads frames named &lt;name&gt;_fr_01 up to &lt;name&gt;_fr_07 and stops at the first
	/// missing asset or prefab without a collection; frames 01 and 02 present with 03 missing
	/// yields two entries, and an empty result means the name has no sprites.
	/// </summary>
	static tk2dSpriteCollectionData[] LoadScdList(string tileMapName)
	{
		var scdList = new List<tk2dSpriteCollectionData>();
		for (var i = 1; i < 8; ++i)
		{
			var path
				= string.Format("{0}_fr_{1:D2}", tileMapName, i)
				+ "_SpriteCollection.prefab";
			// Existence is checked first so a missing frame ends the list instead of loading
			// nothing.
			if (!SingletonMonoBehaviour<AssetBundleManager>.Instance.HasResource(path))
			{
				break;
			}

			var prefab = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetOrNull<GameObject>(path);
			var scd = prefab.GetComponentWithAssert<tk2dSpriteCollectionData>();
			if (scd != null)
			{
				scdList.Add(scd);
			}
			else
			{
				break;
			}
		}

		return scdList.ToArray();
	}

	/// <summary>
	/// Sprite IDs are resolved only in frame 01 and stay in the map while Step swaps collections,
	/// so all frames of a set must share sprite IDs.
	/// </summary>
	void LoadTileMap0(string tileMapName)
	{
		var animTileMap = animTileMap0;

		var scdList = LoadScdList(tileMapName);
		if (CollectionHelper.IsEmpty(scdList))
		{
			// The name check ends the recursion: if the default set is empty as well, the map
			// keeps the empty list left by UnloadTileMap and no IDs are written.
			if (tileMapName != DefaultTileMap0_Name)
			{
				LoadTileMap0(DefaultTileMap0_Name);
			}
			return;
		}

		animTileMap.tileMapName = tileMapName;
		animTileMap.scdList = scdList;
		// Restart the animation at frame 01 and force a Build on the next Step.
		animTileMap.currentFrame = 0;
		animTileMap.isDirty = true;

		// Looks up <set>_fr_01_<tile> in frame 01 and returns defaultId when absent; the captured
		// tileMapName is the name that actually loaded, including the fallback.
		Func<string, int, int> convertName2Id
			= (string tileName, int defaultId) => 
			{
				var n = string.Format("{0}_fr_01_{1}", tileMapName, tileName);
				return animTileMap.scdList[0].GetSpriteIdByName(n, defaultId);
			};

		// リッチな情報を利用する側は、ネイティブIDではなくリッチな情報からチップIDを算出して利用している
		// 毎回検索するより、キャッシュして使った方がメリットが大きいのでマップに保存しておく
		foreach (var kv in RichTileId.NameToIdDict)
		{
			var rich_id = kv.Value;
			var tile_name = kv.Key;
			// Only floor-map IDs 0 to 15 belong to this sprite set.
			if (!rich_id.IsInRange(RichTileId.Layer0_Min, RichTileId.Layer0_Max))
			{
				continue;
			}

			// A missing base sprite maps to sprite 0.
			var id = convertName2Id(tile_name, 0);

			// Entries from an earlier tileset are overwritten, not cleared, since the table is
			// only created in Setup.
			richToNativeTileIdMap[rich_id] = id;

			// Alternates _alt_01 to _alt_09 are probed in order and the search stops at the first
			// missing one, detected by getting the base ID back; wall_03 with _alt_01 and _alt_02
			// present adds keys 1003 and 2003, and _alt_03 ends it.
			for (var alt_id = 1; alt_id <= 9; ++alt_id)
			{
				var alt_rich_id = RichTileId.AltRichTileId(rich_id, alt_id);
				var alt_tile_name = string.Format("{0}_alt_{1:D2}", tile_name, alt_id);
				var tile_id = convertName2Id(alt_tile_name, id);
				if (tile_id == id)
				{
					break;
				}
				richToNativeTileIdMap[alt_rich_id] = tile_id;
			}
		}
		// The map starts out drawing frame 01.
		animTileMap.tileMap.Editor__SpriteCollection = animTileMap.scdList[0];
	}

	/// <summary>
	/// Same flow as LoadTileMap0 for the river and bridge set, covering only rich IDs 100 to 108
	/// and without alternates.
	/// </summary>
	void LoadTileMap1(string tileMapName)
	{
		var animTileMap = animTileMap1;
		var scdList = LoadScdList(tileMapName);
		if (CollectionHelper.IsEmpty(scdList))
		{
			if (tileMapName != DefaultTileMap1_Name)
			{
				LoadTileMap1(DefaultTileMap1_Name);
			}
			return;
		}

		animTileMap.tileMapName = tileMapName;
		animTileMap.scdList = scdList;
		animTileMap.currentFrame = 0;
		animTileMap.isDirty = true;

		Func<string, int> convertName2Id
			= (string tileName) => 
			{
				var n = string.Format("{0}_fr_01_{1}", tileMapName, tileName);
				return animTileMap.scdList[0].GetSpriteIdByName(n);
			};

		foreach (var kv in RichTileId.NameToIdDict)
		{
			var rich_id = kv.Value;
			var tile_name = kv.Key;
			if (!rich_id.IsInRange(RichTileId.Layer1_Min, RichTileId.Layer1_Max))
			{
				continue;
			}
			// Overlay and floor IDs share one table; the ranges 0 to 15 and 100 to 108 keep their
			// keys apart.
			richToNativeTileIdMap[rich_id] = convertName2Id(tile_name);
		}
		animTileMap.tileMap.Editor__SpriteCollection = animTileMap.scdList[0];
	}

	/// <summary>
	/// Must run before LoadTileMap: it creates the empty table LoadTileMap fills and builds the
	/// three matchers.
	/// </summary>
	public void Setup()
	{
		richToNativeTileIdMap = new Dictionary<int, int>();
		grid = IngameGridModel.Default;

		SetupTileMatcher();
	}

	public IngameCellMatcher planeTileMatcher { get; private set; }
	public IngameCellMatcher walkableTileMatcher { get; private set; }
	public IngameCellMatcher flyableTileMatcher { get; private set; }

	/// <summary>
	/// Walk level 2 gets the flyable matcher, where only walls block; every other level uses the
	/// walkable one, which blocks walls and rivers.
	/// </summary>
	public IngameCellMatcher GetWalkableTileMatcherByWalkLv(int walkLv)
	{
		switch (walkLv)
		{
		case 2:
			return flyableTileMatcher;
		}
		return walkableTileMatcher;
	}

	void SetupTileMatcher()
	{
		planeTileMatcher = new IngameCellMatcher(IsMatchPlainTile);
		walkableTileMatcher = new IngameCellMatcher(IsMatchWalkableTile);
		flyableTileMatcher = new IngameCellMatcher(IsMatchFlyableTile);
	}

	/// <summary>
	/// Passes only plane, bridge and close-trigger cells; stair, river and wall cells fail.
	/// </summary>
	bool IsMatchPlainTile(ref Vector2I gridPos)
	{
		// The matchers read the simple base grid, so a cell outside it counts as Wall and fails
		// all three tests.
		var simple_tile_id = GetSimpleTileId(ref gridPos);

		switch (simple_tile_id)
		{
		case SimpleTileId.Plane:
		case SimpleTileId.Bridge:
		case SimpleTileId.CloseTrigger:
			return true;
		}
		return false;
	}

	/// <summary>
	/// Everything except wall and river passes, including stair and kinds outside SimpleTileId.
	/// </summary>
	bool IsMatchWalkableTile(ref Vector2I gridPos)
	{
		var simple_tile_id = GetSimpleTileId(ref gridPos);

		switch (simple_tile_id)
		{
		case SimpleTileId.Wall:
		case SimpleTileId.River:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Only walls block, so river cells pass here.
	/// </summary>
	bool IsMatchFlyableTile(ref Vector2I gridPos)
	{
		var simple_tile_id = GetSimpleTileId(ref gridPos);
		switch (simple_tile_id)
		{
		case SimpleTileId.Wall:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Decorated tile IDs used during conversion: 0 to 15 for the floor map, 100 to 108 for the
	/// overlay map, and alternates encoded as base plus 1000 times the alternate number;
	/// ReplaceNativeTileImage turns them into sprite IDs.
	/// </summary>
	static class RichTileId
	{
		// Layer0用
		public const int Plane = 0;
		public const int Wall_01 = 1;
		public const int Wall_02 = 2;
		public const int Wall_03 = 3;
		public const int Wall_04 = 4;
		public const int Wall_05 = 5;
		public const int Wall_06 = 6;
		public const int Wall_07 = 7;
		public const int Wall_08 = 8;
		public const int Wall_09 = 9;
		public const int Wall_10 = 10;
		public const int Wall_11 = 11;
		public const int Wall_12 = 12;
		public const int Wall_13 = 13;
		public const int Stair = 14;
		public const int Goal = 15;
		public const int Layer0_Min = 0;
		public const int Layer0_Max = 15;

		// Layer1用
		public const int Bridge_01 = 100;
		public const int Bridge_02 = 101;
		public const int River_01 = 102;
		public const int River_02 = 103;
		public const int River_03 = 104;
		public const int River_04 = 105;
		public const int River_05 = 106;
		public const int River_06 = 107;
		public const int River_07 = 108;
		public const int Layer1_Min = 100;
		public const int Layer1_Max = 108;

		/// <summary>
		/// Alternate 2 of Wall_03 is 3 + 2 * 1000 = 2003, and GetBaseRichTileId recovers 3 as 2003
		/// % 1000; this works only while base IDs stay below 1000.
		/// </summary>
		public const int AltRichTileIdOffset = 1000;

		/// <summary>
		/// Keys are the tile part of sprite names such as &lt;set&gt;_fr_01_wall_03; the value
		/// range decides which sprite set registers each entry.
		/// </summary>
		public static readonly SortedDictionary<string, int> NameToIdDict = new SortedDictionary<string, int>()
		{
			{"plane", Plane},
			{"wall_01", Wall_01},
			{"wall_02", Wall_02},
			{"wall_03", Wall_03},
			{"wall_04", Wall_04},
			{"wall_05", Wall_05},
			{"wall_06", Wall_06},
			{"wall_07", Wall_07},
			{"wall_08", Wall_08},
			{"wall_09", Wall_09},
			{"wall_10", Wall_10},
			{"wall_11", Wall_11},
			{"wall_12", Wall_12},
			{"wall_13", Wall_13},
			{"stair", Stair},
			{"goal", Goal},
			{"bridge_01", Bridge_01},
			{"bridge_02", Bridge_02},
			{"river_01", River_01},
			{"river_02", River_02},
			{"river_03", River_03},
			{"river_04", River_04},
			{"river_05", River_05},
			{"river_06", River_06},
			{"river_07", River_07},
		};

		public static int GetBaseRichTileId(int richTileId)
		{
			// C# remainder keeps the sign, so the empty marker -1 stays -1 and never equals a base
			// ID.
			return richTileId % AltRichTileIdOffset;
		}

		public static int AltRichTileId(int baseRichTileId, int altId)
		{
			return baseRichTileId + AltRichTileIdOffset * altId;
		}

		public static int NameToId(string name)
		{
			// Unknown names resolve to Plane.
			return NameToIdDict.getOr(name, Plane);
		}
	}

	/// <summary>
	/// One tk2d map plus the sprite collections of its animation frames; Step swaps the map's
	/// collection periodically and the owner calls Reflesh to rebuild it while isDirty is set.
	/// </summary>
	public class AnimTileMap
	{
		public tk2dTileMap tileMap;
		public string tileMapName;
		public tk2dSpriteCollectionData[] scdList = EmptyCollections<tk2dSpriteCollectionData>.Array;
		public IngameTileImage tileMapData;

		public int currentFrame;
		/// <summary>
		/// Counts Step calls since the last frame change.
		/// </summary>
		public int fc;

		/// <summary>
		/// Set when the map needs a Build; the outer RefleshIfDirty checks it and Reflesh clears
		/// it.
		/// </summary>
		public bool isDirty;

		public void Step()
		{
			// One frame, or none after a failed load, has nothing to animate, and returning here
			// also avoids indexing an empty list.
			if (scdList.Length <= 1)
			{
				return;
			}

			++fc;
			// The frame changes once fc reaches the count 0.5f.SecToFxFrame() returns, then fc
			// restarts from 0.
			if (0.5f.SecToFxFrame() <= fc)
			{
				fc = 0;

				// Pre-increment then wrap: with three frames the sequence is 0, 1, 2, 0.
				currentFrame = ++currentFrame % scdList.Length;

				// これを呼んで欲しくないので、Build時のみ取得可能になるようにしてる
				this.tileMap.Editor__SpriteCollection = scdList[currentFrame];

				// Every chunk is flagged so the following Build regenerates all of them with the
				// new collection's sprites.
				SetDirtyToAllChunks(this.tileMap);
				isDirty = true;
			}
		}

		static void SetDirtyToAllChunks(tk2dTileMap tileMap)
		{
			// Layers without a sprite channel or chunk array are skipped.
			foreach (var layer in tileMap.Layers)
			{
				var channel = layer.spriteChannel;
				if (channel == null)
				{
					continue;
				}

				var chunks = channel.chunks;
				if (chunks == null)
				{
					continue;
				}

				for (var j = 0; j < chunks.Length; ++j)
				{
					var chunk = chunks[j];
					chunk.Dirty = true;
				}
			}
		}

		public void Reflesh()
		{
			isDirty = false;
			this.tileMap.Build();
		}

		public void Unload()
		{
			// Releases each frame collection through the asset bundle manager, last frame first,
			// and clears each slot.
			for (var i = scdList.Length - 1; 0 <= i; --i)
			{
				var scd = scdList[i];
				SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadComponent(ref scd);
				scdList[i] = null;
			}

			if (this.tileMap != null)
			{
				// Detaches the collection so the map no longer refers to the released assets.
				this.tileMap.Editor__SpriteCollection = null;
			}
			scdList = EmptyCollections<tk2dSpriteCollectionData>.Array;
		}
	}

	/// <summary>
	/// Returns the converted native sprite ID, not the simple kind; movement rules use
	/// GetSimpleTileId instead.
	/// </summary>
	public int GetTileIdByWorldPosition(Vector3 worldPos)
	{
		var grid_pos = grid.GetGridPosByWorldPos(worldPos);
		return tileMapData.GetTileId(grid_pos.x, grid_pos.y);
	}

	public int GetTileId(Vector2I gridPos)
	{
		return GetTileId(gridPos.x, gridPos.y);
	}

	public int GetTileId(ref Vector2I gridPos)
	{
		return GetTileId(gridPos.x, gridPos.y);
	}

	public int GetTileId(int x, int y)
	{
		return tileMapData.GetTileId(x, y);
	}

	public int GetOverlayTileId(Vector2I gridPos)
	{
		return GetOverlayTileId(gridPos.x, gridPos.y);
	}

	public int GetOverlayTileId(ref Vector2I gridPos)
	{
		return GetOverlayTileId(gridPos.x, gridPos.y);
	}

	public int GetOverlayTileId(int x, int y)
	{
		return OverlaytileMapData.GetTileId(x, y);
	}

	/// <summary>
	/// Reads the floor map itself, so coordinates are window cells and the result is what is
	/// currently drawn, or -1 outside the window.
	/// </summary>
	public int GetTile(int x, int y, int layer)
	{
		if (!IsInside(x, y))
		{
			return -1;
		}
		return animTileMap0.tileMap.GetTile(x, y, layer);
	}

	/// <summary>
	/// Animations advance first so a frame change is built in the same call.
	/// </summary>
	public void Step()
	{
		animTileMap0.Step();
		animTileMap1.Step();
		RefleshIfDirty();
	}

	/// <summary>
	/// Centres the window on the 8-cell block holding worldPos, lifts the overlay 0.1 above the
	/// floor map, and requests a redraw only when the block changed.
	/// </summary>
	public void SetViewPoint(Vector3 worldPos)
	{
		var wx = grid.cellWidth;
		var wy = grid.cellHeight;
		var layoutScale = 8;

		var tileMap = this.animTileMap0.tileMap;
		// With a cell width of 1 the block is 8: x = 13.7 truncates to 13 and aligns to 8, and x =
		// -0.5 truncates to 0 and aligns to 0.
		worldPos.x = Alignment((int)(worldPos.x), wx * layoutScale);
		worldPos.z = Alignment((int)(worldPos.z), wy * layoutScale);
		// The current height is kept so only x and z follow the view point.
		worldPos.y = tileMap.transform.position.y;

		tileMap.transform.position
			= worldPos
			+ Vector3.right * wx * 0.5f
			+ Vector3.forward * wy * 0.5f
			+ Vector3.left * (tileMap.width * wx) * 0.5f
			+ Vector3.back * (tileMap.height * wy) * 0.5f;

		animTileMap1.tileMap.transform.position
			= worldPos
			+ Vector3.right * wx * 0.5f
			+ Vector3.forward * wy * 0.5f
			+ Vector3.left * (tileMap.width * wx) * 0.5f
			+ Vector3.back * (tileMap.height * wy) * 0.5f
			+ new Vector3(0, 0.1f, 0f);
		;

		// The grid cell under the map's new position becomes the image offset the next redraw
		// copies from.
		var p = this.grid.GetGridPosByWorldPos(tileMap.transform.position);
		var d = (Vector2)p - prevImgPos;
		// Positions snap to 8-cell blocks, so any block change moves at least 8 cells, while
		// staying in the same block gives a zero difference and no redraw.
		isNeedDrawClip = layoutScale <= Mathf.Abs(d.x) || layoutScale <= Mathf.Abs(d.y);
		if (!isNeedDrawClip)
		{
			return;
		}
		// Updated only on a redraw, so later moves are measured from the last drawn position.
		prevImgPos = (Vector2)p;
	}

	/// <summary>
	/// Copies the window from the converted images when requested, marking both maps dirty, then
	/// builds each dirty map.
	/// </summary>
	public void RefleshIfDirty()
	{
		if (isNeedDrawClip)
		{
			isNeedDrawClip = false;
			animTileMap0.isDirty = true;
			animTileMap1.isDirty = true;
			// Copies a floor-map-sized region of both images, starting at prevImgPos, into the
			// maps from their cell (0, 0).
			DrawClipImage(
				0, 0, Layer0, tileMapData, OverlaytileMapData,
				(int)prevImgPos.x, (int)prevImgPos.y,
				this.animTileMap0.tileMap.width, this.animTileMap0.tileMap.height
			);
		}

		if (animTileMap0.isDirty)
		{
			this.animTileMap0.Reflesh();
		}

		if (animTileMap1.isDirty)
		{
			this.animTileMap1.Reflesh();
		}
	}

	/// <summary>
	/// Forces a window copy and rebuild now, whether or not the view moved.
	/// </summary>
	public void Reflesh()
	{
		this.isNeedDrawClip = true;
		RefleshIfDirty();
	}

	/// <summary>
	/// Rounds a down to a multiple of blockSize, also for negatives: integer division truncates
	/// toward zero, so a is first shifted up by blockSize * 1000. With blockSize 8, a = 13 gives
	/// 8013 / 8 * 8 - 8000 = 8 and a = -5 gives 7995 / 8 * 8 - 8000 = -8; results are floored only
	/// while a is at least -blockSize * 1000.
	/// </summary>
	public static int Alignment(int a, int blockSize)
	{
		var x = blockSize * 1000;
		return (x + a) / blockSize * blockSize - x;
	}

	/// <summary>
	/// Reads the unconverted simple kind; cells outside the base image count as Wall.
	/// </summary>
	public int GetSimpleTileId(ref Vector2I gridPos)
	{
		return this.baseTileMapData.GetTileIdOr(gridPos.x, gridPos.y, SimpleTileId.Wall);
	}

	/// <summary>
	/// Both derived images are rebuilt from the new base, and resetting the offset makes the next
	/// SetViewPoint redraw the window.
	/// </summary>
	public void SetBaseTileImage(IngameTileImage baseImage)
	{
		baseTileMapData = baseImage;
		tileMapData = ConvertBaseTileImage(baseImage);
		OverlaytileMapData = ConvertBaseTileImage_ToOverlay(baseImage);
		prevImgPos = Vector2.one * -1000f;
	}

	/// <summary>
	/// Cells outside the window are skipped, so image regions larger than the map are clipped.
	/// </summary>
	void SetTile(int x, int y, int layer, int tile)
	{
		if (!IsInside(x, y))
		{
			return;
		}
		this.animTileMap0.tileMap.SetTile(x, y, layer, tile);
	}

	void SetOverlayTile(int x, int y, int layer, int tile)
	{
		if (!IsInside(x, y))
		{
			return;
		}
		this.animTileMap1.tileMap.SetTile(x, y, layer, tile);
	}

	void DrawClipImage(
		int x, int y, int layer,
		IngameTileImage image, IngameTileImage ovImage,
		int imgX, int imgY, int imgW, int imgH
	)
	{
		// Negative IDs, which include rich IDs missing from the table, are drawn with Wall_13's
		// sprite, or -1 if that has no entry either.
		var defaultEmpty = richToNativeTileIdMap.getOr(RichTileId.Wall_13, -1);

		IngameTileImage.DrawImage(
			new Rect(0f, 0f, tileNumX, tileNumY),
			new Rect(0, 0, image.width, image.height),
			new Rect(imgX, imgY, imgW, imgH),
			new Vector2(x, y),
			(wx, wy, sx, sy) =>
			{
				var tileId = image.GetTileId(sx, sy);
				if (tileId < 0)
				{
					tileId = defaultEmpty;
				}

				SetTile(wx, wy, layer, tileId);

				// Overlay IDs are written unchanged, negative ones included.
				var overTileId = ovImage.GetTileId(sx, sy);
				SetOverlayTile(wx, wy, layer, overTileId);
			}
		);
	}

	void WallUpdate0_0(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_03);
	}

	void WallUpdate0_3(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_08);
	}

	void WallUpdate0_8(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_08);
	}

	void WallUpdate0_13(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y - 1, RichTileId.Wall_12);
		outImage.SetTileId(x, y, RichTileId.Wall_08);
	}

	/// <summary>
	/// Wall cell whose left neighbour converted to Plane; the row y - 1 cell picks the piece, e.g.
	/// Wall_13 there turns this cell into Wall_08 and the row y - 1 cell into Wall_12.
	/// </summary>
	void WallUpdate0(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<IngameTileImage, int, int>[]
		{
			WallUpdate0_0/*0*/,	null/*1*/, 		null/*2*/, 		WallUpdate0_3/*3*/,
			null/*4*/, 			null/*5*/, 		null/*6*/, 		null/*7*/,
			WallUpdate0_8/*8*/, null/*9*/, 		null/*10*/,		null/*11*/,
			null/*12*/, 		WallUpdate0_13/*13*/,
		};

		// IDs outside the table, such as -1, make SafeGet return null, leaving the cell at -1.
		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(outImage, x, y);
	}

	/// <summary>
	/// Used for left neighbours Wall_04 and Wall_05: always Wall_07, whatever row y - 1 holds.
	/// </summary>
	void WallUpdate4(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
	}

	void WallUpdate3_0(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
	}

	void WallUpdate3_3(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_11);
	}

	void WallUpdate3_8(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_11);
	}

	/// <summary>
	/// Left neighbour Wall_03: row y - 1 Plane gives Wall_07, Wall_03 or Wall_08 give Wall_11,
	/// anything else leaves -1.
	/// </summary>
	void WallUpdate3(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<IngameTileImage, int, int>[]
		{
			WallUpdate3_0/*0*/,	null/*1*/, 		null/*2*/, 		WallUpdate3_3/*3*/,
			null/*4*/, 			null/*5*/, 		null/*6*/, 		null/*7*/,
			WallUpdate3_8/*8*/, null/*9*/, 		null/*10*/,		null/*11*/,
			null/*12*/, 		null/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(outImage, x, y);
	}

	/// <summary>
	/// Left neighbour Wall_06: this cell becomes Wall_07 and the already converted left cell is
	/// rewritten to Wall_10, so earlier cells are not final until the scan passes them.
	/// </summary>
	void WallUpdate6(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
		outImage.SetTileId(x - 1, y, RichTileId.Wall_10);
	}

	void WallUpdate7_0(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
	}

	void WallUpdate7_3(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_11);
	}

	void WallUpdate7_8(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_11);
	}

	/// <summary>
	/// Same choices as WallUpdate3, for a left neighbour Wall_07.
	/// </summary>
	void WallUpdate7(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<IngameTileImage, int, int>[]
		{
			WallUpdate7_0/*0*/,	null/*1*/, 		null/*2*/, 		WallUpdate7_3/*3*/,
			null/*4*/, 			null/*5*/, 		null/*6*/, 		null/*7*/,
			WallUpdate7_8/*8*/, null/*9*/, 		null/*10*/,		null/*11*/,
			null/*12*/, 		null/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(outImage, x, y);
	}

	void WallUpdate8_2(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_06);
	}

	void WallUpdate8_6(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_06);
	}

	void WallUpdate8_7(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate8_10(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate8_11(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate8_13(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	/// <summary>
	/// Left neighbour Wall_08: Wall_13 is set before the lookup so row y - 1 IDs without an entry
	/// keep it; Wall_02 or Wall_06 there turn it into Wall_06.
	/// </summary>
	void WallUpdate8(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);

		var updaters = new Action<IngameTileImage, int, int>[]
		{
			null/*0*/,	null/*1*/, 			WallUpdate8_2/*2*/, null/*3*/,
			null/*4*/,	null/*5*/, 			WallUpdate8_6/*6*/, WallUpdate8_7/*7*/,
			null/*8*/, 	null/*9*/, 			WallUpdate8_10/*10*/, WallUpdate8_11/*11*/,
			null/*12*/, WallUpdate8_13/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(outImage, x, y);
	}

	/// <summary>
	/// Left neighbour Wall_10 always gives Wall_07.
	/// </summary>
	void WallUpdate10(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
	}

	/// <summary>
	/// Left neighbour Wall_11: Wall_06 over row y - 1 Wall_02, Wall_06 or Wall_09, otherwise
	/// Wall_13, so this case never leaves the cell unset.
	/// </summary>
	void WallUpdate11(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		switch (lowerTileId)
		{
		case RichTileId.Wall_02:
		case RichTileId.Wall_06:
		case RichTileId.Wall_09:
			outImage.SetTileId(x, y, RichTileId.Wall_06);
			break;

		default:
			outImage.SetTileId(x, y, RichTileId.Wall_13);
			break;
		}
	}

	void WallUpdate13_0(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_07);
	}

	void WallUpdate13_2(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_06);
	}

	void WallUpdate13_6(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_06);
	}

	void WallUpdate13_7(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate13_10(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate13_11(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	void WallUpdate13_13(IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, RichTileId.Wall_13);
	}

	/// <summary>
	/// Left neighbour Wall_13: row y - 1 Plane gives Wall_07, Wall_02 or Wall_06 give Wall_06, and
	/// Wall_07, 10, 11 or 13 give Wall_13; a wall at (0, 0) sees the Wall_13 edge default on both
	/// sides and becomes Wall_13.
	/// </summary>
	void WallUpdate13(int lowerTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<IngameTileImage, int, int>[]
		{
			WallUpdate13_0/*0*/, null/*1*/, WallUpdate13_2/*2*/, null/*3*/,
			null/*4*/, null/*5*/, WallUpdate13_6/*6*/, WallUpdate13_7/*7*/,
			null/*8*/, null/*9*/, WallUpdate13_10/*10*/, WallUpdate13_11/*11*/,
			null/*12*/, WallUpdate13_13/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(outImage, x, y);
	}

	/// <summary>
	/// Dispatches a wall cell on its already converted left neighbour, then the inner tables
	/// dispatch on the row y - 1 neighbour; left neighbours Wall_01, Wall_02, Wall_09, Wall_12 or
	/// IDs outside 0 to 13 leave the cell at -1 unless a later cell rewrites it.
	/// </summary>
	void WallUpdate(
		int leftTileId,  // アップデートしようとしてる左隣（現在アップデート中の左隣）のタイル
		int lowerTileId, // アップデートしようとしてる左隣のひとつ下にあるタイル
		int lowerLeftTileId, // アップデートしようとしてる左隣のひとつ左下にあるタイル
		IngameTileImage outImage, int x, int y, Action<int, int> floorSetter
	)
	{
		var updaters = new Action<int, IngameTileImage, int, int>[]
		{
			WallUpdate0/*0*/, null/*1*/, null/*2*/, WallUpdate3/*3*/,
			WallUpdate4/*4*/, WallUpdate4/*5*/, WallUpdate6/*6*/, WallUpdate7/*7*/,
			WallUpdate8/*8*/, null/*9*/, WallUpdate10/*10*/, WallUpdate11/*11*/,
			null/*12*/, WallUpdate13/*13*/,
		};

		var updater = SafeGet(updaters, leftTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerTileId, outImage, x, y);
	}

	/// <summary>
	/// Table entry for combinations that need no neighbour changes.
	/// </summary>
	void PlaneUpdateNone(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
	}

	void PlaneUpdate0_6(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y - 1, RichTileId.Wall_01);
	}

	void PlaneUpdate0_8(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y - 1, RichTileId.Wall_04);
	}

	void PlaneUpdate0_13(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y - 1, RichTileId.Wall_05);
	}

	/// <summary>
	/// Plane cell whose left neighbour is Plane, Wall_01 or Wall_06: only the row y - 1 cell may
	/// change, Wall_06 becoming Wall_01, Wall_08 becoming Wall_04 and Wall_13 becoming Wall_05.
	/// </summary>
	void PlaneUpdate0(int lowerTileId, int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<int, IngameTileImage, int, int>[]
		{
			PlaneUpdateNone/*0*/, PlaneUpdateNone/*1*/, null/*2*/, null/*3*/,
			PlaneUpdateNone/*4*/, PlaneUpdateNone/*5*/, PlaneUpdate0_6/*6*/, null/*7*/,
			PlaneUpdate0_8/*8*/, null/*9*/, null/*10*/, null/*11*/,
			null/*12*/, PlaneUpdate0_13/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerLeftTileId, outImage, x, y);
	}

	/// <summary>
	/// Bounds-checked index for every dispatch table: a negative index or one past the end returns
	/// defaultValue, which is null for the delegate tables.
	/// </summary>
	static T SafeGet<T>(T[] arr, int index, T defaultValue = default(T))
	{
		if (index < 0 || arr.Length <= index)
		{
			return defaultValue;
		}
		return arr[index];
	}

	void PlaneUpdate5_13(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x - 1, y, RichTileId.Wall_01);
		outImage.SetTileId(x, y - 1, RichTileId.Wall_05);
		outImage.SetTileId(x - 1, y - 1, RichTileId.Wall_09);
	}

	/// <summary>
	/// Left neighbour Wall_05 matters only over row y - 1 Wall_13: the left cell becomes Wall_01,
	/// the row y - 1 cell Wall_05 and the diagonal Wall_09.
	/// </summary>
	void PlaneUpdate5(int lowerTileId, int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<int, IngameTileImage, int, int>[]
		{
			null/*0*/,null/*1*/, null/*2*/, null/*3*/,
			null/*4*/, null/*5*/, null/*6*/, null/*7*/,
			null/*8*/, null/*9*/, null/*10*/, null/*11*/,
			null/*12*/,	PlaneUpdate5_13/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerLeftTileId, outImage, x, y);
	}

	void PlaneUpdate7_8(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y - 1, RichTileId.Wall_04);
	}

	/// <summary>
	/// Left neighbour Wall_07 is always rewritten to Wall_02; row y - 1 Wall_08 additionally
	/// becomes Wall_04.
	/// </summary>
	void PlaneUpdate7(int lowerTileId, int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x - 1, y, RichTileId.Wall_02);

		var updaters = new Action<int, IngameTileImage, int, int>[]
		{
			PlaneUpdateNone/*0*/, null/*1*/, null/*2*/, null/*3*/,
			null/*4*/, null/*5*/, null/*6*/, null/*7*/,
			PlaneUpdate7_8/*8*/, null/*9*/, null/*10*/, null/*11*/,
			null/*12*/, null/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerLeftTileId, outImage, x, y);
	}

	void PlaneUpdate13_0(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x - 1, y, RichTileId.Wall_06);
	}

	void PlaneUpdate13_6(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x - 1, y, RichTileId.Wall_06);
		outImage.SetTileId(x, y - 1, RichTileId.Wall_01);
		outImage.SetTileId(x - 1, y - 1, RichTileId.Wall_09);
	}

	void PlaneUpdate13_13(int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x - 1, y, RichTileId.Wall_06);
		outImage.SetTileId(x, y - 1, RichTileId.Wall_05);
		outImage.SetTileId(x - 1, y - 1, RichTileId.Wall_09);
	}

	/// <summary>
	/// Left neighbour Wall_13: the left cell becomes Wall_06 over row y - 1 Plane, Wall_06 or
	/// Wall_13. For Wall_13 at both (x - 1, y) and (x, y - 1), the result is Wall_06 at (x - 1, y),
	/// Wall_05 at (x, y - 1) and Wall_09 at (x - 1, y - 1).
	/// </summary>
	void PlaneUpdate13(int lowerTileId, int lowerLeftTileId, IngameTileImage outImage, int x, int y)
	{
		var updaters = new Action<int, IngameTileImage, int, int>[]
		{
			PlaneUpdate13_0/*0*/, null/*1*/, null/*2*/, null/*3*/,
			null/*4*/, null/*5*/, PlaneUpdate13_6/*6*/, null/*7*/,
			null/*8*/, null/*9*/, null/*10*/, null/*11*/,
			null/*12*/, PlaneUpdate13_13/*13*/,
		};

		var updater = SafeGet(updaters, lowerTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerLeftTileId, outImage, x, y);
	}

	/// <summary>
	/// Shared by plane, river, bridge and close-trigger cells: the floor map shows them all as
	/// Plane and only the neighbouring walls are adjusted; left neighbours without an entry, such
	/// as Wall_02 or Wall_08, adjust nothing.
	/// </summary>
	void PlaneUdate(
		int leftTileId, int lowerTileId, int lowerLeftTileId,
		IngameTileImage outImage, int x, int y, Action<int, int> floorSetter
	)
	{
		// Written before dispatch, so this cell is Plane whatever its neighbours are.
		outImage.SetTileId(x, y, RichTileId.Plane);

		var updaters = new Util.Action<int, int, IngameTileImage, int, int>[]
		{
			PlaneUpdate0/*0*/, PlaneUpdate0/*1*/, null/*2*/, null/*3*/,
			null/*4*/, PlaneUpdate5/*5*/, PlaneUpdate0/*6*/, PlaneUpdate7/*7*/,
			null/*8*/, null/*9*/, null/*10*/, null/*11*/,
			null/*12*/, PlaneUpdate13/*13*/,
		};

		var updater = SafeGet(updaters, leftTileId);
		if (updater == null)
		{
			return;
		}

		updater(lowerTileId, lowerLeftTileId, outImage, x, y);
	}

	/// <summary>
	/// Stair cells convert exactly like Plane, so neighbouring walls are shaped as for floor;
	/// ConvertBaseTileImage places the Stair or Goal tile at the recorded position after the scan.
	/// </summary>
	void NextFloorUpdate(
		int leftTileId,  // アップデートしようとしてる左隣（現在アップデート中の左隣）のタイル
		int lowerTileId, // アップデートしようとしてる左隣のひとつ下にあるタイル
		int lowerLeftTileId, // アップデートしようとしてる左隣のひとつ左下にあるタイル
		IngameTileImage outImage, int x, int y, Action<int, int> floorSetter
	)
	{
		PlaneUdate(
			leftTileId, lowerTileId, lowerLeftTileId,
			outImage, x, y, floorSetter
		);

		// 下り階段の座標を覚えておく
		floorSetter(x, y);
	}

	IngameTileImage ConvertBaseTileImage(IngameTileImage srcImage)
	{
		// Cells no updater writes keep -1.
		var image = IngameTileImage.CreateEmpty(srcImage.width, srcImage.height, -1);

		// (0, 0) doubles as no stair found, and with several stair cells the last one scanned wins
		// while the others stay Plane.
		var next_floor_xy = new Util.Pair<int>(0,0);
		var storeFloorPos = (Action<int, int>)((x, y) =>
			{
				next_floor_xy.Set(x,y);
			}
		);

		// Indexed by simple kind, Wall 0 to CloseTrigger 5; any other value skips the cell,
		// leaving -1.
		var updaters = new Util.Action<int, int, int, IngameTileImage, int, int, Action<int, int>>[]
		{
			WallUpdate/*0*/, 		PlaneUdate/*1*/, 		NextFloorUpdate/*2*/, 	
			PlaneUdate/*3*/,
			PlaneUdate/*4*/, 		PlaneUdate/*5*/,
		};


		// Row-major scan from (0, 0), so the left cell and the whole row y - 1 are already
		// converted when a cell is visited; updaters may still rewrite those earlier cells.
		for (var y = 0; y < srcImage.height; ++y)
		{
			var upper_left_tile_id = RichTileId.Wall_13; // 左端の時に上の左にあるとして補完する
			var upper_tile_id = image.GetTileIdOr(0, y - 1, RichTileId.Wall_13); // 上端の時に上にあるとして補完する
			var left_tile_id = RichTileId.Wall_13; // 左端の時に左にあるとして補完する

			for (var x = 0; x < srcImage.width; ++x)
			{
				var tileId = srcImage.GetTileIdFast(x, y);

				var updater = SafeGet(updaters, tileId);
				if (updater != null)
				{
					updater(left_tile_id, upper_tile_id, upper_left_tile_id, image, x, y, storeFloorPos);
				}

				// Read back after the updater so the next cell sees this cell's final ID.
				left_tile_id = image.GetTileIdFast(x, y);
				upper_left_tile_id = upper_tile_id;
				// At the row's last column there is no next column to prepare.
				if (x == srcImage.width - 1)
				{
					continue;
				}

				if (y == 0)
				{
					upper_tile_id = RichTileId.Wall_13;
				}
				else
				{
					// Prefetch the row y - 1 ID for the next column; updates at column x write
					// only (x, y - 1) and (x - 1, y - 1) in that row, never (x + 1, y - 1), so
					// this value stays current.
					upper_tile_id = image.GetTileIdFast(x + 1, y - 1);
				}
			}
		}

		if (next_floor_xy.x != 0 || next_floor_xy.y != 0)
		{
			// Last floor when floorIndex + 1 equals FloorCount: index 4 of 5 floors gets Goal,
			// index 3 gets Stair.
			var isLast
				= (IngameSceneController.Instance.rule.floorIndex + 1)
				== IngameSceneController.Instance.rule.ConceptModel.FloorCount;

			if (!isLast)
			{
				image.SetTileId(next_floor_xy.x, next_floor_xy.y, RichTileId.Stair);
			}
			else
			{
				image.SetTileId(next_floor_xy.x, next_floor_xy.y, RichTileId.Goal);
			}
		}
		
		// Alternates are applied to rich IDs before the native conversion, since the table is
		// keyed by rich IDs.
		ReplaceAltTileImage(image);
		ReplaceNativeTileImage(image);
		return image;
	}

	/// <summary>
	/// Type 1 asks rndForTileset.Bool_100 with prm1 for each candidate cell, type 2 is a
	/// checkerboard, and any other type replaces every candidate.
	/// </summary>
	Func<int, int, bool> GetAltTileReplaceChecker(TilesetAltTileMasterModel altTile)
	{
		// The shared random source is drawn once per matching cell in scan order, so results
		// depend on its state and on how many cells matched before.
		var rnd = IngameSceneController.Instance.rule.rndForTileset;	
		switch (altTile.replaceType)
		{
		case 1:
			return (x, y) =>
			{
				var v = altTile.prm1;
				return rnd.Bool_100(v);
			};

		case 2:
			return (x, y) =>
			{
				// True on even x in even rows and odd x in odd rows: (0, 0) and (1, 1) pass, (1,
				// 0) and (0, 1) do not.
				return ((x + (y & 0x1)) & 0x1) == 0;
			};
		}
		return (x, y) =>
		{
			return true;	
		};
	}

	/// <summary>
	/// Cells already turned into another alternate still match through GetBaseRichTileId, so a
	/// later rule for the same base can overwrite an earlier one.
	/// </summary>
	void ReplaceAltTileImage(IngameTileImage image, TilesetAltTileMasterModel altTile)
	{
		var base_tile_id = RichTileId.NameToId(altTile.BaseTileName);
		var checker = GetAltTileReplaceChecker(altTile);
		for (var y = 0; y < image.height; ++y)
		{
			for (var x = 0; x < image.width; ++x)
			{
				var rich_id = image.GetTileIdFast(x, y);
				var base_rich_id = RichTileId.GetBaseRichTileId(rich_id);
				if (base_rich_id != base_tile_id)
				{
					continue;
				}

				if (checker(x, y))
				{
					var alt_rich_id = RichTileId.AltRichTileId(base_tile_id, altTile.AltId);
					image.SetTileIdFast(x, y, alt_rich_id);
				}
			}
		}
	}

	void ReplaceAltTileImage(IngameTileImage image)
	{
		// Rules run in the order AltTiles yields them.
		foreach (var altTile in this.tileset.AltTiles)
		{
			ReplaceAltTileImage(image, altTile);
		}
	}

	/// <summary>
	/// Rich IDs with no table entry, including -1 and alternates whose sprite was not found, become
	/// -1, which DrawClipImage draws as Wall_13.
	/// </summary>
	void ReplaceNativeTileImage(IngameTileImage image)
	{
		for (var i = 0; i < image.tiles.Count; ++i)
		{
			var richId = image.tiles[i];
			var nativeId = this.richToNativeTileIdMap.getOr(richId, -1);
			image.tiles[i] = nativeId;
		}
	}

	/// <summary>
	/// Cell kinds in baseTileMapData; the matchers test them and ConvertBaseTileImage indexes its
	/// updater table by them.
	/// </summary>
	public static class SimpleTileId
	{
		public const int Wall = 0;
		public const int Plane = 1;
		public const int Stair = 2;
		public const int River = 3;
		public const int Bridge = 4;
		public const int CloseTrigger = 5;
	}

	/// <summary>
	/// Shares its signature with RiverUpdate and BridgeUpdate, which read four neighbouring simple
	/// kinds; this one only clears the cell to -1.
	/// </summary>
	void NoneUpdate(int[] aroundTileIds, IngameTileImage outImage, int x, int y)
	{
		outImage.SetTileId(x, y, -1);
	}

	/// <summary>
	/// One digit per neighbour in array order, 1 for river or bridge: kinds {River, Wall, Bridge,
	/// Plane} give "1010".
	/// </summary>
	static string comvartRiver(int[] r)
	{
		return
			((r[0] == SimpleTileId.River || r[0] == SimpleTileId.Bridge) ? "1" : "0")
		+	((r[1] == SimpleTileId.River || r[1] == SimpleTileId.Bridge) ? "1" : "0")
		+	((r[2] == SimpleTileId.River || r[2] == SimpleTileId.Bridge) ? "1" : "0")
		+	((r[3] == SimpleTileId.River || r[3] == SimpleTileId.Bridge) ? "1" : "0")
		;
	}

	/// <summary>
	/// Watery neighbours 0 and 1 give River_02, 1 and 2 River_03, 2 and 3 River_04, 3 and 0
	/// River_05; only 1 and/or 3 gives River_06, only 0 and/or 2 River_07, and any other key, none
	/// or three or more, stays River_01.
	/// </summary>
	void RiverUpdate(int[] aroundTileIds, IngameTileImage outImage, int x, int y)
	{
		var s = comvartRiver(aroundTileIds);
		var tile_id = RichTileId.River_01;
		switch (s)
		{
		case "1100":
			tile_id = RichTileId.River_02;
			break;

		case "0110":
			tile_id = RichTileId.River_03;
			break;

		case "0011":
			tile_id = RichTileId.River_04;
			break;

		case "1001":
			tile_id = RichTileId.River_05;
			break;

		case "0100":
		case "0101":
		case "0001":
			tile_id = RichTileId.River_06;
			break;

		case "1000":
		case "1010":
		case "0010":
			tile_id = RichTileId.River_07;
			break;
		}
		outImage.SetTileId(x, y, tile_id);
	}

	/// <summary>
	/// Only river neighbours count, not bridges: a river at index 0 or 2 gives Bridge_01, otherwise
	/// one at 1 or 3 gives Bridge_02, and with none the cell is left as it was.
	/// </summary>
	void BridgeUpdate(int[] aroundTileIds, IngameTileImage outImage, int x, int y)
	{
		if (aroundTileIds[0] == SimpleTileId.River || aroundTileIds[2] == SimpleTileId.River)
		{
			outImage.SetTileId(x, y, RichTileId.Bridge_01);
		}
		else
		if (aroundTileIds[1] == SimpleTileId.River || aroundTileIds[3] == SimpleTileId.River)
		{
			outImage.SetTileId(x, y, RichTileId.Bridge_02);
		}
	}
}
