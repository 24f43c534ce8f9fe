using System.Collections.Generic;

/// <summary>
/// State of the floor being started, shared by the floor loading steps.
/// </summary>
public static class IngameState
{
	/// <summary>
	/// How the party is shown arriving in a room: spread out, or gathered (Concentrate), which
	/// plays the unit start effect.
	/// </summary>
	public enum RoomLocationEffectType
	{
		None,
		Concentrate,
	}

	/// <summary>
	/// The floor's last room and the bonus box it gives.
	/// </summary>
	public class EndRoom
	{
		public class RoomRef
		{
			public int roomId;
		}

		public RoomRef uref = new RoomRef();
		public int bonusItemId;
		public int bonusItemNum;
		public MapBonusKind bonusKind;
		public BattleManager.BonusButton button = new BattleManager.BonusButton();
		public List<int> handleList = new List<int>();
		public int colorType;
		public int transformValue;
		/// <summary>
		/// The box's visual before a bonus changed it.
		/// </summary>
		public int backupVisual;

		public int GetBackupVisual()
		{
			return backupVisual;
		}
	}

	public static class FloorArguments
	{
		/// <summary>
		/// The running quest's (its saved progress holds it; a new quest or floor starts a new one).
		/// </summary>
		public static EndRoom endRoom
		{
			get
			{
				var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
				// Saves made before the end room was kept load without it.
				if (progress.endRoom == null) { progress.endRoom = new EndRoom(); }
				return progress.endRoom;
			}
		}
	}
}
