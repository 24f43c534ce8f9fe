/// <summary>
/// A training quest: its waves, played one after another (PlayerQuestStateModel.playingWaveNum
/// counts from 1).
/// </summary>
public class TrainingMasterModel
{
	public Wave[] wave = new Wave[0];

	/// <summary>
	/// A wave's condition for an item to drop: conditionType is a Defs.TrainingQuestType; for the
	/// ability types conditionPrm3 lists the ability ids (comma separated) the own leader must
	/// have, otherwise it is the number of items that may drop.
	/// </summary>
	public class Wave
	{
		public int conditionType;
		public string conditionPrm3 = "0";
	}
}
