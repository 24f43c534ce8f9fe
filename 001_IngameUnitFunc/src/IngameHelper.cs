/*
 * Static grid and scene helpers for in-game code: neighbour offset tables, an XY overlap test for
 * colliders, closure-based getters that cycle through a list, spiral and outline walks over grid
 * cells, signed rect-to-rect deltas, tile-array flips, cell collection by predicate, and layer and
 * sorting setup over a GameObject hierarchy. Around5Or9Grid and Around4Or8Grid re-read the
 * SettingManager flag on every access. Flip methods without Create mutate and return the array
 * they get; Create variants clone first.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IngameHelper
{
    /// <summary>
    /// A step of the in-game flow, written to the log.
    /// </summary>
    public static void AppLog(string message)
    {
        Debug.Log("[Ingame] " + message);
    }

    // 自身のグリッドから、隣接する上下左右のグリッド座標をリストで取得
    public static readonly Vector2I[] Around4Grid = new Vector2I[]
    {
        new Vector2I ( 0,-1 ),
        new Vector2I ( 1, 0 ),
        new Vector2I ( 0, 1 ),
        new Vector2I (-1, 0 ),
    };

    // 自身と、隣接する上下左右のグリッド座標をリストで取得
    public static Vector2I[] Around5Grid
                   = new System.Func<Vector2I[]>(() =>
                        {
                            // This runs once during static initialization and needs Around4Grid
                            // already set. C# runs static field initializers in textual order, so
                            // moving this field above Around4Grid would hand null to AddRange. The
                            // result is (0,0) first, then the four neighbours in Around4Grid
                            // order.
                            var al = new List<Vector2I>();

                            al.Add(new Vector2I(0, 0));
                            al.AddRange(Around4Grid);

                            return al.ToArray();
                        })();

    /// <summary>
    /// The neighbours run clockwise from straight up, with negative Y as up per the labels;
    /// Around4Grid keeps the same rotation.
    /// </summary>
    public static readonly Vector2I[] Around8Grid = new Vector2I[]
    {
        new Vector2I (0,-1), //上
        new Vector2I (1,-1), //上右
        new Vector2I (1, 0), //右
        new Vector2I (1, 1), //下右
        new Vector2I (0, 1), //下
        new Vector2I (-1, 1), //下左
        new Vector2I (-1, 0), //左
        new Vector2I (-1,-1), //左上
    };

    public static Vector2I[] Around9Grid
                   = new System.Func<Vector2I[]>(() =>
                        {
                            // This follows the same pattern as Around5Grid, so Around8Grid must
                            // stay declared above this field.
                            var al = new List<Vector2I>();

                            al.Add(new Vector2I(0, 0));
                            al.AddRange(Around8Grid);

                            return al.ToArray();
                        })();

    //=================================
    /// <summary>コライダー同士のXY平面上での重なり判定(無効なコライダーは当たらない)</summary>
    public static bool HitTestXY(Collider a, Collider b)
    {
        // Unity's overloaded == also treats destroyed colliders as null. Disabled colliders are
        // excluded before their bounds are read.
        if (a == null || b == null || !a.enabled || !b.enabled)
        {
            return false;
        }
        // Z is ignored, so colliders at different depths still hit. Rect.Overlaps compares
        // strictly, so rects sharing only an edge do not count.
        var rectA = BoundsToXYRect(a.bounds);
        var rectB = BoundsToXYRect(b.bounds);
        return rectA.Overlaps(rectB);
    }

    /// <summary>BoundsをXY平面上の矩形に変換</summary>
    public static Rect BoundsToXYRect(Bounds b)
    {
        var size = b.size;
        var center = b.center;
        return new Rect(0f, 0f, size.x, size.y) { center = new Vector2(center.x, center.y) };
    }

    //=================================
    /// <summary>リストをシャッフルして順に返し、使い切ったら再シャッフルする取得関数を作成</summary>
    public static System.Func<T> CreateRandomValueGetter<T>(IList<T> list, RandomWrapper random)
    {
        // index lives in the closure, so each getter keeps its own position. The list is shuffled
        // once up front and reshuffled only after index reaches Count, so every element comes out
        // once per pass. The count check comes before the read, so an empty list fails on the
        // first call.
        int index = 0;
        random.ShuffleList<T>(list);
        return () =>
        {
            if (list.Count <= index)
            {
                index = 0;
                random.ShuffleList<T>(list);
            }
            var value = list[index];
            ++index;
            return value;
        };
    }

    /// <summary>リストを先頭から順に繰り返し返す取得関数を作成</summary>
    public static System.Func<T> CreateRepeatValueGetter<T>(IList<T> list)
    {
        // Here the read comes first and the wrap after it: for [a,b,c], calls return a, b, c, a.
        // An empty list fails on the first read.
        int index = 0;
        return () =>
        {
            var value = list[index];
            ++index;
            if (list.Count <= index)
            {
                index = 0;
            }
            return value;
        };
    }

    //=====================================================
    #region 設定依存

    /// <summary>グリッド探索時の半径取得(現在の設定取得別)</summary>
    public static Vector2I[] Around5Or9Grid { get { return SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsEnable8DirMove ? Around9Grid : Around5Grid; } }

    /// <summary>グリッド探索時の半径取得(現在の設定取得別)</summary>
    public static Vector2I[] Around4Or8Grid { get { return SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameIsEnable8DirMove ? Around8Grid : Around4Grid; } }
    #endregion

    //=================================
    /// <summary>指定位置の周りをグルグルと検索</summary>
    /// <param name="clipRect">範囲</param>
    /// <param name="pos">検索開始位置</param>
    /// <param name="func">検索した位置の取得関数(pos が渡される)</param>
    public static void EachAroundPositions(RectI clipRect, Vector2I pos, System.Action<Vector2I> func)
	{
		// 対象座標の上下左右、さらにその外周といった具合に数字が大きくなるにつれて
		// 逐次的に外側に向かうようにしたい
		Vector2I v = Vector2I.up;       //初期方向はとりあえず上なだけ
		// The walk spirals outward from pos: two legs of len steps, each followed by a
		// RotateRight90 turn, then len grows by one. Leg lengths run 1,1,2,2,3,3..., so pos is
		// visited first and nearer cells come before farther ones.
		int len = 1;
		while (true)
		{
			for (int level = 0; level < 2; ++level)
			{
				// Containment is tested before func, so the first step that leaves clipRect ends
				// the whole walk. If the start is outside, func is never called, and cells of
				// clipRect past that exit point are not visited.
				for (int n = 0; n < len; ++n)
				{
					//範囲外に出たら検索終了
					if (!clipRect.Contains(pos))
						return;

					//func実行の方が最初の位置も取れるので探索に向く
					func(pos);
					pos += v;
				}
				v = VectorHelper.RotateRight90(v);
			}
			++len;
		}

	}

	/// <summary>矩形の外周検索</summary>
	public static void EachRectOutline(RectI rect, System.Action<Vector2I> func)
	{
        //左上→右上
        int w = rect.width - 1;
        // The walk runs four legs of side-1 steps, each starting at a corner. For a 3x2 rect at
        // (0,0) with xMax 3 and yMax 2, the order is (0,0),(1,0), then (2,0), then (2,1),(1,1),
        // then (0,1): six border cells, each visited once.
        int ax = rect.x;
        int ay = rect.y;
		for (int x = 0; x < w; ++x)
        {
            func(new Vector2I(ax + x, ay));
        }

        //右上→右下
        int h = rect.height - 1;
        int bx = rect.xMax - 1;
        int by = rect.y;
        for (int y = 0; y < h; ++y)
        {
            func(new Vector2I(bx, by + y));
        }

        //右下→左下
        w = rect.width - 1;
        int cx = rect.xMax - 1;
        int cy = rect.yMax - 1;
		for (int x = 0; x < w; ++x)
        {
            func(new Vector2I(cx - x, cy));
        }

        //左下→左上
        h = rect.height - 1;
        int dx = rect.x;
        int dy = rect.yMax - 1;
        for (int y = 0; y < h; ++y)
        {
            func(new Vector2I(dx, dy - y));
        }
    }

	//=================================
	//秒 ⇔ FIXFRAME変換
	/// <summary>秒単位をFixFrame値に変換</summary>
	public static int SecToFxFrame(float sec) { return (int)(sec / Time.fixedDeltaTime); }

	//=================================
	/// <summary>符号取得(0は0)</summary>
	public static float GetSignOr0(float value)
	{
		if (value < 0) { return -1; }
		if (0 < value) { return 1; }
		return 0;
	}
	/// <summary>符号取得(0は1)</summary>
	public static float GetSign(float value)
	{
		return Mathf.Sign(value);
	}
	//=================================
	/// <summary>1次元のピッタリ反発時の移動値(移動IN,固定OUT)</summary>
	public static float GetDelta1D(float aMin, float aMax, float bMin, float bMax) { return (aMin < bMax) ? (bMin - aMax) : (bMax - aMin); }

	/// <summary>指定した矩形同士間の座標差(int)取得</summary>
	public static Vector2I GetDeltaGridXY(ref RectI a, ref RectI b)
	{
		// GetDelta1D returns bMin-aMax when aMin<bMax, else bMax-aMin. Max edges are made
		// inclusive with -1, so a at x 0..1 and b at x 4 give 4-1=3, adjacent cells give 1, and b
		// lying before a gives a negative value.
		return new Vector2I((int)GetDelta1D(a.xMin, a.xMax - 1, b.xMin, b.xMax - 1)
			, (int)GetDelta1D(a.yMin, a.yMax - 1, b.yMin, b.yMax - 1));
	}

	/// <summary>相対位置取得(8方向正規化)</summary>
	/// <param name="self">相対元(移動可能オブジェクト)</param>
	/// <param name="to">相対先</param>
	public static Vector2I LookTo(IngamePieceController self, IngamePieceController to)
	{
		var movA = self.GridRect;
		var movB = to.GridRect;

		var ret = GetDeltaGridXY(ref movA, ref movB);
		return IngameDir8.Normalize8Dir(ret);
	}

	/// <summary>片軸(ManhatthanBasedDistance)からの距離取得</summary>
	/// <param name="a">キャラクタa</param>
	/// <param name="b">キャラクタb</param>
	public static int GetDistanceFromOneAxis(ref RectI a, ref RectI b)
	{
		var d = GetDeltaGridXY(ref a, ref b);
		return VectorHelper.GetAbsMax(d);
	}

	//-------------------------------------------------------------
	/// <summary>Unityワールド座標系を、画面に表示したい座標系に併せるときは、Z項を考慮しないとならないので追加</summary>
	public static Vector3 GetDrawPositionFromWorldPosition(ref Vector3 wldPos)
	{
		// X is kept. The new Y is -0.1 of world Z plus 0.001 of world X, and the new Z is world Y
		// plus Z: (100, 0, 200) becomes (100, -19.9, 200).
		return new Vector3(wldPos.x, ((wldPos.z * -1f) * 0.1f) + ((wldPos.x) * 0.001f), wldPos.y + wldPos.z);
	}

	/// <summary>Unityワールド座標系を、画面に表示したい座標系に併せるときは、Z項を考慮しないとならないので追加</summary>
	public static Vector3 GetDrawPositionFromWorldPosition(Vector3 wldPos) { return GetDrawPositionFromWorldPosition(ref wldPos); }
	//-------------------------------------------------------------

	//Y軸反転
	public static int[,] CreateFlipY(int[,] tiles)
	{
		// Array.Clone gives a new array of the same shape, so FlipY works on the copy and the
		// input is left unchanged.
		var outTiles = (int[,])tiles.Clone();
		return FlipY(outTiles);
	}
	public static int[,] FlipY(int[,] outTiles)
	{
		int Hs = (int)outTiles.GetLength(0);
		int Ws = (int)outTiles.GetLength(1);

		// Row ls swaps with row Hs-1-ls over the first Hs/2 rows. With 3 rows, rows 0 and 2 swap
		// and the middle row stays.
		for (int ls = 0, le = Hs / 2; ls < le; ls++)
		{
			int i = ls;             //走査開始インデックス は そのまま
			int j = Hs - ls - 1;    //対になる末尾側のインデックス

			//ここからが反転処理
			for (int k = 0; k < Ws; ++k)
			{
				int tmp = outTiles[i, k];
				outTiles[i, k] = outTiles[j, k];
				outTiles[j, k] = tmp;
			}
		}
		return outTiles;
	}
	public static byte[,] CreateFlipY(byte[,] tiles)
	{
		var outTiles = (byte[,])tiles.Clone();
		return FlipY(outTiles);
	}
	public static byte[,] FlipY(byte[,] outTiles)
	{
		int Hs = (int)outTiles.GetLength(0);
		int Ws = (int)outTiles.GetLength(1);

		for (int ls = 0, le = Hs / 2; ls < le; ls++)
		{
			int i = ls;             //走査開始インデックス は そのまま
			int j = Hs - ls - 1;    //対になる末尾側のインデックス

			//ここからが反転処理
			for (int k = 0; k < Ws; ++k)
			{
				byte tmp = outTiles[i, k];
				outTiles[i, k] = outTiles[j, k];
				outTiles[j, k] = tmp;
			}
		}
		return outTiles;
	}
		
	//X軸反転
	public static byte[,] CreateFlipX(byte[,] tiles)
	{
		var outTiles = (byte[,])tiles.Clone();
		return FlipX(outTiles);
	}
	public static byte[,] FlipX(byte[,] outTiles)
	{
		int Hs = (int)outTiles.GetLength(0);
		int Ws = (int)outTiles.GetLength(1);

		for (int ls = 0; ls < Hs; ls++)
		{
			// Each row is reversed in place: column k swaps with Ws-1-k for k below Ws/2, so an
			// odd middle column stays put.
			for (int ls2 = 0, le = Ws / 2; ls2 < le; ls2++)
			{
				int i = ls2;           //走査開始インデックス は そのまま
				int j = Ws - ls2 - 1;  //対になる末尾側のインデックス

				//ここからが反転処理
				byte tmp = outTiles[ls, i];
				outTiles[ls, i] = outTiles[ls, j];
				outTiles[ls, j] = tmp;
			}
		}
		return outTiles;
	}
	//XY両軸反転
	public static byte[,] CreateFlipXY(byte[,] tiles)
	{
		var outTiles = (byte[,])tiles.Clone();
		return FlipXY(outTiles);
	}
	public static byte[,] FlipXY(byte[,] outTiles)
	{
		int Hs = (int)outTiles.GetLength(0);
		int Ws = (int)outTiles.GetLength(1);

		//Y方向に半分(奇数なら中央行も含む)を走査して、点対称の位置と入れ替える
		for (int ls = 0, le = (Hs + 1) / 2; ls < le; ls++)
		{
			// This rotates by 180 degrees: cell (i,l) swaps with (Hs-1-i, Ws-1-l) over (Hs+1)/2
			// rows. On an odd middle row, where i equals j, only Ws/2 cells swap, since swapping
			// the full row would put each pair back. With 3x3, row 1 swaps (1,0) with (1,2) and
			// leaves (1,1).
			int i = ls;             //走査開始インデックス は そのまま
			int j = Hs - ls - 1;    //対になる末尾側のインデックス

			//中央行は半分だけ入れ替える
			for (int ls2 = (ls == j) ? Ws / 2 : Ws, k = 0; k < ls2; ++k)
			{
				int l = k;              //走査開始インデックス は そのまま
				int m = Ws - k - 1;     //対になる末尾側のインデックス
				byte tmp = outTiles[i, l];
				outTiles[i, l] = outTiles[j, m];
				outTiles[j, m] = tmp;
			}
		}

		return outTiles;
	}

	//基本これで収集できる
	/// <summary>個数制御しないくん</summary>
	/// <param name="gridRect">グリッド矩形</param>
	/// <param name="filter">リストに追加するかの判定関数、引数は、現在注目中のセル座標とする</param>
	/// <param name="outList">結果を追加するリスト</param>
	public static List<Vector2I> GetGridPoses(RectI gridRect, System.Predicate<Vector2I> filter, List<Vector2I> outList)
	{
		// The scan goes row by row with x fastest. Matches are appended to outList without
		// clearing it, and that same list is returned.
		for (int y = gridRect.y, ye = gridRect.yMax; y < ye; ++y)
		for (int x = gridRect.x, xe = gridRect.xMax; x < xe; ++x)
		{
			var pos = new Vector2I(x, y);

			if (filter(pos))
			{
				outList.Add(pos);
			}
		}
		return outList;
	}
	public static List<Vector2I> GetGridPoses(RectI gridRect, System.Predicate<Vector2I> filter)
	{
		var outList = new List<Vector2I>();
		return GetGridPoses(gridRect, filter, outList);
	}

	/// <summary>子オブジェクト全てにレイヤーセット(ソートオーダーは最初のRendererからの相対値を保つ)</summary>
	/// <param name="baseLayer">レイヤー</param>
	/// <param name="baseSortingLayerName">ソートレイヤー名</param>
	/// <param name="baseSortingOrder">ソートオーダー</param>
	public static void SetLayerParams(this GameObject rootObj, int baseLayer, string baseSortingLayerName, int baseSortingOrder)
	{
		// The first Renderer visited fixes firstSortingOrder, and every renderer shifts by the
		// same amount, so relative order survives. A first renderer at 5 and another at 7, with
		// baseSortingOrder 100, become 100 and 102.
		int rendererCnt = 0;
		var firstSortingOrder = 0;
		GameObjectHelper.ForEachChildrenWithSelf(rootObj.transform, (obj) =>
		{
			obj.layer = baseLayer;

			var renderer = obj.GetComponent<Renderer>();
			if (renderer != null)
			{
				if (rendererCnt == 0)
				{
					firstSortingOrder = renderer.sortingOrder;
				}

				renderer.sortingLayerName = baseSortingLayerName;
				renderer.sortingOrder = baseSortingOrder + (renderer.sortingOrder - firstSortingOrder);
				++rendererCnt;
			}
		});
	}
	public static void SetLayerParams(this GameObject rootObj, string layerName, string sortingLayerName, int sortingOrder)
	{
		SetLayerParams(rootObj, LayerMask.NameToLayer(layerName), sortingLayerName, sortingOrder);
	}

	/// <summary>子オブジェクト全てにレイヤーセット(ソートオーダーは全て同じ値)</summary>
	/// <param name="baseLayer">レイヤー</param>
	/// <param name="sortingLayerName">ソートレイヤー名</param>
	/// <param name="sortingOrder">ソートオーダー</param>
	public static void SetLayerParams2(this GameObject rootObj, int baseLayer, string sortingLayerName = "Default", int sortingOrder = 0)
	{
		int rendererCnt = 0;
		// Every renderer gets the same sortingLayerName and sortingOrder, so their previous
		// relative order is lost. Every visited object gets baseLayer, with or without a Renderer.
		GameObjectHelper.ForEachChildrenWithSelf(rootObj.transform, (obj) =>
		{
			obj.layer = baseLayer;

			var renderer = obj.GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sortingLayerName = sortingLayerName;
				renderer.sortingOrder = sortingOrder;
				++rendererCnt;
			}
		});
	}
	/// <summary>
	/// The second string is passed on as the sorting layer name.
	/// </summary>
	public static void SetLayerParams2(this GameObject rootObj, string inLayer, string worldEffectLayer, int sortingOrder = 0)
	{
		SetLayerParams2(rootObj, LayerMask.NameToLayer(inLayer), worldEffectLayer, sortingOrder);
	}
}
