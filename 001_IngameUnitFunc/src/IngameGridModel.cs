/*
 * Converts between world positions on the Unity XZ plane and integer grid cells, using one cell
 * width and height fixed at construction. Grid-to-world calls multiply by the cell size and put
 * the result at Y=0. World-to-grid calls cast floats to int and then floor-divide through the
 * static GetGridPosByWorldPos.
 */
using UnityEngine;

/// <summary>
/// InGame用World(X、Z) <=> ( X、Y ) 座標 <=> Grid座標 変換
/// NOTE:
/// ・WorldとはUnityで使うZ座標の平面を、XY平面に射影したもの
/// ・AbsolutePosとは長さの絶対値で位置表現したもの。座標は小数で管理
/// ・GridPosとはタイル番号で位置表現したもの。座標は整数で管理
/// ・タイル番号は一律のセルサイズ(cellXXX)で割って求める(return)
/// </summary>
public class IngameGridModel
{
	//グリッドセルの縦横幅
	public readonly int cellWidth, cellHeight;

	/// <summary>
	/// 常にセルサイズを設定できるようにはせず、コンストラクトで設定
	/// ゲーム中に可変になると複雑になるので
	/// </summary>
	public IngameGridModel(int w, int h)
	{
		cellWidth = w;
		cellHeight = h;
	}

	/// <summary>デフォルト</summary>
	public static readonly IngameGridModel Default = new IngameGridModel(96, 96);

	/// <summary>グリッド座標系での矩形を、世界座標内における矩形に変換(ピクセル単位で処理)</summary>
	public Rect GetWorldRectByGridRect(RectI grect) { return new Rect(grect.x * cellWidth, grect.y * cellHeight, grect.width * cellWidth, grect.height * cellHeight); }

	/// <summary>世界座標内における矩形を、グリッド座標系での矩形に変換(ピクセル単位で処理)</summary>
	public RectI GetGridRectByWorldRect(Rect wrect)
	{
		// Width and height are floor-divided like positions, so with 96-pixel cells a rect at
		// x=90, width 190 gives grid x 0 and width 1.
		return new RectI(
			GetGridPosByWorldPos((int)wrect.x, cellWidth),
			GetGridPosByWorldPos((int)wrect.y, cellHeight),
			GetGridPosByWorldPos((int)wrect.width, cellWidth),
			GetGridPosByWorldPos((int)wrect.height, cellHeight));
	}

	/// <summary>世界座標内における位置を、グリッド座標に変換(ピクセル単位で処理)</summary>
	public Vector2I GetGridPosByWorldPos(Vector3 wpos)
	{
		// World Z becomes grid Y. Each float is cast to int first, which rounds toward zero, so
		// x=-0.5 casts to 0 and lands in cell 0.
		return new Vector2I(
			GetGridPosByWorldPos((int)wpos.x, cellWidth),
			GetGridPosByWorldPos((int)wpos.z, cellHeight));
	}

	/// <summary>グリッド上の座標をワールド座標に変換</summary>
	public Vector3 GetWorldPosByGridPos(Vector2 gpos) { return GetXYZ_ByXY(new Vector2(gpos.x * cellWidth, gpos.y * cellHeight)); }

	/// <summary>XY平面座標をXZ平面座標に(Y=0とする)</summary>
	public Vector3 GetXYZ_ByXY(Vector2 v) { return new Vector3(v.x, 0f, v.y); }

	/// <summary>矩形がカバーしているグリッド座標で、中央に近いと思われるグリッド座標地点取得</summary>
	public Vector2I GetGridRectCenterGridPos(RectI gridRect)
	{
		//矩形の中央を取得し、Vector2I型に切り捨てる
		return SnapGridPos(gridRect.center);
	}

	/// <summary>グリッド上に表現された矩形を、ワールド上に表現した矩形の、中央に近いと思われるワールド座標地点取得</summary>
	public Vector3 GetGridRectCenterWorldPos(RectI gridRect)
	{
		//グリッド座標から求めた矩形をワールド上の矩形に変換
		var wrect = GetWorldRectByGridRect(gridRect);
		return GetXYZ_ByXY(wrect.center);
	}
	/// <summary>グリッドpos(1サイズ)のワールド座標中心を取得</summary>
	public Vector3 GetGridCenterWorldPos(Vector2I gridPos) { return GetGridRectCenterWorldPos(new RectI(gridPos.x, gridPos.y, 1, 1)); }


	/// <summary>座標の小数部を切り捨てて、グリッド座標として返す</summary>
	public Vector2I SnapGridPos(Vector2 v) { return new Vector2I(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y)); }

	/// <summary>
	/// ワールド上のピクセル位置を、それを含むグリッドセルの番号に変換する
	/// NOTE:
	/// ・負の座標でも切り捨て(左上側のセル)になるように計算する
	/// </summary>
	/// <param name="wpos">対象とするワールド座標</param>
	/// <param name="cellSize">対象とするグリッドセルサイズ</param>
	/// <returns>取得した座標</returns>
	public static int GetGridPosByWorldPos(int wpos, int cellSize)
	{
		//負の座標でも切り捨てになるよう、セル1000個分のオフセットを加えて計算する
		const int scale = 1000;
		// The offset keeps the dividend non-negative, so C# division, which truncates toward zero,
		// acts as floor. With cell 96 and wpos -1: (96000-1)/96=999, minus 1000 gives -1. This
		// holds for wpos down to -cellSize*1000.
		int s = cellSize * scale;
		return (s + wpos) / cellSize - scale;
	}

	/// <summary>ワールド座標をグリッドセルサイズに収まるように減算して、揃える</summary>
	public static int Alignment(int wpos, int cellSize)
	{
		const int scale = 1000;             //負の座標でも切り捨てになるようにオフセットを加える
		int s = cellSize * scale;
		// This uses the same offset but multiplies back to return the cell's starting pixel: cell
		// 96, wpos -1 gives 999*96-96000 = -96.
		return (s + wpos) / cellSize * cellSize - s;
	}
}
