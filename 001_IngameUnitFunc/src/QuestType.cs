/// <summary>
/// Quest types as the int the code stores (QuestSelect.questType, preStartInfo.questType,
/// StagePrepare.QuestType). Defs.QuestType and Types.QuestType are the same class under older names.
/// </summary>
public class QuestType
{
	/// <summary>本編 (main story)</summary>
	public const int STORY = 1;
	/// <summary>サブクエ (sub and event quests)</summary>
	public const int BATTLE = 2;
	/// <summary>砦 (a player's or a friend's map)</summary>
	public const int RAID = 3;
	/// <summary>DQ (tech quest: units start at level 1 and level up during the run)</summary>
	public const int TECH = 4;
	/// <summary>クルルクリアラー: no fail dialog and no continue.</summary>
	public const int IsClearAll = 5;

	public const int normalQuest = STORY;
	public const int Adventure = TECH;

	protected QuestType() { }

	/// <summary>
	/// Whether the run counts a score: tech quests always, map quests while the server setting enables map scores.
	/// </summary>
	public static bool IsEnableScore(int questType)
	{
		if (questType == TECH) return true;
		if (questType == RAID) return SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_IsEnableScore;
		return false;
	}

	/// <summary>
	/// Whether unit experience depends on the level gap to the defeated enemy (tech quests).
	/// </summary>
	public static bool IsEnableExpGap(int questType)
	{
		return questType == TECH;
	}
}
