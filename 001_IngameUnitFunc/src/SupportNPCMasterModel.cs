/// <summary>
/// SupportNpcMasterクラス(読み込み元定義: quest/support_npc_haVP1KOX_master.json)
/// </summary>
public class SupportNpcMasterModel : SupportNpcMasterBaseModel
{
	#region Constructor
	public SupportNpcMasterModel()
		: base()
	{
	}

	public SupportNpcMasterModel(SupportNpcMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	/// <summary>
	/// Builds a friend entry for an NPC helper. Only the leader's unit, level and star count come
	/// from the master. The id is 0, the name empty, the level 1, it is not a friend, it has no
	/// support points, and its last login is the current JST time.
	/// </summary>
	public QuestList.FriendModel toFriendModel()
	{
		QuestList.FriendModel model = new QuestList.FriendModel();
		model.id = 0;
		model.name = string.Empty;
		model.level = 1;
		model.leaderId = this.unitId;
		model.leaderLevel = this.unitLevel;
		model.leaderFusion = this.starCnt;
		model.friend = false;
		model.supportPoint = 0;
		model.lastLogin = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;

		return model;
	}
	#endregion
}
