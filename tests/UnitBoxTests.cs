using System;
using System.Linq;
using LitJson;
using Xunit;

/// <summary>The unit screens' rules on local data: the box's sort orders and the compound preview's levels (the sell list is read against the stand-in in UnitServerTests).</summary>
public class UnitBoxTests
{
	/// <summary>The player as the login's user load gives it: the units and decks given, every other list empty.</summary>
	internal static UserModel SetUser(string units, string decks, string missions = "[]")
	{
		var json = "{\"id\":1,\"level\":3,\"unitBox\":50,\"units\":" + units + ",\"decks\":" + decks + ",\"missions\":" + missions
			+ ",\"items\":[],\"maps\":[],\"theaterStories\":[],\"stats\":[],\"sectors\":[],\"questStates\":[],"
			+ "\"achievements\":[],\"techquestStates\":[],\"questBlocks\":[],\"emblems\":[]}";
		var userManager = SingletonMonoBehaviour<UserManager>.Instance;
		userManager.SetUserData(JsonMapper.ToObject<UserLoadModel>(json));
		return userManager.User;
	}

	static UserModel BootWithUnits()
	{
		BootTests.BootToDebugStart();
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnit(JsonMapper.ToObject<UnitMasterBaseModel[]>(
			"[{\"id\":100,\"name\":\"A\",\"rarity\":3,\"seq\":30,\"elemId\":2},"
			+ "{\"id\":200,\"name\":\"B\",\"rarity\":5,\"seq\":40,\"elemId\":1},"
			+ "{\"id\":300,\"name\":\"C\",\"rarity\":3,\"seq\":20,\"elemId\":3}]"));
		return SetUser(
			"[{\"id\":1,\"unitId\":100,\"level\":1},{\"id\":2,\"unitId\":200,\"level\":1},{\"id\":3,\"unitId\":300,\"level\":1},"
			+ "{\"id\":4,\"unitId\":100,\"level\":1,\"isFavorite\":1},{\"id\":5,\"unitId\":300,\"level\":1,\"isInstock\":1}]",
			"[{\"deckId\":1,\"unit0\":3},{\"deckId\":2,\"unit0\":1}]");
	}

	static long[] Sorted(UserModel user, Types.SortType sortType)
	{
		var list = user.GetUnitList();
		list.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortType));
		return list.Select(u => u.id).ToArray();
	}

	[Fact]
	public void TheBoxListsSortByRarityByLibraryNumberAndDecksFirst()
	{
		var user = BootWithUnits();

		// Highest rarity first; equal keys by library number, then the newest unit first.
		Assert.Equal(new long[] { 2, 3, 4, 1 }, Sorted(user, Types.SortType.Rank));
		Assert.Equal(new long[] { 3, 4, 1, 2 }, Sorted(user, Types.SortType.Seq));
		// Deck members first in deck order, then the rest.
		Assert.Equal(new long[] { 3, 1, 4, 2 }, Sorted(user, Types.SortType.Deck));
	}

	[Fact]
	public void TheCompoundPreviewLevelsByTheUnitsExpTypeUpToItsMaximum()
	{
		BootTests.BootToDebugStart();
		SingletonMonoBehaviour<MasterManager>.Instance.ImportUnitLevels(JsonMapper.ToObject<UnitLevelMasterBaseModel[]>(
			"[{\"level\":2,\"grow1\":100,\"grow2\":50},{\"level\":3,\"grow1\":300,\"grow2\":80},{\"level\":4,\"grow1\":600,\"grow2\":90}]"));
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnit(JsonMapper.ToObject<UnitMasterBaseModel[]>(
			"[{\"id\":100,\"name\":\"A\",\"rarity\":3,\"expType\":1,\"lvMax\":3}]"));
		var user = SetUser("[{\"id\":1,\"unitId\":100,\"level\":2,\"exp\":150},{\"id\":2,\"unitId\":100,\"level\":3,\"exp\":320}]", "[]");

		Assert.Equal(1, UnitLevelHelper.GetLevelByExp(60, 1, 3));
		Assert.Equal(2, UnitLevelHelper.GetLevelByExp(60, 2, 3));
		Assert.Equal(2, UnitLevelHelper.GetLevelByExp(299, 1, 3));
		Assert.Equal(3, UnitLevelHelper.GetLevelByExp(300, 1, 3));
		Assert.Equal(3, UnitLevelHelper.GetLevelByExp(5000, 1, 3));
		Assert.Equal(150, UnitLevelHelper.GetExpRemain(user.GetUnit(1)));
		Assert.Equal(0, UnitLevelHelper.GetExpRemain(user.GetUnit(2)));
	}
}
