/*
 * Maps directions between integer ids and unit grid vectors, and snaps any input vector to four or
 * eight directions. The Vector2I overloads lift the vector to a Vector3, snap it and convert it
 * back. GetIdBy snaps to eight directions before looking up the id. Dir4Enumerator walks four
 * directions from a snapped start without allocating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// キャラの8方向情報を担当.
/// </summary>
public static class IngameDir8 {

    /// <summary>
    /// 右回転の4方向列挙を構造体で実装.
    /// 
    /// foreachでゴミメモリが発生しないように。
    /// </summary>
    public struct Dir4Enumerator
    {
        private const int Count = 4;
        private int index;

        private Vector2I dir;

        public Dir4Enumerator(Vector2I firstDir)
        {
            index = 0;
            // Snapping first means a start such as (3, 1) begins the walk at (1, 0).
            dir = Normalize4Dir(firstDir);
        }

        /// <summary>
        /// The first call yields the start unchanged. Calls two to four each apply RotateRight90,
        /// and the fifth returns false, so a foreach sees exactly four directions.
        /// </summary>
        public bool MoveNext()
        {
            if (Count <= index) { return false; }

            if (0 < index)
            {
                dir = dir.RotateRight90();
            }

            index++;
            return true;
        }

        public Vector2I Current
        {
            get { return dir; }
        }
    }
    
    /// <summary>
    /// 右回転の4方向列挙を返却.
    /// </summary>
    /// <param name="firstDir">最初の方向.</param>
    /// <returns>4方向列挙.</returns>
    public static Dir4Enumerator CreateDir4Enumerator(Vector2I firstDir)
    {
        return new Dir4Enumerator(firstDir);
    }


    /// <summary>
    /// Indexed by the id constants below. XY_To_Id_Dict is built from this array, and static
    /// initializers run in textual order, so this field must stay declared first.
    /// </summary>
    public readonly static Vector2I[] idToXY_Dict = {
        new Vector2I( 0, 0), // idNone
        new Vector2I( 0, 1), // idU
        new Vector2I( 1, 1), // idUR
        new Vector2I( 1, 0), // idR
        new Vector2I( 1,-1), // idDR
        new Vector2I( 0,-1), // idD
        new Vector2I(-1,-1), // idDL
        new Vector2I(-1, 0), // idL
        new Vector2I(-1, 1)  // idUL
    };

    public readonly static IDictionary<Vector2I, int> XY_To_Id_Dict = new Func<IDictionary<Vector2I, int>>(() =>
    {
        var self = new Dictionary<Vector2I, int>(idToXY_Dict.Length);
        for (int id = 0; id < idToXY_Dict.Length; ++id)
        {
            var dir = idToXY_Dict[id];
            self[dir] = id;
        }
        return self;
    })();


    public static int GetIdBy(Vector2I v)
    {
        v = Normalize8Dir(v);
        // Normalize8Dir yields components of -1, 0 or 1 only, all covered by the table. A zero
        // input snaps to (0, 0), which maps to idNone.
        return XY_To_Id_Dict.getOr(v, 0);
    }

    public static Vector2I GetXY_By(int id)
    {
        // There is no range check: ids outside 0 to 8 throw IndexOutOfRangeException.
        return idToXY_Dict[id];
    }


    public const int DirCount4 = 4;
    public const int DirCount8 = 8;

    public const int idNone = 0;
    public const int idU  = 1;
    public const int idUR = 2;
    public const int idR  = 3;
    public const int idDR = 4;
    public const int idD  = 5;
    public const int idDL = 6;
    public const int idL  = 7;
    public const int idUL = 8;

    /// <summary>
    /// 入力方向の正規化. 4方向Or8方向.
    /// </summary>
    /// <returns>The 4 or8 dir.</returns>
    /// <param name="v">V.</param>
    public static Vector2I Normalize4Or8Dir(Vector2I v)
    {
        // The setting is read on every call, so a change applies at the next snap.
        var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;

        // 8方向移動を使っている場合は8方向で正規化する.
        return settings.ingameIsEnable8DirMove ? Normalize8Dir(v) : Normalize4Dir(v);
    }

    /// <summary>
    /// 入力方向の正規化.8方向に丸める.
    /// </summary>
    /// <returns>The 8 dir.</returns>
    /// <param name="v">V.</param>
    public static Vector2I Normalize8Dir(Vector2I v) {
        var v0 = VectorHelper.XY_to_XY0(v);
        var v00 = Normalize8Dir(v0);
        return (Vector2I)VectorHelper.XYZ_to_XY(v00);
    }

	public static Vector3 Normalize8Dir(Vector3 v) {
		Vector3 v2 = v.normalized;
		Vector2 result = Vector2.zero;

		// Each axis of the unit vector is tested on its own against this threshold, or against
		// ConfigModel's value when one exists. With 0.3, (2, 1) normalizes to about (0.89, 0.45)
		// and snaps to (1, 1). (10, 1) gives about (0.995, 0.1) and snaps to (1, 0).
		float dirInputThreshold = .3f;

		ConfigModel model = SubInstanceOf<GameRuleManager, ConfigModel>.Instance;
		if(model != null) {
			dirInputThreshold = model.dirInputThreshold;
		}

		if(dirInputThreshold <= Mathf.Abs(v2.x)) {
			result.x = Mathf.Sign(v2.x);
		}

		if(dirInputThreshold <= Mathf.Abs(v2.y)) {
			result.y = Mathf.Sign(v2.y);
		}

		// A zero input stays (0, 0). The Vector2 result becomes a Vector3 with z = 0.
		return result;
	}

    /// <summary>
    /// 入力方向の正規化.4方向に丸める.
    /// </summary>
    /// <returns>The 4 dir.</returns>
    /// <param name="v">V.</param>
    public static Vector2I Normalize4Dir(Vector2I v)
    {
        var v0 = VectorHelper.XY_to_XY0(v);
        var v00 = Normalize4Dir(v0);
        return (Vector2I)VectorHelper.XYZ_to_XY(v00);
    }
    public static Vector3 Normalize4Dir(Vector3 v)
    {
        var v2 = v.normalized;
        Vector2 result = Vector2.zero;

        // Ties go horizontal, so (2, 2) snaps to (1, 0). A zero vector also snaps to (1, 0),
        // because Mathf.Sign(0) returns 1.
        if (v.y * v.y <= v.x * v.x)
        {
            result.x = Mathf.Sign(v2.x);
        }
        else
        {
            result.y = Mathf.Sign(v2.y);
        }
        return result;
    }
}
