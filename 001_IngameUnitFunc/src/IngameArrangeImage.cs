/*
 * Builds a lookup from grid position to arrangement id, either from a byte table shifted to a
 * stage position or from a ready map. It answers single-position lookups, finds every position
 * holding a given id, and can merge another image's entries into this one. A null table or map is
 * allowed and reads as empty.
 */
using UnityEngine;
using System.Collections.Generic;
using UO_XY = Vector2I;

/// <summary>
/// ステージに配置される情報
/// </summary>

public class IngameArrangeImage
{
    public const byte ARRANGE_ENEMY = 1;
    public const byte ARRANGE_TRAP = 2;
    public const byte ARRANGE_TREASURE = 3;
    public const byte ARRANGE_OBSTACLE = 4;
    public const byte ARRANGE_OBSTACLE_BREAKABLE = 7;
    public const byte ARRANGE_OBSTACLE_UNBREAKABLE = 8;
    public const byte ARRANGE_BOSS = 9;

    /// <summary>
    /// Null when built from a null table or map; GetArrangeId then returns 0 and GetArrangeTargets
    /// returns an empty list.
    /// </summary>
    IDictionary<UO_XY, int> arranges;

    public static IngameArrangeImage Create(byte[,] arranges, UO_XY position)
    {
        IDictionary<UO_XY, int> map = null;
        var SIZE = 0;
        if (arranges != null)
        {
            var height = arranges.GetLength(0);
            SIZE = arranges.GetLength(1);
            map = new Dictionary<UO_XY, int>();
            for (int y = 0, ey = height; y < ey; y++)
            {
                for (int x = 0, ex = SIZE; x < ex; x++)
                {
                    // The table is indexed [row, column], so with position (10,5) entry [1,2] is
                    // stored under (12,6).
                    map.Add(new UO_XY(x, y) + position, arranges[y, x]);
                }
            }
        }
        return Create(map);
    }

    public static IngameArrangeImage CreateEmpty()
    {
        var value = new IngameArrangeImage();
        value.arranges = new Dictionary<UO_XY, int>();
        return value;
    }

    public static IngameArrangeImage Create(IDictionary<UO_XY, int> arranges)
    {
        var value = new IngameArrangeImage();
        value.arranges = arranges;
        return value;
    }

    public virtual int GetArrangeId(UO_XY v)//v原点
    {
        // Only a null map yields 0; a missing position goes to the map's indexer, which for
        // Dictionary throws.
        return arranges != null ? arranges[v] : 0;
    }

    public virtual List<UO_XY> GetArrangeTargets(int t)//t属性
    {
        List<UO_XY> result = new List<UO_XY>();
        if (arranges == null)
        {
            return result;
        }
        arranges.Foreach(pair =>
         {
             if (pair.Value == t)
             {
                 result.Add(pair.Key);
             }
         });
        return result;
    }

    public void ArrangeMarge(IngameArrangeImage image)//image合并
    {
        foreach (var v in image.arranges)
        {
            // Add throws on a position that is already present in this map.
            arranges.Add(v);
        }
    }
}
