/*
 * Tile joint directions as bit flags, with named OR combinations.
 */
using System;

/// <summary>
/// タイル結合の向きのビットフラグ
/// </summary>
[Flags]
public enum IngameTileJointFlags
{
    None = 0,
    /// <summary>
    /// Bits start at 1 &lt;&lt; 1: U is 2, R 4, D 8, L 16, so Cross is 30.
    /// </summary>
    U = 1 << 1,
    R = 1 << 2,
    D = 1 << 3,
    L = 1 << 4,

    Vertical = U | D,
    Horizontal = R | L,

    UR = U | R,
    UL = U | L,
    DR = D | R,
    DL = D | L,

    ArrowU = U | R | L,
    ArrowD = D | R | L,
    ArrowL = U | D | L,
    ArrowR = U | D | R,
    Cross = U | D | R | L,
}
