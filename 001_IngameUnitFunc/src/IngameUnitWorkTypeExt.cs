/*
 * Extension methods that sort IngameUnitWorkType values into player-controlled types and battle
 * sides.
 */
using UnityEngine;


public static class IngameUnitWorkTypeExt
{
	/// <summary>
	/// True only for GuestPlayer and FriendPlayer; OwnPlayer gives false.
	/// </summary>
	public static bool IsGestOrFriendPlayer(this IngameUnitWorkType self)
	{
		switch (self) {
			case IngameUnitWorkType.GuestPlayer: return true;
			case IngameUnitWorkType.FriendPlayer: return true;
		}
		return false;
	}

	/// <summary>
	/// OwnPlayer, GuestPlayer and FriendPlayer are side 1; every other work type is side 2.
	/// </summary>
	public static int GetBattleSideId(this IngameUnitWorkType self)
	{
		switch (self)
		{
			case IngameUnitWorkType.OwnPlayer:
			case IngameUnitWorkType.GuestPlayer:
			case IngameUnitWorkType.FriendPlayer:
				return 1;
			default:
				return 2;
		}
	}
}
