using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>Damage as the damage functions deal it: DamageInfo.Create from the actor, the function master and the gain, then the target's AddDamage in
/// the in-game scene, with units, functions and settings imported from the server's JSON; the HP it took.</summary>
public class DamageTests
{
	// Element slots of atkElemLv/dfsElemLv run Red, Blue, Purple, Green, Yellow.
	const string Units = "[{\"id\":2,\"elemId\":2,\"lvMax\":10,\"hpMin\":100,\"hpMax\":100,\"atkMin\":50,\"atkMax\":50,\"atkElemLv\":\"0,0,0,40,0\",\"dfsElemLv\":\"0,0,0,0,0\"},"
		+ "{\"id\":101,\"elemId\":1,\"lvMax\":10,\"hpMin\":100,\"hpMax\":100,\"atkMin\":50,\"atkMax\":50,\"atkElemLv\":\"0,0,0,25,0\",\"dfsElemLv\":\"0,0,0,0,0\"},"
		+ "{\"id\":102,\"elemId\":4,\"lvMax\":10,\"hpMin\":900,\"hpMax\":900,\"atkMin\":50,\"atkMax\":50,\"atkElemLv\":\"0,0,0,0,0\",\"dfsElemLv\":\"-10,0,0,0,0\"},"
		+ "{\"id\":103,\"elemId\":4,\"lvMax\":10,\"hpMin\":900,\"hpMax\":900,\"atkMin\":50,\"atkMax\":50,\"atkElemLv\":\"0,0,0,0,0\",\"dfsElemLv\":\"-150,0,0,0,0\"}]";

	static IngameUnitPieceController Unit(int unitId)
	{
		return IngameUnitPieceController.Create(new PlayerUnitModel(1, unitId, 1, 0), 1);
	}

	/// <summary>Deals gain through a function of the given element (0: the actor's own) and defence flag, as DamageUnitFunc does.</summary>
	static int Deal(bool elemRev, int funcElem, int ignoreDfs, int actor, int target, int gain, int shape = 1, int targetDress = 0)
	{
		BootTests.StartFresh();
		SingletonMonoBehaviour<SettingManager>.Instance.ImportSettings(JsonMapper.ToObject<SettingMasterBaseModel[]>(
			"[{\"keyStr\":\"ingameIsEnableElemRev\",\"prmStr\":\"" + (elemRev ? 1 : 0) + "\"},{\"keyStr\":\"ingameIsEnableDamageShapeRev\",\"prmStr\":\"1\"},"
			+ "{\"keyStr\":\"ingame_ElemLvToPercent\",\"prmStr\":\"5,10,15\"}]"));
		SingletonMonoBehaviour<MasterManager>.Instance.UnitGrowMasterManager.Import(JsonMapper.ToObject<UnitGrowMasterBaseModel[]>("[]"));
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnit(JsonMapper.ToObject<UnitMasterBaseModel[]>(Units));
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnitFunc(JsonMapper.ToObject<UnitFuncMasterBaseModel[]>(
			"[{\"id\":500,\"funcType\":1,\"gainRelationType\":1,\"gain\":100,\"elemId\":" + funcElem + ",\"isIgnoreDfs\":" + ignoreDfs + ",\"damageShape\":" + shape + "}]"));
		var func = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters[500];
		IngameUnitPieceController from = Unit(actor), to = Unit(target);
		if (targetDress != 0)
		{
			to.Dresser.AddDress(new IngameUnitFunc.Dress { dressType = targetDress, gainValue = 30, duplicationType = IngameUnitFunc.DressDuplicationType.Override });
		}
		// The scene the hit is played in (its prefab absent): the game's IngameSceneController with its sequence maker, as the scene manager shows
		// it; a player past the tutorial (in it, a unit keeps 1 HP).
		typeof(UserManager).GetField("user", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SingletonMonoBehaviour<UserManager>.Instance, new UserModel { tutorialId = Defs.TutorialStepId.Finish });
		var scene = new GameObject("IngameScene").AddComponent<IngameSceneController>();
		scene.sequenceMaker = new IngameSequence.SequecneMaker();
		typeof(SceneManager).GetField("currentScene", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(SingletonMonoBehaviour<SceneManager>.Instance, scene);
		to.AddDamage(from, DamageInfo.Create(from, func, to, gain));
		return to.HpMax - to.Hp;
	}

	[Fact]
	public void AnElementAdvantageAndTheTargetsResistanceAddTheirPercentsToTheDamage()
	{
		// Red attacker +25% against green, +5% for its element attack level (0), green target -10%
		// against red: 200 * (100 + 25 + 5 - 10) / 100.
		Assert.Equal(200 * (100 + 25 + 5 - 10) / 100, Deal(true, 0, 0, 101, 102, 200));
	}

	[Fact]
	public void WithElementRevisionOffInTheSettingsTheBaseDamageStands()
	{
		Assert.Equal(200, Deal(false, 0, 0, 101, 102, 200));
	}

	[Fact]
	public void AnIgnoreDefenceFunctionKeepsTheAttackBonusButSkipsTheResistance()
	{
		Assert.Equal(200 * (100 + 25 + 5) / 100, Deal(true, 0, 1, 101, 102, 200));
	}

	[Fact]
	public void AFunctionOfAnotherElementTakesTheBonusOfThatElementsMasterAndTheResistanceToIt()
	{
		// A blue (2) function from a red unit: the blue master (unit 2) gives +40 against green; the target resists only red.
		Assert.Equal(200 * (100 + 40 + 5) / 100, Deal(true, 2, 0, 101, 102, 200));
	}

	[Fact]
	public void AResistanceBeyondTheWholeDamageDealsNothingRatherThanHealing()
	{
		Assert.Equal(0, Deal(true, 0, 0, 101, 103, 200));
	}

	[Fact]
	public void AShapeResistanceDressCutsTheDamageOfItsShape()
	{
		// Dress 1101 raises the resistance to slash (1) by its gain of 30%.
		Assert.Equal(200 * (100 - 30) / 100, Deal(false, 0, 0, 101, 102, 200, 1, 1101));
	}
}
