using System;
using System.Linq;
using LitJson;
using Xunit;

/// <summary>Mission and emblem masters as MasterManager imports them, looked up the way the screens do.</summary>
public class MissionEmblemTests
{
	[Fact]
	public void ASectorListsItsOwnMissionsInMasterOrderWithThePlayersProgress()
	{
		BootTests.BootToDebugStart();
		SingletonMonoBehaviour<MasterManager>.Instance.MissionMasterManager.Import(JsonMapper.ToObject<MissionMasterModel[]>(
			"[{\"id\":30,\"questType\":1,\"questSectorId\":5},{\"id\":10,\"questType\":1,\"questSectorId\":5},"
			+ "{\"id\":20,\"questType\":1,\"questSectorId\":6},{\"id\":40,\"questType\":2,\"questSectorId\":5}]"));
		var user = UnitBoxTests.SetUser("[]", "[]", "[{\"playerId\":1,\"missionId\":10,\"state\":2}]");

		var missions = user.GetMissionsByQuestSectorId(new XquestSectorId(1, 0, 5));

		Assert.Equal(new[] { 30, 10 }, missions.Select(m => m.missionId).ToArray());
		Assert.Equal(0, missions[0].state);
		Assert.Equal(2, missions[1].state);
		Assert.Equal(30, missions[0].Mission.id);
	}

	[Fact]
	public void AnEmblemShowsItsNameAndNoEmblemShowsTheLevel()
	{
		BootTests.BootToDebugStart();
		var emblems = SingletonMonoBehaviour<MasterManager>.Instance.EmblemMasterManager;
		emblems.Import(JsonMapper.ToObject<EmblemMasterBaseModel[]>("[{\"id\":3,\"name\":\"Hero\"}]"));

		Assert.Equal("Hero", EmblemMasterManager.Instance.GetEmblemNameOrLvText(3, 12));
		Assert.Equal("Lv.12", EmblemMasterManager.Instance.GetEmblemNameOrLvText(0, 12));
	}
}
