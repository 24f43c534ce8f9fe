/*
 * Integer ids for the side something belongs to in battle, with zero for none.
 */
using UnityEngine;

public class BattleSideModel
{
    public const int idNone = 0;
    public const int idOwn = 1;
    public const int idEnemy = 2;
}
