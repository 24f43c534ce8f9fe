using System;
using System.Collections.Generic;

/// <summary>
/// What the player got on which floor of a quest (part of the resumable progress).
/// </summary>
[Serializable]
public class PlayerQuestLogModel
{
	/// <summary>
	/// Floors on which the map's limited item has been got.
	/// </summary>
	public FloorRecord MapLimitedItemGotRecord = new FloorRecord();

	[Serializable]
	public class FloorRecord
	{
		public List<int> floorIndexes = new List<int>();

		public bool IsCleard(int floorIndex)
		{
			return floorIndexes.Contains(floorIndex);
		}

		public void SetGot(int floorIndex)
		{
			if (!floorIndexes.Contains(floorIndex)) { floorIndexes.Add(floorIndex); }
		}
	}
}
